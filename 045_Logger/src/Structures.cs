using System;

namespace Logger {
  /// <summary>
  /// MessageLevel lists log message levels in decreasing order of severity.
  /// Note that we assign numeric value for these to force the enumeration
  /// to be an Int32. Otherwise serializers may assume that it is fits better
  /// as a byte and fail serializing and deserializing.
  /// </summary>
  public enum MessageLevel : int {
    Undefined = 0, Error = 1, Warning = 2, Information = 3
  }
  /// <summary>
  /// MessageContentType cannot be Message.
  /// </summary>
  public enum MessageContentType : int {
    Undefined = 0, Text = 1, WinApi = 2
  }
  /// <summary>
  /// This enumeration lists the variables which can be included in a log packet,
  /// depending on its content type.
  /// </summary>
  public enum LogPacketVariable : int {
    /// <summary>
    /// Undefined - not a valid value.
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Version of the log packet header.
    /// </summary>
    Version = 01,
    /// <summary>
    /// Session ID = process ID and application domain ID.
    /// </summary>
    SessionId = 02,
    /// <summary>
    /// User name, computer name.
    /// </summary>
    UserName = 03,
    /// <summary>
    /// Message source, e.g. the log file or stack trace.
    /// </summary>
    Source = 04,
    /// <summary>
    /// Time stamp.
    /// </summary>
    TimeStamp = 05,
    /// <summary>
    /// A session-unique sequence number of the log message.
    /// </summary>
    SequenceNumber = 06,
    /// <summary>
    /// Message level: error, warning, information.
    /// </summary>
    Level = 07,
    /// <summary>
    /// Message content type.
    /// </summary>
    ContentType = 08,
    /// <summary>
    /// Winapi task list trace
    /// </summary>
    Trace = 09,
    /// <summary>
    /// Plain text log message.
    /// </summary>
    Text = 10,
    // STORE this in serialized Windows API messages:
    Hwnd = 1001,
    Msg = 1002,
    Lparam = 1003,
    Wparam = 1004,
  }
}
