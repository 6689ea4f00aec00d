/*
 * Collects the shared constants of the Whiteboard code: byte markers for packet headers, command
 * and message strings built on the "_|_" delimiter, and registry value names with their defaults.
 * Every member is static or const, so callers read values through the type name. The arrays CLDAT
 * and WBDELIM together form the header that Utility.GetHeaderLength measures and
 * UserDataMerger.IsUserDataSplit matches.
 */
namespace Whiteboard.Common
{
	public class Constants
	{

		// UTF-8 encoding of the string WBDAT
		public static byte[] WBDAT = {0x57, 0x42, 0x44, 0x41, 0x54};
		// UTF-8 encoding of the string CLDAT
		public static byte[] CLDAT = {0x43, 0x4C, 0x44, 0x41, 0x54};
		/// <summary>
		/// Three-byte delimiter that follows a marker in a header: GetHeaderLength adds its length,
		/// so a CLDAT header is 5 + 3 = 8 bytes, and IsUserDataSplit compares these three bytes
		/// right after the marker.
		/// </summary>
		public static byte[] WBDELIM = new byte[3];

		// delimiter in Whiteboard commands
		public const string CMD_CMDDELIM = "_|_";

		public const string CMD_EMPTYVAL = "";

		// delimiter between params
		public const char CMD_PARAMDELIM = '|';
		// delimiter between command and param
		public const char CMD_CMDPARAMDELIM = '=';

		// messages
		public const string MSG_CLIENT_SENDALL = "_|_SENDALL";
		public const string MSG_OBJECTS_AVAILABLE = "_|_OBJECTSAVAILABLE";
		public const string MSG_OBJECTS_UNAVAILABLE = "_|_OBJECTSUNAVAILABLE";
		
		/// <summary>
		/// MSG_SENDALL_END and MSG_SENDALL_START both begin with the full text of
		/// MSG_CLIENT_SENDALL, so a prefix or Contains test for that message also matches these
		/// two; compare whole strings to tell them apart.
		/// </summary>
		public const string MSG_SENDALL_END = "_|_SENDALL_END";
		public const string MSG_SENDALL_START = "_|_SENDALL_START";
		public const string MSG_CLIENTSEND_START = "_|_CLIENTSEND_START";
		public const string MSG_CLIENTSEND_END = "_|_CLIENTSEND_END";

		// property messages
		public const string PROP_CLIENT_BLOCK_SEND = "_|_PROP_BLOCK_SEND";
		public const string PROP_CLIENT_ALLOW_SEND = "_|_PROP_ALLOW_SEND";

		public const string PROP_CLIENT_ENABLE_GUI = "_|_PROP_ENABLE_GUI";
		public const string PROP_CLIENT_DISABLE_GUI = "_|_PROP_DISABLE_GUI";

		// parameter strings
		public const string PARAM_OBJECTS_BYTESIZE = "BYTESIZE";

		// graphic object names
		public const string TYPENAME_GL = "GraphList";

		// application names
		public const string APPNAME_WHITEBOARD = "Whiteboard";

		// thread names
		public const string THREADNAME_GUIWB = "WhiteboardGUI_thread";

		// registry paths
		public const string REG_REGISTRYPATH = @"SOFTWARE\Pridelio\Shared Components\Whiteboard";

		// registry keys
		public const string REG_SERVERADDRESS = "ServerAddress";
		/// <summary>
		/// Registry value names, each paired with a DEFAULT_ constant below, such as
		/// REG_SESSENDWAITTIME with DEFAULT_SESSIONSENDWAIT_TIME (5000).
		/// </summary>
		public const string REG_AUTOCONNECT = "ServiceAutoConnect";
		public const string REG_SHOWACTIVITY = "ServiceShowActivity";
		public const string REG_SESSENDWAITTIME = "SessionSendWaitTime";
		public const string REG_SINGLEUSERSENDCOUNT = "SingleUserSendCount";

		public const string REG_DATASPLITSIZE = "DataSplitSize";

		public const string REG_LOCATION = "Location";
		public const string REG_SIZE = "Size";

		public const string REG_SHOWDEBUGSRVFORM = "ShowDebugSrvForm";

		/// <summary>
		/// Matches the separator inside DEFAULT_LOCATION and DEFAULT_SIZE: splitting "250,150" on
		/// it gives 250 and 150.
		/// </summary>
		public const char REG_INTDELIM = ',';

		/// <summary>
		/// Window-position value names, one for each DEFAULT_ integer from DEFAULT_FLAGS to
		/// DEFAULT_NormalPositionBOTTOM.
		/// </summary>
		public const string REG_FLAGS = "flags";
		public const string REG_SHOWCMD = "showCmd";
		public const string REG_MinPositionX = "minX";
		public const string REG_MinPositionY = "minY";
		public const string REG_MaxPositionX = "maxX";
		public const string REG_MaxPositionY = "maxY";
		public const string REG_NormalPositionLEFT ="normLeft";
		public const string REG_NormalPositionRIGHT = "normRight";
		public const string REG_NormalPositionTOP = "normTop";
		public const string REG_NormalPositionBOTTOM = "normBottom";

		public const string DEFAULT_HOST = "localhost";
		public const string DEFAULT_POSTFIX = "whiteboardservice";

		public const string DEFAULT_CLASSROOM = "Classroom1";

		public const int DEFAULT_AUTOCONN = 1;
		public const int DEFAULT_SHOWACTIVITY = 0;
		public const int DEFAULT_SHOWDEBUGSRVFORM = 1;
		public const int DEFAULT_SESSIONSENDWAIT_TIME = 5000;	// 5 seconds
		public const int DEFAULT_SINGLEUSERSENDCOUNT = 1;

		public const string DEFAULT_LOCATION = "250,150";
		public const string DEFAULT_SIZE = "700,500";

		public const int DEFAULT_DATASPLITSIZE = 1000;

		public const int DEFAULT_FLAGS = 0;
		public const int DEFAULT_SHOWCMD = 1;
		public const int DEFAULT_MinPositionX = 0;
		public const int DEFAULT_MinPositionY = 0;
		public const int DEFAULT_MaxPositionX = 0;
		public const int DEFAULT_MaxPositionY = 0;
		/// <summary>
		/// Default normal rectangle edges give a width of 1106 - 180 = 926 and a height of 725 - 44
		/// = 681.
		/// </summary>
		public const int DEFAULT_NormalPositionLEFT = 180;
		public const int DEFAULT_NormalPositionRIGHT = 1106;
		public const int DEFAULT_NormalPositionTOP = 44;
		public const int DEFAULT_NormalPositionBOTTOM = 725;

		/// <summary>
		/// Default port number, paired with the registry value name REG_SERVICE_PORT.
		/// </summary>
		public const int DEFAULT_SERVICE_PORT = 2143;


		///<summary>hardcoded command for show ui functionality.</summary>
		public const string WB_SERVICE_CMD_SHOW_UI = "ShowWBServDebugUI";

		// Strings for Registry
		public const string REG_SERVICE_PORT = "ServicePort";

		/// <summary>
		/// Private, so the class cannot be instantiated.
		/// </summary>
		private Constants()
		{

		}
	}
}
