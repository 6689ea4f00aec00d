using System;
using System.Collections.Generic;
using EvbeVel;
using IXVIRO.Events;
using IXVIRO.Objects;
using IXVIRO.OperationInterfaces;
using SYNEVEL;

namespace IXVIRO
{
	/// <summary>
	/// The whiteboard operations: 003's whiteboards, one for each classroom and destination (its session),
	/// start and stop on the destination's machines; this machine joins and leaves one.
	/// </summary>
	internal class WhiteboardOperations : IWhiteboardOperations
	{
		private StateManager m_Manager;

		internal WhiteboardOperations(StateManager a_Manager)
		{
			m_Manager = a_Manager;
		}

		// No part reads the whiteboard events; 003 raises m_eWhiteboardClosed.
		public IWhiteboardEvents Events
		{
			get { return null; }
		}

		public void Start(IClassRoom a_pClassRoom, IItem a_pDestination)
		{
			m_Manager.Call(a_pClassRoom, a_pDestination, "WhiteboardStart", a_pClassRoom, a_pDestination);
		}

		public void Stop(IClassRoom a_pClassRoom, IItem a_pDestination)
		{
			m_Manager.Call(a_pClassRoom, a_pDestination, "WhiteboardStop", a_pClassRoom, a_pDestination);
		}

		/// <summary>Opens the whiteboard of the destination on this machine; it asks the others for the whole board.</summary>
		public void Join(IClassRoom a_pClassRoom, IItem a_pDestination)
		{
			m_Manager.MultimediaClient.WhiteboardStart(a_pClassRoom, a_pDestination);
		}

		public void Leave(IClassRoom a_pClassRoom, IItem a_pDestination)
		{
			m_Manager.MultimediaClient.WhiteboardStop(a_pClassRoom, a_pDestination);
		}

		/// <summary>Sets the properties named as EvbeVelDefs.WhiteboardProperty on the destination's whiteboards.</summary>
		public void SetProperty(IClassRoom a_pClassRoom, IItem a_pDestination, IPropertyBag a_pProperties)
		{
			foreach (KeyValuePair<string, object> property in ((PropertyBag)a_pProperties).Properties)
				m_Manager.Call(a_pClassRoom, a_pDestination, "WhiteboardSetProperty", a_pClassRoom, a_pDestination,
					(int)Enum.Parse(typeof(EvbeVelDefs.WhiteboardProperty), property.Key), property.Value);
		}
	}

	/// <summary>
	/// The marker operations: 003's marker opens and closes over the desktop of the destination's machines.
	/// </summary>
	internal class MarkerOperations : IMarkerOperations
	{
		private StateManager m_Manager;

		internal MarkerOperations(StateManager a_Manager)
		{
			m_Manager = a_Manager;
		}

		// No part reads the marker events; 003 raises m_eMarkerClosed.
		public IMarkerEvents Events
		{
			get { return null; }
		}

		/// <summary>The marker's user as 003 addresses it.</summary>
		private static SYNEVELClientAddress Address(IClassRoom a_pClassRoom, IUser a_pUser)
		{
			return new SYNEVELClientAddress(a_pClassRoom.Name, ((User)a_pUser.Simple).Id);
		}

		public bool StartMarker(IClassRoom a_pClassRoom, IUser a_pUser, IItem a_pDestination)
		{
			return m_Manager.Call(a_pClassRoom, a_pDestination, "ActivateMarker", Address(a_pClassRoom, a_pUser));
		}

		public bool EndMarker(IClassRoom a_pClassRoom, IUser a_pUser, IItem a_pDestination)
		{
			return m_Manager.Call(a_pClassRoom, a_pDestination, "InactivateMarker", Address(a_pClassRoom, a_pUser));
		}

		/// <summary>Sets the properties named as EvbeVelDefs.MarkerProperty on the destination's markers.</summary>
		public void SetProperty(IClassRoom a_pClassRoom, IUser a_pUser, IItem a_pDestination, IPropertyBag a_pProperties)
		{
			foreach (KeyValuePair<string, object> property in ((PropertyBag)a_pProperties).Properties)
				m_Manager.Call(a_pClassRoom, a_pDestination, "MarkerSetProperty", a_pClassRoom,
					(int)Enum.Parse(typeof(EvbeVelDefs.MarkerProperty), property.Key), property.Value);
		}
	}

	public partial class StateManager
	{
		private WhiteboardOperations m_WhiteboardOperations;
		private MarkerOperations m_MarkerOperations;

		public IWhiteboardOperations WhiteboardOperations
		{
			get
			{
				if (m_WhiteboardOperations == null && m_SYNEVEL != null)
					m_WhiteboardOperations = new WhiteboardOperations(this);
				return m_WhiteboardOperations;
			}
		}

		public IMarkerOperations MarkerOperations
		{
			get
			{
				if (m_MarkerOperations == null && m_SYNEVEL != null)
					m_MarkerOperations = new MarkerOperations(this);
				return m_MarkerOperations;
			}
		}
	}
}
