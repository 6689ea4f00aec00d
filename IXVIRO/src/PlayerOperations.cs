using System;
using System.Collections.Generic;
using IXVIRO.Objects;
using IXVIRO.OperationInterfaces;
using NCommon;
using SYNEVEL;

namespace IXVIRO
{
	/// <summary>
	/// The player operations: this machine's player (003's player utility, 049) directly; event calls and
	/// properties for a classroom's destination are made on the destination's machines.
	/// </summary>
	internal class PlayerOperations : IPlayerOperations
	{
		private StateManager m_Manager;

		internal PlayerOperations(StateManager a_Manager)
		{
			m_Manager = a_Manager;
		}

		private SYNEVELMultimediaClient Client
		{
			get { return m_Manager.MultimediaClient; }
		}

		// No part reads the player events; 003 raises them (m_ePlayerEventCallback, m_ePlayerAnnotationCallback, ...).
		public IXVIRO.Events.IPlayerEvents Events
		{
			get { return null; }
		}

		public void EventCall(TEventCall a_EventCall, ref TError a_Error)
		{
			Client.SYNEVELPlayerEventCall(a_EventCall, ref a_Error);
		}

		public void PropertyInit()
		{
			Client.SYNEVELPlayerPropertyInit();
		}

		public void GetPropertyInt(TProperty a_Type, ref long a_iValue)
		{
			Client.SYNEVELPlayerGetPropertyInt(a_Type, ref a_iValue);
		}

		public void SetPropertyInt(TProperty a_Type, long a_iValue)
		{
			Client.SYNEVELPlayerSetPropertyInt(a_Type, a_iValue);
		}

		public void GetPropertyString(TProperty a_Type, ref string a_strValue)
		{
			Client.SYNEVELPlayerGetPropertyString(a_Type, ref a_strValue);
		}

		public void SetPropertyAnnotation(TProperty a_Type, TAnnotation a_Annotation, TAnnotationPropertyType a_AnnotationPropertyType)
		{
			Client.SYNEVELPlayerSetPropertyAnnotation(a_Type, a_Annotation, a_AnnotationPropertyType);
		}

		public void GetPropertyAnnotation(TProperty a_Type, ref TAnnotation a_Annotation, TAnnotationPropertyType a_AnnotationPropertyType)
		{
			Client.SYNEVELPlayerGetPropertyAnnotation(a_Type, ref a_Annotation, a_AnnotationPropertyType);
		}

		public void SetPropertyString(TProperty a_Type, string a_strValue)
		{
			Client.SYNEVELPlayerSetPropertyString(a_Type, a_strValue);
		}

		public void GetGraphData(ref TGraphData a_GraphData)
		{
			Client.SYNEVELPlayerGetGraphData(ref a_GraphData);
		}

		public void GetStudentTrackGraphData(ref TGraphData a_GraphData)
		{
			Client.SYNEVELPlayerGetStudenTrackGraphData(ref a_GraphData);
		}

		public void EnablePauseBookmark(long star, long end)
		{
			Client.SYNEVELEnablePauseBookmark(star, end);
		}

		public void DisablePauseBookmarks()
		{
			Client.SYNEVELDisablePauseBookmarks();
		}

		/// <summary>Makes the event call on the players of the destination's users.</summary>
		public bool EventCall(IClassRoom a_pClassRoom, IItem a_pDestination, TEventCall a_EventCall)
		{
			return m_Manager.Call(a_pClassRoom, a_pDestination, "SYNEVELPlayerEventCall", a_EventCall, TError.ENoError);
		}

		/// <summary>
		/// Sets the properties on the players of the destination's users: each property's name is a TProperty,
		/// a whole number its integer value, else its string value.
		/// </summary>
		public bool SetProperties(IClassRoom a_pClassRoom, IItem a_pDestination, IPropertyBag a_pProperties)
		{
			bool result = true;
			foreach (KeyValuePair<string, object> property in ((PropertyBag)a_pProperties).Properties)
			{
				TProperty type = (TProperty)Enum.Parse(typeof(TProperty), property.Key);
				if (property.Value is int || property.Value is long)
					result &= m_Manager.Call(a_pClassRoom, a_pDestination, "SYNEVELPlayerSetPropertyInt", type, Convert.ToInt64(property.Value));
				else
					result &= m_Manager.Call(a_pClassRoom, a_pDestination, "SYNEVELPlayerSetPropertyString", type, property.Value.ToString());
			}
			return result;
		}
	}

	public partial class StateManager
	{
		private PlayerOperations m_PlayerOperations;

		/// <summary>The player operations (null without the multimedia client).</summary>
		public IPlayerOperations PlayerOperations
		{
			get
			{
				if (m_PlayerOperations == null && m_SYNEVEL != null)
					m_PlayerOperations = new PlayerOperations(this);
				return m_PlayerOperations;
			}
		}
	}
}
