using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using EvbeVel;
using IXVIRO.Objects;
using IXVIRO.OperationInterfaces;
using SYNEVEL;

namespace IXVIRO
{
	/// <summary>A utility's data (003's SendData), on its way to the same utility on other machines.</summary>
	[Serializable]
	internal class UtilityData
	{
		public string PacketClass;
		public object Data;
	}

	/// <summary>An operation meant for other machines: each makes the call on its own multimedia client.</summary>
	[Serializable]
	internal class UtilityCall
	{
		public string Method;
		public object[] Args;
	}

	/// <summary>
	/// The multimedia client (003) behind the state manager: created with the utilities of the topology,
	/// its utilities' data and the operations meant for other machines travel as objects to the users' machines.
	/// </summary>
	public partial class StateManager
	{
		private SYNEVELMultimediaClient m_SYNEVEL;
		private FileOperations m_FileOperations;
		private WorkstationOperations m_WorkstationOperations;

		/// <summary>The multimedia client of this machine, or null if its topology names no utility.</summary>
		public SYNEVELMultimediaClient MultimediaClient
		{
			get { return m_SYNEVEL; }
		}

		public IFileOperations FileOperations
		{
			get { return m_FileOperations; }
		}

		public IWorkstationOperations WorkstationOperations
		{
			get { return m_WorkstationOperations; }
		}

		internal IUser Me
		{
			get { return m_Me; }
		}

		/// <summary>This machine's address towards the server (a UDP socket's connect sends nothing).</summary>
		internal string Address
		{
			get
			{
				using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
				{
					socket.Connect(m_strHost, m_Client.Port);
					return ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
				}
			}
		}

		private void CreateMultimediaClient(SYNEVELUtilityInfoBag a_Topology)
		{
			foreach (SYNEVELUtilityInfo info in a_Topology.m_ListOfUtilInfos)
			{
				if ((int)info.m_Id != (int)Utility.Study && m_SYNEVEL == null)
				{
					m_SYNEVEL = new SYNEVELMultimediaClient();
					m_SYNEVEL.m_eSendObject += new SYNEVELOnSendObject(SendUtilityData);
					m_SYNEVEL.EnumUtility(a_Topology);
					m_FileOperations = new FileOperations(this);
					m_WorkstationOperations = new WorkstationOperations(this);
				}
			}
		}

		private int SendUtilityData(object a_pClassRoom, object a_pTo, object a_pData, string a_strPacketClass)
		{
			UtilityData data = new UtilityData();
			data.PacketClass = a_strPacketClass;
			data.Data = a_pData;
			return SendObject((IClassRoom)a_pClassRoom, (IItem)a_pTo, data, true) ? Defs.err_success : 1;
		}

		/// <summary>Makes a client's call on this machine if the destination is this user, else on the destination's machines.</summary>
		internal bool Call(IClassRoom a_pClassRoom, IItem a_pDestination, string a_strMethod, params object[] a_Args)
		{
			if (m_SYNEVEL == null)
				return false;
			if (a_pDestination is IUser && a_pDestination.Equals(m_Me))
				return Invoke(a_strMethod, a_Args);
			UtilityCall call = new UtilityCall();
			call.Method = a_strMethod;
			call.Args = a_Args;
			return SendObject(a_pClassRoom, a_pDestination, call, true);
		}

		private bool Invoke(string a_strMethod, object[] a_Args)
		{
			Type[] types = Array.ConvertAll(a_Args, a => a.GetType());
			// 003's player calls hand their result back through their last argument (a ref).
			MethodInfo method = typeof(SYNEVELMultimediaClient).GetMethod(a_strMethod, types);
			if (method == null)
			{
				types[types.Length - 1] = types[types.Length - 1].MakeByRefType();
				method = typeof(SYNEVELMultimediaClient).GetMethod(a_strMethod, types);
			}
			object result = method.Invoke(m_SYNEVEL, a_Args);
			return !(result is int) || (int)result == Defs.err_success;
		}

		/// <summary>
		/// Hands a utility's object to the multimedia client, with the session or classroom it came in; false if it is none.
		/// </summary>
		private bool UtilityObjectReceived(IClassRoom a_pClassRoom, IItem a_pTarget, IUser a_pFrom, object a_pObject)
		{
			UtilityData data = a_pObject as UtilityData;
			UtilityCall call = a_pObject as UtilityCall;
			if (m_SYNEVEL == null || (data == null && call == null))
				return false;
			if (data != null)
				m_SYNEVEL.OnDataReceived(a_pClassRoom, a_pTarget, a_pFrom, data.Data, data.PacketClass);
			else
			{
				// The items travel as references: the calls get this machine's own.
				for (int i = 0; i < call.Args.Length; i++)
				{
					if (call.Args[i] is IClassRoom)
						call.Args[i] = a_pClassRoom;
					else if (call.Args[i] is IItem && call.Args[i].Equals(a_pTarget))
						call.Args[i] = a_pTarget;
				}
				Invoke(call.Method, call.Args);
			}
			return true;
		}
	}
}
