using System;
using System.Collections;

using EvbeVel;

namespace Pridelio.ExternalApplicationUtil
{
	#region Class AppSideExtAppUtilConnection
	public class AppSideExtAppUtilConnection : ExternalAppUtilConnection
	{        
        private const int MessageStart = 0;
        private const int MessageStop = 1;
        private const int MessageElementData = 2;

        private int utilType;

        public delegate void HandlerReceiveMessage(byte[] data, int length, int messageId, Object classroom, Object destination);
        public event HandlerReceiveMessage eventReceiveMessage;

        #region Constructors
        /// <summary>
		/// Connection constructor
		/// </summary>
        protected AppSideExtAppUtilConnection(ExtUtilConnectionCommons.ConnectionType type, IExternalAppUtilMessagingInteface ownerObject)
			: base(type, ownerObject)
		{
            this.socketHandler = ClientSocketHandler.GetClientSocketHandler(this);
		}
		#endregion 

		/// <summary>
		/// Overridden method.
		/// Called when the socket connection state has been changed.
		/// So the connection should be initialized here when this happens.
		/// </summary>
		/// <param name="conState"></param>
        public override void ConnectionStatusChanged(ExtUtilConnectionCommons.ConnectionState conState)
		{
            if (conState == ExtUtilConnectionCommons.ConnectionState.Open)
            {
                //Send a start message to this using object
                SendData(this.utilType, this.utilType, MessageStart, null, null, null); 
            }
		}

		/// <summary>
		/// Overridden start method.
		/// Called when the start message for the plugin using this external application is handled.
		/// Note: The socketHandler is different for this and SYNEVELSideExtAppUtilConnection.
		/// </summary>
        public override void Start(int utilId, Object aClassroom, Object aSession)
		{
            try
            {
                ExternalApplicationUtilLogger.WriteLog("AppSideExtAppUtilConnection.Start: Start command received, setting utilType to [" + utilId + "]");	
                this.utilType = utilId;

                if (!this.socketHandler.IsStarted())
                {
                    ExternalApplicationUtilLogger.WriteLog("AppSideExtAppUtilConnection.Start: Sockethandler wasn't started. Starting socketHandler");
                    this.socketHandler.Start();
                }
                else
                {
                    // Send a start message to the socket
                    SendData(this.utilType, this.utilType, MessageStart, null, null, null);
                }
            }
            catch (System.ArgumentException e)
            {
                throw new System.ApplicationException("Fatal error: failed to pass delegate as parameter.", e); 
            }
            catch (Exception e)
            {
                ExternalApplicationUtilLogger.WriteLog("AppSideExtAppUtilConnection.Start: Unknown exception occured: " + e.ToString());
                throw e;
            }
		}

		/// <summary>
		/// Stops the connection and closes the socket
		/// </summary>
        public override void Stop(int utilId, Object aClassroom, Object aSession)
		{
            ExternalApplicationUtilLogger.WriteLog("AppSideExtAppUtilConnection.Stop: Stop command received");
            
            if (this.socketHandler.IsStarted())
            {
                ExternalApplicationUtilLogger.WriteLog("AppSideExtAppUtilConnection.Start: socketHandler is started -> stopping");
                try
                {
                    this.socketHandler.Stop();                    
                }
                catch
                {
                }
            }                
		}

		/// <summary>
		/// Throws NotSupportedException
		/// </summary>
        public override void Properties(int utilId, Object aClassroom, Object aSession, Hashtable aProperties)
		{
			throw new System.NotSupportedException("Properties can not be set from application end");
		}

		/// <summary>
		/// Handler for the incoming SYNEVEL messages
		/// </summary>
		protected override void HandleMessage(ExternalApplicationUtilMessage message)
		{
			ExternalApplicationUtilLogger.WriteLog("AppSideExtAppUtilConnection.HandleMessage: Received message from SYNEVELSide");
			
            // Event forwarding
            ExternalApplicationUtilLogger.WriteLog("AppSideExtAppUtilConnection.PassData: Forwarding message to PlugIn App");
            if ( eventReceiveMessage != null )
            {
                eventReceiveMessage(message.Payload, message.PayloadLength, message.MessageId, message.Classroom, message.Destination);
            }

            owner.ReceiveMessage(message.Payload, message.PayloadLength, message.MessageId, message.Classroom, message.Destination);	
		
			if (message.MessageId == MessageStop)
			{
				ExternalApplicationUtilLogger.WriteLog("AppSideExtAppUtilConnection.HandleMessage: Stop message received -> No action");
				return;
			}
		}

		/// <summary>
		/// Method for sending data from the external application to the SYNEVEL side
		/// </summary>
        public override void PassData(byte[] data, int aSendToUtilType, Object aClassroom, Object aSession)
		{
            base.SendData(aSendToUtilType, this.utilType, MessageElementData, data, aClassroom, aSession);
		}


        public override void PassData(byte[] data, Object aClassroom, Object aSession)
        {
            base.SendData(this.utilType, this.utilType, MessageElementData, data, aClassroom, aSession);
        }


        /// <summary>
		/// Creates the application side connection instance.
		/// </summary>
		/// <param name="type">Connection type. This can be connection from application to SYNEVEL or from SYNEVEL to application.</param>
		/// <param name="ownerObject">Owner that receives the messages.</param>
		public static void InitExtAppConnection(ExtUtilConnectionCommons.ConnectionType type, IExternalAppUtilMessagingInteface ownerObject)
		{
            ExternalApplicationUtilLogger.WriteLog("AppSideExtAppUtilConnection.InitExpAppConnection: Initializing connection");

            ExternalApplicationUtilLogger.WriteLog("AppSideExtAppUtilConnection.InitExpAppConnection: Connection not alive, connecting");
            ExternalAppUtilConnection.extAppConnetion = new AppSideExtAppUtilConnection(type, ownerObject);

		}
	}
	#endregion
}
