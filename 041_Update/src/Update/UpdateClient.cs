using System;
using System.IO;
using System.Threading;
using Roundabout;
using static Roundabout.ClientEvents;
using UpdateProtocol;

namespace Update
{
	/// <summary>
	/// For updating files in client.
	/// </summary>
	public class UpdateClient: IDisposable
	{
		#region Update events
		/// <summary>
		/// Update Receive start signature
		/// </summary>
		/// <param name="SrcUpdateFile">Full path to source file</param>
		/// <param name="DestUpdateFile">full path to file to be updated</param>
		public delegate void UpdateReceiveStart(string SrcUpdateFile, string DestUpdateFile);
		/// <summary>
		/// UpdateReceiveError signature
		/// </summary>
		/// <param name="SrcUpdateFile">Full path to source file</param>
		/// <param name="DestUpdateFile">full path to file to be updated</param>
		/// <param name="error">The error messsage</param>
		public delegate void UpdateReceiveError(string SrcUpdateFile, string DestUpdateFile, string error);
		/// <summary>
		/// UpdateReceiveFinished signature
		/// </summary>
		/// <param name="SrcUpdateFile">Full path to source file</param>
		/// <param name="DestUpdateFile">full path to file to be updated</param>
		public delegate void UpdateReceiveFinished(string SrcUpdateFile, string DestUpdateFile);
		#endregion

		/// <summary>
		/// Update receive start event
		/// </summary>
		public event UpdateReceiveStart eUpdateReceiveStarted;
		/// <summary>
		/// Update receive finished event
		/// </summary>
		public event UpdateReceiveFinished eUpdateReceiveFinished;
		/// <summary>
		/// Update receive error event
		/// </summary>
		public event UpdateReceiveError eUpdateReceiveError;

		private ExtensionInterface		mExtInterface = null;
		private string					mVersion = null;
		private string					mUpdateFile = null;
		private string					mLocalUpdateFile = null;
		private string					mCopyLocation = null;
		private Thread					mThread = null;
		private delegate void			FileCopyHandler(string source, string destination);

		/// <param name="extInterface">Pointer to the extension interface the module uses, can not be null</param>
		/// <param name="aVersion">String representation of version we want to update to ("0.1.7.0"), can not be null</param>
		/// <param name="copyLocation">Directory where we want the update file to be copied to, will not throw an exeption if invalid directory, but will report an error through eUpdateReceiveError. can not be null</param>
		public UpdateClient(ExtensionInterface extInterface, string aVersion, string copyLocation)
		{
			if (aVersion == null)
				throw new InvalidOperationException("Version needed for update functionality");

			if (copyLocation == null)
				throw new InvalidOperationException("Need a copy location for the update");
			mVersion = aVersion;
			mCopyLocation = copyLocation;
			if (!mCopyLocation.EndsWith(Path.DirectorySeparatorChar.ToString()))
				mCopyLocation += Path.DirectorySeparatorChar;
			mExtInterface = extInterface;
			mExtInterface.DataReceived += new DataReceivedCallback(OnDataReceived);
		}

		~UpdateClient()
		{
			if (mThread != null) 
				mThread.Abort();
			mThread = null;
    }

		public void Dispose()
		{
			if (mExtInterface != null) 
			{
				mExtInterface.Release();
				mExtInterface = null;
			}
			if (mThread != null) 
				mThread.Abort();
			mThread = null;
		}
    
		private void OnDataReceived(IClient aFrom, byte[] aData)
		{
			RawPacket packet = new RawPacket(aData);
			RawPacket.Property srcUpdateFile = packet.GetType((int)PacketField.UpdatePath);
			RawPacket.Property updateFile = packet.GetType((int)PacketField.UpdateFile);
			if ((srcUpdateFile == null) || (updateFile == null))
				return;
			mLocalUpdateFile = srcUpdateFile.ValueString;
			mUpdateFile = updateFile.ValueString;
			
			mThread = new Thread(new ThreadStart(DoUpdate));
			mThread.Start();
		}
		private void DoUpdate()
		{
			try 
			{	
				if (!IsInsideCopyLocation(mUpdateFile))
					throw new InvalidOperationException("Update file must be located inside the copy location");
				if (eUpdateReceiveStarted != null) 
					eUpdateReceiveStarted(Path.Combine(mLocalUpdateFile, mUpdateFile), Path.Combine(mCopyLocation, mUpdateFile));
				File.Copy(Path.Combine(mLocalUpdateFile, mUpdateFile), Path.Combine(mCopyLocation, mUpdateFile), true);
				if (eUpdateReceiveFinished != null) 
					eUpdateReceiveFinished(Path.Combine(mLocalUpdateFile, mUpdateFile), Path.Combine(mCopyLocation, mUpdateFile));
			}
			catch (Exception e) 
			{
				if (eUpdateReceiveError != null) 
					eUpdateReceiveError(Path.Combine(mLocalUpdateFile, mUpdateFile), Path.Combine(mCopyLocation, mUpdateFile), e.ToString());
			}
		}
		private bool IsInsideCopyLocation(string file)
		{
			string basePath = Path.GetFullPath(mCopyLocation);
			string fullPath = Path.GetFullPath(Path.Combine(mCopyLocation, file));
			return fullPath.Length > basePath.Length
				&& fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// This methods asks the server for a update to this version of the application
		/// </summary>
		public void QueryVersionUpdate()
		{
			if ((eUpdateReceiveStarted == null) || (eUpdateReceiveFinished == null) || (eUpdateReceiveError == null))
				throw new InvalidOperationException("Cannot query update before Update events are hooked");
			RawPacket p = new RawPacket();
			p.Add(new RawPacket.Property((int)PacketField.QueryUpdate, mVersion));
			mExtInterface.SendDataToServer(p.Data, (int)p.DataLen);
		}
	}
}
