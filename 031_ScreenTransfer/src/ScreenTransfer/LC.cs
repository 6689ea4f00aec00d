namespace ScreenTransfer
{
    /// <summary>
    /// Log sources of the screen transfer.
    /// </summary>
    internal class LC
    {
        public const string Screen_Client = "Screen_Client";
        public const string Screen_Server = "Screen_Server";
    }
}
