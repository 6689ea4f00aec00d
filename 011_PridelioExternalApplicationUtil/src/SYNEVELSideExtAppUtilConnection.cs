/*
 * Connects the SYNEVEL side to external applications through one shared server socket handler,
 * keeping a container of started sessions grouped by util type. Start registers a session and
 * either starts the handler or sends a Start message at once, and Stop sends Stop and then shuts
 * the handler down for the util type or entirely once nothing is left. Outgoing data goes through
 * PassData, which frames each serialized message and, when sending fails, parks it in the matching
 * session's pending queue. Start and Stop arriving from the other side in HandleMessage fan out to
 * every session of that util type, and a Start there also sends stored properties and flushes the
 * pending queue.
 */
using System;
using System.Collections;
using System.Data;
using System.Net.Sockets;

using EvbeVel;

namespace Pridelio.ExternalApplicationUtil
{
	/// <summary>
	/// Implementation of the external util connection for SYNEVEL side
	/// </summary>
	public class SYNEVELSideExtAppUtilConnection : ExternalAppUtilConnection
	{
		#region Variables

        /// <summary>
        /// Container of the started sessions, grouped by util type
        /// </summary>
        private ExtUtilConnectionCommons.UtilSessionContainer sessions;

		#endregion // Variables

		#region Constructors

		/// <summary>
		/// Creates init the external util connection for SYNEVEL side
		/// Use InitExtAppConnection to get the connection object
		/// </summary>
		/// <param name="type">Type of the connection</param>
        /// <param name="ownerObject">Object owning this connection object</param>
		protected SYNEVELSideExtAppUtilConnection(ExtUtilConnectionCommons.ConnectionType type, EvbeVel.IExternalAppUtilMessagingInteface ownerObject)
            : base(type, ownerObject)
		{
			// The container must exist before any Start, Stop or PassData call, because each of
			// them looks sessions up in it.
			this.sessions = new ExtUtilConnectionCommons.UtilSessionContainer();
			// The handler is obtained through a static factory that is given this object, and all
			// sending and starting in this class goes through it.
			socketHandler = ServerSocketHandler.GetServerSocketHandler(this);
		}

		#endregion // Constructors

		#region Methods

		/// <summary>
		/// Init external application util connection handler
		/// Call this method from SYNEVEL, before calling Start or Stop
		/// </summary>
		/// <param name="type"></param>
        /// <param name="ownerObject"></param>
		public static void InitExtAppConnection(ExtUtilConnectionCommons.ConnectionType type, EvbeVel.IExternalAppUtilMessagingInteface ownerObject)
		{
			// Only the first call creates the connection, so later calls with a different type or
			// owner leave the existing object unchanged.
			if (extAppConnetion == null)
			{
                extAppConnetion = new SYNEVELSideExtAppUtilConnection(type, ownerObject);
			}
		}

		#region Overridden methods

        /// <summary>
        /// Called when connection status changes
        /// </summary>
        /// <param name="conState">Connection state</param>
        public override void ConnectionStatusChanged(ExtUtilConnectionCommons.ConnectionState conState)
		{
		}
		
		/// <summary>
		/// Start the util connection
		/// </summary>
        public override void Start(int utilId, object aClassroom, object aSession)
		{
			try
			{
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Start: Start command received");

                // The container ignores a classroom and session pair already listed under this
                // util type, so a repeated Start does not add a duplicate.
                this.sessions.Add(aClassroom, aSession, utilId);

                // When the handler was not yet running, no Start message is sent here; sessions
                // get their Start later, when a Start message for their util type reaches
                // HandleMessage.
                if (!socketHandler.IsStarted())
                {
                    ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Start: Sockethandler wasn't started. Starting socketHandler");

                    socketHandler.Start();
                }
                else
                {
                    ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Start: Sockethandler was started " +
                        "Initializing connection with utilId [" + utilId + "]");

                    // Sends Start only to the session just registered, not to other sessions of
                    // the same util type.
                    InitConnection(utilId, aClassroom, aSession);
                }
            }
			catch (System.ArgumentException argExp)
			{
				throw new ApplicationException("Fatal error: failed to pass delegate as parameter.", argExp);
			}
			catch (System.Exception exp)
			{
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Start: Unknown exception occured: " + exp.ToString());
				throw exp;
			}
		}
		
		/// <summary>
		/// Stop the connection
		/// </summary>
        public override void Stop(int utilId, object aClassroom, object aSession)
		{
            try
            {
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Stop: Stop command received");

                // notify exteral handler regardless of current connection status
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Stop: Sending Stop message to PlugIn");

                // Stop is sent before the session is removed and whether or not the other side is
                // connected; on a failed send it is parked through PassData only while the session
                // is still listed.
                SendData(utilId, utilId, (int)ExtUtilConnectionCommons.MessageId.Stop, null, aClassroom, aSession);

                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Stop: Removing session objects from the container");

                this.sessions.Remove(aClassroom, aSession, utilId);

                // The container counts util types, not sessions, and it drops a util type as soon
                // as its last session is removed, so zero means no util type has any session left.
                if (this.sessions.Count == 0)
                {
                    ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Stop: Session container empty -> Stopping the socketHandler");

                    socketHandler.Stop();
                }
                else
                {
                    ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Stop: Session container not empty, manually checking the amount of sessions");

                    // if there are no sessions left for the util type, stop the connection of this util type
                    ArrayList list = this.sessions.GetSessions(utilId);
                    // After Remove, a util type whose last session has gone no longer has a list,
                    // so null here means this util type is finished and only its part of the
                    // handler is stopped.
                    if (list == null || list.Count == 0)
                    {
                        ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Stop: No sessions, Stopping the socketHandler");
                        socketHandler.Stop(utilId);
                    }
                }
            }
            catch (System.Exception exp)
            {
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Stop: Unknown exception occured: " + exp.ToString());
                throw exp;
            }
        }

		/// <summary>
		/// Sends properties to AppSide util
		/// </summary>
        public override void Properties(int utilType, object aClassroom, object aSession, Hashtable aProperties)
        {
            try
            {
                // Properties for a util type with no started sessions are dropped; they are not
                // stored for a later Start.
                ArrayList list = this.sessions.GetSessions(utilType);
                if (list == null)
                {
                    ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Properties: No sessions, returning");
                    return; // no sessions, no connection, who cares about the properties
                }

                int count = 0;
                foreach (object obj in list)
                {
                    ExtUtilConnectionCommons.UtilSession so = (ExtUtilConnectionCommons.UtilSession)obj;
                    if (so.Classroom.Equals(aClassroom) && so.Session.Equals(aSession))
                    {
                        if (so.Properties == null)
                        {
                            // On the first call the caller's Hashtable object itself is stored, so
                            // later merges write into that same object.
                            so.Properties = aProperties;
                        }
                        else
                        {
                            // Later calls merge key by key: new keys are added and existing keys
                            // are overwritten, but keys missing from aProperties stay as they
                            // were.
                            System.Collections.IDictionaryEnumerator propEnumerator = aProperties.GetEnumerator();
                            while (propEnumerator.MoveNext())
                            {
                                so.Properties[propEnumerator.Key] = propEnumerator.Value;
                            }
                        }
                        // Sends the whole merged table, not just the keys passed in this call.
                        SendProperties(utilType, so.Classroom, so.Session);
                        count++;
                    }
                }
            }
            catch (System.ArgumentException argExp)
            {
                throw new ApplicationException("Fatal error: failed to pass delegate as parameter.", argExp);
            }
            catch (System.Exception exp)
            {
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.Properties: Unknown exception occured: " + exp.ToString());
                throw exp;
            }
        }

        private void InitConnection(int utilType, object aClassroom, object aSession)
        {
            try
            {
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.InitConnection: Initializing connection");

                ArrayList list = this.sessions.GetSessions(utilType);
                if (list == null)
                {
                    ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.InitConnection: No sessions, returning");
                    return;
                }

                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.InitConnection: Sending Start messages to classrooms and sessions");

                int count = 0;
                foreach(object obj in list)
                {
                    ExtUtilConnectionCommons.UtilSession so = (ExtUtilConnectionCommons.UtilSession)obj;
                    if (so.Classroom.Equals(aClassroom) && so.Session.Equals(aSession))
                    {
                        // Start carries no payload; the other side learns the classroom and
                        // session from the message fields.
                        SendData(utilType, utilType, (int)ExtUtilConnectionCommons.MessageId.Start, null, so.Classroom, so.Session);
                        count++;
                    }
                }

                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.InitConnection: [" + count + "] Start messages sent");
            }
            catch (System.Exception exp)
            {
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.InitConnection: Unknown exception occured: " + exp.ToString());
                throw exp;
            }

        }

        /// <summary>
        /// Serializes the stored property table of the matching session and sends it as a
        /// Properties message with the same util id as both target and source.
        /// </summary>
        private void SendProperties(int utilType, object aClassroom, object aSession)
        {
            ArrayList list = this.sessions.GetSessions(utilType);
            if (list == null)
            {
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.InitConnection: No sessions, returning");
                return; // no sessions, no connection, who cares about the properties
            }

            int count = 0;
            foreach (object obj in list)
            {
                ExtUtilConnectionCommons.UtilSession so = (ExtUtilConnectionCommons.UtilSession)obj;
                if (so.Classroom.Equals(aClassroom) && so.Session.Equals(aSession))
                {
                    byte[] propBytes = null;
                    try
                    {
                        System.IO.MemoryStream mem = new System.IO.MemoryStream();
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        serializer.Serialize(mem, so.Properties);
                        // GetBuffer returns the stream's internal buffer, which can be longer than
                        // the bytes written, so it is cut to Position; for example a 300-byte
                        // result in a 512-byte buffer becomes a 300-byte array.
                        propBytes = mem.GetBuffer();
                        if (mem.Position < propBytes.Length)
                        {
                            byte[] tmpBytes = new byte[mem.Position];
                            Array.Copy(propBytes, 0, tmpBytes, 0, mem.Position);
                            propBytes = tmpBytes;
                        }
                    }
                    catch (System.InvalidOperationException e)
                    {
                        // Only InvalidOperationException is wrapped; any other serialization
                        // failure reaches the caller unchanged.
                        throw new ApplicationException("Properties serialization failed.", e);
                    }

                    SendData(utilType, utilType, (int)ExtUtilConnectionCommons.MessageId.Properties, propBytes, so.Classroom, so.Session);
                    count++;
                }
            }
        }

		/// <summary>
		/// Handle messages
		/// </summary>
		/// <param name="message"></param>
		protected override void HandleMessage(ExternalApplicationUtilMessage message)
		{
            try
            {
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.HandleMessage: Starting to handle the message");

                // Start and Stop from the other side are handled here and are not passed to the
                // owner.
                if (message.MessageId == (int)ExtUtilConnectionCommons.MessageId.Start ||
                    message.MessageId == (int)ExtUtilConnectionCommons.MessageId.Stop)
                {
                    ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.HandleMessage: Start or Stop message received");

                    ArrayList list = this.sessions.GetSessions(message.UtilId);
                    if (list != null)
                    {
                        // Send start or stop to every session of the same util type
                        ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.HandleMessage: Sessions found, " + 
                            "sending start or stop message to sessions and classrooms");

                        foreach (ExtUtilConnectionCommons.UtilSession so in list)
                        {
                            // The Start or Stop is sent back to every session of this util type,
                            // not only to the session named in the incoming message.
                            SendData(message.UtilId, message.UtilId, message.MessageId, null, so.Classroom, so.Session);

                            if (message.MessageId == (int)ExtUtilConnectionCommons.MessageId.Start)
                            {
                                if (so.Properties != null)
                                {
                                    // Properties are sent after Start so the other side receives
                                    // them once its Start has arrived.
                                    this.SendProperties(message.UtilId, so.Classroom, so.Session);
                                }

                                if (so.PendingMessages != null)
                                {
                                    // flush stored messages
                                    MessageQueueItem queuedItem;
                                    DynamicMessageQueue remaining = null;
                                    try
                                    {
                                        // Queued items already carry their header from PassData,
                                        // so they are sent as stored.
                                        while ((queuedItem = so.PendingMessages.DequeueMessage()) != null)
                                        {
                                            // After the first failed send no further sends are
                                            // tried; that item and every later one go into a new
                                            // queue in their original order. For example with
                                            // items A, B, C where B fails, A is sent and B, C
                                            // remain queued.
                                            if (remaining == null && !this.socketHandler.Send(queuedItem.Data, queuedItem.DataLen, message.UtilId))
                                            {
                                                remaining = new DynamicMessageQueue();
                                            }
                                            if (remaining != null)
                                            {
                                                remaining.QueueMessage(queuedItem.Data, queuedItem.DataLen, message.UtilId);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        // Runs even when sending throws, so the session always
                                        // ends up with only the items left over, or with null when
                                        // every item was sent.
                                        so.PendingMessages = remaining;
                                    }
                                }
                            }
                            else
                            {
                                // A Stop discards any messages still waiting for this session.
                                so.PendingMessages = null;
                            }
                        }
                    }
                }
                else {
                    // Pass message to SYNEVEL
                    ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.HandleMessage: Passing message to SYNEVEL");

                    // The owner receives the complete serialized message as it arrived, not only
                    // its payload, together with the message id and the classroom and destination
                    // taken from it.
                    this.owner.ReceiveMessage(message.originalData, message.originalData.Length, message.MessageId, message.Classroom, message.Destination);
                }
            }
            catch (System.Exception exp)
            {
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.HandleMessage: Unknown exception occured: " + exp.ToString());
                throw exp;
            }
		}
		public override void PassData(byte[] data, object aClassroom, object aSession)
		{
            ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.PassData: Received message from SYNEVEL");

            // The data must already be a serialized message; it is parsed only to read the target
            // util id, and the parser admits only the message type and strings, so other object
            // types inside make this throw.
            ExternalApplicationUtilMessage message = ExternalApplicationUtilMessage.ParseMessage(ref data);
			// Frames the message as a '#' byte, a four-byte length from BitConverter and the data;
			// a 100-byte message becomes 105 bytes.
			data = ExternalApplicationUtilMessage.AddHeader(data, data.Length);

            ExternalApplicationUtilLogger.WriteLog(string.Format("SYNEVELSideExtAppUtilConnection.PassData: Sending message to AppSide ({0})", message.UtilId));

            bool result = this.socketHandler.Send(data, data.Length, message.UtilId);

			// A failed send is queued only for sessions matching this classroom and session under
			// the message's util type; with no such session the message is dropped.
			if (!result)
			{
                ExternalApplicationUtilLogger.WriteLog("SYNEVELSideExtAppUtilConnection.PassData: Sending failed...queueing");

                ArrayList list = this.sessions.GetSessions(message.UtilId);
                if (list != null)
                {
                    foreach (ExtUtilConnectionCommons.UtilSession so in list)
                    {
                        if (so.Classroom.Equals(aClassroom) && so.Session.Equals(aSession))
                        {
                            if (so.PendingMessages == null)
                            {
								so.PendingMessages = new DynamicMessageQueue();
                            }

                            // The framed bytes are queued, so the flush in HandleMessage can send
                            // them without adding a header again.
                            so.PendingMessages.QueueMessage(data, data.Length, message.UtilId);
                        }
                    }
                }
			}
		}
		/// <summary>
		/// Wraps raw data in a Data message whose Destination is the session, serializes it, and
		/// sends it through the other PassData, which parses the bytes again to read the util id.
		/// </summary>
		public override void PassData(byte[] data, int aSendToUtilType, object aClassroom, object aSession) 
		{
			ExternalApplicationUtilMessage message = new ExternalApplicationUtilMessage();
			message.Classroom = aClassroom;
			message.Destination = aSession;
			message.MessageId = (int) ExtUtilConnectionCommons.MessageId.Data;
			
			// The util id names the receiving util type; FromUtilId is left at zero.
			message.UtilId = aSendToUtilType;
			message.Payload = data;

			byte[] msgBytes = message.GetBytes();
			
			PassData(msgBytes, aClassroom, aSession);
		}

		#endregion // Overridden methods

		#endregion // Methods

    }
}
