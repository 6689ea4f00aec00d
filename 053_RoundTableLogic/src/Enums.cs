namespace RoundTableLogic
{
   public enum Roles:int
   {
      Master,
      Chairman,
      Participant
   }

   public enum AudioModes:int
   {
      /// <summary>
      /// Participant ist stumm
      /// </summary>
      Silent,
      /// <summary>
      /// Participant meldet sich
      /// </summary>
      Speaking,
      /// <summary>
      /// Participant möchte das Wort haben
      /// </summary>
      AskingForFloor
   }
}
