namespace RoundTableLogic
{
  using System.Collections.Generic;

  /// <summary>
  /// A chat item list class that exposes a received message through an event.
  /// </summary>
  public class ChatItemList : List<ChatItem>
  {
    /// <summary>
    /// Fires when a new chat item is added to the list.
    /// </summary>
    public event ChatMessageReceived OnChatMessageReceived;

    public ChatItemList()
    {
    }

    /// <summary>
    /// Fires OnChatMessageReceived to notify receiption of the new message.
    /// </summary>
    public void AddItem( ChatItem o )
    {
      base.Add( o );

      if( OnChatMessageReceived != null )
      {
        OnChatMessageReceived( this, new ChatMessageEventArgs( o.Participant, o.Message ) );
      }
    }
  }
} // namespace RoundTableLogic
