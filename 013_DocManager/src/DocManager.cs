using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EvbeVel;

namespace DocManager
{

	// File class
	public class DocItem
	{
		public string   Name;
		public Process  Process;
		public Dictionary<string, string> Properties;

		public void ApplyProperties ()
		{
			string docState;
			string exitState;
			bool   exitext = false;

			if (Properties == null)
				return;

			Properties.TryGetValue (EvbeVelDefs.RROBJ_DOCCTRL_PROP_DOCSTATE, out docState);
			Properties.TryGetValue (EvbeVelDefs.RROBJ_DOCCTRL_PROP_EXITTYPE, out exitState);

			if (docState != null)
			{
				if (docState.Equals (EvbeVelDefs.RROBJ_DOCSTATE_NAME_CLOSED)) 
				{
					if (exitState != null)
					{
						if (exitState.Equals(EvbeVelDefs.RROBJ_DOCEXITTYPE_NAME_NOSAVE))
						{
							if (Process != null && !Process.HasExited)
							{
								Process.Kill();
								exitext = true;
							}
						}
						else if (exitState.Equals(EvbeVelDefs.RROBJ_DOCEXITTYPE_NAME_ALLOWSAVE))
						{
							if (Process != null && !Process.HasExited)
							{
								Process.CloseMainWindow();
								exitext = true;
							}
						}
						else if (exitState.Equals(EvbeVelDefs.RROBJ_DOCEXITTYPE_NAME_DELETE))
						{
							if (Process != null && !Process.HasExited)
							{
								Process.Kill();
								exitext = true;
							}

							if (File.Exists (Name))
							{
								for (int i=0; i<10; i++)
								{
									try 
									{ 
										File.Delete (Name); 
										break; 
									} 
									catch (IOException) {}

									Thread.Sleep(200);
								}
							}
						}
					}

					if (Process != null && !exitext)
					{
						Process.CloseMainWindow ();
						exitext = true;
					}
				}
				else if (docState.Equals (EvbeVelDefs.RROBJ_DOCSTATE_NAME_OPENED)) 
				{
					// open document; a viewer named in the settings opens it instead of the default
					// application (on Linux that is a launcher which exits at once)
					string viewer = DocumentOpener.Viewer;
					Process = (viewer == null) ? Process.Start (Name) :
						Process.Start (new ProcessStartInfo (viewer, "\"" + Name + "\"") { UseShellExecute = false });
					Process.EnableRaisingEvents = true;
				}
				else if (docState.Equals (EvbeVelDefs.RROBJ_DOCSTATE_NAME_NOT_OPENED)) 
				{
					// do nothing
				}
				else if (docState.Equals (EvbeVelDefs.RROBJ_DOCSTATE_NAME_DO_NOT_CLOSE)) 
				{
					// do nothing
				}
			}
		}
	}

    public class DocumentOpener
    {
		// Declare multicast delegate & event
		public delegate void eventDocumentClosed(string a_Name);
		public event eventDocumentClosed    DocumentClosed;
		Collection<DocItem>                 docItems;

		/// <summary>
		/// The viewer command: value Viewer of HKCU\Software\Pridelio\Shared components\DocManager,
		/// null when not set.
		/// </summary>
		internal static string Viewer
		{
			get
			{
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey (@"Software\Pridelio\Shared components\DocManager"))
				{
					return (key == null) ? null : key.GetValue ("Viewer") as string;
				}
			}
		}

		public DocumentOpener()
		{
			// initialization
			docItems = new Collection<DocItem>();
		}

		public void ApplyProperties(object a_Item)
		{
			 DocItem item = (DocItem)a_Item;

			 if (item == null)
				return;

			 try
			 { 
				bool   bExit = item.Process != null;

				item.ApplyProperties();
				
				// subscribe process exit event
				if (!bExit && item.Process != null && !item.Process.HasExited)
				{
					item.Process.Exited += new EventHandler(ProcessExitEventHandler);
				}
			 }
			 catch (Exception _Ex)
			 {
				Trace.WriteLine (_Ex.ToString());
			 }
		}

		public void Open (string a_File)
		{
			Open(a_File, null);
		}

		public void Open (string a_File, Dictionary<string, string> a_Properties)
		{
			if (docItems == null)
				return;
			
			try
			{ 
				// add to list
				DocItem   item = new DocItem();
				
				item.Name       = a_File;
				item.Properties = a_Properties;
				docItems.Add(item);

				// open in separate thread
				ThreadPool.QueueUserWorkItem(new WaitCallback(ApplyProperties), item);
			}
			catch (Exception _Ex)
			{
				  Trace.WriteLine (_Ex.ToString());
			}
		}

		public void Close (string a_File)
		{
			Close(a_File, null);
		}

		public void Close (string a_File, Dictionary<string, string> a_Properties)
		{
			ArrayList     removeItems = new ArrayList();

			if (docItems == null)
				return;

			try		
			{ 
				// set propertis first
				if (a_Properties != null)
				{
					// set properties value
					SetProperties(a_File, a_Properties, false);
				}

				// remove all items by file name
				string strValue;

				foreach (DocItem item in docItems)
				{
					if (item.Name.Equals (a_File))
					{
						if (item.Properties.TryGetValue (EvbeVelDefs.RROBJ_DOCCTRL_PROP_DOCSTATE, out strValue) && 
							!strValue.Equals(EvbeVelDefs.RROBJ_DOCSTATE_NAME_CLOSED) && 
							!strValue.Equals(EvbeVelDefs.RROBJ_DOCSTATE_NAME_DO_NOT_CLOSE))
						{
							item.Properties.Remove (EvbeVelDefs.RROBJ_DOCCTRL_PROP_DOCSTATE);
						}

						if (!item.Properties.TryGetValue (EvbeVelDefs.RROBJ_DOCCTRL_PROP_DOCSTATE, out strValue))
						{
							item.Properties.Add (EvbeVelDefs.RROBJ_DOCCTRL_PROP_DOCSTATE, EvbeVelDefs.RROBJ_DOCSTATE_NAME_CLOSED);
						}

						removeItems.Add(item);
					}
				}
			
				// process items
				foreach (DocItem item in removeItems)
				{
					// remove item
					docItems.Remove(item);

					// notify document was closed
					if (DocumentClosed != null && item.Process != null && !item.Process.HasExited)
					{
						DocumentClosed(item.Name);
					}

					// apply properties in separate thread
					ThreadPool.QueueUserWorkItem(new WaitCallback(ApplyProperties), item);
				}

			}
			catch (Exception _Ex)
			{
				Trace.WriteLine (_Ex.ToString());
			}
		}	

		public void SetProperties (string  a_File, Dictionary<string, string> a_Properties)
		{
			SetProperties (a_File, a_Properties, true);
		}

		public void SetProperties (string  a_File, Dictionary<string, string> a_Properties, bool  a_Apply)
		{
			if (docItems == null)
				return;

			try
			{ 
				foreach (DocItem item in docItems)
				{
					if (item.Name.Equals (a_File))
					{
						foreach (KeyValuePair<string, string> prop in a_Properties) 
						{
							if (item.Properties.ContainsKey (prop.Key))
							{
								item.Properties.Remove (prop.Key);
							}

							item.Properties.Add (prop.Key, prop.Value);
						}

						if (a_Apply)
						{
							// apply changes in new thread
							ThreadPool.QueueUserWorkItem(new WaitCallback(ApplyProperties), item);
						}
					}
				}
			}
			catch (Exception _Ex)
			{
				  Trace.WriteLine (_Ex.ToString());
			}
		}

		public void RemoveProperties (string  a_File, Dictionary<string, string> a_Properties)
		{
			if (docItems == null)
				return;

			try
			{ 
				foreach (DocItem item in docItems)
				{
					if (item.Name.Equals (a_File))
					{
						foreach (KeyValuePair<string, string> prop in a_Properties) 
						{
							if (item.Properties.ContainsKey (prop.Key))
							{
								item.Properties.Remove (prop.Key);
							}
						}
					}
				}
			}
			catch (Exception _Ex)
			{
				Trace.WriteLine (_Ex.ToString());
			}
		}

		private void ProcessExitEventHandler (object sender, EventArgs e)
		{
			Process        docProcess = (Process)sender;
			ArrayList      removeItems = new ArrayList ();

			try
			{ 
				foreach (DocItem item in docItems)
				{
					if (item.Process != null && item.Process.Equals(docProcess))
					{
						// notify document was closed
						if (DocumentClosed != null)
						{
							DocumentClosed(item.Name);
						}

						removeItems.Add(item);
					}
				}

				foreach (DocItem item in removeItems)
				{
					// remove item
					docItems.Remove(item);
				}
			}
			catch (Exception _Ex)
			{
				Trace.WriteLine (_Ex.ToString());
			}
		}

    }
}
