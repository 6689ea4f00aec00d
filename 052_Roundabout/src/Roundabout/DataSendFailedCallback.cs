using System;

namespace Roundabout
{
    /// <param name="e">The exception based on which the client was thunged</param>
    public delegate void DataSendFailedCallback(Client aClient, Exception e);
}
