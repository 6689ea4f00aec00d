/*
 * Keeps a case-insensitive list of servers and runs local streamer sessions on one STA worker
 * thread, which the constructor starts. Public calls wrap their work in StreamCommandRequest
 * objects and add them to a shared queue under a lock on requestEvent. The worker wakes on that
 * event or every 100 ms, takes the whole queue, and runs the requests in order.
 * SetLocalStreamerConfigFilePath must come first: it creates the session list and queues one
 * session build per video device. Until then SendCommand throws and ShowLocalStreamerSettingsForm
 * does nothing.
 */
using System;
using System.Collections;
using System.Net;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using RequestKinds;
using StreamRequests;
using StreamerBridge;
using Streamer.Exceptions;

namespace Streamer
{
	public class StreamerControl
	{
		/// <summary>
		/// Replaced by the worker through ExecuteCommand's ref parameter; StreamStatusList returns
		/// whatever reference is current.
		/// </summary>
		private ArrayList statusList;

		private ArrayList fileList;

		private object lockName;

		private Thread workerThread;

		/// <summary>
		/// Loop condition of WorkerLoop; clearing it ends the loop after the current wait and
		/// batch.
		/// </summary>
		private bool active;

		/// <summary>
		/// Queue shared by callers and the worker, guarded by locking requestEvent rather than the
		/// list itself.
		/// </summary>
		private ArrayList pendingRequests;

		private AutoResetEvent requestEvent;

		/// <summary>
		/// Null until SetLocalStreamerConfigFilePath runs; the worker then appends one
		/// StreamerSession per queued NewLocal request.
		/// </summary>
		private ArrayList sessions;

		/// <summary>
		/// Hashtables keyed by Properties.ServerName; local devices also carry
		/// Properties.ServerNumber, their device index.
		/// </summary>
		private ArrayList servers;

		private string configPath;

		public StreamerControl()
		{
			configPath = null;
			servers = new ArrayList();
			active = false;
			// Starts the worker thread and creates the queue and event that EnqueueRequest needs.
			SetActive(a_Activate: true);
			lockName = "streamercontrol.lock";
		}

		public void AddServer(Hashtable a_ServerInfo)
		{
			Monitor.Enter(servers);
			try
			{
				int i = 0;
				// A missing or non-string name makes ToLowerInvariant throw
				// NullReferenceException.
				string text = (a_ServerInfo[Properties.ServerName] as string).ToLowerInvariant();
				while (i < servers.Count)
				{
					if (((servers[i] as Hashtable)[Properties.ServerName] as string).ToLowerInvariant().Equals((a_ServerInfo[Properties.ServerName] as string).ToLowerInvariant()))
					{
						servers[i] = a_ServerInfo;
						break;
					}
					i++;
				}
				// i reaches Count only when no entry matched; e.g. adding "Cam" while "cam" is
				// listed overwrites that entry and breaks early, so nothing is appended.
				if (i == servers.Count)
				{
					servers.Add(a_ServerInfo);
				}
			}
			finally
			{
				Monitor.Exit(servers);
			}
		}

		public void RemoveServer(string a_ServerName)
		{
			Monitor.Enter(servers);
			try
			{
				for (int i = 0; i < servers.Count; i++)
				{
					if (((servers[i] as Hashtable)[Properties.ServerName] as string).ToLowerInvariant().Equals(a_ServerName.ToLowerInvariant()))
					{
						// Entries with a ServerNumber are local devices and stay listed; only the
						// first name match is looked at.
						if (!(servers[i] as Hashtable).ContainsKey(Properties.ServerNumber))
						{
							servers.RemoveAt(i);
						}
						break;
					}
				}
			}
			finally
			{
				Monitor.Exit(servers);
			}
		}

		/// <summary>
		/// Sets the folder of the local streamers' settings files; the first call creates a local
		/// streamer for each video device and lists it as a server with its number.
		/// </summary>
		public void SetLocalStreamerConfigFilePath(string a_Path)
		{
			// Later calls only change the path, which the worker reads when it builds a session,
			// so it affects only sessions not yet built.
			configPath = a_Path;
			if (sessions != null)
			{
				return;
			}
			sessions = new ArrayList();
			ArrayList devices = StreamerSession.GetVideoDevices();
			for (int i = 0; i < devices.Count; i++)
			{
				Hashtable server = new Hashtable();
				server[Properties.ServerName] = devices[i].ToString();
				// Device position i becomes the server number SendCommand passes on as
				// StreamerIndex.
				server[Properties.ServerNumber] = i;
				AddServer(server);
				StreamCommandRequest cmd = new StreamCommandRequest();
				cmd.Source = RequestKind.NewLocal;
				cmd.StreamerIndex = i;
				cmd.StreamerName = devices[i].ToString();
				EnqueueRequest(cmd);
			}
		}

		public ArrayList GetServers()
		{
			Monitor.Enter(servers);
			try
			{
				// Shallow copy: callers can iterate it without the lock, but the Hashtables inside
				// are the listed ones.
				return servers.Clone() as ArrayList;
			}
			finally
			{
				Monitor.Exit(servers);
			}
		}

		/// <summary>
		/// Runs a command on a local streamer and waits for it; a_GetProps receives the set
		/// properties and the ones the command returns.
		/// </summary>
		public void SendCommand(Hashtable a_Server, Commands a_Command, Hashtable a_SetProps, ref Hashtable a_GetProps)
		{
			// Only local servers, those with a ServerNumber, are accepted, and only once the
			// session list exists.
			if (sessions == null || !a_Server.ContainsKey(Properties.ServerNumber))
			{
				throw new CommandUnknownException();
			}
			// Merges a_SetProps into a_GetProps, or a new table, before the command runs; e.g. set
			// {A=1} and get {B=2} give {A=1, B=2}.
			Hashtable properties = a_GetProps ?? new Hashtable();
			if (a_SetProps != null && a_SetProps != properties)
			{
				foreach (DictionaryEntry entry in a_SetProps)
				{
					properties[entry.Key] = entry.Value;
				}
			}
			a_GetProps = properties;
			StreamCommandRequest cmd = new StreamCommandRequest();
			cmd.Source = RequestKind.Command;
			cmd.StreamerIndex = Convert.ToInt32(a_Server[Properties.ServerNumber]);
			cmd.Command = a_Command;
			cmd.Properties = new StreamerProperties(properties);
			cmd.CompletionEvent = new AutoResetEvent(initialState: false);
			EnqueueRequest(cmd);
			// Returns when the worker signals or after 10 seconds, whichever comes first.
			cmd.CompletionEvent.WaitOne(10000, exitContext: false);
		}

		public void ShowLocalStreamerSettingsForm(int a_iStreamerId)
		{
			// Queues the dialog without waiting for it.
			if (sessions != null)
			{
				StreamCommandRequest cmd = new StreamCommandRequest();
				cmd.Source = RequestKind.SettingsForm;
				cmd.StreamerIndex = a_iStreamerId;
				EnqueueRequest(cmd);
			}
		}

		/// <summary>
		/// Fetches a URL with the default credentials and a 10-second timeout, returning the body
		/// in a_Response.
		/// </summary>
		private void SendHttpRequest(string a_Line, ref string a_Response)
		{
			WebRequest webRequest = WebRequest.Create(a_Line);
			webRequest.Credentials = CredentialCache.DefaultCredentials;
			webRequest.Timeout = 10000;
			StreamReader streamReader;
			Stream stream;
			WebResponse webResponse = webRequest.GetResponse();
			stream = webResponse.GetResponseStream();
			streamReader = new StreamReader(stream);
			a_Response = streamReader.ReadToEnd();
			streamReader.Close();
			stream.Close();
			webResponse.Close();
			// A body containing the login-failure template text raises LoginException after the
			// streams are closed.
			if (a_Response.IndexOf(HttpTexts.Templates.ErrorLoginFailed) != -1)
			{
				throw new LoginException();
			}
		}

		public ArrayList StreamStatusList
		{
			get
			{
				return statusList;
			}
		}

		public ArrayList StreamFileList
		{
			get
			{
				return fileList;
			}
		}

		private void SetActive(bool a_Activate)
		{
			// Repeated calls with the same value do nothing, so only the first activation starts a
			// thread.
			if (a_Activate == active)
			{
				return;
			}
			active = a_Activate;
			if (a_Activate)
			{
				pendingRequests = new ArrayList();
				requestEvent = new AutoResetEvent(initialState: false);
				Thread thread = new Thread(WorkerLoop);
				workerThread = thread;
				// Apartment state must be set before Start; STA is what WinForms needs for the
				// settings dialog shown on this thread.
				thread.ApartmentState = ApartmentState.STA;
				workerThread.Start();
			}
		}

		private void WorkerLoop()
		{
			while (active)
			{
				// The 100 ms timeout lets the loop recheck active even when no request arrives.
				requestEvent.WaitOne(100, exitContext: false);
				Monitor.Enter(requestEvent);
				ArrayList arrayList;
				try
				{
					// Takes the whole batch under the lock and runs it outside, so callers can
					// keep enqueuing while commands run.
					arrayList = pendingRequests.Clone() as ArrayList;
					pendingRequests.Clear();
				}
				finally
				{
					Monitor.Exit(requestEvent);
				}
				for (int i = 0; i < arrayList.Count; i++)
				{
					StreamCommandRequest request = arrayList[i] as StreamCommandRequest;
					try
					{
						try
						{
							switch (request.Source)
							{
							case RequestKind.NewLocal:
								// NewLocal requests are queued in device order, so sessions are
								// appended in that order too.
								sessions.Add(new StreamerSession(request.StreamerIndex, request.StreamerName, configPath));
								break;
							case RequestKind.SettingsForm:
								(sessions[request.StreamerIndex] as StreamerSession).ShowSettingsDialog();
								break;
							case RequestKind.Command:
								(sessions[request.StreamerIndex] as StreamerSession).ExecuteCommand(request.Command, request.Properties, ref statusList, ref fileList);
								break;
							}
						}
						catch (Exception)
						{
							if (request.Source == RequestKind.NewLocal)
							{
								for (int j = 0; j < servers.Count; j++)
								{
									Hashtable hashtable = servers[j] as Hashtable;
									if (hashtable.Contains(Properties.ServerNumber) && Convert.ToInt32(hashtable[Properties.ServerNumber]) == request.StreamerIndex)
									{
										servers.RemoveAt(j);
										break;
									}
								}
							}
						}
					}
					finally
					{
						// Signals any waiter whether the request succeeded or threw, so
						// SendCommand stops waiting at once.
						AutoResetEvent completionEvent = request.CompletionEvent;
						if (completionEvent != null)
						{
							completionEvent.Set();
						}
					}
				}
			}
			requestEvent = null;
			pendingRequests = null;
		}

		private void EnqueueRequest(StreamCommandRequest cmd)
		{
			// Same lock as in WorkerLoop; Set wakes the worker before its 100 ms timeout.
			Monitor.Enter(requestEvent);
			try
			{
				pendingRequests.Add(cmd);
				requestEvent.Set();
			}
			finally
			{
				Monitor.Exit(requestEvent);
			}
		}

		public void Dispose()
		{
			// Only clears active; it does not wait for the thread.
			SetActive(a_Activate: false);
			GC.SuppressFinalize(this);
		}
	}
}
