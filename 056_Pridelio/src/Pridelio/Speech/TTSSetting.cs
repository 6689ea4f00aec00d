/*
 * Plain container for text, flags, playback rate and voice.
 */
namespace Pridelio.Speech
{
    public class TTSSetting
    {
        public string Text;
        public bool Bookmarks;
        public bool Subtitles;
        public int PlaybackRate;

        public string Voice;
    }
}
