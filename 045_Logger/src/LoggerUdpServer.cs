/*
 * Listens for UDP log packets on a local port on a background thread and raises PacketReceived for
 * each packet whose source address matches the expected sender. Start first calls Stop, then binds
 * a new socket and launches ReceiveThread; Stop clears continueRunning, closes the socket and
 * aborts the thread. Inside the loop, receive errors are counted and the socket is re-created so
 * listening continues. The failure counters and stoppedReceiving are static, so once threadFails
 * exceeds maximumFails on any instance, every receive loop exits and later Starts launch threads
 * that return at once.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Logger {
  /// <summary>
  /// This class provides a UDP server, which reads packets and raises PacketReceived
  /// events, when packets have been received.
  /// </summary>
  public class LoggerUdpServer : IDisposable {
    private bool disposed = false;
    //
    // Error handling.
    //
    protected static long startFails = 0;
    protected static long stopFails = 0;
    protected static long threadFails = 0;
    /// <summary>
    /// Compared with &gt;, so with 10 the receive loop stops after the 11th thread failure.
    /// </summary>
    protected static long maximumFails = 10;
    protected static bool stoppedReceiving = false;
    //
    // Members.
    //
    protected UdpClient receivingUdpClient;
    protected IPAddress senderIpAddress;
    protected int receivingPort;
    /// <summary>
    /// Volatile because Start and Stop write it on the caller's thread while ReceiveThread reads it
    /// on its own.
    /// </summary>
    protected volatile bool continueRunning = false;
    protected Thread loggerThread = null;
    protected volatile int packetsReceived = 0;

    /// <summary>
    /// Only stores the settings; no socket is opened until Start.
    /// </summary>
    public LoggerUdpServer(IPAddress clientIpAddress, int port) {
      senderIpAddress = clientIpAddress;
      receivingPort = port;
      packetsReceived = 0;
    }

    ~LoggerUdpServer() { Dispose(false); }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only an explicit Dispose aborts the thread and closes the socket; the finalizer path just
    /// marks the object disposed.
    /// </summary>
    private void Dispose(bool disposing) {
      if (!disposed) {
        Common.LogDebugMessage("LoggerUdpServer.Dispose ->");
        if (disposing) {
          if (loggerThread != null) {
            loggerThread.Abort();
            loggerThread = null;
          }
          if (receivingUdpClient != null) {
            receivingUdpClient.Close();
            receivingUdpClient = null;
          }
        }
        disposed = true;  // Prevent double-Dispose.
        Common.LogDebugMessage("LoggerUdpServer.Dispose <-");
      }
    }

    /// <summary>
    /// UdpClient(port) binds the port on every local address, so any host can send here. The 1 MiB
    /// (1048576 byte) receive buffer holds packets that arrive while handlers run.
    /// </summary>
    protected UdpClient InitSocket(int port) {
      UdpClient client = new UdpClient(port);
      client.Client.ReceiveBufferSize = 1048576;
      // Packets which are not from logger clients are ignored in ReceiveThread.
      return client;
    }

    public event EventHandler<PacketEventArgs> PacketReceived;

    /// <summary>
    /// Copies the delegate first so a handler unsubscribing on another thread cannot null it
    /// between the check and the call. Handlers run on the receive thread, not on the thread that
    /// called Start.
    /// </summary>
    protected virtual void OnPacketReceived(PacketEventArgs e) {
      EventHandler<PacketEventArgs> handler = PacketReceived;
      if (handler != null) {
        handler(this, e);
      }
    }

    protected void ReceiveThread() {
      if (stoppedReceiving) {
        continueRunning = false;
        return;
      }
      try {
        Common.LogDebugMessage("Receiving messages from " + this.senderIpAddress + ":" + this.receivingPort + ".");
        while (continueRunning) {
          if (stoppedReceiving) {
            continueRunning = false;
            return;
          }
          // This sets the stop flag but still makes one more Receive; the check at the top of the
          // next iteration then ends the loop.
          if (threadFails > maximumFails) {
            stoppedReceiving = true;
            Common.LogDebugMessage("LoggerUdpServer: TOO MANY EXCEPTIONS. ReceiveThread WILL DO NOTHING AFTER THIS.");
          }
          try {
            // Receive overwrites remoteEndPoint with the real source, so the address comparison
            // below is what drops packets from other hosts.
            IPEndPoint remoteEndPoint = new IPEndPoint(senderIpAddress, 0);
            byte[] receivedBytes = receivingUdpClient.Receive(ref remoteEndPoint);
            if (receivedBytes != null && remoteEndPoint.Address.Equals(senderIpAddress)) {
              packetsReceived++;
              PacketEventArgs ea = new PacketEventArgs(remoteEndPoint.Address.ToString(), receivedBytes);
              OnPacketReceived(ea);
            }
          }
          catch (ObjectDisposedException e) {
            // A new socket is bound and the loop keeps listening.
            threadFails++;
            Common.LogDebugMessage("Unexpected ObjectDisposedException in LoggerUdpService.ReceiveThread: " + e.ToString());
            Common.LogDebugMessage("Re-creating socket!");
            receivingUdpClient = InitSocket(receivingPort);
          }
          catch (SocketException e) {
            threadFails++;
            Common.LogDebugMessage("Unexpected SocketException (1) in LoggerUdpService.ReceiveThread: " + e.ToString());
            Common.LogDebugMessage("Socket error code: " + e.ErrorCode);
            Common.LogDebugMessage("Re-creating socket!");
            // The old socket is closed before rebinding so the port is free for InitSocket.
            if (receivingUdpClient != null) {
              receivingUdpClient.Close();
            }
            receivingUdpClient = InitSocket(receivingPort);
          }
          catch (ThreadAbortException) {
            // An abort from Stop or Dispose ends the loop; rethrowing hands it to the outer
            // handler, which does not count it as a failure.
            continueRunning = false;
            throw;
          }
          catch (Exception e) {
            threadFails++;
            Common.LogDebugMessage("Unexpected Exception (1) in LoggerUdpService.ReceiveThread: " + e.ToString());
            Common.LogDebugMessage("Re-creating socket!");
            receivingUdpClient = InitSocket(receivingPort);
          }
        }
      }
      catch (SocketException e) {
        threadFails++;
        Common.LogDebugMessage("Unexpected SocketException (2) in LoggerUdpService.ReceiveThread: " + e.ToString());
        Common.LogDebugMessage("Socket error code: " + e.ErrorCode);
      }
      catch (ThreadAbortException) {
      }
      catch (Exception e) {
        threadFails++;
        Common.LogDebugMessage("Unexpected Exception (2) in LoggerUdpService.ReceiveThread: " + e.ToString());
      }
      // Reached when the loop ends normally or after an error caught outside the loop.
      continueRunning = false;
      Common.LogDebugMessage("Stopped reading log messages from " + senderIpAddress + " and port " + receivingPort + ".");
    }

    /// <summary>
    /// Calls Stop first so a repeated Start never leaves an older thread or socket running.
    /// continueRunning is set before the thread starts, so the loop does not see false and exit at
    /// once. Errors are only logged, at most maximumFails times.
    /// </summary>
    public void Start() {
      Trace.WriteLine("LoggerUdpServer.Start ->");
      Stop();
      try {
        receivingUdpClient = InitSocket(receivingPort);
        loggerThread = new Thread(new ThreadStart(ReceiveThread));
        continueRunning = true;
        loggerThread.Start();
      }
      catch (Exception e) {
        startFails++;
        if (startFails <= maximumFails) {
          Common.LogDebugMessage("Unexpected exception in LoggerUdpService.Start: " + e.ToString());
          if (startFails == maximumFails) {
            Common.LogDebugMessage("LoggerUdpService.Start: FUTURE ERROR MESSAGES WILL BE SUPPRESSED.");
          }
        }
      }
      Trace.WriteLine("LoggerUdpServer.Start <-");
    }

    /// <summary>
    /// continueRunning is cleared first so the loop begins no further Receive; then the socket is
    /// closed and the thread aborted. Each part is null-checked, so calling Stop with nothing
    /// running does nothing.
    /// </summary>
    public void Stop() {
      Trace.WriteLine("LoggerUdpServer.Stop ->");
      try {
        continueRunning = false;
        if (receivingUdpClient != null) {
          receivingUdpClient.Close();
          receivingUdpClient = null;
        }
        if (loggerThread != null) {
          loggerThread.Abort();
          loggerThread = null;
        }
      }
      catch (Exception e) {
        stopFails++;
        if (stopFails <= maximumFails) {
          Common.LogDebugMessage("Unexpected exception in LoggerUdpService.Stop: " + e.ToString());
          if (stopFails == maximumFails) {
            Common.LogDebugMessage("LoggerUdpService.Stop: FUTURE ERROR MESSAGES WILL BE SUPPRESSED.");
          }
        }
      }
      Trace.WriteLine("LoggerUdpServer.Stop <-");
    }
  }
}
