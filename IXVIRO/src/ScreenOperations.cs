using System.Collections.Generic;
using EvbeVel;
using IXVIRO.Enums;
using IXVIRO.Events;
using IXVIRO.Objects;
using IXVIRO.OperationInterfaces;
using SYNEVEL;

namespace IXVIRO
{
	/// <summary>
	/// The screen operations: 003's screen transfer started on the source's machine (sender) and on the
	/// destination's machines (views), its thumbnails and snapshots.
	/// </summary>
	internal class ScreenOperations : IScreenOperations
	{
		private StateManager m_Manager;
		// The address each source sends to, for its stop.
		private Dictionary<IItem, string> m_Connections = new Dictionary<IItem, string>();

		internal ScreenOperations(StateManager a_Manager)
		{
			m_Manager = a_Manager;
		}

		// No part reads the screen events; 003 raises them (m_eThumbnailReceived, m_eSnapsReceived, ...).
		public IScreenEvents Events
		{
			get { return null; }
		}

		/// <summary>003's properties of a screen transfer's end: the caller's, and whether it is the sender.</summary>
		private static SYNEVELPropertyBag Bag(IPropertyBag a_pProperties, bool a_bIsServer)
		{
			SYNEVELPropertyBag bag = new SYNEVELPropertyBag();
			if (a_pProperties != null)
			{
				foreach (KeyValuePair<string, object> property in ((PropertyBag)a_pProperties).Properties)
					bag.CCMAdd(property.Key, new SYNEVELPropertyValue(etPropValueType.ptString, property.Value == null ? null : property.Value.ToString()));
			}
			bag.CCMAdd(EvbeVelDefs.SYNEVEL_SCREEN_IS_SERVER, new SYNEVELPropertyValue(etPropValueType.ptBoolean, a_bIsServer.ToString()));
			return bag;
		}

		private static string Get(SYNEVELPropertyBag a_Bag, string a_strName)
		{
			SYNEVELProperty property = new SYNEVELProperty();
			return a_Bag.CCMGetProperty(a_strName, ref property) == Defs.err_success ? property.m_Value.m_strValue : null;
		}

		/// <summary>
		/// The source sends to its ConnectionIP; the destination's machines receive it there from the SenderIP
		/// (this machine's address when the source is this user).
		/// </summary>
		public bool StartScreenTransfer(IClassRoom a_pClassRoom, IItem a_pSource, IItem a_pDestination, IPropertyBag a_pSourceProperties, IPropertyBag a_pDestinationProperties)
		{
			SYNEVELPropertyBag source = Bag(a_pSourceProperties, true);
			SYNEVELPropertyBag destination = Bag(a_pDestinationProperties, false);
			if (Get(destination, EvbeVelDefs.SYNEVEL_SCREEN_SENDER_IP) == null && a_pSource.Equals(m_Manager.Me))
				destination.CCMAdd(EvbeVelDefs.SYNEVEL_SCREEN_SENDER_IP, new SYNEVELPropertyValue(etPropValueType.ptString, m_Manager.Address));
			lock (m_Connections)
				m_Connections[a_pSource] = Get(source, EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_IP);
			return m_Manager.Call(a_pClassRoom, a_pSource, "StartScreenTransfer", source)
				&& m_Manager.Call(a_pClassRoom, a_pDestination, "StartScreenTransfer", destination);
		}

		public bool StopScreenTransfer(IClassRoom a_pClassRoom, IItem a_pSource, IItem a_pDestination)
		{
			SYNEVELPropertyBag source = Bag(null, true);
			string connection;
			lock (m_Connections)
			{
				if (m_Connections.TryGetValue(a_pSource, out connection) && connection != null)
					source.CCMAdd(EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_IP, new SYNEVELPropertyValue(etPropValueType.ptString, connection));
				m_Connections.Remove(a_pSource);
			}
			bool stopped = m_Manager.Call(a_pClassRoom, a_pDestination, "StopScreenTransfer", Bag(null, false));
			return m_Manager.Call(a_pClassRoom, a_pSource, "StopScreenTransfer", source) && stopped;
		}

		/// <summary>The source's machines send thumbnails of their screens to the destination.</summary>
		public bool StartThumbnailTransfer(IClassRoom a_pClassRoom, IItem a_pSource, IItem a_pDestination)
		{
			return m_Manager.Call(a_pClassRoom, a_pSource, "StartThumbnailSend", a_pClassRoom, a_pDestination);
		}

		public bool StopThumbnailTransfer(IClassRoom a_pClassRoom, IItem a_pSource, IItem a_pDestination)
		{
			return m_Manager.Call(a_pClassRoom, a_pSource, "StopThumbnailSend");
		}

		/// <summary>Asks a_pFrom's machine for a snapshot of its screen; it arrives in 003's m_eSnapsReceived.</summary>
		public bool GetSnapshot(IClassRoom a_pClassRoom, IItem a_pFrom, uint a_iWidth, uint a_iHeight)
		{
			return m_Manager.MultimediaClient.GetSingleSnapshot(a_pClassRoom, a_pFrom, a_iWidth, a_iHeight) == Defs.err_success;
		}

		// No part calls the operations below.
		public bool SetGlobalProperties(IPropertyBag a_pProperties) { return false; }
		public bool ChangeScreenTransferSource(IClassRoom a_pClassRoom, IItem a_pOldSource, IItem a_pNewSource, IItem a_pDestination, IPropertyBag a_pSourceProperties, IPropertyBag a_pDestinationProperties) { return false; }
		public void SetProperties(IPropertyBag a_pProperties) { }
		public void SetThumbnailProperties(IClassRoom a_pClassroom, IItem a_pSource, IItem a_pDestination, IPropertyBag a_pProperties, UtilPropertySetType a_SetType) { }
	}

	public partial class StateManager
	{
		private ScreenOperations m_ScreenOperations;

		/// <summary>The screen operations, or null if there is no multimedia client.</summary>
		public IScreenOperations ScreenOperations
		{
			get
			{
				if (m_ScreenOperations == null && m_SYNEVEL != null)
					m_ScreenOperations = new ScreenOperations(this);
				return m_ScreenOperations;
			}
		}
	}
}
