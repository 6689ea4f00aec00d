/*
 * Sends already-encoded log packets over UDP to one fixed address and port, with a failure budget
 * so that logging problems cannot cascade. The constructor creates a connected UdpClient through
 * InitUdpClient. Send writes each packet under syncLock. On an ObjectDisposedException or
 * SocketException it closes the socket, builds a new one and resends once. The failure counters
 * and the stop flag are static, so every instance shares them: once any counter passes
 * maximumFails, Send on all instances returns at once for the rest of the process.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Logger {
  /// <summary>
  /// After Dispose, Send does not touch the socket: it counts an expected failure and drops the
  /// packet.
  /// </summary>
  public class LoggerUdpClient : IDisposable {
    private bool disposed = false;
    private object syncLock = new object();
    //
    // Error handling counters.
    //
    protected static long expectedFails = 0;

    protected static long raisedExceptions = 0;
    protected static long raisedSocketExceptions = 0;
    protected static long raisedObjectDisposedExceptions = 0;
    protected static long unsentPackets = 0;
    /// <summary>
    /// Nothing in this class clears this flag once it is set, so every later Send returns before
    /// doing anything else.
    /// </summary>
    protected static bool stoppedSending = false;
    /// <summary>
    /// Counters are compared with &gt;, so with 10 a category stops sending on the call after its
    /// 11th failure.
    /// </summary>
    protected static long maximumFails = 10;
    //
    // Member variables.
    //
    protected UdpClient sendingUdpClient;
    protected IPAddress receivingIpAddress;
    /// <summary>
    /// Counts packets that went through the whole send path, including successful resends.
    /// </summary>
    protected long sentPackets = 0;
    protected int receivingPort;

    public LoggerUdpClient(IPAddress ipAddress, int port) {
      receivingIpAddress = ipAddress;
      receivingPort = port;
      syncLock = new object();
      sendingUdpClient = InitUdpClient(ipAddress, receivingPort);
    }

    ~LoggerUdpClient() { Dispose(false); }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only an explicit Dispose closes the socket; the finalizer path just marks the object
    /// disposed, so any later Send drops its packet.
    /// </summary>
    private void Dispose(bool disposing) {
      if (!disposed) {
        Common.LogDebugMessage("LoggerUdpClient.Dispose ->");
        if (disposing) {
          if (sendingUdpClient != null) {
            sendingUdpClient.Close();
            sendingUdpClient = null;
          }
        }
        disposed = true;  // Prevent double-Dispose.
        Common.LogDebugMessage("LoggerUdpClient.Dispose <-");
      }
    }

    /// <summary>
    /// Returns null only when UdpClient construction itself throws; if Connect throws, the
    /// unconnected client is still returned. Connect fixes the default remote host, which is what
    /// lets Send pass just the buffer and its length.
    /// </summary>
    private static UdpClient InitUdpClient(IPAddress ipAddress, int port) {
      Common.LogDebugMessage("InitUdpClient ->");
      UdpClient result = null;
      try {
        Common.LogDebugMessage("Logging to " + ipAddress.ToString() + ":" + port.ToString());
        IPEndPoint endPoint = new IPEndPoint(ipAddress, port);
        result = new UdpClient();
        // 1048576 bytes gives a 1 MiB send buffer.
        result.Client.SendBufferSize = 1048576;
        result.Connect(endPoint);
      }
      catch (Exception e) {
        Common.LogDebugMessage("Creating a logger UDP client failed. Details: " + e.ToString());
      }
      Common.LogDebugMessage("InitUdpClient <-");
      return result;
    }

    /// <summary>
    /// Checks each failure category, then shutdown, disposed and null states, before sending; after
    /// sending has stopped the packet is dropped without any message.
    /// </summary>
    public void Send(byte[] bytes, int bytesLength) {
      if (stoppedSending)
        return;
      //
      // Check for logging loops.
      //
      if (expectedFails > maximumFails) {
        Common.LogDebugMessage("LoggerUdpClient: TOO MANY EXPECTED FAILURES. STOPPING LOGGING.");
        stoppedSending = true;
        return;
      }
      if (raisedObjectDisposedExceptions > maximumFails) {
        Common.LogDebugMessage("LoggerUdpClient: TOO MANY ObjectDisposedExceptions. STOPPING LOGGING.");
        stoppedSending = true;
        return;
      }
      if (raisedExceptions > maximumFails) {
        Common.LogDebugMessage("LoggerUdpClient: TOO MANY Exceptions. STOPPING LOGGING.");
        stoppedSending = true;
        return;
      }
      if (raisedSocketExceptions > maximumFails) {
        Common.LogDebugMessage("LoggerUdpClient: TOO MANY SocketExceptions. STOPPING LOGGING.");
        stoppedSending = true;
        return;
      }

      // Shutdown only counts as an expected failure; unlike the checks below, the send is still
      // attempted.
      if (Environment.HasShutdownStarted) {
        expectedFails++;
        Common.LogDebugMessage("Application is going down. Packet sending will likely fail.");
      }
      if (disposed) {
        expectedFails++;
        Common.LogDebugMessage("LoggerUdpClient has been disposed. Dropping packet.");
        return;
      }
      if (sendingUdpClient == null) {
        expectedFails++;
        Common.LogDebugMessage("UdpClient is null. Dropping packet.");
        return;
      }
      // The outer try catches anything the inner handlers raise, including a failed resend, and
      // counts it in raisedExceptions; in that case sentPackets is not incremented.
      try {
        try {
          lock (syncLock) {
            sendingUdpClient.Send(bytes, bytesLength);
          }
        }
        catch (ObjectDisposedException e) {
          // For the first maximumFails occurrences the socket is rebuilt and the packet resent
          // once. With 10, failures 1 to 10 retry, the 10th also logs the suppression notice, and
          // the 11th only counts the packet as unsent.
          raisedObjectDisposedExceptions++;
          if (raisedObjectDisposedExceptions <= maximumFails) {
            Common.LogDebugMessage("Sending a log message packet failed with ObjectDisposedException. Details: " + e.ToString());
            if (e.InnerException != null) {
              Common.LogDebugMessage("InnerException: " + e.InnerException.ToString());
            }
            if (raisedObjectDisposedExceptions == maximumFails) {
              Common.LogDebugMessage("LoggerUdpClient.Send: TOO MANY ObjectDisposedExceptions. FUTURE ERROR MESSAGES WILL BE SUPPRESSED.");
            }
            // Close, rebuild and resend all happen under syncLock, so no other Send uses the
            // socket between these steps.
            lock (syncLock) {
              Common.LogDebugMessage("Closing socket...");
              sendingUdpClient.Close();
              Common.LogDebugMessage("Re-creating socket...");
              sendingUdpClient = InitUdpClient(receivingIpAddress, receivingPort);
              Common.LogDebugMessage("Re-sending packet...");
              sendingUdpClient.Send(bytes, bytesLength);
              Common.LogDebugMessage("Re-sending successful.");
            }
          }
          else {
            unsentPackets++;
            return;
          }
        }
        catch (SocketException se) {
          // Same retry-once scheme as for ObjectDisposedException, with its own counter.
          raisedSocketExceptions++;
          if (raisedSocketExceptions <= maximumFails) {
            Common.LogDebugMessage("Sending a log message packet failed with SocketException. Details: " + se.ToString());
            Common.LogDebugMessage("SocketException error code: " + se.ErrorCode);
            if (se.InnerException != null)
              Common.LogDebugMessage("InnerException: " + se.InnerException.ToString());
            if (raisedSocketExceptions == maximumFails) {
              Common.LogDebugMessage("LoggerUdpClient.Send: TOO MANY ObjectDisposedExceptions. FUTURE ERROR MESSAGES WILL BE SUPPRESSED.");
            }
            lock (syncLock) {
              Common.LogDebugMessage("Closing socket...");
              sendingUdpClient.Close();
              Common.LogDebugMessage("Re-creating socket...");
              sendingUdpClient = InitUdpClient(receivingIpAddress, receivingPort);
              Common.LogDebugMessage("Re-sending packet...");
              sendingUdpClient.Send(bytes, bytesLength);
              Common.LogDebugMessage("Re-sending successful.");
            }
          }
          else {
            unsentPackets++;
            return;
          }
        }
        sentPackets++;
      }
      catch (Exception e) {
        // Unknown errors are only logged, up to maximumFails times, and the packet is lost; once
        // the counter passes the limit, the check at the top of the next Send stops all sending.
        raisedExceptions++;
        if (raisedExceptions <= maximumFails) {
          Common.LogDebugMessage("Sending a log message packet failed for unknown reason: " + e.ToString());
          if (e.InnerException != null)
            Common.LogDebugMessage("InnerException: " + e.InnerException.ToString());
          if (raisedExceptions == maximumFails) {
            Common.LogDebugMessage("LoggerUdpClient.Send: TOO MANY Exceptions. FUTURE ERROR MESSAGES WILL BE SUPPRESSED.");
          }
        }
      }
    }
  }
}
