/*
 * Speaks text through SAPI, either aloud or into temporary WAV files with computed timing. Every
 * public entry point funnels into _PlayText(object), which takes a five-item array: text, whether
 * to split into sentences, whether to play aloud, the progress handler and the completed handler.
 * When not audible, each piece goes to its own 44.1 kHz 16-bit stereo WAV, whose header is read
 * back for its duration. Start times are running sums of earlier durations. The synchronous Get
 * methods wait on a ManualResetEvent for the completed callback, which receives null after any
 * exception.
 */
using System;
using System.Threading;
using SpeechLib;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace Pridelio.Speech
{
    /// <summary>
    /// One spoken piece: its text, the temp WAV it was written to, and its start and length within
    /// the pieces laid end to end.
    /// </summary>
    public class Sentence
    {
        public TimeSpan StartTime;
        public TimeSpan Duration;
        public string Text;
        public string FileName;
    }

    public class TextToSpeech
    {
        public delegate void SpeechProgressHandler( SpeechProgressEventArgs args );
        public delegate void SpeechCompletedHandler( SpeechCompletedEventArgs args );

        public class SpeechProgressEventArgs : EventArgs
        {
            public string Text;
            public int CurrentSentence;
            public int TotalSentences;
            public bool Abort;

            public SpeechProgressEventArgs( string text, int current, int total )
            {
                Text = text;
                CurrentSentence = current;
                TotalSentences = total;
            }
        }

        public class SpeechCompletedEventArgs : EventArgs
        {
            public string Text;
            public Sentence[] Sentences;
            public bool Aborted;

            public SpeechCompletedEventArgs( string text, Sentence[] sentences )
            {
                Text = text;
                Sentences = sentences;
            }
        }

        /// <summary>
        /// Holds only the PlayTextAsync thread, so StopAsyncPlayText and later PlayTextAsync calls
        /// can abort that thread and no other.
        /// </summary>
        Voice _voice;
        int _gapbetweenSentencesMs;
        Thread _thread;

        public TextToSpeech()
        {
            _voice = null;
            _gapbetweenSentencesMs = 0;
        }

        public Voice Voice
        {
            get { return _voice; }
            set { _voice = value; }
        }

        public int GapBetweenSentencesMs
        {
            get { return _gapbetweenSentencesMs; }
            set { _gapbetweenSentencesMs = value; }
        }

        /// <summary>
        /// Speaks aloud, sentence by sentence, on the calling thread, with no callbacks and no
        /// files.
        /// </summary>
        public void PlayText( string text )
        {
            _PlayText( text, false, true, null, null );
        }

        /// <summary>
        /// Aborts any playback this object started earlier before starting the new one; the aborted
        /// run reports completed(null) to its own handler.
        /// </summary>
        public void PlayTextAsync(string text, SpeechProgressHandler progress, SpeechCompletedHandler completed )
        {
            lock( this )
            {
                if( _thread != null && _thread.IsAlive )
                    _thread.Abort();
                _thread = new Thread( new ParameterizedThreadStart(_PlayText) );

                _thread.IsBackground = true;
                _thread.Name = "TTS";

                _thread.Start( new object[] { text, true, true, progress, completed } );
            }
        }

        public void StopAsyncPlayText()
        {
            lock( this )
            {
                if( _thread == null || !_thread.IsAlive )
                    return;

                _thread.Abort();
                _thread = null;
            }
        }

        /// <summary>
        /// Get audio for the text as one releasable sentence.
        /// </summary>
        public Sentence GetAsOneSentence( string text )
        {
            Sentence[] sentences = null;
            ManualResetEvent e = new ManualResetEvent( false );

            GetAsOneSentenceAsync( text, null, delegate( SpeechCompletedEventArgs args )
            {
                if( args != null )
                    sentences = args.Sentences;
                e.Set();
            } );

            e.WaitOne();

            if( sentences == null || sentences.Length == 0 )
                return null;

            return sentences[ 0 ];
        }

        /// <summary>
        /// Synthesizes the whole text into one WAV without splitting; the handler is required
        /// because it is the only way the result comes back.
        /// </summary>
        public void GetAsOneSentenceAsync( string text, SpeechProgressHandler progress, SpeechCompletedHandler completed )
        {
            if( completed == null )
                throw new ArgumentNullException("SpeechCompletedHandler");

            Thread t = new Thread( new ParameterizedThreadStart(_PlayText) );
            t.IsBackground = true;
            t.Name = "TTS";

            t.Start( new object[] { text, false, false, progress, completed } );
        }


        /// <summary>
        /// Returns null if synthesis failed; otherwise one Sentence, with its own WAV, per piece
        /// from _GetSentences.
        /// </summary>
        public Sentence[] GetAsSeparateSentences( string text )
        {
            Sentence[] sentences = null;
            ManualResetEvent e = new ManualResetEvent(false);

            GetAsSeparateSentencesAsync( text, null, delegate( SpeechCompletedEventArgs args )
            {
                if( args != null )
                    sentences = args.Sentences;
                e.Set();
            } );

            e.WaitOne();

            return sentences;
        }

        public void GetAsSeparateSentencesAsync( string text, SpeechProgressHandler progress, SpeechCompletedHandler completed )
        {
            if( completed == null )
                throw new ArgumentNullException("SpeechCompletedHandler");

            Thread t = new Thread( new ParameterizedThreadStart( _PlayText ) );
            t.IsBackground = true;
            t.Name = "TTS";

            t.Start( new object[] { text, true, false, progress, completed } );
        }

        void _PlayText(string text, bool asSentences, bool asAudible, SpeechProgressHandler progress, SpeechCompletedHandler completed )
        {
            _PlayText( new object[] { text, asSentences, asAudible, progress, completed } );
        }

        /// <summary>
        /// The arguments are checked before the try, so a malformed array throws instead of
        /// reaching completed.
        /// </summary>
        void _PlayText( object arg )
        {
            if( arg == null )
                throw new ArgumentNullException("Arguments");

            object[] args = arg as object[];

            if( args == null )
                throw new InvalidCastException("Arguments must be object array");

            if( args.Length != 5 )
                throw new InvalidOperationException("Argument array must be 5 in length");
           
            string text = (string)args[0];
            bool asSentences = (bool)args[1];
            bool asAudible = (bool)args[2];
            SpeechProgressHandler progress = (SpeechProgressHandler)args[3];
            SpeechCompletedHandler completed = (SpeechCompletedHandler)args[4];

            try
            {
                string[] words;
                if( asSentences )
                    words = _GetSentences( text );
                else
                    words = new string[] { text };

                List<Sentence> sentences = new List<Sentence>();

                // The first report is 0 of the total, before any speech.
                if( progress != null )
                    progress( new SpeechProgressEventArgs( text, 0, words.Length ) );

                Voice v = this.Voice;

                // CreateSpVoice returns null when no installed voice has Voice.Id; the next use of
                // voice then throws, and the catch reports completed(null).
                SpVoice voice = v.CreateSpVoice();

                if( !asAudible )
                    voice.AudioOutputStream = new SpMemoryStreamClass();

                int accDuration = 0;

                bool abort = false;
                for(int i=0;i<words.Length && !abort;i++)
                {
                    Sentence sn = null;
                    // GetRandomFileName yields a name with its own extension, which
                    // ChangeExtension replaces, giving Speech_ plus the random name with .WAV in
                    // the temp folder.
                    string fileName = Path.ChangeExtension( Path.GetTempPath() + "Speech_" + Path.GetRandomFileName(), ".WAV" );

                    if( !asAudible )
                    {
                        // Each piece gets its own file stream, set as the voice output before
                        // Speak, so every sentence lands in a separate WAV.
                        SpFileStreamClass stream = new SpFileStreamClass();
                        stream.Format.Type = SpeechAudioFormatType.SAFT44kHz16BitStereo;
                        stream.Open( fileName, SpeechStreamFileMode.SSFMCreateForWrite, false );

                        voice.AudioOutputStream = stream;

                        sn = new Sentence();
                        sn.FileName = fileName;
                        sn.Text = words[i];
                    }

                    //Play sentence
                    voice.Speak( words[i], SpeechVoiceSpeakFlags.SVSFDefault );

                    //Calculate sentence duration based on wav bytes
                    if( !asAudible )
                    {
                        ((ISpeechFileStream)voice.AudioOutputStream).Close();

                        // Reads the RIFF/WAVE header field by field: RIFF id, size, WAVE id, fmt
                        // id, fmt chunk size, format, channels, sample rate, byte rate, block
                        // align and bits per sample.
                        byte[] buffer = new byte[4];
                        FileStream str = new FileStream( fileName, FileMode.Open, FileAccess.Read);

                        str.Read(buffer, 0, 4);
                        char[] c1 = ASCIIEncoding.ASCII.GetString(buffer).ToCharArray();

                        str.Read(buffer, 0, 4);
                        int len = BitConverter.ToInt32(buffer, 0);

                        str.Read(buffer, 0, 4);
                        char[] c2 = ASCIIEncoding.ASCII.GetString(buffer).ToCharArray();

                        str.Read(buffer, 0, 4);
                        char[] c3 = ASCIIEncoding.ASCII.GetString(buffer).ToCharArray();

                        str.Read(buffer, 0, 4);
                        int subchunksize1 = BitConverter.ToInt32(buffer, 0);

                        str.Read(buffer, 0, 2);
                        short audioFormat = BitConverter.ToInt16(buffer, 0);

                        str.Read(buffer, 0, 2);
                        short numChannels = BitConverter.ToInt16(buffer, 0);

                        str.Read(buffer, 0, 4);
                        int sampleRate = BitConverter.ToInt32(buffer, 0);

                        str.Read(buffer, 0, 4);
                        int byteRate = BitConverter.ToInt32(buffer, 0);

                        str.Read(buffer, 0, 2);
                        short blockAlign = BitConverter.ToInt16(buffer, 0);

                        str.Read(buffer, 0, 2);
                        short bitsPerSample = BitConverter.ToInt16(buffer, 0);

                        // A fmt chunk longer than 16 bytes carries extra fields, which are skipped
                        // so the next reads land on the following chunk's id and size, taken as
                        // the data chunk.
                        int leftInHeader = subchunksize1 - 16;

                        if( leftInHeader > 0 )
                            str.Seek(leftInHeader, SeekOrigin.Current);

                        str.Read(buffer, 0, 4);
                        char[] c4 = ASCIIEncoding.ASCII.GetString(buffer).ToCharArray();

                        str.Read(buffer, 0, 4);
                        int subchunk2size = BitConverter.ToInt32(buffer, 0);

                        byte[] buffer2 = new byte[subchunk2size];
                        str.Read(buffer2, 0, subchunk2size);
                        str.Close();
                        str.Dispose();

                        // Bytes become frames, then milliseconds, with integer truncation. For
                        // example, 352800 bytes / 2 channels / 2 bytes = 88200 frames; 88200 *
                        // 1000 / 44100 = 2000 ms. The long cast keeps the product from overflowing
                        // int.
                        int duration = (int)((long)subchunk2size / numChannels / (bitsPerSample / 8) * 1000 / sampleRate);

                        // A second sentence after a 2000 ms first one starts at 2000 ms.
                        sn.StartTime = new TimeSpan( 0, 0, 0, 0, accDuration );
                        sn.Duration = new TimeSpan( 0, 0, 0, 0, duration );

                        accDuration += duration;

                        sentences.Add( sn );
                    }

                    if( progress != null )
                    {
                        SpeechProgressEventArgs args2 = new SpeechProgressEventArgs( text, i + 1, words.Length );
                        progress( args2 );

                        // Abort takes effect after the current sentence has finished.
                        if( args2.Abort )
                            abort = true;
                    }
                }

                SpeechCompletedEventArgs args3 = new SpeechCompletedEventArgs( text, sentences.ToArray() );

                // On abort, the WAV files written so far are deleted and the handler gets Aborted
                // true with null Sentences.
                if( abort )
                {
                    foreach( Sentence s in sentences )
                        File.Delete( s.FileName );
                    args3.Sentences = null;
                    args3.Aborted = abort;
                }

                if( completed != null )
                    completed( args3 );
            }
            catch(ThreadAbortException)
            {
                if( completed != null )
                    completed( null );
            }
            catch(Exception)
            {
                if( completed != null )
                    completed( null );
            }
        }

        string[] _GetSentences( string text )
        {
            // "Split the provided text string with the regular expression.";
            // The sentences are the captured groups; the blanks between them are no sentences.
            Regex r = new Regex( this.Voice.SentenceSplitReqexp );
            // With pattern ([^.]+\.) on "Hi. Bye.", Split gives "", "Hi.", "", " Bye.", "", and
            // only "Hi." and " Bye." are kept.
            return Array.FindAll( r.Split( text ), s => s.Trim().Length > 0 );
        }
    }
}
