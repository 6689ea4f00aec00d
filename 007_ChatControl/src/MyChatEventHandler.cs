using System;

namespace ChatControl
{
    /// <summary>
    /// Delegate to define format of chat event handler
    /// </summary>
    /// <param name="sender">Object which makes an event occur</param>
    /// <param name="e">Class of data</param>   
    public delegate void MyChatEventHandler(object sender, MyEventArgs e);

   

}
