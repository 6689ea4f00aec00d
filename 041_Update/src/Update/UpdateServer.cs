/*
 * Answers version queries from connected clients. The constructor reads the update folder and file
 * name from the local-machine registry. When a packet with a version string arrives, it is
 * compared with the entry assembly's version. If the running assembly is newer, the folder and
 * file name go back to the sender only. Any registry failure leaves both values null, so every
 * query is then ignored.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using Roundabout;
using static Roundabout.ClientEvents;
using Logger;
using UpdateProtocol;

namespace Update
{
	/// <summary>
	/// ServerUpdate
	/// </summary>
	public class UpdateServer: IDisposable
	{
		private ExtensionInterface		mExtInterface = null;
		private const string			cRegSVNETSubKey = "SOFTWARE\\Pridelio\\Shared Components\\Update";
		private const string			cUpdateFile = "UpdateFile";
		private const string			cUpdatePath = "UpdatePath";
		private string					mUpdatePath = null;
		private string					mUpdateFile = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="extInterface">Pointer to ExtentionInterface the module uses</param>
		public UpdateServer(ExtensionInterface extInterface)
		{
			mExtInterface = extInterface;
			mExtInterface.DataReceived += new DataReceivedCallback(OnDataReceived);
			RegistryKey key = null;
			try 
			{
				// The key is opened read-only. If the key is absent, the GetValue calls fail
				// inside the empty catch, so the server runs with no update configured.
				key = Registry.LocalMachine.OpenSubKey(cRegSVNETSubKey, false);
				mUpdatePath = (string)key.GetValue(cUpdatePath, null);
				mUpdateFile = (string)key.GetValue(cUpdateFile, null);
			}
			catch 
			{
			}
			finally 
			{
				if(key != null) 
					key.Close();
			}
		}
		#region IDisposable Members
		/// <summary>
		/// Implementation of IDisposable
		/// </summary>
		public void Dispose()
		{
			if (mExtInterface != null) 
			{
				mExtInterface.Release();
				mExtInterface = null;
			}
		}
    #endregion

		private void OnDataReceived(IClient aFrom, byte[] aData)
		{
			RawPacket packet = new RawPacket(aData);
			RawPacket.Property serverVersion = packet.GetType((int)PacketField.QueryUpdate);
			if (serverVersion == null)
				return;
			if (serverVersion.ValueString == null)
				return;
			if (serverVersion.ValueString == "")
				return;
			// A missing or empty registry value disables replies. Queries are dropped silently,
			// with no answer sent to the client.
			if ((mUpdatePath == null) || (mUpdateFile == null) || (mUpdatePath == "") || (mUpdateFile == ""))
				return;
			if (!IsVersionUpdateNeeded(serverVersion.ValueString))
				return;
			RawPacket p = new RawPacket();
			p.Add(new RawPacket.Property((int)PacketField.UpdatePath, mUpdatePath));
			p.Add(new RawPacket.Property((int)PacketField.UpdateFile, mUpdateFile));
			// The reply is addressed to the querying client's UniqueId, not broadcast to all
			// clients.
			mExtInterface.SendData(aFrom.UniqueId, p.Data, (int)p.DataLen);
		}
    private bool IsVersionUpdateNeeded(string version)
    {
      Assembly asm = Assembly.GetEntryAssembly();
      AssemblyName assemblyName = new AssemblyName(asm.FullName);
      Version clientVersion;
      try
      {
        clientVersion = new Version(version);
      }
      catch
      {
        return false;
      }
      LoggerClient.Log.LogInformation("Update", "IsVersionUpdateNeeded: assemblyName.Version = " + assemblyName.Version);
      LoggerClient.Log.LogInformation("Update", "IsVersionUpdateNeeded: clientVersion = " + clientVersion);

      if (assemblyName.Version <= clientVersion) 
      {
        LoggerClient.Log.LogInformation("Update", "IsVersionUpdateNeeded: update is NOT needed.");
        return false;
      }
      LoggerClient.Log.LogInformation("Update", "IsVersionUpdateNeeded: update is needed.");
      return true;
    }
	}
}
