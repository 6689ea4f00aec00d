/*
 * Declares player control through event calls, typed int, string and annotation properties, graph
 * data and pause bookmarks. The local getters fill ref parameters and return void. Only the two
 * methods at the end take a classroom and destination, and they return bool.
 */
using NCommon;

namespace IXVIRO.OperationInterfaces
{
    public interface IPlayerOperations
    {
        IXVIRO.Events.IPlayerEvents	Events		{	get; }

		/// <summary>
		/// This EventCall reports problems through a ref TError, whereas the overload below
		/// addresses a classroom destination and returns bool.
		/// </summary>
		void	EventCall(TEventCall a_EventCall, ref TError a_Error);
		void	PropertyInit();
		void	GetPropertyInt(TProperty a_Type, ref long a_iValue);
		void	SetPropertyInt(TProperty a_Type, long a_iValue);
		void	GetPropertyString(TProperty a_Type, ref string a_strValue);
        void    SetPropertyAnnotation(TProperty a_Type, TAnnotation a_Annotation,
										TAnnotationPropertyType a_AnnotationPropertyType);
        void    GetPropertyAnnotation(TProperty a_Type, ref TAnnotation a_Annotation,
										TAnnotationPropertyType a_AnnotationPropertyType);
		void	SetPropertyString(TProperty a_Type, string a_strValue);
		void	GetGraphData(ref TGraphData a_GraphData);
        void    GetStudentTrackGraphData(ref TGraphData a_GraphData);

        /// <summary>
        /// EnablePauseBookmark takes star and end as longs, and DisablePauseBookmarks takes no
        /// arguments.
        /// </summary>
        void    EnablePauseBookmark( long star, long end );
        void    DisablePauseBookmarks();

        bool				EventCall(	IXVIRO.Objects.IClassRoom			a_pClassRoom,
										IXVIRO.Objects.IItem				a_pDestination,
										TEventCall a_EventCall);
        bool				SetProperties(	IXVIRO.Objects.IClassRoom		a_pClassRoom,
											IXVIRO.Objects.IItem			a_pDestination,
											IXVIRO.Objects.IPropertyBag	a_pProperties);
    }
}
