/*
 * A contract whose methods each take a conference, plus chat text, a chat flag, or a participant.
 */
namespace RoundTableLogic
{
   public interface IConferenceOwner
   {
      void SendChatMessage (Conference c, string m);

      void SendChatEnabled (Conference c, bool b);

      void ParticipantChanged (Conference c, Participant p, bool b);

      void AudioModeChanged (Conference c, Participant p);

      void RoleChanged (Conference c, Participant p);
   }
}
