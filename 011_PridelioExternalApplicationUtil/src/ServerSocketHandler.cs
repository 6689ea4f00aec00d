using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace Pridelio.ExternalApplicationUtil
{
	/// <summary>
	/// SYNEVEL side: listens on the local port for the applications; each connection serves the util
	/// type its application names in its messages.
	/// </summary>
	public class ServerSocketHandler : IExtUtilSocketInterface
	{
		private IExternalUtilSocketOwnerInterface socketOwner;
		private Socket listener;
		private Hashtable clients = new Hashtable();	// socket -> util type, -1 until the application names it
		private bool isStarted;

		[ThreadStatic]
		private static Socket receivingSocket;

		private ServerSocketHandler(IExternalUtilSocketOwnerInterface socketOwner)
		{
			this.socketOwner = socketOwner;
		}

		public static ServerSocketHandler GetServerSocketHandler(IExternalUtilSocketOwnerInterface socketOwner)
		{
			return new ServerSocketHandler(socketOwner);
		}

		public void Start()
		{
			this.isStarted = true;
			this.listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			this.listener.Bind(new IPEndPoint(IPAddress.Parse(ExtUtilConnectionCommons.Ip), ExtUtilConnectionCommons.Port));
			this.listener.Listen(ExtUtilConnectionCommons.MaxConnections);
			this.listener.BeginAccept(new AsyncCallback(this.OnAccept), this.listener);
			ExternalApplicationUtilLogger.WriteLog("ServerSocketHandler.Start: Listening on " + ExtUtilConnectionCommons.Ip + ":" + ExtUtilConnectionCommons.Port);
			this.socketOwner.ConnectionStatusChanged(ExtUtilConnectionCommons.ConnectionState.Open);
		}

		public void Stop()
		{
			this.isStarted = false;
			this.listener.Close();
			this.Stop(int.MinValue);
			this.socketOwner.ConnectionStatusChanged(ExtUtilConnectionCommons.ConnectionState.Closed);
		}

		/// <summary>
		/// Closes the connections of one util type (int.MinValue: all)
		/// </summary>
		public void Stop(int utilType)
		{
			lock (this.clients)
			{
				foreach (Socket client in new ArrayList(this.clients.Keys))
				{
					if (utilType == int.MinValue || (int)this.clients[client] == utilType)
					{
						this.clients.Remove(client);
						client.Close();
					}
				}
			}
		}

		/// <summary>
		/// Sends to the applications of the util type; a reply while receiving goes back to the sender.
		/// </summary>
		/// <returns>false when no application of the type is connected</returns>
		public bool Send(byte[] data, int length, int type)
		{
			bool sent = false;
			lock (this.clients)
			{
				if (receivingSocket != null && this.clients.ContainsKey(receivingSocket) && (int)this.clients[receivingSocket] == -1)
				{
					this.clients[receivingSocket] = type;
				}
				foreach (Socket client in new ArrayList(this.clients.Keys))
				{
					if ((int)this.clients[client] == type)
					{
						try
						{
							client.Send(data, 0, length, SocketFlags.None);
							sent = true;
						}
						catch (SocketException e)
						{
							ExternalApplicationUtilLogger.WriteLog("ServerSocketHandler.Send: " + e.Message);
							this.clients.Remove(client);
							client.Close();
						}
					}
				}
			}
			return sent;
		}

		public bool IsStarted()
		{
			return this.isStarted;
		}

		private void OnAccept(IAsyncResult result)
		{
			try
			{
				Socket client = this.listener.EndAccept(result);
				lock (this.clients)
				{
					this.clients[client] = -1;
				}
				ExtUtilConnectionCommons.SocketStateObject state = new ExtUtilConnectionCommons.SocketStateObject();
				state.clientSocket = client;
				client.BeginReceive(state.buffer, 0, ExtUtilConnectionCommons.SocketStateObject.BufferSize, SocketFlags.None, new AsyncCallback(this.OnReceive), state);
				this.listener.BeginAccept(new AsyncCallback(this.OnAccept), this.listener);
			}
			catch (ObjectDisposedException)
			{
			}
			catch (Exception e)
			{
				ExternalApplicationUtilLogger.WriteLog("ServerSocketHandler.OnAccept: " + e.ToString());
			}
		}

		private void OnReceive(IAsyncResult result)
		{
			ExtUtilConnectionCommons.SocketStateObject state = (ExtUtilConnectionCommons.SocketStateObject)result.AsyncState;
			try
			{
				int bytesReceived = state.clientSocket.EndReceive(result);
				if (bytesReceived <= 0)
				{
					throw new SocketException();
				}
				state.dataQueue.Enqueue(state.buffer, bytesReceived);
				int utilId = -1;
				receivingSocket = state.clientSocket;
				try
				{
					this.socketOwner.ReceiveData(state.dataQueue, ref utilId);
				}
				finally
				{
					receivingSocket = null;
				}
				lock (this.clients)
				{
					if (utilId != -1 && this.clients.ContainsKey(state.clientSocket))
					{
						this.clients[state.clientSocket] = utilId;
					}
				}
				state.clientSocket.BeginReceive(state.buffer, 0, ExtUtilConnectionCommons.SocketStateObject.BufferSize, SocketFlags.None, new AsyncCallback(this.OnReceive), state);
			}
			catch (Exception e)
			{
				ExternalApplicationUtilLogger.WriteLog("ServerSocketHandler.OnReceive: connection closed: " + e.Message);
				lock (this.clients)
				{
					this.clients.Remove(state.clientSocket);
				}
				state.clientSocket.Close();
			}
		}
	}
}
