using System;
using System.Collections;

using EvbeVel;

namespace Pridelio.ExternalApplicationUtil
{
	#region Abstract class ExternalAppUtilConnection
	public abstract class ExternalAppUtilConnection : IExternalApplicationUtilInterface, IExternalUtilSocketOwnerInterface
	{
        static protected ExternalAppUtilConnection extAppConnetion = null;

        protected IExtUtilSocketInterface socketHandler;
        protected IExternalAppUtilMessagingInteface owner;

		public const int MessageHeaderLength = 5;		// int message payload length + delimiter char
		public const char MessageDelimiterChar = '#';	// delimiter char for the parser when receiving data

		#region Constructors
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="type">Connection type. This can be connection from application to SYNEVEL or from SYNEVEL to application.</param>
		/// <param name="ownerObject">Owner that receives the messages.</param>
		protected ExternalAppUtilConnection(ExtUtilConnectionCommons.ConnectionType type, IExternalAppUtilMessagingInteface ownerObject)
		{
			this.owner = ownerObject as IExternalAppUtilMessagingInteface;

			if (this.owner == null)
			{
				throw new ArgumentException("Owner cannot be null.", "ownerObject");
			}

			this.LoadSettings();
		}
		#endregion

		protected void LoadSettings()
		{
			return;
		}

        #region Get ExternalApplicationUtilConnection instance
        /// <summary>
		/// Get a ExternalAppUtilConnection instance based on the connection type, this can be an AppSideExtAppUtilConnection or SYNEVELSideExtAppUtilConnection.
		/// </summary>
		public static ExternalAppUtilConnection GetExtAppConnection(ExtUtilConnectionCommons.ConnectionType type, IExternalAppUtilMessagingInteface ownerObject)
		{
            switch (type)
			{
                // Create a connection from SYNEVEL to the application
				case ExtUtilConnectionCommons.ConnectionType.SYNEVELConnection:
				{
                    SYNEVELSideExtAppUtilConnection.InitExtAppConnection(type, ownerObject);
					break;
				}
                // Create a connection from the application to the SYNEVEL
                case ExtUtilConnectionCommons.ConnectionType.ExtAppConnection:
				{
                    AppSideExtAppUtilConnection.InitExtAppConnection(type, ownerObject);
					break;
				}
			}
			return ExternalAppUtilConnection.extAppConnetion;
		}
		#endregion

		#region IExternalApplicationUtilInterface interface

		/// <summary>
		/// Called when a start message of the util is received to start the util.
		/// So if the application connection is not alive yet it should be initiated a this point
		/// </summary>
		public abstract void Start(int utilId, Object aClassroom, Object aSession);

		/// <summary>
		/// Called when a stop message is received, the external application should handle this and stop itself if it's running.
		/// </summary>
		public abstract void Stop(int utilId, Object aClassroom, Object aSession);

		/// <summary>
		/// Called when a message of element properties are received, the external application should handle it and execute the neccessary commands.
		/// </summary>
		public abstract void Properties(int utilId, Object aClassroom, Object aSession, Hashtable aProperties);

		/// <summary>
		/// Called to pass data to the external application
		/// </summary>
		public abstract void PassData(byte[] data, Object aClassroom, Object aSession);

        /// <summary>
        /// Called to pass data to the external application
        /// </summary>
        public abstract void PassData(byte[] data, int aSendToUtilType, Object aClassroom, Object aSession);

		#endregion

		#region ExtUtilInterface custom members

		/// <summary>
		/// Called when the state of the socket connection changes.
		/// This should be handled to start the connection when the connection state == open
		/// </summary>
		/// <param name="conState"></param>
		public abstract void ConnectionStatusChanged(ExtUtilConnectionCommons.ConnectionState conState);

		#endregion

		/// <summary>
		/// Handles a parsed incoming message.
		/// </summary>
		/// <param name="message"></param>
		protected abstract void HandleMessage(ExternalApplicationUtilMessage message);


		/// <summary>
		/// Send a data message to this using object
		/// </summary>
		public void SendData(int utilId, int fromUtilId, int messageId, byte[] data, Object aClassroom, Object aSession)
		{
            ExternalApplicationUtilMessage message= new ExternalApplicationUtilMessage();
            message.Classroom = aClassroom;
            message.Destination = aSession;
            message.Payload = data;
            message.MessageId = messageId;
            message.UtilId = utilId;
            message.FromUtilId = fromUtilId;

			int length = 0;
			byte[] messageBytes = message.GetBytes();
            if ( messageBytes != null )
            {
                length = messageBytes.Length;
            }

			// Add a message header to the byte array
			byte[] sendData = ExternalApplicationUtilMessage.AddHeader(messageBytes, length);
			
			this.socketHandler.Send(sendData, sendData.Length, utilId);
		}

		/// <summary>
		/// Called when new data has been received
		/// </summary>
		public void ReceiveData(DynamicByteQueue dataQueue, ref int utilId)
		{
            ExternalApplicationUtilMessage message = null;
			while( (message = ReadMessages(dataQueue)) != null )
			{
                utilId = message.FromUtilId;
				this.HandleMessage(message);
			}
		}

		/// <summary>
		/// Parse the data and create a message out of it
		/// </summary>
		/// <param name="dataQueue"></param>
		/// <returns></returns>
        private ExternalApplicationUtilMessage ReadMessages(DynamicByteQueue dataQueue)
		{
			if (dataQueue.Length == 0)
			{
                return null;
			}

            ExternalApplicationUtilMessage message = null;
            int discarded;
            bool resync;

            do
            {
                resync = false;

			while ( dataQueue.Length > 0 )
			{
                byte[] b = dataQueue.Peek(1,out discarded);
				if ( b[0] == ExternalAppUtilConnection.MessageDelimiterChar )
				{
					break;
				}
                dataQueue.Dequeue(1, out discarded);
			}

			if (dataQueue.Length > ExternalAppUtilConnection.MessageHeaderLength)
			{
                byte[] lenBytes = dataQueue.Peek(ExternalAppUtilConnection.MessageHeaderLength, out discarded);
                int messageLength = BitConverter.ToInt32(lenBytes, 1);

                if (messageLength < 0 || messageLength > int.MaxValue - ExternalAppUtilConnection.MessageHeaderLength)
                {
                    // Not a valid header: drop the delimiter and look for the next one
                    dataQueue.Dequeue(1, out discarded);
                    resync = true;
                }
                else if (dataQueue.Length >= ExternalAppUtilConnection.MessageHeaderLength + messageLength)
				{
                    dataQueue.Dequeue(ExternalAppUtilConnection.MessageHeaderLength, out discarded);

                    byte[] messageBytes = dataQueue.Dequeue(messageLength, out discarded);
                    message = ExternalApplicationUtilMessage.ParseMessage(ref messageBytes);
				}
			}
            }
            while (resync);
			
            return message;
		}
	}
	#endregion
}
