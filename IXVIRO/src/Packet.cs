using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using IXVIRO.Objects;

namespace IXVIRO
{
	internal enum PacketKind
	{
		Hello,				// a client asks the administrator for the state
		AdministratorHello,	// the administrator (re)connected: the clients ask again
		Snapshot,			// the administrator's state, to one client
		Object,				// SendObject's object, straight to the users' machines
		Join,
		Leave,
		SetState,
		RemoveState,
		CreateSession,
		DeleteSession,
		AddUserToSession,
		RemoveUserFromSession
	}

	/// <summary>
	/// What state managers send each other over Roundabout. A change goes as a request to the
	/// administrator, which applies it and sends the same packet, no longer a request, to all.
	/// Items travel as references (name, session id, user id) and are looked up on arrival.
	/// </summary>
	[Serializable]
	internal class Packet
	{
		public PacketKind Kind;
		public bool Request;
		public User From;
		public string ClassRoom = "";
		public IItem Target;
		public ISession Session;
		public PropertyBag Bag;
		public object Object;

		public Packet(PacketKind a_Kind)
		{
			Kind = a_Kind;
		}

		internal static IItem Reference(IItem a_pItem)
		{
			if (a_pItem is IUser)
				return ((IUser)a_pItem).Simple;
			if (a_pItem is ISession)
				return new Session(((ISession)a_pItem).SessionId);
			if (a_pItem is IClassRoom)
				return new ClassRoom(((IClassRoom)a_pItem).Name);
			return a_pItem;
		}

		internal byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new BinaryFormatter().Serialize(stream, this);
				return stream.ToArray();
			}
		}

		internal static Packet FromBytes(byte[] a_Data)
		{
			using (MemoryStream stream = new MemoryStream(a_Data))
			{
				return (Packet)new BinaryFormatter().Deserialize(stream);
			}
		}
	}
}
