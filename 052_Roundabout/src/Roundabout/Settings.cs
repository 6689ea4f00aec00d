namespace Roundabout
{
    public class Settings
    {
        public string ServerName = "Pridelio Study server";
        public int Port = 6310;
        public int BroadcastPort = 6311;
        public int BroadcastReplyPort = 6312;
        public string BroadcastAddress = "255.255.255.255";
        public int Timeout = 45000;
        public int SenderThreads = 50;

        public Settings()
        { }

        public static int ServerQueryInterval = 10000;
        public static int ClientReceiveBufferSize = 102400;
#if DEBUG
        public static bool DebugTrace = true;
#else
        public static bool DebugTrace = false;
#endif
    }
}
