using Microsoft.Win32;
using System.Net.Sockets;

namespace Pridelio.ExternalApplicationUtil
{
	public class ExtUtilConnectionCommons
	{
		#region Enums

		public enum ConnectionState
		{
			Closed	= 1,
			Opening	= 2,
			Open	= 3,
			Closing = 4
		}

		public enum ConnectionType
		{
			SYNEVELConnection = 1,
			ExtAppConnection = 2,
		}

		public enum MessageId
		{
			Start = 0,
			Stop = 1,
			Data = 2,
			Properties = 3,
			Custom = 100
		}

        #endregion // Enums

        #region Properties

        private static int port = 2441;
        public static string Ip = "127.0.0.1";
        public static int MaxConnections = 32;


        /// <summary>
        /// A Port number for this external app util connection from registry
        /// </summary>
        public static int Port 
        {
            get
            {
                Microsoft.Win32.RegistryKey CUKey = Microsoft.Win32.Registry.CurrentUser;
                Microsoft.Win32.RegistryKey extUtilKey = CUKey.OpenSubKey(@"Software\Pridelio\Shared Components\SYNEVEL\ExternalApp", false);
                
                if(extUtilKey != null)
                {
		            ExtUtilConnectionCommons.port = (int)extUtilKey.GetValue("Port", 2441);
		            extUtilKey.Close();
                }

                CUKey.Close();

                return ExtUtilConnectionCommons.port;
            }
			set
			{
				ExtUtilConnectionCommons.port = value;
				Microsoft.Win32.RegistryKey CUKey = Microsoft.Win32.Registry.CurrentUser;
				Microsoft.Win32.RegistryKey createdKey = CUKey.CreateSubKey(@"Software\Pridelio\Shared Components\SYNEVEL\ExternalApp", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
				if(createdKey != null)
				{
					createdKey.Close();
				}
				Microsoft.Win32.RegistryKey extUtilKey = CUKey.OpenSubKey(@"Software\Pridelio\Shared Components\SYNEVEL\ExternalApp", true);
								
				if(extUtilKey != null)
				{
					extUtilKey.SetValue("Port", port, Microsoft.Win32.RegistryValueKind.DWord);
					extUtilKey.Close();
				}

                CUKey.Close();
			}
        }

		#endregion // Properties
        
		#region Socket stuff

		internal class SocketStateObject
		{
			// Size of receive buffer.
			public const int BufferSize = 131072;

			// Client  socket.
			public Socket clientSocket = null;

			// Receive buffer.
			public byte[] buffer = new byte[BufferSize];

			// Received data.
			public DynamicByteQueue dataQueue = new DynamicByteQueue();
		} // End of class SocketStateObject
        
        #endregion // Socket stuff
    
        #region Util connection stuff

        /// <summary>
        /// Internal class for containing sessions
        /// </summary>
        internal class UtilSession
        {
            /// <summary>
            /// session id
            /// </summary>
            private object session;

            /// <summary>
            /// classroom
            /// </summary>
            private object classroom;

            /// <summary>
            /// properties for the session
            /// </summary>
            private System.Collections.Hashtable properties;

            /// <summary>
            /// message queue for messages to-be-sent before actual connection has been established
            /// </summary>
            public DynamicMessageQueue PendingMessages;

            /// <summary>
            /// session
            /// </summary>
            public object Session
            {
                get { return this.session; }
                set { this.session = value; }
            }

            /// <summary>
            /// classroom
            /// </summary>
            public object Classroom
            {
                get { return this.classroom; }
                set { this.classroom = value; }
            }

            /// <summary>
            /// properties
            /// </summary>
            public System.Collections.Hashtable Properties
            {
                get { return this.properties; }
                set { this.properties = value; }
            }
        };


        /// <summary>
        /// Internal class for containing arrays
        /// </summary>
        internal class UtilSessionContainer
        {
            #region Variables

            System.Collections.Hashtable list;

            #endregion // Variables

            #region Constructor

            /// <summary>
            /// Constructor
            /// </summary>
            public UtilSessionContainer()
            {
                this.list = new System.Collections.Hashtable();
            }

            #endregion // Constructor

            #region Methods

            /// <summary>
            /// Add session (sockethandler & util connection started by SYNEVEL)
            /// </summary>
            /// <param name="aClassroom"></param>
            /// <param name="aSession"></param>
            /// <param name="type">util type, hashtable will have one arraylist containing session objects identified by type</param>
            public void Add(object aClassroom, object aSession, int type)
            {
                ExtUtilConnectionCommons.UtilSession so = new ExtUtilConnectionCommons.UtilSession();
                so.Session = aSession;
                so.Classroom = aClassroom;

                System.Collections.ArrayList utilTypeList = null;
                if (!list.ContainsKey(type))
                {
                    utilTypeList = new System.Collections.ArrayList();
                    list.Add(type, utilTypeList);
                }
                else
                {
                    utilTypeList = (System.Collections.ArrayList)list[type];
                }

                if (utilTypeList != null)
                {
                    // check that this combination of object already exists and is not added to the list again
                    bool found = false;
                    foreach (object obj in utilTypeList)
                    {
                        ExtUtilConnectionCommons.UtilSession tmp = (ExtUtilConnectionCommons.UtilSession)obj;
                        if (tmp.Classroom.Equals(so.Classroom) && tmp.Session.Equals(so.Session))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                        utilTypeList.Add(so);
                }
            }

            /// <summary>
            /// Get all sessions matching util type
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
            public System.Collections.ArrayList GetSessions(int type)
            {
                return (System.Collections.ArrayList)list[type];
            }

            /// <summary>
            /// Remove session (sockethandler & util connection stopped by SYNEVEL)
            /// </summary>
            /// <param name="aClassroom"></param>
            /// <param name="aSession"></param>
            /// <param name="type">util type, hashtable will have one arraylist containing session objects identified by type</param>
            public void Remove(object aClassroom, object aSession, int type)
            {
                System.Collections.ArrayList utilTypeList = (System.Collections.ArrayList)list[type];
                if (utilTypeList != null)
                {
                    for (int i = utilTypeList.Count - 1; i >= 0; i--)
                    {
                        ExtUtilConnectionCommons.UtilSession so = (ExtUtilConnectionCommons.UtilSession)utilTypeList[i];
                        if (so.Classroom.Equals(aClassroom) && so.Session.Equals(aSession))
                        {
                            utilTypeList.RemoveAt(i);
                        }
                    }
                }

                if (utilTypeList != null && utilTypeList.Count == 0)
                {
                    list.Remove(type);
                }
            }

            public int Count
            {
                get
                {
                    return list.Count;
                }
            }

            #endregion // Methods
        };


        #endregion // Util connection stuff
    
    } // End of class ExtUtilConnectionCommons    

}
