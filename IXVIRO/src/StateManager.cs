using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using EvbeVel;
using IXVIRO.Enums;
using IXVIRO.Events;
using IXVIRO.Objects;
using IXVIRO.OperationInterfaces;
using Roundabout;

namespace IXVIRO
{
	public interface IStateManager
	{
		IStateManagerEvents Events { get; }
		ICommonOperations CommonOperationsInterface { get; }
		void WhoAmI(ref IUser a_pUser);
		void Connect(UserType a_Type, string a_strHost, bool a_bReconnect);
		void Shutdown();
		IClassRoom GetClassRoomInterface(string a_strName);
	}

	/// <summary>
	/// The classroom's shared state: classrooms, their sessions and users, and the state lists of
	/// each, the same on every connected machine. The StudyServer's own state manager connects
	/// as the Administrator and holds the state; the others connect to it through Roundabout,
	/// get its copy, and send it their changes, which it applies and hands on to all. Every
	/// machine raises the hooked events for the changes it applies.
	/// </summary>
	public partial class StateManager : IStateManager
	{
		private const string ExtensionName = "IXVIRO";
		private static int s_iInstances;

		private SYNEVELUtilityInfoBag m_Topology;
		private StateManagerEvents m_Events = new StateManagerEvents();
		private CommonOperations m_CommonOperations;
		private AudioOperations m_AudioOperations;

		private ConnectivityClient m_Client;
		private ExtensionInterface m_Extension;
		private object m_Lock = new object();
		private User m_Me;
		private int m_iAdministrator;
		private string m_strHost;
		private bool m_bConnecting;
		private bool m_bConnected;
		private bool m_bSynchronized;
		private Dictionary<string, ClassRoom> m_ClassRooms = new Dictionary<string, ClassRoom>();
		/// <summary>The classrooms this user joined, with its properties there; joined again after each reconnect.</summary>
		private Dictionary<string, PropertyBag> m_Joins = new Dictionary<string, PropertyBag>();

		public StateManager()
		{
			m_CommonOperations = new CommonOperations(this);
			m_AudioOperations = new AudioOperations(this);
		}

		/// <summary>
		/// Takes the utilities this machine runs (the multimedia client's topology).
		/// </summary>
		public void Initialize(SYNEVELUtilityInfoBag a_Topology, bool a_bFlag)
		{
			m_Topology = a_Topology;
			if (a_Topology != null)
				CreateMultimediaClient(a_Topology);
		}

		public IStateManager Interface
		{
			get { return this; }
		}

		public ICommonOperations CommonOperations
		{
			get { return m_CommonOperations; }
		}

		public IAudioOperations AudioOperations
		{
			get { return m_AudioOperations; }
		}

		#region IStateManager

		public IStateManagerEvents Events
		{
			get { return m_Events; }
		}

		public ICommonOperations CommonOperationsInterface
		{
			get { return m_CommonOperations; }
		}

		public void WhoAmI(ref IUser a_pUser)
		{
			a_pUser = m_Me;
		}

		/// <summary>
		/// Connects to the StudyServer's Roundabout at a_strHost ("host" or "host:port"). Returns
		/// at once and does nothing while Roundabout's client is still connected or reconnecting;
		/// eventDisconnected is raised later, from Roundabout's event thread, never from here.
		/// </summary>
		public void Connect(UserType a_Type, string a_strHost, bool a_bReconnect)
		{
			lock (m_Lock)
			{
				if (m_Client == null)
				{
					m_Client = new ConnectivityClient();
					// Tells apart the clients of one machine and user (Roundabout's unique id is made from it).
					m_Client.UserCustomInfo = a_Type + "/" + Process.GetCurrentProcess().Id + "/" + Interlocked.Increment(ref s_iInstances);
					m_Extension = m_Client.GetExtensionInterface(ExtensionName);
					m_Extension.DataReceived += new ClientEvents.DataReceivedCallback(Extension_DataReceived);
					m_Extension.Connected += new ClientEvents.ConnectedCallback(Extension_Connected);
					m_Extension.ConnectionProblem += new ClientEvents.DisconnectedCallback(Extension_ConnectionProblem);
					m_Extension.Disconnected += new ClientEvents.DisconnectedCallback(Extension_Disconnected);
					m_Extension.ClientLeft += new ClientEvents.ClientChangedCallback(Extension_ClientLeft);
				}
				int colon = a_strHost.LastIndexOf(':');
				if (colon > 0)
				{
					m_Client.Port = Convert.ToInt32(a_strHost.Substring(colon + 1));
					a_strHost = a_strHost.Substring(0, colon);
				}
				if (m_bConnecting)
					return;
				m_bConnecting = true;
				m_strHost = a_strHost;
				m_Client.Connect(a_strHost);
				m_Me = new User(m_Client.Me.UniqueId, a_Type);
			}
		}

		/// <summary>
		/// Says goodbye to the server and drops the connection, without raising eventDisconnected.
		/// </summary>
		public void Shutdown()
		{
			ConnectivityClient client;
			lock (m_Lock)
			{
				client = m_Client;
				m_Client = null;
				m_bConnecting = false;
				m_bConnected = false;
				m_bSynchronized = false;
				if (client == null)
					return;
				m_Extension.DataReceived -= new ClientEvents.DataReceivedCallback(Extension_DataReceived);
				m_Extension.Connected -= new ClientEvents.ConnectedCallback(Extension_Connected);
				m_Extension.ConnectionProblem -= new ClientEvents.DisconnectedCallback(Extension_ConnectionProblem);
				m_Extension.Disconnected -= new ClientEvents.DisconnectedCallback(Extension_Disconnected);
				m_Extension.ClientLeft -= new ClientEvents.ClientChangedCallback(Extension_ClientLeft);
				m_Extension = null;
			}
			client.Dispose();
		}

		public IClassRoom GetClassRoomInterface(string a_strName)
		{
			lock (m_Lock)
			{
				ClassRoom room;
				m_ClassRooms.TryGetValue(a_strName, out room);
				return room;
			}
		}

		#endregion

		#region Operations (CommonOperations hands them here)

		private bool IsAdministrator
		{
			get { return m_Me != null && m_Me.Type == UserType.Administrator; }
		}

		/// <summary>
		/// Sends a change to the administrator, or, on the administrator, applies it and sends it to all.
		/// </summary>
		internal bool Request(PacketKind a_Kind, IClassRoom a_pClassRoom, IItem a_pTarget, ISession a_pSession, PropertyBag a_pBag)
		{
			if (a_pClassRoom == null)
				return false;
			Packet packet = new Packet(a_Kind);
			packet.Request = true;
			packet.ClassRoom = a_pClassRoom.Name;
			packet.Target = Packet.Reference(a_pTarget);
			packet.Session = (ISession)Packet.Reference(a_pSession);
			packet.Bag = a_pBag;
			List<ThreadStart> events = new List<ThreadStart>();
			lock (m_Lock)
			{
				packet.From = m_Me;
				if (IsAdministrator)
					Handle(packet, events);
				else if (m_bSynchronized)
					Send(m_iAdministrator, packet);
				else
					return false;
			}
			Raise(events);
			return true;
		}

		internal bool Join(string a_strClassRoom, PropertyBag a_pProperties)
		{
			lock (m_Lock)
				m_Joins[a_strClassRoom] = a_pProperties == null ? new PropertyBag() : a_pProperties;
			if (m_bSynchronized)
				SendJoin(a_strClassRoom);
			return true;
		}

		internal bool Leave(IClassRoom a_pClassRoom)
		{
			lock (m_Lock)
				m_Joins.Remove(a_pClassRoom.Name);
			return Request(PacketKind.Leave, a_pClassRoom, m_Me, null, null);
		}

		private void SendJoin(string a_strClassRoom)
		{
			PropertyBag properties;
			lock (m_Lock)
			{
				if (!m_Joins.TryGetValue(a_strClassRoom, out properties))
					return;
			}
			Request(PacketKind.Join, new ClassRoom(a_strClassRoom), m_Me, null, properties);
		}

		/// <summary>
		/// Sends an object straight to the machines of the destination's users (a user, or the
		/// users of a session or classroom), leaving out this user if asked.
		/// </summary>
		internal bool SendObject(IClassRoom a_pClassRoom, IItem a_pDestination, object a_pObject, bool a_bRemoveMe)
		{
			lock (m_Lock)
			{
				ClassRoom room;
				if (a_pClassRoom == null || !m_ClassRooms.TryGetValue(a_pClassRoom.Name, out room))
					return false;
				UserList users = room.Users;
				if (a_pDestination is IUser)
				{
					users = new UserList();
					users.Add((User)((IUser)a_pDestination).Simple);
				}
				else if (a_pDestination is ISession)
				{
					Session session = room.FindSession((ISession)a_pDestination);
					users = session != null ? session.Users : new UserList();
				}
				List<int> to = new List<int>();
				foreach (User user in users)
				{
					if (!(a_bRemoveMe && user.Equals(m_Me)) && !to.Contains(user.Id))
						to.Add(user.Id);
				}
				if (to.Count == 0)
					return false;
				Packet packet = new Packet(PacketKind.Object);
				packet.From = m_Me;
				packet.ClassRoom = room.Name;
				packet.Target = Packet.Reference(a_pDestination);
				packet.Session = packet.Target as ISession;
				packet.Object = a_pObject;
				Send(to, packet);
			}
			return true;
		}

		#endregion

		#region Roundabout

		private void Send(int a_iTo, Packet a_Packet)
		{
			List<int> to = new List<int>();
			to.Add(a_iTo);
			Send(to, a_Packet);
		}

		private void Send(List<int> a_To, Packet a_Packet)
		{
			if (m_Extension == null)
				return;
			byte[] data = a_Packet.ToBytes();
			m_Extension.SendData(a_To, data, data.Length);
		}

		private void Extension_Connected(bool a_bReconnected)
		{
			lock (m_Lock)
			{
				m_bConnected = true;
				m_bSynchronized = false;
				if (IsAdministrator)
				{
					m_iAdministrator = m_Me.Id;
					m_bSynchronized = true;
					Send(Common.SENDDATA_ALL, new Packet(PacketKind.AdministratorHello) { From = m_Me });
				}
				else
				{
					Send(Common.SENDDATA_ALL, new Packet(PacketKind.Hello) { From = m_Me });
				}
			}
		}

		/// <summary>
		/// The connection dropped; Roundabout's client is reconnecting. The state is out of date
		/// until then: IXVIRO is disconnected.
		/// </summary>
		private void Extension_ConnectionProblem()
		{
			bool wasConnected;
			lock (m_Lock)
			{
				wasConnected = m_bConnected;
				m_bConnected = false;
				m_bSynchronized = false;
			}
			if (wasConnected)
				m_Events.RaiseDisconnected();
		}

		/// <summary>The server said goodbye, or Roundabout's client gave up reconnecting.</summary>
		private void Extension_Disconnected()
		{
			lock (m_Lock)
			{
				m_bConnected = false;
				m_bConnecting = false;
				m_bSynchronized = false;
			}
			m_Events.RaiseDisconnected();
		}

		/// <summary>On the administrator: a machine left, so its users leave their classrooms.</summary>
		private void Extension_ClientLeft(IClient a_Client)
		{
			List<ThreadStart> events = new List<ThreadStart>();
			lock (m_Lock)
			{
				if (!IsAdministrator || a_Client == null)
					return;
				foreach (ClassRoom room in new List<ClassRoom>(m_ClassRooms.Values))
				{
					foreach (User user in room.Users.FindAll(delegate(User u) { return u.Id == a_Client.UniqueId; }))
					{
						Packet packet = new Packet(PacketKind.Leave);
						packet.From = user;
						packet.ClassRoom = room.Name;
						packet.Target = user.Simple;
						Handle(packet, events);
					}
				}
			}
			Raise(events);
		}

		private void Extension_DataReceived(IClient a_From, byte[] a_Data)
		{
			Packet packet = Packet.FromBytes(a_Data);
			List<ThreadStart> events = new List<ThreadStart>();
			List<string> joins = null;
			lock (m_Lock)
			{
				switch (packet.Kind)
				{
					case PacketKind.Hello:
						if (IsAdministrator)
						{
							Packet snapshot = new Packet(PacketKind.Snapshot);
							snapshot.From = m_Me;
							snapshot.Object = m_ClassRooms;
							Send(packet.From.Id, snapshot);
						}
						break;
					case PacketKind.AdministratorHello:
						if (!IsAdministrator && packet.From != null)
						{
							m_bSynchronized = false;
							Send(packet.From.Id, new Packet(PacketKind.Hello) { From = m_Me });
						}
						break;
					case PacketKind.Snapshot:
						if (!IsAdministrator)
						{
							Synchronize((Dictionary<string, ClassRoom>)packet.Object);
							m_iAdministrator = packet.From.Id;
							m_bSynchronized = true;
							joins = new List<string>(m_Joins.Keys);
						}
						break;
					case PacketKind.Object:
						ObjectReceived(packet, events);
						break;
					default:
						if (packet.Request && IsAdministrator)
							Handle(packet, events);
						else if (!packet.Request && !IsAdministrator && m_bSynchronized)
							Apply(packet, events);
						break;
				}
			}
			if (joins != null)
			{
				foreach (string join in joins)
					SendJoin(join);
			}
			Raise(events);
		}

		#endregion

		#region The state

		/// <summary>The administrator applies a change and, if it applied, sends it to all.</summary>
		private void Handle(Packet a_Packet, List<ThreadStart> a_Events)
		{
			if (Apply(a_Packet, a_Events))
			{
				a_Packet.Request = false;
				Send(Common.SENDDATA_ALL, a_Packet);
			}
		}

		/// <summary>Takes the administrator's state, keeping the classroom objects the callers hold.</summary>
		private void Synchronize(Dictionary<string, ClassRoom> a_ClassRooms)
		{
			foreach (string name in new List<string>(m_ClassRooms.Keys))
			{
				if (!a_ClassRooms.ContainsKey(name))
					m_ClassRooms.Remove(name);
			}
			foreach (KeyValuePair<string, ClassRoom> room in a_ClassRooms)
			{
				ClassRoom mine;
				if (m_ClassRooms.TryGetValue(room.Key, out mine))
					mine.CopyFrom(room.Value);
				else
					m_ClassRooms.Add(room.Key, room.Value);
			}
		}

		private void ObjectReceived(Packet a_Packet, List<ThreadStart> a_Events)
		{
			ClassRoom room;
			m_ClassRooms.TryGetValue(a_Packet.ClassRoom, out room);
			IClassRoom classRoom = room != null ? room : new ClassRoom(a_Packet.ClassRoom);
			IUser from = (room != null ? room.Users.GetUserInterface(a_Packet.From) : null) ?? a_Packet.From;
			ISession session = (room != null ? room.FindSession(a_Packet.Session) : null) ?? a_Packet.Session;
			IItem target = session != null ? session : (IItem)classRoom;
			a_Events.Add(delegate { if (!UtilityObjectReceived(classRoom, target, from, a_Packet.Object)) m_CommonOperations.CommonEvents.RaiseObjectReceived(from, classRoom, session, a_Packet.Object); });
		}

		/// <summary>
		/// Applies a change to this machine's state and queues the events it raises here.
		/// Returns false if it doesn't apply (an unknown classroom, session or user).
		/// </summary>
		private bool Apply(Packet a_Packet, List<ThreadStart> a_Events)
		{
			ClassRoom room;
			m_ClassRooms.TryGetValue(a_Packet.ClassRoom, out room);
			if (a_Packet.Kind == PacketKind.Join)
			{
				if (room == null)
					m_ClassRooms.Add(a_Packet.ClassRoom, room = new ClassRoom(a_Packet.ClassRoom));
				if (room.Users.GetUserInterface(a_Packet.From) == null)
					room.Users.Add(new User(a_Packet.From.Id, a_Packet.From.Type));
			}
			if (room == null)
				return false;
			User creator = (User)room.Users.GetUserInterface(a_Packet.From) ?? a_Packet.From;
			User user = a_Packet.Target is IUser ? (User)room.Users.GetUserInterface((IUser)a_Packet.Target) : null;
			Session session = room.FindSession(a_Packet.Session);
			switch (a_Packet.Kind)
			{
				case PacketKind.CreateSession:
					if (session != null)
						return false;
					room.Sessions.Add(session = new Session(a_Packet.Session.SessionId));
					a_Events.Add(delegate { m_Events.RaiseClassRoomSessionChanged(room, session, StateOperation.Add); });
					return true;
				case PacketKind.DeleteSession:
					if (session == null)
						return false;
					room.Sessions.Remove(session);
					a_Events.Add(delegate { m_Events.RaiseClassRoomSessionChanged(room, session, StateOperation.Remove); });
					return true;
				case PacketKind.AddUserToSession:
					if (session == null || user == null || session.Users.Contains(user))
						return false;
					session.Users.Add(user);
					a_Events.Add(delegate { m_Events.RaiseSessionUserChanged(room, session, user, StateOperation.Add); });
					return true;
				case PacketKind.RemoveUserFromSession:
					if (session == null || user == null || !session.Users.Remove(user))
						return false;
					a_Events.Add(delegate { m_Events.RaiseSessionUserChanged(room, session, user, StateOperation.Remove); });
					return true;
				case PacketKind.Leave:
					if (user == null)
						return false;
					foreach (Session left in room.Sessions)
					{
						if (left.Users.Remove(user))
							a_Events.Add(delegate { m_Events.RaiseSessionUserChanged(room, left, user, StateOperation.Remove); });
					}
					room.Users.Remove(user);
					return true;
				default:
					return ChangeState(room, a_Packet, user, creator, a_Events);
			}
		}

		/// <summary>
		/// Sets or removes states on a user, or on a session or classroom: with Inherit on each
		/// of its users instead (and with SessionsInherit on each of a classroom's sessions too).
		/// </summary>
		private bool ChangeState(ClassRoom a_Room, Packet a_Packet, User a_User, User a_Creator, List<ThreadStart> a_Events)
		{
			bool add = a_Packet.Kind != PacketKind.RemoveState;
			PropertyBag bag = a_Packet.Bag;
			if (a_Packet.Target is IUser)
			{
				if (a_User == null)
					return false;
				Change(a_Room, a_User, null, a_User.States, bag, add, a_Creator, a_Events);
				return true;
			}
			Session session = a_Room.FindSession(a_Packet.Target as ISession);
			if (a_Packet.Target is ISession && session == null)
				return false;
			if (!bag.Inherit)
			{
				Change(a_Room, null, session, session != null ? session.States : a_Room.States, bag, add, a_Creator, a_Events);
				return true;
			}
			foreach (User user in session != null ? session.Users : a_Room.Users)
				Change(a_Room, user, null, user.States, bag, add, a_Creator, a_Events);
			if (session == null && bag.SessionsInherit)
			{
				foreach (Session each in a_Room.Sessions)
					Change(a_Room, null, each, each.States, bag, add, a_Creator, a_Events);
			}
			return true;
		}

		/// <summary>
		/// Changes one state list. A change is raised on every machine if it is visible to all,
		/// else only on the machine of the user that holds it (or of a user of the session).
		/// </summary>
		private void Change(ClassRoom a_Room, User a_User, Session a_Session, StateList a_States, PropertyBag a_Bag, bool a_bAdd, User a_Creator, List<ThreadStart> a_Events)
		{
			StateOperation operation = a_bAdd ? StateOperation.Add : StateOperation.Remove;
			foreach (KeyValuePair<string, object> property in a_Bag.Properties)
			{
				List<StateList> changed = a_bAdd ? new List<StateList>(new StateList[] { a_States.Set(property.Key, property.Value, a_Creator, a_Bag.VisibleToAll) }) : a_States.Remove(property.Key);
				foreach (StateList state in changed)
				{
					if (a_User != null && (state.VisibleToAll || a_User.Equals(m_Me)))
						a_Events.Add(delegate { m_Events.RaiseUserProperty(a_Room, a_User, state, state.Name, operation); });
					else if (a_Session != null && (state.VisibleToAll || a_Session.Users.Contains(m_Me)))
						a_Events.Add(delegate { m_Events.RaiseSessionProperty(a_Room, a_Session, state, state.Name, operation); });
				}
			}
		}

		private static void Raise(List<ThreadStart> a_Events)
		{
			foreach (ThreadStart raise in a_Events)
				raise();
		}

		#endregion
	}
}
