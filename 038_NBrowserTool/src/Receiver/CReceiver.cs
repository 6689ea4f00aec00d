/*
 * Receives browser commands from a client over an external-application connection and turns them
 * into events for a browser host that subscribes to them. The constructor starts the connection
 * and passes this object as its messaging interface. ReceiveMessage deserializes each message as
 * either a property table or a list of "command=value" strings. It sends each pair to
 * ExecuteCommand, which updates the frame list or browsing mode and raises the matching event. The
 * host reads the stored state through the getters and calls Close to stop the connection.
 */
using System;
using System.Collections;
using EvbeVel;
using System.Runtime.InteropServices;
using  NFrameList;
using NBrowserTool;
using Pridelio.ExternalApplicationUtil;
using System.Threading;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using NCommandList;

namespace Receiver
{
	public class CReceiver:IExternalAppUtilMessagingInteface
	{
		//Events
		public delegate int EventHandlerGetBHOMode();
		public delegate void EventHandlerIEQuit();
		public delegate void EventHandlerGoHome();
		public delegate void EventHandlerStopNavigation();
		public delegate void EventHandlerSetToolBar(int aValue);
		/// <summary>
		/// The reset flag is passed on to subscribers unchanged; ExecuteCommand always sends true
		/// for a GOTO_URL command.
		/// </summary>
		public delegate void EventHandlerGoToFrame(string aURL,string aFrame,string aFramePostData, string aHeader,[MarshalAs(UnmanagedType.U1)] bool reset);
		public delegate void EventBrowsingModeChanged([MarshalAs(UnmanagedType.U1)] bool a_bStrict);


		public event EventHandlerGoToFrame GoToFrameEventHandler;
		public event EventHandlerSetToolBar SetToolBarEventHandler;
		public event EventHandlerIEQuit IEQuitEventHandler;
		public event EventHandlerGoHome GoHomeEventHandler;
		public event EventHandlerStopNavigation StopNavigation;
		public event EventHandlerGetBHOMode	GetBHOMode;
		public event EventBrowsingModeChanged BrowsingModeChanged;

		protected void raise_GoToFrameEventHandler(string aURL,string aFrame,string aFramePostData, string aHeader,[MarshalAs(UnmanagedType.U1)] bool reset)
		{
			// Copying the event to a local before the null check means a handler removed between
			// the check and the call cannot cause a null invocation; every raise_ helper uses this
			// pattern.
			EventHandlerGoToFrame handler = GoToFrameEventHandler;
			if(handler != null)
			{
				handler(aURL, aFrame, aFramePostData, aHeader, reset);
			}
		}

		protected void raise_SetToolBarEventHandler(int aValue)
		{
			EventHandlerSetToolBar handler = SetToolBarEventHandler;
			if(handler != null)
			{
				handler(aValue);
			}
		}

		protected void raise_IEQuitEventHandler()
		{
			EventHandlerIEQuit handler = IEQuitEventHandler;
			if(handler != null)
			{
				handler();
			}
		}

		protected void raise_GoHomeEventHandler()
		{
			EventHandlerGoHome handler = GoHomeEventHandler;
			if(handler != null)
			{
				handler();
			}
		}

		protected void raise_StopNavigation()
		{
			EventHandlerStopNavigation handler = StopNavigation;
			if(handler != null)
			{
				handler();
			}
		}

		protected int raise_GetBHOMode()
		{
			EventHandlerGetBHOMode handler = GetBHOMode;
			if(handler != null)
			{
				// With several subscribers, a multicast delegate returns only the last handler's
				// value.
				return handler();
			}
			// With no subscriber the mode reads as 0, so ConnectionTimer never raises the quit
			// event.
			return 0;
		}

		protected void raise_BrowsingModeChanged([MarshalAs(UnmanagedType.U1)] bool a_bStrict)
		{
			EventBrowsingModeChanged handler = BrowsingModeChanged;
			if(handler != null)
			{
				handler(a_bStrict);
			}
		}

		//Variables
		private bool	IsLoaded = false;
		/// <summary>
		/// Stays 0 until a SET_MODE command arrives, and is then set to STRICT or OPEN.
		/// </summary>
		private Int16	m_sBrowsingMode = 0;
		private Int16	m_NewMode = 0;
		/// <summary>
		/// Never changed by the code shown here, so GetFollowMode returns 2.
		/// </summary>
		private short	m_sFollowMode = 2;

		ArrayList		m_FrameIdentificationList = new System.Collections.ArrayList();
		bool			m_HostBlock = false;
		int				m_DownLoadFrame = 0;
		private  CBrowserTool			m_BrowserTool=null;

		private  AppSideExtAppUtilConnection m_extConn;
		private  object m_objExternalApp;
		private  object m_objEventSource;
		private  bool m_bSettingsRefreshed;

		CFrameList			m_FrameList = null;
		CFrameList			m_NewFrameList = null;
		private int			ret;

		private Thread		chkConnectionThread;

		/// <summary> Connects the browser helper to the client through the external-application bridge. </summary>
		public CReceiver()
		{
			m_BrowserTool = new CBrowserTool();
			m_FrameList = new CFrameList();
			// Registering this object as the messaging interface is how ReceiveMessage and
			// SYNEVELOnRemoteResponse get called.
			m_extConn = (AppSideExtAppUtilConnection)ExternalAppUtilConnection.GetExtAppConnection(ExtUtilConnectionCommons.ConnectionType.ExtAppConnection, this);
			m_extConn.Start((int)etUtilType.SYNEVEL_UTIL_BROWSER, null, null);
			IsLoaded = true;
		}

		public void Close()
		{
			m_extConn.Stop((int)etUtilType.SYNEVEL_UTIL_BROWSER, null, null);
			IsLoaded = false;
		}

		// Carries out one browser command from the client.
		private void ExecuteCommand(string aCommand, string aValue)
		{
			if(aCommand == EvbeVelDefs.SYNEVEL_BROWSER_PROP_GOTO_URL)
			{
				// The URL is stored as a frame with an empty frame name, post data and header,
				// matching the empty strings in the event raised next.
				m_FrameList.AddFrame("", aValue, "", "");
				raise_GoToFrameEventHandler(aValue, "", "", "", true);
			}
			else if(aCommand == EvbeVelDefs.SYNEVEL_BROWSER_PROP_CLOSE && aValue == EvbeVelDefs.SYNEVEL_BROWSER_VALUE_CLOSE)
			{
				// Only the exact close value quits; any other value for the close property is
				// ignored.
				raise_IEQuitEventHandler();
			}
			else if(aCommand == EvbeVelDefs.SYNEVEL_BROWSER_PROP_SET_MODE)
			{
				// Any value other than the strict value, including null, selects OPEN mode.
				bool bStrict = aValue == EvbeVelDefs.SYNEVEL_BROWSER_VALUE_MODE_STRICT;
				m_sBrowsingMode = (Int16)(bStrict ? EvbeVelDefs.SYNEVEL_BROWSER_MODE.STRICT : EvbeVelDefs.SYNEVEL_BROWSER_MODE.OPEN);
				raise_BrowsingModeChanged(bStrict);
			}
			else if(aCommand == EvbeVelDefs.SYNEVEL_BROWSER_PROP_SHOW_TOOLBAR)
			{
				// The toolbar is shown with 1 and hidden with 0; any value other than the show
				// value hides it.
				raise_SetToolBarEventHandler(aValue == EvbeVelDefs.SYNEVEL_BROWSER_VALUE_SHOW_TBAR ? 1 : 0);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSYNEVELConnection(ref string strDomain, ref string strWorkstationId)
		{
			// Always reports false and leaves both ref arguments as they were.
			return false;
		}

		public void ConnectionTimer()
		{
			// This blocks the calling thread for ten seconds before checking whether both
			// connection objects are set. It quits the browser only when one is missing and the
			// host reports mode 1.
			Thread.Sleep(10000);
			if(m_objEventSource == null || m_objExternalApp == null)
			{
				if(raise_GetBHOMode() == 1)
				{
					raise_IEQuitEventHandler();
				}
			}
		}

		public String ParseSYNEVELCommand(string aMessage )
		{
			String sInstructionType = "";

			Int16 sI = 0;

			if( 0 < aMessage.Length )
			{
				// Get the command
				while( aMessage.Substring( sI,1).CompareTo("=")!=0 )
				{
					sInstructionType = sInstructionType + aMessage.Substring(sI,1);
					sI = (Int16)(sI+1);

					if( sI >= aMessage.Length)
					{
						break;
					}
				};
			}
			return sInstructionType;
		}

		public String ParseSYNEVELValue(string aMessage )
		{
			bool bStarte = true; // find '=' first 
			Int16 sI;
			string sReturnMessage;
			bool bFound=false;

			sReturnMessage = "";

			sI = 0;

			if( 0 < aMessage.Length )
			{
				do // Get the value
				{
					// Once the first '=' has been seen, every later character is appended,
					// including any further '='. So "a=b=c" gives "b=c", and a string with no '='
					// gives "".
					if(bFound == bStarte)
					{
						sReturnMessage = sReturnMessage + aMessage.Substring( sI,1);
					}

					if(aMessage.Substring( sI,1).CompareTo("=")==0 )
					{
						bFound = true;
					}
					sI = (Int16)(sI+1);
				} while( sI < aMessage.Length );
			}
			return sReturnMessage;
		}

		public String RemoveScandicLetters(String aMessage)
		{
			// Remove Scandic letters, ä,ö and å, Å
			aMessage = aMessage.Replace("ä","&Sfa");
			// Each letter becomes a four-character escape that starts with "&S". AddScandicLetters
			// reverses the same six mappings.
			aMessage = aMessage.Replace("Ä","&SfA");
			aMessage = aMessage.Replace("ö","&Sfo");
			aMessage = aMessage.Replace("Ö","&SfO");
			aMessage = aMessage.Replace("å","&Sso");
			return aMessage.Replace("Å","&SsO");
		}

		public String AddScandicLetters(String aMessage)
		{
			// Add Scandic letters, ä,ö and å, Å
			aMessage = aMessage.Replace("&Sfa","ä");
			aMessage = aMessage.Replace("&SfA","Ä");
			aMessage = aMessage.Replace("&Sfo","ö");
			aMessage = aMessage.Replace("&SfO","Ö");
			aMessage = aMessage.Replace("&Sso","å");
			return aMessage.Replace("&SsO","Å");
		}

		public virtual void ReceiveMessage(byte[] bData,int length, int msgid,object classroom,object session )
		{
			if(bData == null || length == 0)
			{
				return;
			}
			// The client sends only the properties' table and the command list, of strings.
			object oData = new BinaryFormatter { Binder = new ExternalApplicationUtilMessage.MessageBinder(typeof(Hashtable), typeof(ArrayList), typeof(string)) }.Deserialize(new MemoryStream(bData, 0, length));
			if(msgid == (int)ExtUtilConnectionCommons.MessageId.Properties)
			{
				// Properties: the browser settings that the client sets (name to value).
				foreach(DictionaryEntry entry in (Hashtable)oData)
				{
					// A key or value that is not a string arrives as null through the as casts,
					// and ExecuteCommand then matches no command with it.
					ExecuteCommand(entry.Key as string, entry.Value as string);
				}
				// The host can poll this flag through GetSettingsRefreshed and clear it with
				// SetSettingsRefreshed.
				m_bSettingsRefreshed = true;
			}
			else if(oData is ArrayList)
			{
				// Data: a command list, "command=value" with the Scandic letters escaped.
				CCommandList commands = new CCommandList();
				commands.AddCommandList((ArrayList)oData);
				foreach(string strCommand in commands.GetCommandList())
				{
					// The unescaping uses the CBrowserTool instance, not this class's
					// AddScandicLetters. A message that is neither a Properties message nor an
					// ArrayList is ignored.
					ExecuteCommand(ParseSYNEVELCommand(strCommand), m_BrowserTool.AddScandicLetters(ParseSYNEVELValue(strCommand)));
				}
			}
		}

		public int SYNEVELOnRemoteResponse(SYNEVELClientAddress a_synevelFromAddress, int a_lErrorCode, string a_strErrorText){
			// Always returns 0 and ignores the error code and text.
			return(0);
		}

		public CFrameList GetFrameList()
		{
			return m_FrameList;
		}
		public int GetBrowsingMode()
		{
			return m_sBrowsingMode;
		}
		public int GetFollowMode()
		{
			return m_sFollowMode;
		}
		/// <summary>
		/// U1 marshals the bool as a single byte for unmanaged callers, like the other bool
		/// signatures in this class.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetDenyBrowsing()
		{
			return m_HostBlock;
		}
		public int GetFrameCounter()
		{
			return m_DownLoadFrame;
		}
		public void SetSettingsRefreshed([MarshalAs(UnmanagedType.U1)] bool value)
		{
			m_bSettingsRefreshed = value;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetSettingsRefreshed()
		{
			return m_bSettingsRefreshed;
		}
	}
}
