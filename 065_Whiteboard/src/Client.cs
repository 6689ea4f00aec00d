/*
 * Hosts a whiteboard form on its own STA thread and relays drawing data between that form and an
 * owner that carries it to other clients. Outgoing objects from the form are binary-serialized and
 * LZO-compressed, then sent in one of three ways: as a single message, as a framed multi-part
 * whole-whiteboard stream, or as client parts when the compressed data is over 1024000 bytes.
 * DataReceived treats incoming strings as commands that switch receive state, merge buffers and
 * the form lock. It merges incoming byte arrays or hands them to SetData, which decompresses,
 * deserializes and passes the result to the form, through BeginInvoke when off the form's thread.
 * Start must run before data flows because it creates the compressor and merger. Stop saves the
 * window bounds, closes the form and prepares a fresh thread for the next Start.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Resources;
using System.Threading;
using EvbeVel;
using WhiteboardClientGUI;
using Microsoft.Win32;

namespace Whiteboard
{
	/// <summary>
	/// Whiteboard component client.
	/// </summary>
	public class Client : System.IDisposable
	{
		/// <summary>
		/// Receives OnClosed from Stop; SendData casts it to ICommonOwner for the transport, so the
		/// owner must implement that interface as well.
		/// </summary>
		private IWhiteboardOwner m_Owner      = null;
		private FrmMain m_FrmMain             = null;
		/// <summary>
		/// Set by Start and passed with every outgoing message and to OnClosed.
		/// </summary>
		private object m_objClassRoom         = null;
		private object m_objSession           = null;
		private object m_objUser              = null;
		/// <summary>
		/// Created in Start; SetData and SendData(object) use it, so both need Start to have run
		/// first.
		/// </summary>
		private LZO LZOCompressor             = null;
		/// <summary>
		/// Runs InitClient; Stop replaces it because a thread that has finished cannot be started
		/// again.
		/// </summary>
		private System.Threading.Thread m_GUIThread;
		/// <summary>
		/// True from an announced whole-whiteboard transfer until its graph list has been delivered
		/// or _|_OBJECTSUNAVAILABLE arrives; while true, byte arrays are taken as whole-whiteboard
		/// parts.
		/// </summary>
		private bool m_blnReceivingObjects;
		/// <summary>
		/// Set at the end of Start and cleared in Stop; it lets the body of Stop run once per Start
		/// and enables the wait for the form in DataReceived.
		/// </summary>
		private bool m_bInInit;
		/// <summary>
		/// When true, the three-argument SendData returns 0 without calling the owner; set by
		/// SetProperty or by _|_PROP_BLOCK_SEND while no form exists.
		/// </summary>
		private bool m_bBlockSend;
		private bool m_bFitImage;
		/// <summary>
		/// Set by the form's Load handler; DataReceived polls it before delivering data.
		/// </summary>
		private bool m_bGUILoaded;
		private bool m_bAutoPaste;
		/// <summary>
		/// Objects deserialized during a whole-whiteboard transfer that are not the graph list;
		/// they are replayed to the form after the graph list arrives.
		/// </summary>
		private ArrayList m_UpComingGraphs;
		/// <summary>
		/// Size parsed from _|_OBJECTSAVAILABLE and pushed to the form by UpdateData.
		/// </summary>
		private int m_iUpcomingByteSize;
		/// <summary>
		/// Buffer sized by _|_SENDALL_START; m_mergePosition is the next write offset as
		/// header-stripped parts are appended, and _|_SENDALL_END hands the buffer to SetData.
		/// </summary>
		private byte[] m_mergeData;
		private int m_mergePosition;
		/// <summary>
		/// Reassembles split client data per sending user; created in Start and cleared in Stop.
		/// </summary>
		private Common.UserDataMerger m_objUserDataMerger;	
		
		/// <summary>
		/// These delegate types let BeginInvoke run the matching update method on the form's thread
		/// with a typed argument.
		/// </summary>
		private delegate void UpdateLanguageControl(string cult);
		private delegate void UpdateFitImageToScreen(bool fit);
		private delegate void UpdateAutoPasteControl(bool AutoPaste);
		private delegate void UpdateComplete(bool isLocked);		
		private delegate int UpdateGUIBoundsToRegister();
		private delegate void UpdateRegistry(bool Save);
		private delegate void UpdateDataReceived(object data);

		private bool m_bEnableClientGUI       = true;
		/// <summary>
		/// Makes the first byte array received after Start wait 500 ms once.
		/// </summary>
		private bool m_bFirstSendAllEvent     = true;
		/// <summary>
		/// Default culture; InitClient may replace it with the registry "Culture" value, and
		/// SetProperty may replace it as well.
		/// </summary>
		private string m_strCulture           = "en";

		// all properties of the component are here 
		public enum Property 
		{
			/// <summary>
			/// User
			/// </summary>
			User = 0,
			/// <summary>
			/// Classroom
			/// </summary>
			Classroom = 1,
			/// <summary>
			/// Session
			/// </summary>
			Session = 2,
			/// <summary>
			/// language
			/// </summary>
			Language = 3,
			/// <summary>
			/// BlockSend
			/// </summary>
			BlockSend = 4,
			/// <summary>
			/// EnableGUI
			/// </summary>
			EnableGUI = 5,
			/// <summary>
			/// FitImageToScreen
			/// </summary>
			FitImageToScreen = 6,
			/// <summary>
			/// Automtical pate images on receive
			/// </summary>
			AutoPaste = 7,
			/// <summary>
			/// Save
			/// </summary>
			Save = 8

		};

		/// <summary>
		/// Constructor
		/// </summary>
		public Client(IWhiteboardOwner owner)
		{
			this.m_Owner = owner;
			// The thread is only created here; Start starts it, and the STA apartment is what
			// Windows Forms requires.
			this.m_GUIThread = new Thread(new ThreadStart(this.InitClient));
			this.m_GUIThread.ApartmentState = ApartmentState.STA;
			this.m_GUIThread.Name = "WhiteboardGUI_thread";
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~Client()
		{
			// Stop runs only if a form was ever created; afterwards a still-running GUI thread is
			// interrupted.
			if (this.m_FrmMain != null)
				this.Stop();
			if(this.m_GUIThread != null && this.m_GUIThread.IsAlive)
			{
				this.m_GUIThread.Interrupt();
				this.m_GUIThread = null;
			}
		}

		/// <summary>
		/// Initialize GUI thread
		/// </summary>
		private void InitClient()
		{
			// Runs on the GUI thread. The flag is cleared so that DataReceived waits for this new
			// form's Load event rather than an earlier one.
			this.m_bGUILoaded                    = false;
			m_FrmMain                            = new FrmMain();
			// deliver some data that exist before the start of the component
			if(this.m_objClassRoom != null && this.m_objSession != null)
			{
				// Start assigns the classroom and session before starting this thread, so after
				// Start this message goes to the owner before any form event handler is wired.
				this.SendData(this.m_objClassRoom, this.m_objSession, "_|_SENDALL");
			}			
			// set events
			this.m_FrmMain.ClientSendDataEvent   += new ClientSendData(this.OnSendDataHandler);
			this.m_FrmMain.ClientSendObjectEvent += new ClientSendObject(this.OnSendObjectHandler);
			this.m_FrmMain.ClientSendMsgEvent    += new ClientSendMessageString(this.OnSendMsgHandler);
			this.m_FrmMain.ClientSendCurrentCulture += new ClientSendCurrentCulture(this.OnSendCurrentCultureHandler);
			this.m_FrmMain.Closing               += new System.ComponentModel.CancelEventHandler(this.OnClosingHandler);
			this.m_FrmMain.ClientSendCloseEvent  += new ClientSendClose(this.OnSendCloseHandler);
			this.m_FrmMain.Load                  += new System.EventHandler(this.OnLoadHandler);
			this.m_FrmMain.Text                  = "Whiteboard";
			this.m_FrmMain.ClientSendFitToScreen += new ClientSendFitToScreen (this.OnSendFitToScreenHandler);
			this.m_FrmMain.ClientSendAutoPaste   += new ClientSendAutoPaste (this.OnSendAutoPaste);

			// to assure that we are in the right thread space we call it with invoke
			if(this.m_FrmMain.InvokeRequired)
			{
				MethodInvoker mi = new MethodInvoker(this.ShowForm);
				mi.BeginInvoke(null, null);
			}
			else
			{
				// ReadSetting returns null when the key or value is missing, and then the default
				// culture stays.
				object obj = ReadSetting("Culture", Registry.CurrentUser);
				if (obj != null)
					this.m_strCulture = (string)obj;
				
				this.m_FrmMain.Focus();
				// ShowDialog runs the message loop and blocks this thread until the form closes,
				// after which the thread ends.
				this.m_FrmMain.ShowDialog();
			}
		}		

		/// <summary>
		/// Show GUI
		/// </summary>
		private void ShowForm()
		{
			this.m_FrmMain.ShowDialog();

			this.m_FrmMain.Language              = this.m_strCulture;			
		}
		
		/// <summary>
		/// Send data to the class through the owner
		/// </summary>
		/// <param name="a_pClassRoom"></param>
		/// <param name="a_pSession"></param>
		/// <returns></returns>
		public int SendData(object a_pClassRoom, object a_pSession, object a_pData)
		{
			int iResult = 0;
			// While sending is blocked the call reports 0, the same value as a successful send.
			if(this.m_bBlockSend)
				return iResult;
			
			ICommonOwner m_Owner = (ICommonOwner)this.m_Owner;
			// The utility type name tags the message for the owner to route it to whiteboard
			// components.
			iResult = m_Owner.SendData(a_pClassRoom, a_pSession, a_pData, EvbeVel.etUtilType.Whiteboard.ToString());				

			return iResult;
		}



		/// <summary>
		/// Start the component
		/// </summary>
		/// <returns></returns>
		public long Start(object a_pClassRoom, object a_pSession)
		{
			long iResult = 0;
			try
			{
				// Each Start begins with a fresh merger, an empty replay queue and a new
				// compressor, so state from an earlier session is not carried over.
				this.m_objUserDataMerger = new Whiteboard.Common.UserDataMerger();
				this.m_UpComingGraphs    = new ArrayList();
				this.m_objClassRoom      = a_pClassRoom;
				this.m_objSession        = a_pSession;
				this.m_bEnableClientGUI  = true;
				this.LZOCompressor      = new LZO();

				// A live thread still owns its form and cannot be started again, so it is only
				// suspended and resumed.
				if(this.m_GUIThread.IsAlive)
				{	
					this.m_GUIThread.Suspend();
					this.m_GUIThread.Resume();
				}
				else
				{
					this.m_GUIThread.Start();
				}
			}
			catch(Exception)
			{
				// On failure -1 is returned, but the flags below are still set.
				iResult = -1;
			}
			this.m_bInInit = true;
			this.m_bFirstSendAllEvent = true;
			return iResult;
		}

		/// <summary>
		/// Stop the cromponent
		/// </summary>
		/// <returns></returns>
		public long Stop()
		{
			long iResult = 0;
			try
			{
				// Clearing m_bInInit before closing matters: Close raises Closing, whose handler
				// calls Stop again, and that nested call then finds the flag false and does
				// nothing.
				if(this.m_bInInit)
				{
					this.m_bInInit = false;
					if(this.m_FrmMain != null)
					{
						if(this.m_FrmMain.InvokeRequired)
						{										
							// Window bounds are saved to the current user's registry before the
							// form closes, on the form's thread when called from elsewhere.
							this.m_FrmMain.BeginInvoke(new UpdateGUIBoundsToRegister(this.SaveGUIBoundsToRegister));
						}
						else
						{
							this.SaveGUIBoundsToRegister();
						}
				    
						if(this.m_FrmMain.InvokeRequired)
						{
							// CloseGUI is skipped when the form itself is already requesting the
							// close.
							if(!this.m_FrmMain.IsRequestingClose)
							{
								MethodInvoker close = new MethodInvoker(this.m_FrmMain.CloseGUI);
								close.BeginInvoke(null, null);
							}

							MethodInvoker mi = new MethodInvoker(this.m_FrmMain.Close);
							mi.BeginInvoke(null, null);
						}
						else
						{
							if(!this.m_FrmMain.IsRequestingClose)
								this.m_FrmMain.CloseGUI();

							this.m_FrmMain.Close();
						}
					}
			
					// A fresh, unstarted thread is prepared so that the next Start can call
					// Thread.Start on it.
					this.m_GUIThread = new Thread(new ThreadStart(this.InitClient));
					this.m_GUIThread.Name = "WhiteboardGUI_thread";
					this.m_GUIThread.ApartmentState = ApartmentState.STA;
					
					this.m_Owner.OnClosed(this.m_objClassRoom, this.m_objSession);
		
					// The merger is discarded here; Start creates a new one.
					if(this.m_objUserDataMerger != null)
					{
						this.m_objUserDataMerger.Clear();
						this.m_objUserDataMerger = null;
					}
				}
			}
			catch(Exception)
			{
				iResult = -1;
			}
			// Cleared again so that a Stop that failed part way still leaves the component
			// stopped.
			this.m_bInInit = false;
			return iResult;
		}

		/// <summary>
		/// SetProperty for the component
		/// </summary>
		/// <returns></returns>
		public long SetProperty(object a_pClassRoom, object a_pSession,  Whiteboard.Client.Property a_Property, object a_PropertyValue)
		{
			long iResult = 0;
			try
			{
				// Properties that the form shows are stored and then pushed to the form, through
				// BeginInvoke when the caller is not on its thread. Classroom and Session fall to
				// the default case and are ignored.
				switch (a_Property)
				{
					case Whiteboard.Client.Property.User:
						//User
						this.m_objUser = a_PropertyValue;
						break;
					case Whiteboard.Client.Property.Language:
						//Language
						this.m_strCulture = (string)a_PropertyValue;
						// An empty culture is stored but not pushed to the form.
						if(this.m_FrmMain != null && this.m_strCulture.Length > 0)
						{
							if(m_FrmMain.InvokeRequired)
							{
								object[] args = new object[]{this.m_strCulture};
								m_FrmMain.BeginInvoke(new UpdateLanguageControl(this.UpdateLanguage), args);
							}
							else
							{
								this.UpdateLanguage(this.m_strCulture);
							}
						}
						break;
					case Whiteboard.Client.Property.EnableGUI:
						//EnableGUI
						this.m_bEnableClientGUI = (bool)a_PropertyValue;
						break;
					case Whiteboard.Client.Property.BlockSend:
						this.m_bBlockSend = (bool)a_PropertyValue;
						break;
					case Whiteboard.Client.Property.FitImageToScreen:
						this.m_bFitImage = (bool)a_PropertyValue;
						if(this.m_FrmMain != null)
						{
							if(m_FrmMain.InvokeRequired)
							{
								object[] args = new object[]{this.m_bFitImage};
								m_FrmMain.BeginInvoke(new UpdateFitImageToScreen(this.UpdateFitImage), args);
							}
							else
							{
								this.UpdateFitImage(this.m_bFitImage);
							}
						}
						break;
					case Whiteboard.Client.Property.AutoPaste:
						this.m_bAutoPaste = (bool)a_PropertyValue;
						if(this.m_FrmMain != null)
						{
							if(m_FrmMain.InvokeRequired)
							{
								object[] args = new object[]{this.m_bAutoPaste};
								m_FrmMain.BeginInvoke(new UpdateAutoPasteControl(this.UpdateAutoPaste), args);
							}
							else
							{
								this.UpdateAutoPaste(this.m_bAutoPaste);
							}
						}
						break;
					case Whiteboard.Client.Property.Save:
						if(this.m_FrmMain != null)
						{
							if(m_FrmMain.InvokeRequired)
							{
								// The value is boxed as given; UpdateSave receives it as bool when
								// the invoke runs.
								object[] args = new object[]{a_PropertyValue};
								m_FrmMain.BeginInvoke(new UpdateRegistry(this.UpdateSave), args);
							}
							else
							{
								this.UpdateSave((bool)a_PropertyValue);
							}
						}
						break;
					default:
						break;
				}
			}
			catch(Exception)
			{
				Trace.WriteLine("Whiteboard: SetProperty failed!");
				iResult = -1;
			}
			return iResult;
		}

		/// <summary>
		/// Update the culture so that GUI changes according to Language property
		/// </summary>
		private void UpdateLanguage(string cult)
		{
			m_FrmMain.Language = cult;
		}

		private void UpdateFitImage(bool fit)
		{
			m_FrmMain.FitBackgroundImageToScreen = fit;
		}

		private void UpdateAutoPaste(bool AutoPaste)
		{
			m_FrmMain.AutoPaste = AutoPaste;
		}

		private void UpdateSave(bool Save)
		{
			m_FrmMain.Save(Save);
		}

		/// <summary>
		/// GetProperty for the component
		/// </summary>
		/// <param name="a_Property"></param>
		/// <returns></returns>
		public object GetProperty( object a_pClassRoom, object a_pSession, Whiteboard.Client.Property a_Property, object a_PropertyValue)
		{
			object objReturn = null;
			// Only User and Language are readable; every other property, and Language before the
			// form exists, returns null.
			switch (a_Property)
			{
				case Whiteboard.Client.Property.User:
					//User
					objReturn = this.m_objUser;
					break;
				case Whiteboard.Client.Property.Language:
					//Language
					if(this.m_FrmMain != null)
					{
						objReturn = this.m_FrmMain.Language;
					}
					break;
				default:
					break;
			}
			return objReturn;
		}


		/// <summary>
		/// Data received from another client
		/// </summary>
		/// <param name="a_pClassRoom"></param>
		/// <param name="a_pSession"></param>
		/// <param name="user"></param>
		/// <param name="a_pData"></param>
		/// <returns></returns>
		public long DataReceived(object a_pClassRoom, object a_pSession, object user, object a_pData)
		{
			// the GUI is there once it has loaded: its canvas starts empty on load
			if((this.m_FrmMain == null || !this.m_bGUILoaded) && this.m_bInInit)
			{
				Trace.WriteLine("Whiteboard: Waiting for GUI");
				// Waits at most 25 × 200 ms = 5 s for the form to be created and loaded; if it is
				// still missing, the code falls through to the form-less branch below.
				for(int i = 0; 
					i < 25 && (m_FrmMain == null || !m_bGUILoaded); 
					++i)
				{
					Thread.Sleep(200);
				}
				if(this.m_FrmMain == null)
				{
					Trace.WriteLine("Whiteboard: GUI still null");
				}
			}	

			long iResult = 0;
			if(this.m_FrmMain != null)
			{
				if(a_pData is string)
				{
					// Announces a whole-whiteboard transfer: the size is stored, the form is
					// locked through UpdateData(false), and receive mode starts.
					if(a_pData.ToString().StartsWith("_|_OBJECTSAVAILABLE"))
					{
						this.m_iUpcomingByteSize = Common.Utility.ParseUpcomingByteSize(a_pData.ToString());
						this.m_bEnableClientGUI = false;
						
						if(m_FrmMain.InvokeRequired)
						{
							object[] args = new object[]{this.m_bEnableClientGUI};
							m_FrmMain.BeginInvoke(new UpdateComplete(UpdateData), args);
						}
						else
						{
							this.UpdateData(this.m_bEnableClientGUI);
						}
						this.m_blnReceivingObjects = true;
					}
					else if(a_pData.ToString().Equals("_|_OBJECTSUNAVAILABLE"))
					{
						// Ends receive mode without data and unlocks the form.
						this.m_bEnableClientGUI = true;
						if(m_FrmMain.InvokeRequired)
						{
							object[] args = new object[]{this.m_bEnableClientGUI};
							m_FrmMain.BeginInvoke(new UpdateComplete(UpdateData), args);
						}
						else
						{
							this.UpdateData(this.m_bEnableClientGUI);
						}
						this.m_blnReceivingObjects = false;
					}
					else if(a_pData.ToString().StartsWith("_|_SENDALL_START"))
					{
						// Allocates the merge buffer at the announced size and restarts writing at
						// offset 0; parts arriving later are copied into it.
						this.m_mergePosition = 0;
						int size = Common.Utility.ParseUpcomingByteSize(a_pData.ToString());
						this.m_mergeData = new byte[size];
					}
					else if(a_pData.ToString().Equals("_|_SENDALL_END"))
					{
						// The merged buffer holds the full compressed whiteboard and is
						// decompressed and deserialized as one message.
						SetData(this.m_mergeData);
					}
					else if(a_pData.ToString().StartsWith("_|_CLIENTSEND_START"))
					{
						int size = Common.Utility.ParseUpcomingByteSize(a_pData.ToString());
						// Creates this user's reassembly array of the announced size, into which
						// split chunks are added.
						this.m_objUserDataMerger.CreateUserDataArray(user, size);
					}
					else if(a_pData.ToString().Equals("_|_CLIENTSEND_END"))
					{
						// Delivers the reassembled data and then drops it from the merger.
						SetData(this.m_objUserDataMerger.GetUserDataArray(user));
						this.m_objUserDataMerger.RemoveUserData(user);
					}
					else if(a_pData.ToString().Equals(Common.Constants.MSG_CLIENT_SENDALL))
					{
						// a late joiner asks for the whole whiteboard
						m_FrmMain.BeginInvoke(new MethodInvoker(m_FrmMain.SendAll));
					}
				}
				else if(a_pData is byte[])
				{
					// Only the first byte array after Start pauses, giving the form 500 ms before
					// the data arrives.
					if(this.m_bFirstSendAllEvent && this.m_bInInit)
					{
						this.m_bFirstSendAllEvent = false;
						Thread.Sleep(500);
					}
					if(this.m_blnReceivingObjects)
					{
						// the whole whiteboard arrives in parts which are merged here
						Array dataobj = (Array)a_pData;

						// Parts carrying the whole-whiteboard header are appended without the
						// header. For example, with header length h and a part of length L, L − h
						// bytes are copied at m_mergePosition and the position advances by L − h.
						// A copy that would pass the buffer's end throws and that part is dropped.
						if(IsFirstSendAllPackage(dataobj))
						{
							int length = (int)dataobj.LongLength;
							try
							{
								Array.Copy(dataobj, Common.Utility.GetHeaderLength(Common.Constants.WBDAT), this.m_mergeData, this.m_mergePosition, length - Common.Utility.GetHeaderLength(Common.Constants.WBDAT));
								this.m_mergePosition += (length - Common.Utility.GetHeaderLength(Common.Constants.WBDAT));
							}
							catch(Exception)
							{
							}
						}
						else
						{
							// Other arrays in receive mode are decoded directly; SetData either
							// finishes the transfer or queues the object.
							iResult = SetData(a_pData);
						}						
					}
					else
					{
						// Outside receive mode, chunks recognised as split go to this user's
						// array, but only if CheckUserData accepts the user; otherwise the chunk
						// is dropped.
						if(this.m_objUserDataMerger.IsUserDataSplit((Array)a_pData))
						{
							if(this.m_objUserDataMerger.CheckUserData(user))
							{
								try
								{
									bool msgComplete = this.m_objUserDataMerger.AddChunk(user, (Array)a_pData);

									if(msgComplete)
									{
										SetData(this.m_objUserDataMerger.GetUserDataArray(user));
									}
								}
								catch(OutOfMemoryException)
								{
									// If a chunk cannot be stored for lack of memory, all of this
									// user's partial data is discarded.
									this.m_objUserDataMerger.RemoveUserData(user);
								}
							}
						}
						else
						{
							iResult = SetData(a_pData);
						}
					}
				}
			}
			else if(a_pData is string)
			{
			    // Without a form only the state flags change. The _|_PROP_ commands are handled
			    // only here, and byte arrays are ignored.
			    if(a_pData.ToString().StartsWith("_|_OBJECTSAVAILABLE"))
			    {
					this.m_iUpcomingByteSize = Common.Utility.ParseUpcomingByteSize(a_pData.ToString());
					this.m_bEnableClientGUI = false;
					this.m_blnReceivingObjects = true;
				}
			    else if(a_pData.ToString().Equals("_|_OBJECTSUNAVAILABLE"))
			    {
					this.m_bEnableClientGUI = true;
					this.m_blnReceivingObjects = false;
				}
				else if(a_pData.ToString().Equals("_|_PROP_BLOCK_SEND"))
				{
					this.m_bBlockSend = true;
				}
				else if(a_pData.ToString().Equals("_|_PROP_ALLOW_SEND"))
				{
					this.m_bBlockSend = false;
				}
				else if(a_pData.ToString().Equals("_|_PROP_DISABLE_GUI"))
				{
					this.m_bEnableClientGUI = false;
				}
				else if(a_pData.ToString().Equals("_|_PROP_ENABLE_GUI"))
				{
					this.m_bEnableClientGUI = true;
				}
			}

			// Nonzero only when SetData returned -1 for a directly decoded array.
			return iResult;
		}

		private bool IsCurrentUser(object user)
		{
			return ((this.m_objUser == null) || (this.m_objUser.ToString() != user.ToString()));
		}

		/// <summary>
		/// Check whether the data starts with the whiteboard data header
		/// </summary>
		/// <param name="dataobj"></param>
		/// <returns></returns>
		private bool IsFirstSendAllPackage(Array dataobj)
		{
			// Compares the first h elements with WBDAT and then WBDELIM, where h is the header
			// length. With WBDAT of length n, positions 0..n−1 are checked against WBDAT and
			// n..h−1 against WBDELIM, stopping at the first mismatch. Arrays shorter than h, or h
			// of 0, give false. This is the layout SendAllData writes.
			bool dataChecker = false;
			Array whiteboardData = Common.Constants.WBDAT;
			Array whiteboardDelim = Common.Constants.WBDELIM;
			int cmcdatalength = Common.Utility.GetHeaderLength(Common.Constants.WBDAT);
			if(dataobj.Length > cmcdatalength - 1)
			{
				for(int i=0; i < cmcdatalength; i++)
				{
					if(i < whiteboardData.Length)
					{
						// Object.Equals compares the boxed element values, not references.
						dataChecker = Object.Equals(dataobj.GetValue(i), whiteboardData.GetValue(i));
					}
					else
					{
						dataChecker = Object.Equals(dataobj.GetValue(i), whiteboardDelim.GetValue(i - whiteboardData.Length));
					}

					if(!dataChecker)	
					{
						break;
					}
				}
			}
			return dataChecker;
		}

		private void OnClosingHandler(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// When the user closes the form, the GUI is closed and the component stopped; e.Cancel
			// false lets the close go ahead.
			this.m_FrmMain.CloseGUI();
			this.Stop();
			e.Cancel = false;
		}

		/// <summary>
		/// Form loaded, set properties
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnLoadHandler(object sender, System.EventArgs e)
		{
			// Setting this flag releases any DataReceived call waiting in its poll loop.
			this.m_bGUILoaded = true;
			if(m_FrmMain.InvokeRequired)
			{
				MethodInvoker winPlacementMethod = new MethodInvoker(this.UpdateGUIBoundsFromRegister);
				winPlacementMethod.BeginInvoke(null, null);
			}
			else
			{
				this.UpdateGUIBoundsFromRegister();
			}

		}

		/// <summary>
		/// Close requested from the GUI, stop the component
		/// </summary>
		private void OnSendCloseHandler()
		{
			Stop();
		}

		/// <summary>
		/// Send whole whiteboard to all the users
		/// </summary>
		/// <param name="message"></param>
		private void OnSendDataHandler(ArrayList message)
		{
			// Goes through SendData(ArrayList) to SendData(object), which sends a whole-whiteboard
			// list in framed parts.
			SendData(message);
		}

		private void OnSendObjectHandler(object graph)
		{
			SendData(graph);
		}

		private void OnSendMsgHandler(string msg)
		{
		}

		/// <summary>
		/// Data received, convert it to scraps and send different events according to results
		/// </summary>
		/// <param name="bData"></param>
		private long SetData(object bData)
		{
			
			long iResult = 0;
			// Decompression runs outside the try block, so its exceptions reach the caller rather
			// than the catch blocks below.
			byte [] inputb = LZOCompressor.Decompress((byte[])bData);
			MemoryStream objMemoryStream = new MemoryStream(inputb);
			try
			{
				BinaryFormatter formatter = new BinaryFormatter();
				// GraphBinder is the SerializationBinder that maps serialized type names to types
				// during Deserialize.
				formatter.Binder = new GraphBinder();

				object scrap = (object)formatter.Deserialize(objMemoryStream);

				if(objMemoryStream != null)
				{
					objMemoryStream.Flush();
					objMemoryStream.Close();
				}

				// In receive mode, an ArrayList whose element 1 is a type ending in "GraphList"
				// completes the transfer. The form is unlocked, the list is delivered, then each
				// queued object is delivered in arrival order, the queue is cleared and receive
				// mode ends. Other objects are queued.
				if(this.m_blnReceivingObjects && scrap is ArrayList)
				{
					string type = ((ArrayList)scrap)[1].GetType().Name;
					if(type.EndsWith("GraphList"))
					{
						if(this.m_FrmMain.InvokeRequired)
						{
							object[] args = new object[]{true};
							// Calls queued through BeginInvoke run on the form's thread in the
							// order posted, so unlocking precedes delivery.
							this.m_FrmMain.BeginInvoke(new UpdateComplete(this.UpdateData), args);
							object[] args2 = new object[]{scrap};
							this.m_FrmMain.BeginInvoke(new UpdateDataReceived(this.UpdateOthersData), args2);
							foreach(ArrayList arr in this.m_UpComingGraphs)
							{
								if(this.m_FrmMain.InvokeRequired)
								{
									object[] args3 = new object[]{arr};
									this.m_FrmMain.BeginInvoke(new UpdateDataReceived(this.UpdateOthersData), args3);
								}
								else
								{
									this.m_FrmMain.DataReceived(arr);
								}
							}
						}
						else
						{
							this.UpdateData(true);
							this.m_FrmMain.DataReceived(scrap);
							foreach(ArrayList arr in this.m_UpComingGraphs)
							{
								this.m_FrmMain.DataReceived(arr);
							}
						}
						this.m_UpComingGraphs.Clear();
						this.m_blnReceivingObjects = false;
						return 0;
					}
					else
					{
						this.m_UpComingGraphs.Add(scrap);
					}
				}
				if(this.m_FrmMain.InvokeRequired)
				{
					object[] args = new object[]{scrap};
					this.m_FrmMain.BeginInvoke(new UpdateDataReceived(this.UpdateOthersData), args);
				}
				else
				{
					this.m_FrmMain.DataReceived(scrap);
				}
			}
			catch(SerializationException exp)
			{
				Trace.WriteLine("Whiteboard: Received antiserialized stuff..." + exp.Message);
				iResult = -1;
			}
			catch(InvalidCastException)
			{
				Trace.WriteLine("Whiteboard made illegal type cast!!! Check eventhandler implementation!");
				iResult = -1;
			}
			catch (NullReferenceException exp)
			{
				Trace.WriteLine("Whiteboard Receive failed -->\n" + exp.Message);
				iResult = -1;
			}
			finally
			{
				if(iResult == -1)
				{
					Trace.WriteLine("Whiteboard: Serializin was failed. This is propably command string...");
				}

				if(objMemoryStream != null)
				{
					// Closing a MemoryStream twice is allowed, so the earlier close in the try
					// block does no harm here.
					objMemoryStream.Flush();
					objMemoryStream.Close();
				}
			}
			return iResult;
		}

		/// <summary>
		/// Pass received data to the GUI
		/// </summary>
		/// <param name="data"></param>
		private void UpdateOthersData(object data)
		{
				this.m_FrmMain.DataReceived(data);
		}

		/// <summary>
		/// Lock or release the GUI
		/// </summary>
		/// <param name="release"></param>
		private void UpdateData(bool release)
		{
			// release false locks the form and release true unlocks it; the announced byte size is
			// passed along either way.
			this.m_FrmMain.UpComingBytSize = this.m_iUpcomingByteSize;
			this.m_FrmMain.LockForm = !release;
		}

		/// <summary>
		/// Send graphObjects list to the server
		/// </summary>
		/// <param name="array"></param>
		public void SendData(ArrayList array)
		{
			SendData((object)array);
		}

		/// <summary>
		/// Serialize, compress and send the data
		/// </summary>
		/// <param name="data"></param>
		private void SendData(object data)
		{
			// Null data is ignored.
			if(data != null)
			{

				MemoryStream objMemoryStream = new MemoryStream();

				try
				{
					BinaryFormatter formatter = new BinaryFormatter();
					formatter.Serialize(objMemoryStream, data);					
					byte[] observer = objMemoryStream.GetBuffer();
					
					// The serialized bytes are compressed before the size check, so the thresholds
					// below apply to compressed length.
					byte[] compressedData = LZOCompressor.Compress(observer);
					ICommonOwner m_Owner = (ICommonOwner)this.m_Owner;
					// the whole whiteboard goes in parts that the receivers merge, other large data in the client's parts
					if(data is ArrayList && ((ArrayList)data).Count > 1 && ((ArrayList)data)[1] != null && ((ArrayList)data)[1].GetType().Name.EndsWith(Common.Constants.TYPENAME_GL))
						this.SendAllData(compressedData);
					else if(compressedData.Length > 1024000)
						this.SplitSentData(compressedData);
					else
						this.SendData(this.m_objClassRoom, this.m_objSession, compressedData);
				}
				catch(Exception)
				{
				}
				finally
				{
					if(objMemoryStream != null)
					{
						objMemoryStream.Flush();
						objMemoryStream.Close();
					}
				}
			}
		}
			
		/// <summary>
		/// Set GUI bounds from register and control that the form doesnt cover the whole screen
		/// </summary>
		private void UpdateGUIBoundsFromRegister()
		{
			// Tries the current user's saved placement first, then the local machine's, and then
			// null, which the WindowPlacer call is given for defaults. The placement is then
			// clamped to the screens.
			int Retval = 0;
			
			WindowPlacer SW =  new WindowPlacer();
			
			try
			{
				Retval = SW.LoadSettings(m_FrmMain.Handle, Registry.CurrentUser);
			}
			catch(Exception)
			{
				Trace.WriteLine("Whiteboard: UpdateGUIBoundsFromRegister with CurrentUser failed/not found!");
				Retval = -1;
			}

			if(Retval == -1)
			{
				try
				{
					Retval = SW.LoadSettings(m_FrmMain.Handle, Registry.LocalMachine);
					if(Retval == -1)
					{
						// Use default values
						Retval = SW.LoadSettings(m_FrmMain.Handle, null);
					}
				}
				catch(Exception)
				{
					Trace.WriteLine("Whiteboard: UpdateGUIBoundsFromRegister with LocalMachine failed/not found!");
					Retval = -1;
				}
			}
			
			// resize the GUI to display fully
			UpdateGuiCoOrdinates();
		}
		
				
		/// <summary>
		/// Load GUI bounds from the given registry key
		/// </summary>
		/// <param name="RegKey"></param>
		/// <returns></returns>
		private int UpdateGUIBoundsFromRegister(Microsoft.Win32.RegistryKey RegKey)
		{
			// Single-key variant that returns the WindowPlacer result as is.
			int Retval = 0;
			
			WindowPlacer SW = new WindowPlacer();
			
			Retval = SW.LoadSettings(m_FrmMain.Handle, RegKey);
			
			SW = null;
			
			return Retval;
		}
		
		/// <summary>
		/// Read setting from registry
		/// </summary>
		/// <param name="ValueName"></param>
		/// <param name="RegKey"></param>
		/// <returns></returns>
		public object ReadSetting(string ValueName, Microsoft.Win32.RegistryKey RegKey)
		{
			// Opens the whiteboard subkey read-only under RegKey. It returns the value, null when
			// RegKey, the subkey or the value is missing, or -1 when an exception occurs.
			object value = null;
			RegistryKey objRegKey = null;

			try
			{
				if(RegKey != null)
				{
					objRegKey = RegKey.OpenSubKey("SOFTWARE\\Pridelio\\Shared Components\\Whiteboard",false);
					if(objRegKey != null)
					{
						value = objRegKey.GetValue(ValueName, null);
					}
				}
			}
			catch(Exception)
			{
				value = -1;
			}
			finally
			{
				// close key
				if (objRegKey != null)
				{
					objRegKey.Close();
				}
				if(RegKey != null)
				{
					// The root key passed in is closed here as well, so callers must not reuse it.
					RegKey.Close();
				}
			}
			return value;
		}
		
		/// <summary>
		/// Save GUI bounds for the current user
		/// </summary>
		/// <returns></returns>
		private int SaveGUIBoundsToRegister()
		{
			// Returns the WindowPlacer result, or -1 if saving threw.
			int Retval = 0;
			
			WindowPlacer SW = new WindowPlacer();
			try
			{
				Retval = SW.SaveSettings(m_FrmMain.Handle, Registry.CurrentUser);
			}
			catch(Exception)
			{
				Trace.WriteLine("Whiteboard: UpdateGUIBoundsToRegister with current user failed!");
				Retval = -1;
			}
			
			SW = null;
			
			return Retval;
		}
		
		/// <summary>
		/// Save GUI location and size to the given registry key
		/// </summary>
		/// <param name="RegKey"></param>
		/// <returns></returns>
		private int SaveGUIBoundsToRegister(Microsoft.Win32.RegistryKey RegKey)
		{
			// Opens the subkey for writing or creates it. Location and Size are stored as "X,Y"
			// and "Width,Height" strings, for example "100,50" and "800,600". Returns 0 on success
			// and -1 on failure, and closes RegKey.
			int Retval = 0;
			
			RegistryKey SubKey = null;
			bool doesExist = false;
			
			try
			{
				// check if key exists
				SubKey = RegKey.OpenSubKey("SOFTWARE\\Pridelio\\Shared Components\\Whiteboard", true);
				if (SubKey != null)
				{
					doesExist = true;
				}
				else
				{ 
					SubKey = RegKey.CreateSubKey("SOFTWARE\\Pridelio\\Shared Components\\Whiteboard"); 
				}
				
				if (doesExist || SubKey != null)
				 {
					
					SubKey.SetValue("Location", m_FrmMain.Location.X.ToString()+ ',' + m_FrmMain.Location.Y.ToString());
					SubKey.SetValue("Size", m_FrmMain.Size.Width.ToString() + ',' + m_FrmMain.Size.Height.ToString());
				}
				else
				{
					Retval = -1;
				}
			}
			catch(Exception)
			{
				Retval = -1;
			}
			finally
			{
				// close key
				if (SubKey != null)
				{
					SubKey.Close();
				}
				if(RegKey != null)
				{
					RegKey.Close();
				}
			}
			return Retval;
		}
		
		/// <summary>
		/// Move and resize the GUI so that it fits on the screens
		/// </summary>
		/// <returns></returns>
		private bool UpdateGuiCoOrdinates()
		{
			// Starts from the primary screen's working area; with more than one screen the left,
			// right and top limits extend to the screens' bounds.
			bool result = false;
			
			// get the areas working bounds from all screens
			System.Drawing.Rectangle rWorkingBounds = Screen.GetWorkingArea(Screen.PrimaryScreen.Bounds);
			
			int minWidth = rWorkingBounds.Left;
			int maxWidth = rWorkingBounds.Right;
			int minHeight = rWorkingBounds.Top;
			int maxHeight = rWorkingBounds.Bottom;
			
			//Work out the working bounds for the screen taking into account there might be more
			//than one monitor.
			// get all screens
			Screen[] screenArray = Screen.AllScreens;
			
			Screen scrMain = Screen.PrimaryScreen;
			
			if(screenArray.Length > 1)
			{
				foreach(Screen scr in screenArray)
				{
					rWorkingBounds = scr.WorkingArea;
					if(rWorkingBounds.Left < minWidth)
						minWidth = scr.Bounds.Left;
					
					rWorkingBounds = scr.WorkingArea;
					if(rWorkingBounds.Right > maxWidth)
						maxWidth = scr.Bounds.Right;
					
					rWorkingBounds = scr.WorkingArea;
					// maxHeight drops to the bottom of any screen whose working area ends above
					// it. A screen whose working area reaches at least maxHeight becomes scrMain
					// instead, so scrMain ends as the last such screen in the list.
					if(rWorkingBounds.Bottom < maxHeight)
					{
						maxHeight = scr.Bounds.Bottom;
					}
					else
					{
						scrMain = scr;
					}

					rWorkingBounds = scr.WorkingArea;
					if(rWorkingBounds.Top < minHeight)
						minHeight = scr.Bounds.Top;
				}
			}
			
			System.Drawing.Rectangle finalWorkingArea = new Rectangle(minWidth, minHeight, maxWidth-minWidth, maxHeight-minHeight);

			// check whether the center of the form is in the main screen
			bool centerInMain = false;
			// The centre test runs only when the form overlaps scrMain; otherwise centerInMain
			// stays false and the limits of the combined area are used.
			rWorkingBounds = scrMain.Bounds;
			if(rWorkingBounds.IntersectsWith(m_FrmMain.Bounds))
			{
				System.Drawing.Point center = new Point(m_FrmMain.Left + m_FrmMain.Width/2, m_FrmMain.Top + m_FrmMain.Height/2);
				centerInMain = scrMain.Bounds.Contains(center);
			}
			
			// The form is left alone if it lies inside the combined area or wholly inside
			// scrMain's bounds.
			if(!finalWorkingArea.Contains(m_FrmMain.Bounds))
			{
				result = scrMain.Bounds.Contains(m_FrmMain.Bounds);
			}
			else
			{
				result = true;
			}
			
			if (!result)
			{
				int off = 0;
				// check for min values, if form is outside from top
				if (m_FrmMain.Top < minHeight)
				{
					off = minHeight - m_FrmMain.Top;
					m_FrmMain.Top += off;
					
					if(centerInMain)
					{
						if(m_FrmMain.Bottom > scrMain.WorkingArea.Bottom)
						{
							off = m_FrmMain.Bottom - scrMain.WorkingArea.Bottom;
							m_FrmMain.Height -= off;
						}
					}
					else if(m_FrmMain.Bottom > maxHeight)
					{
						off = m_FrmMain.Bottom - maxHeight;
						m_FrmMain.Height -= off;
					}
				}

				// A form below the bottom is moved up by the overflow; if that pushes it above
				// minHeight, it is put back and shortened by the same amount. For example, with
				// maxHeight 1040, Top 500 and Height 1200, Top becomes −160, then Top becomes 0
				// and Height 1040.
				if(centerInMain)
				{
					if(m_FrmMain.Bottom > scrMain.WorkingArea.Bottom)
					{
						off = m_FrmMain.Bottom - scrMain.WorkingArea.Bottom;
						m_FrmMain.Top -= off;
						
						if (m_FrmMain.Top < minHeight)
						{
							off = minHeight - m_FrmMain.Top;
							m_FrmMain.Top += off;
							m_FrmMain.Height -= off;
						}
					}
				}
				else if(m_FrmMain.Bottom > maxHeight)
				{
					off = m_FrmMain.Bottom - maxHeight;
					m_FrmMain.Top -= off;
					
					if (m_FrmMain.Top < minHeight)
					{
						off = minHeight - m_FrmMain.Top;
						m_FrmMain.Top += off;
						m_FrmMain.Height -= off;
					}
				}

				// The left and right edges are corrected in the same way, using minWidth and
				// maxWidth.
				if (m_FrmMain.Left < minWidth)
				{
					off = minWidth - m_FrmMain.Left;
					m_FrmMain.Left += off;
					if(m_FrmMain.Right > maxWidth)
					{
						off = m_FrmMain.Right - maxWidth;
						m_FrmMain.Width -= off;
					}
				}

				if(m_FrmMain.Right > maxWidth)
				{
					off = m_FrmMain.Right - maxWidth;
					m_FrmMain.Left -= off;
					
					if (m_FrmMain.Left < minWidth)
					{
						off = minWidth - m_FrmMain.Left;
						m_FrmMain.Left += off;
						m_FrmMain.Width -= off;
					}
				}
			}
				
			Trace.WriteLine("Trying to resize GUI!");
		        
			m_FrmMain.Update();
			return result;
		}
		
		/// <summary>
		/// Send the whole whiteboard in parts with the whiteboard data header, announced with its size
		/// </summary>
		/// <param name="compressedData"></param>
		private void SendAllData(byte [] compressedData)
		{
			// Sends the announcement and start messages with the full length, then parts of up to
			// 1024000 bytes each behind the WBDAT and WBDELIM header, then the end message. For
			// example, 2,500,000 bytes go as parts of 1,024,000, 1,024,000 and 452,000. Empty data
			// sends only the three messages.
			int size = 1024000;
			int headerLength = Common.Utility.GetHeaderLength(Common.Constants.WBDAT);
			this.SendData(this.m_objClassRoom, this.m_objSession, Common.Constants.MSG_OBJECTS_AVAILABLE + Common.Constants.CMD_CMDPARAMDELIM + compressedData.Length);
			this.SendData(this.m_objClassRoom, this.m_objSession, Common.Constants.MSG_SENDALL_START + Common.Constants.CMD_CMDPARAMDELIM + compressedData.Length);
			for(int position = 0; position < compressedData.Length; position += size)
			{
				int length = Math.Min(size, compressedData.Length - position);
				byte[] part = new byte[headerLength + length];
				Array.Copy(Common.Constants.WBDAT, 0, part, 0, Common.Constants.WBDAT.Length);
				Array.Copy(Common.Constants.WBDELIM, 0, part, Common.Constants.WBDAT.Length, Common.Constants.WBDELIM.Length);
				Array.Copy(compressedData, position, part, headerLength, length);
				this.SendData(this.m_objClassRoom, this.m_objSession, part);
			}
			this.SendData(this.m_objClassRoom, this.m_objSession, Common.Constants.MSG_SENDALL_END);
		}

		/// <summary>
		/// Send the compressed data in parts
		/// </summary>
		/// <param name="compressedData"></param>
		/// <returns></returns>
		private bool SplitSentData(byte [] compressedData)
		{
			// The start message carries the total length, for example
			// "_|_CLIENTSEND_START=2500000", so receivers can size their per-user array.
			string sendAllStart = "_|_CLIENTSEND_START" + '=';
			bool classroomChecker = true;
			bool completed = false;
			int size = 1024000;
            
			int dataLength = compressedData.Length;
			// The chunk count is the whole number of full chunks, at least 1. The last chunk takes
			// the remainder, so it can exceed size: 2,500,000 bytes give 2 chunks, of 1,024,000
			// and 1,476,000.
			int numOfScraps = dataLength / size;
            
			int counter = 0;
			int length = 0;
			
			if(dataLength < size)
			{
				numOfScraps = 1;
			}
			sendAllStart += dataLength;
            
			ICommonOwner m_Owner = (ICommonOwner)this.m_Owner;
			this.SendData(this.m_objClassRoom, this.m_objSession, sendAllStart);
			
			while(!completed)
			{
				int finalSize = size;
				
				if(counter == numOfScraps-1)
				{
					finalSize = dataLength-(size*counter);
					completed = true;
				}
				if(finalSize < numOfScraps)
				{
					completed = true;
				}
				
				// Each chunk is prefixed with CLDAT and WBDELIM, which the receiving merger
				// recognises as split data.
				byte[] fianlData = new byte[finalSize + Common.Utility.GetHeaderLength(Common.Constants.CLDAT)];
				
				try
				{
					Array.Copy(Common.Constants.CLDAT, 0, fianlData, 0, Common.Constants.CLDAT.Length);
					Array.Copy(Common.Constants.WBDELIM, 0, fianlData, Common.Constants.CLDAT.Length, Common.Constants.WBDELIM.Length);
					Array.Copy(compressedData, length, fianlData, Common.Utility.GetHeaderLength(Common.Constants.CLDAT), fianlData.Length - Common.Utility.GetHeaderLength(Common.Constants.CLDAT));
				}
				catch(ArgumentException )
				{
					Trace.WriteLine("Whiteboard: Splitting failed!");
					// A failed copy only sets the false result; the chunk is still sent and the
					// loop goes on.
					classroomChecker = false;
				}
				length += finalSize;
				SendData(this.m_objClassRoom, this.m_objSession, fianlData);
				counter ++;
			}
			return classroomChecker;
		}
		
		/// <summary>
		/// This is needed for thread safe invoking
		/// </summary>
		private void OnSendCurrentCultureHandler()
		{
			// Answers the form's request for the culture with the stored value, on the form's
			// thread.
			if(this.m_FrmMain != null)
			{
				if(m_FrmMain.InvokeRequired)
				{
					object[] args = new object[]{this.m_strCulture};
					m_FrmMain.BeginInvoke(new UpdateLanguageControl(this.UpdateLanguage), args);
				}
				else
				{
					this.UpdateLanguage(this.m_strCulture);
				}
			}
		}

		/// <summary>
		/// Answers the form's request with the stored fit-to-screen setting, in the same way.
		/// </summary>
		private void OnSendFitToScreenHandler()
		{
			if(this.m_FrmMain != null)
			{
				if(m_FrmMain.InvokeRequired)
				{
					object[] args = new object[]{this.m_bFitImage};
					m_FrmMain.BeginInvoke(new UpdateFitImageToScreen(this.UpdateFitImage), args);
				}
				else
				{
					this.UpdateFitImage(this.m_bFitImage);
				}
			}
		}

		/// <summary>
		/// Answers the form's request with the stored auto-paste setting.
		/// </summary>
		private void OnSendAutoPaste()
		{
			if (this.m_FrmMain != null)
			{
				if(m_FrmMain.InvokeRequired)
				{
					object[] args = new object[]{this.m_bAutoPaste};
					m_FrmMain.BeginInvoke(new UpdateAutoPasteControl(this.UpdateAutoPaste), args);
				}
				else
				{
					this.UpdateAutoPaste(this.m_bAutoPaste);
				}
			}
		}

		/// <summary>
		/// Dispose the component
		/// </summary>
		public void Dispose()
		{
			try
			{
				// Only the thread reference is cleared; closing the form and notifying the owner
				// happen in Stop.
				this.m_GUIThread = null;
			}
			catch(Exception )
			{
			}
		}
	}
}
