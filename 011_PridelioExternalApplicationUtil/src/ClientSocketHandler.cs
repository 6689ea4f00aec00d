/*
 * Connects over TCP to the SYNEVEL-side listening socket at the address and port held in
 * ExtUtilConnectionCommons, hands received bytes to its owner and sends framed bytes on request.
 * Start marks the handler started and calls Connect, which begins an asynchronous connect.
 * OnConnect then reports Open to the owner and starts a receive loop in which each OnReceive
 * appends the bytes to a queue, lets the owner's ReceiveData parse them and starts the next
 * receive. Socket calls are made while holding the Monitor lock on syncObj. Many socket failures
 * lead to Reconnect, and Stop clears isStarted so that receive errors after it don't reconnect.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Pridelio.ExternalApplicationUtil
{
    public class ClientSocketHandler : IExtUtilSocketInterface
    {
        /// <summary>
        /// Byte count passed to every BeginReceive; by the socket API the state object's buffer
        /// must hold at least this many bytes.
        /// </summary>
        private const int ReadBufferSize = 131072;

        /// <summary>
        /// Random tag from 1000 to 9998, since the upper bound of Next is exclusive, prefixed to
        /// log lines to tell handler instances apart.
        /// </summary>
        private int uniqueId = (new Random()).Next(1000, 9999); // Used for debug, to get stuff more readable
        /// <summary>
        /// Holds the most recently created handler; each GetClientSocketHandler call replaces it.
        /// </summary>
        static ClientSocketHandler clientSocketHandler;
        private Socket socket;
        /// <summary>
        /// Assigned in the constructor; every Monitor section in this class locks on it.
        /// </summary>
        private Object syncObj;
        /// <summary>
        /// Set by Start and cleared by Stop; OnReceive checks it so that a receive failure after
        /// Stop doesn't reconnect.
        /// </summary>
        private bool isStarted;
        private IExternalUtilSocketOwnerInterface socketOwner;

        /// <summary>
        /// Instances come only from GetClientSocketHandler; the socket is not created here but in
        /// Connect.
        /// </summary>
        private ClientSocketHandler(IExternalUtilSocketOwnerInterface socketOwner)
        {
            this.socketOwner = socketOwner;
            this.syncObj = "ClientSocketHandler.syncObj";
        }

        /// <summary>
        /// Creates a new client socket handler for the given owner.
        /// </summary>
        /// <param name="socketOwner"></param>
        public static ClientSocketHandler GetClientSocketHandler(IExternalUtilSocketOwnerInterface socketOwner)
        {
            // Builds a new handler on every call rather than returning an existing one; the static
            // field only records the last one built.
            clientSocketHandler = new ClientSocketHandler(socketOwner);
            return clientSocketHandler;
        }

        #region IExtUtilSocketInterface Members

        public void Start()
        {
            // Set before Connect, so it is already true while the asynchronous connect is pending,
            // and it stays true when Connect fails and Reconnect is taken.
            this.isStarted = true;
            try
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Start: Connecting to SYNEVEL-side listening socket");
                this.Connect();
            }
            catch (System.ApplicationException e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Start: ApplicationException was thrown: " + e.ToString());
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Start: Reconnecting...");

                // Connect wraps a SocketException thrown by BeginConnect in ApplicationException,
                // which lands here.
                this.Reconnect();
            }
            catch (Exception e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + "ClientSocketHandler.Start: Unknown exception occured: " + e.ToString());
                throw e;
            }
        }

        public void Stop()
        {
            // Cleared before disconnecting so that OnReceive, which fails once the socket closes,
            // sees false and doesn't reconnect.
            this.isStarted = false;
            
            ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Stop: Disconnecting...");
            this.Disconnect();
        }

        public void Stop(int utilType)
        {
            // The client handler has no per-util stop; only the parameterless Stop applies here.
            throw new System.InvalidOperationException("This is for SYNEVEL side only.");
        }
        

        /// <summary>
        /// Data is sent asynchronously to the socket
        /// </summary>
        /// <param name="data">Object to be sent to remote end point.</param>
        /// <returns>Always true</returns>
        public bool Send(Byte[] data, int length, int type)
        {
            // The flag only feeds the log line. BeginSend with null data throws
            // ArgumentNullException, which is caught and logged below.
            bool sent = (data != null);
            ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Send: Verifying data != null: " + sent.ToString());

            ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Send: Verifying data length: " + length);
            
            // Lock the thread
            try
            {
                // Holding syncObj keeps BeginSend from running at the same time as other socket
                // calls made under this lock.
                Monitor.Enter(this.syncObj);

                // Make async call.
                this.socket.BeginSend(data, 0, length, SocketFlags.None, 
                    new AsyncCallback(this.OnSend), this.socket);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                // A SocketException from BeginSend triggers a full reconnect; the data that was
                // being sent is not sent again.
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Send: SocketException occured: " + e.ToString());
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Send: Reconnecting...");
                
                // Attempt to reconnect over socket.
                this.Reconnect();
            }
            catch (System.ObjectDisposedException e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Send: ObjectDisposedException occured: " + e.ToString());
            }
            catch (System.ArgumentNullException e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Send: ArgumentNullException occured: " + e.ToString());
            }
            catch (Exception e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Send: Unknown exception occured: " + e.ToString());
                throw e;
            }
            finally
            {
                // Release the lock
                Monitor.Exit(this.syncObj);
            }
            // Returns true even when the send failed and was only logged, so callers can't detect
            // a lost message from this value.
            return true;
        }

        /// <summary>
        /// Completion callback for BeginSend; Send passed the socket as AsyncState, and EndSend
        /// must be called to finish the operation. Disposed-socket and socket errors are only
        /// logged, with no reconnect.
        /// </summary>
        public void OnSend(IAsyncResult result)
        {
            // Lock the thread
            Monitor.Enter(this.syncObj);

            try
            {
                // Retrieve the socket from the state object.
                Socket socket = (Socket)result.AsyncState;

                // Acknowledge the end of the send operation
                socket.EndSend(result);
            }
            catch (System.ObjectDisposedException e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnSend: ObjectDisposedException occured: " + e.ToString());
            }
            catch (System.Net.Sockets.SocketException e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnSend: SocketException occured: " + e.ToString());
            }
            catch (Exception e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnSend: Unknown exception occured: " + e.ToString());
                throw e;
            }
            finally
            {
                // Release the lock
                Monitor.Exit(this.syncObj);
            }
        }

        #endregion

        /// <summary>
        /// Completion callback for BeginConnect. EndConnect throws here if the connect failed,
        /// which sends control to the SocketException handler and another Reconnect. On success the
        /// owner hears Open first, and AppSideExtAppUtilConnection reacts to that by sending its
        /// start message; only after that is the first receive started.
        /// </summary>
        public void OnConnect(IAsyncResult result)
        {
            ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnConnect: Socket has made connection succesfully");

            // Lock the thread
            Monitor.Enter(this.syncObj);

            try
            {
                // Verify that the connection has been made
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnConnect: Ending asyncronous connection request");
                // Retrieve the socket from the state object.
                Socket socket = (Socket)result.AsyncState;
                socket.EndConnect(result);

                // Set connection state
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnConnect: Setting connection state to OPEN");
                this.socketOwner.ConnectionStatusChanged(ExtUtilConnectionCommons.ConnectionState.Open);

                // Initialize reply and wait for asyncronous data to arrive
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnConnect: Creating SocketStateObject");
                // A new state object for each connection carries the receive buffer and the queue
                // in which bytes gather across reads until whole messages can be parsed.
                ExtUtilConnectionCommons.SocketStateObject socketState = new ExtUtilConnectionCommons.SocketStateObject();
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnConnect: Assigning clientSocket to the SocketStateObject");
                socketState.clientSocket = this.socket;

                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnConnect: Starts asyncronous data waiting");
                // Each read writes from offset 0 of the buffer; OnReceive copies the bytes into
                // the queue before the next read reuses it.
                this.socket.BeginReceive(socketState.buffer, 0,
                    ReadBufferSize, SocketFlags.Partial,
                    new AsyncCallback(this.OnReceive), socketState);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnConnect: SocketException occured: " + e.ToString());
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnConnect: Sleeping for 1 second and reconnecting");
                // Waits 10 ms before trying to connect again.
                Thread.Sleep(10);
                Reconnect();
            }
            catch (System.ObjectDisposedException e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnConnect: ObjectDisposedException occured: " + e.ToString());
            }
            catch (Exception e)
            {
                // Splits the exception text at newlines so each stack line becomes its own log
                // entry before the exception is rethrown.
                string[] split = e.ToString().Split('\n');
                foreach (string exception in split)
                {
                    ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnConnect: Unknown exception occured: " + exception);
                }
                throw e;
            }
            finally
            {
                // Release the lock
                Monitor.Exit(this.syncObj);
            }
        }

        /// <summary>
        /// Each completion appends the bytes read to the state's queue and lets the owner parse as
        /// many whole messages as the queue holds; bytes of an incomplete message stay queued for
        /// the next read. It then starts the next receive with the same state object, so the loop
        /// runs until an error ends it.
        /// </summary>
        public void OnReceive(IAsyncResult result)
        {
            try
            {
                // Get the socketState object
                ExtUtilConnectionCommons.SocketStateObject clientSocketState = (ExtUtilConnectionCommons.SocketStateObject)result.AsyncState;

                // Retrieve bytes received syncronously
                int bytesReceived = clientSocketState.clientSocket.EndReceive(result);

                int utilTypeReceived = 0;

                // EndReceive returns 0 when the remote end has closed the connection; that case is
                // turned into a SocketException so the handler below reconnects while started.
                if (bytesReceived > 0)
                {
                    clientSocketState.dataQueue.Enqueue(clientSocketState.buffer, bytesReceived);
                    // ReceiveData writes the sender id of each message it parses into
                    // utilTypeReceived.
                    this.socketOwner.ReceiveData(clientSocketState.dataQueue, ref utilTypeReceived);

                    clientSocketState.buffer.Initialize();
                }
                else
                {
                    throw new SocketException();
                }

                // Get ready to receive some at the next point
                clientSocketState.clientSocket = this.socket;
                // The next read is started on this.socket, the current socket, rather than on the
                // socket of the completed read.
                Monitor.Enter(this.syncObj);
                try
                {
                    this.socket.BeginReceive(clientSocketState.buffer, 0,
                        ReadBufferSize, SocketFlags.Partial,
                        new AsyncCallback(this.OnReceive), clientSocketState);
                }
                finally
                {
                    Monitor.Exit(this.syncObj);
                }
            }
            catch (System.Net.Sockets.SocketException e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnReceive: SocketException occured: " + e.ToString());
                // Reconnects only while started; after Stop the closed socket ends the receive
                // loop here.
                if (this.isStarted)
                {
                    ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnReceive: Reconnecting...");
                    this.Reconnect();
                }
            }
            catch (System.ObjectDisposedException e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnReceive: ObjectDisposedException occured: " + e.ToString());
            }
            catch (Exception e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.OnReceive: Unknown exception occured: " + e.ToString());
                // Any other failure also reconnects while started, so the loop restarts on a new
                // socket.
                if (this.isStarted)
                {
                    this.Reconnect();
                }
            }

        }

        /// <summary>
        /// Creates a new TCP socket for each attempt and starts an asynchronous connect; it returns
        /// before the connection exists, and OnConnect finishes the work. The owner is told Opening
        /// first.
        /// </summary>
        private void Connect()
        {
            // Set connection state
            ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Connect: Changing connection state to OPENING");
            this.socketOwner.ConnectionStatusChanged(ExtUtilConnectionCommons.ConnectionState.Opening);

            this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(ExtUtilConnectionCommons.Ip), ExtUtilConnectionCommons.Port);

            // Lock the thread
            Monitor.Enter(this.syncObj);

            try
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Connect: Connecting (" + ExtUtilConnectionCommons.Ip + ":" + ExtUtilConnectionCommons.Port + ")...");
                this.socket.BeginConnect(endPoint, new AsyncCallback(this.OnConnect), this.socket);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                // The socket is closed and the error rethrown as ApplicationException, the type
                // that Start catches in order to reconnect.
                if (this.socket != null)
                {
                    this.socket.Close();
                }
                throw new System.ApplicationException("Client connect failed.", e);
            }
            catch (Exception e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Connect: Unknown exception occured: " + e.ToString());
                throw e;
            }
            finally
            {
                // Release the lock
                Monitor.Exit(this.syncObj);
            }
        }

        /// <summary>
        /// Tells the owner Closing, shuts down and closes the socket while ignoring errors from
        /// either call, then tells it Closed after releasing the lock. Closing the socket makes a
        /// pending receive finish with an exception in OnReceive.
        /// </summary>
        private void Disconnect()
        {
            // Set connection state
            this.socketOwner.ConnectionStatusChanged(ExtUtilConnectionCommons.ConnectionState.Closing);

            // Lock the thread
            Monitor.Enter(this.syncObj);

            try
            {
                // Shutdown can throw on a socket that never connected; the empty catch lets Close
                // still run.
                this.socket.Shutdown(SocketShutdown.Both);
            }
            catch
            {
            }
            finally
            {
                try
                {
                    this.socket.Close();
                }
                catch
                {
                }

                // Release the lock
                Monitor.Exit(this.syncObj);
                this.socketOwner.ConnectionStatusChanged(ExtUtilConnectionCommons.ConnectionState.Closed);
            }
        }

        /// <summary>
        /// Disconnects while ignoring any error, then connects again on a new socket. If Connect
        /// throws a SocketException, Reconnect calls itself again right away.
        /// </summary>
        private void Reconnect()
        {
            try
            {
                this.Disconnect();
            }
            catch
            {
            }

            try
            {
                this.Connect();
            }
            catch (SocketException e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Reconnect: Socket exception occured: " + e.ToString());
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Reconnect: Sleeping for 1 second and reconnect");

                this.Reconnect();
            }
            catch (Exception e)
            {
                ExternalApplicationUtilLogger.WriteLog(this.uniqueId + " ClientSocketHandler.Reconnect: Unknown exception occured: " + e.ToString());
                throw e;
            }
        }

        /// <summary>
        /// Reports the flag set by Start and cleared by Stop, not whether the socket is currently
        /// connected.
        /// </summary>
        public bool IsStarted()
        {
            return this.isStarted;
        }
    }
}
