using System;
using System.Collections;

namespace Pridelio.ExternalApplicationUtil
{
	/// <summary>
	/// The socket side of an external util connection: the client in the application, the server in SYNEVEL
	/// </summary>
	public interface IExtUtilSocketInterface
	{
		void Start();
		void Stop();
		void Stop(int utilType);
		bool Send(byte[] data, int length, int type);
		bool IsStarted();
	}

	/// <summary>
	/// The connection that owns a socket handler
	/// </summary>
	public interface IExternalUtilSocketOwnerInterface
	{
		void ConnectionStatusChanged(ExtUtilConnectionCommons.ConnectionState conState);
		void ReceiveData(DynamicByteQueue dataQueue, ref int utilId);
	}

	/// <summary>
	/// The commands of an external util connection
	/// </summary>
	public interface IExternalApplicationUtilInterface
	{
		void Start(int utilId, Object aClassroom, Object aSession);
		void Stop(int utilId, Object aClassroom, Object aSession);
		void Properties(int utilId, Object aClassroom, Object aSession, Hashtable aProperties);
		void PassData(byte[] data, Object aClassroom, Object aSession);
		void PassData(byte[] data, int aSendToUtilType, Object aClassroom, Object aSession);
	}
}
