/*
 * Declares screen operations between a source item and a destination item in a classroom: full
 * screen transfers, thumbnail transfers, snapshots and property settings. StartScreenTransfer
 * takes separate property bags for the source and the destination. ChangeScreenTransferSource
 * names both the old and the new source, plus fresh bags. SetGlobalProperties and SetProperties
 * take only a property bag with no classroom, while SetThumbnailProperties targets one source and
 * destination pair with a UtilPropertySetType.
 */
namespace IXVIRO.OperationInterfaces
{
	public interface IScreenOperations
	{
		IXVIRO.Events.IScreenEvents Events { get; }

		bool						SetGlobalProperties(IXVIRO.Objects.IPropertyBag	a_pProperties);

        bool						StartScreenTransfer(IXVIRO.Objects.IClassRoom	a_pClassRoom,
														IXVIRO.Objects.IItem		a_pSource,
														IXVIRO.Objects.IItem		a_pDestination,
														IXVIRO.Objects.IPropertyBag				a_pSourceProperties,
														IXVIRO.Objects.IPropertyBag				a_pDestinationProperties);
		
		bool						StopScreenTransfer(	IXVIRO.Objects.IClassRoom a_pClassRoom,
														IXVIRO.Objects.IItem		a_pSource,
														IXVIRO.Objects.IItem		a_pDestination);
		
		bool						ChangeScreenTransferSource(IXVIRO.Objects.IClassRoom a_pClassRoom,
                                                        IXVIRO.Objects.IItem		a_pOldSource,
														IXVIRO.Objects.IItem		a_pNewSource,
														IXVIRO.Objects.IItem		a_pDestination,
														IXVIRO.Objects.IPropertyBag				a_pSourceProperties,
														IXVIRO.Objects.IPropertyBag				a_pDestinationProperties);
		
		/// <summary>
		/// Unlike StartScreenTransfer, the thumbnail start and stop calls take no property bags.
		/// </summary>
		bool						StartThumbnailTransfer(IXVIRO.Objects.IClassRoom a_pClassRoom,
														IXVIRO.Objects.IItem		a_pSource,
														IXVIRO.Objects.IItem		a_pDestination);
		
		bool						StopThumbnailTransfer(IXVIRO.Objects.IClassRoom a_pClassRoom,
														IXVIRO.Objects.IItem		a_pSource,
														IXVIRO.Objects.IItem		a_pDestination);

		/// <summary>
		/// GetSnapshot returns only a bool, so the image at the requested width and height does not
		/// come back from this call.
		/// </summary>
		bool						GetSnapshot(		IXVIRO.Objects.IClassRoom	a_pClassRoom,
														IXVIRO.Objects.IItem		a_pFrom,
														uint a_iWidth,
														uint a_iHeight);
		
		void						SetProperties(		IXVIRO.Objects.IPropertyBag				a_pProperties);
		void						SetThumbnailProperties(IXVIRO.Objects.IClassRoom a_pClassroom,
														IXVIRO.Objects.IItem		a_pSource,
														IXVIRO.Objects.IItem		a_pDestination,
														IXVIRO.Objects.IPropertyBag				a_pProperties,
														IXVIRO.Enums.UtilPropertySetType	a_SetType);
	}
}
