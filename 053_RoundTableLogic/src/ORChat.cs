/*
 * Chat data types: a serializable packet holding a type, message text and an enable flag, and a
 * non-serializable pairing of participant and message.
 */
using System;

namespace RoundTableLogic
{
   [Serializable ()]
   public enum ChatPacketType:int
   {
      Message,
      Enable,
      Clear
   }
   [Serializable ()]
   public struct ChatPacket
   {
      public ChatPacketType Type;
      public string Message;
      public bool Enable;
   }
   public struct ChatItem
   {
      public Participant Participant;
      public string Message;
   }
}
