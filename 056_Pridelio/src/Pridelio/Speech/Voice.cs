/*
 * Holds one voice's id, name, language, rate and sentence-splitting pattern, and builds a SAPI
 * SpVoice from the installed voice token whose Id equals Id.
 */
using SpeechLib;

namespace Pridelio.Speech
{
    public class Voice
    {
        internal DefaultVoiceProvider provider;
        
        // Strings and ints to store voice settings
        public string Id;
        public string Name;
        public string Language;
        public int Rate;
        public string SentenceSplitReqexp;

        internal Voice()
        {
            provider = null;
        }
        internal Voice( DefaultVoiceProvider provider )
        {
            this.provider = provider;
        }

        internal SpVoice CreateSpVoice()
        {
            SpVoice voice = new SpVoice();

            ISpeechObjectTokens tokens = voice.GetVoices("", "");

            for (int i = 0; i < tokens.Count; i++)
				if( tokens.Item(i).Id == Id )
				{
				    voice.Voice = tokens.Item(i);
                    voice.Rate = Rate;

					return voice;
				}

            // Reached when no installed token matches Id; callers get null.
            return null;
        }
    }
}
