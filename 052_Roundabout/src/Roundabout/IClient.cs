namespace Roundabout
{
    public interface IClient
    {
        /// <summary>
        /// clientstatus
        /// </summary>
        ClientConnectionStatus Status { get; }
        /// <summary>
        /// clientname
        /// </summary>
        string ComputerName { get; }
        /// <summary>
        /// MAC-address of client
        /// </summary>
        string MAC { get; }
        string IP { get; }
        /// <summary>
        /// A custom identifier provided by client
        /// </summary>
        string CustomInfo { get; }
        /// <summary>
        /// loggedin user
        /// </summary>
        string UserName { get; }
        int UniqueId { get; }
        string ToString();
    }
}
