/*
 * Turns a list of timed, synthesized sentences into one output file. It fills a CTimeline with
 * annotations and hands the timeline to a CXmlParser for export. Build walks the sentences in
 * order and can convert each WAV to WMA on a helper thread; per sentence it adds an audio
 * annotation and an optional bookmark annotation, then one subtitle annotation holding every
 * sentence's text. The parser pulls counts, the current export index, annotations and the output
 * path back through the handler methods, which share _builtAnnotations and _annotationsCount.
 * Build then blocks on _buildingwaiter until a parser handler reports a restart request or an
 * error code, raising Completed in either case. _buildinginprogress and _buildqueued, guarded by
 * _customlock, refuse a second build while one is queued or running.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.IO;
using NTimeline;
using NCommon;
using NXmlParser;
using NSubtitles;
using NDxShHelper;

namespace Pridelio.Speech
{
    public class MffBuilder
    {
        public delegate void MffCompletedHandler( MffBuilder sender, MffCompletedEventArgs args );
        public delegate void MffProgressHandler( MffBuilder sender, MffProgressEventArgs args );

        /// <summary>
        /// Raised once when a build ends without an exception. Aborted is true when Progress
        /// cancels or the parser reports an error code, and false when the parser requests a
        /// restart. It is not raised when Build throws.
        /// </summary>
        public event MffCompletedHandler Completed;
        /// <summary>
        /// Raised on the thread running Build after each sentence's annotations are added; setting
        /// Abort in the args stops the build before the next sentence.
        /// </summary>
        public event MffProgressHandler Progress;

        public class MffCompletedEventArgs : EventArgs
        {
            public string Filename;
            public bool Aborted;

            public MffCompletedEventArgs( string filename )
            {
                Filename = filename;
            }
        }

        public class MffProgressEventArgs : EventArgs
        {
            public string Filename;
            public int CurrentSentence;
            public int TotalSentences;
            public bool Abort;

            public MffProgressEventArgs( string filename, int cur, int total )
            {
                Filename = filename;
                CurrentSentence = cur;
                TotalSentences = total;
            }
        }

        /// <summary>
        /// Taken around every read and write of _buildinginprogress and _buildqueued after
        /// construction, since Build, BuildAsync and the parser handlers can change them on
        /// different threads.
        /// </summary>
        object _customlock = new object();

        Sentence[] _sentences;
        string _outputFile;
        bool _buildinginprogress;
        bool _buildqueued;

        /// <summary>
        /// Set by ReEventCall on a restart request or by SetPropertyInt on an error code, releasing
        /// Build, which waits on it after starting the export. Being auto-reset, each Set releases
        /// one wait.
        /// </summary>
        AutoResetEvent _buildingwaiter;

        /// <summary>
        /// Build reads these three options once at its start, so a change made during a build only
        /// affects the next build.
        /// </summary>
        public bool Bookmarks;
        public bool Subtitles;
        public bool EncodeAsWma;

        public MffBuilder( string outputFile, Sentence[] sentences )
        {
            _outputFile = outputFile;
            _sentences = sentences;
            this.Bookmarks = true;
            this.Subtitles = true;
            this.EncodeAsWma = true;

            _buildinginprogress = false;
            _buildingwaiter = new AutoResetEvent( false );
        }

        CTimeline Timeline;
        CXmlParser m_xmlParser;
        /// <summary>
        /// Every annotation added to the timeline, in insertion order; the parser reads the count
        /// and individual entries from this list by index.
        /// </summary>
        List<TAnnotation> _builtAnnotations;
        /// <summary>
        /// Current export index, written by the parser through SetPropertyInt and used by
        /// GetPropertyAnnotation to pick the entry from _builtAnnotations.
        /// </summary>
        int _annotationsCount;

        /// <summary>
        /// Runs the whole build on the calling thread and returns only after the export ends, fails
        /// or is cancelled. Throws InvalidOperationException if another build is already marked in
        /// progress.
        /// </summary>
        public void Build()
        {
            lock( _customlock )
            {
                if( _buildinginprogress )
                    throw new InvalidOperationException("Already buildig MFF");

                _buildinginprogress = true;
                // Clears the mark BuildAsync set before starting this thread; from here on, only
                // _buildinginprogress refuses further builds.
                _buildqueued = false;
            }

            try
            {
                bool buildWithBookmarks = this.Bookmarks;
                bool buildWithSubtitles = this.Subtitles;
                bool buildWithWma = this.EncodeAsWma;

                _builtAnnotations = new List<TAnnotation>();

                // A fresh timeline and annotation list per build, so nothing from an earlier build
                // carries over.
                Timeline = new CTimeline( new TimelineStubs.NullTimelineOwner() );
                Timeline.GetPropertyInt += new getpropertyintdelegate( Timeline_GetPropertyInt );
                Timeline.SetPropertyInt += new setpropertyintdelegate( Timeline_SetPropertyInt );
                Timeline.EventCallback += new eventcallbackdelegate( Timeline_EventCallback );

                // audioTracksCount is the id of the next annotation, and guislotTracksCount
                // numbers bookmarks only. With bookmarks on and two sentences, ids run audio 0,
                // bookmark 1, audio 2, bookmark 3, then subtitle 4, with GUI slots 0 and 1. With
                // bookmarks off, the ids are audio 0, audio 1 and subtitle 2.
                short audioTracksCount = 0;
                short guislotTracksCount = 0;
                for(int i=0;i<_sentences.Length;i++)
                {
                    string filename = _sentences[i].FileName;

                    if( buildWithWma )
                    {
                        // The annotation points at a WMA file beside the WAV, so Speech_x.WAV
                        // becomes Speech_x.WMA.
                        filename = Path.ChangeExtension( filename, ".WMA" );

                        // Convert to WMA from WAV (separately in a thread bceause dexter returns errors)
                        Thread thread = new Thread( new ParameterizedThreadStart( _WmaConvert ) );
                        thread.Start( new string[] { _sentences[ i ].FileName, filename } );

                        // Waits up to 60 000 ms per sentence; a timeout throws into the catch
                        // below, which clears the in-progress flag and rethrows.
                        if( !thread.Join(1000 * 60) )
                            throw new TimeoutException("WMA conversion did not finish in time");
                    }
                    
                    TAnnotation annotation1 = CCommon.AnnotationConstruct();
                    annotation1.iAVQTrackType = TAVQTrackType.TAudioTrack;
                    annotation1.iEffect = TAnnotationEffect.TAppendEffect;
                    annotation1.iId = audioTracksCount;
                    annotation1.iLength = 0;
                    // Positions are milliseconds taken from the sentence's StartTime and Duration.
                    annotation1.iStartPos = (long)_sentences[ i ].StartTime.TotalMilliseconds;
                    annotation1.iPeriod = (long)_sentences[ i ].Duration.TotalMilliseconds;
                    annotation1.iFilename = filename;
                    annotation1.iType = TAnnotationType.TAudioAnnotation;
                    
                    _builtAnnotations.Add( annotation1 );

                    Timeline.SetAnnotation( audioTracksCount, annotation1 );
                    Timeline.AddAnnotation( annotation1 );

                    // Add bookmark
                    if( buildWithBookmarks )
                    {
                        audioTracksCount++;

                        // The bookmark sits at the sentence's start time with no file or period,
                        // and takes the next id after its audio annotation.
                        annotation1 = CCommon.AnnotationConstruct();
                        annotation1.iAVQTrackType = TAVQTrackType.TAudioTrack;
                        annotation1.iEffect = TAnnotationEffect.TAppendEffect;
                        annotation1.iGuiSlot = guislotTracksCount++;
                        annotation1.iId = audioTracksCount;
                        annotation1.iLength = 0;
                        annotation1.iStartPos = (long)_sentences[ i ].StartTime.TotalMilliseconds;
                        annotation1.iType = TAnnotationType.TGuiAnnotation;

                        _builtAnnotations.Add( annotation1 );

                        Timeline.SetAnnotation( audioTracksCount, annotation1 );
                        Timeline.AddAnnotation( annotation1 );
                    }

                    audioTracksCount++;
                    
                    if( Progress != null )
                    {
                        // Progress is 1-based: after the first of three sentences it reports 1 of
                        // 3.
                        MffProgressEventArgs progressArgs = new MffProgressEventArgs( _outputFile, i + 1, _sentences.Length );

                        Progress( this, progressArgs );

                        // Abort returns before the export starts: Completed is raised with Aborted
                        // true and the builder is freed for another build.
                        if( progressArgs.Abort )
                        {
                            if( Completed != null )
                            {
                                MffCompletedEventArgs completedArgs = new MffCompletedEventArgs( _outputFile );
                                completedArgs.Aborted = true;

                                Completed( this, completedArgs );
                            }

                            lock( _customlock )
                            {
                                _buildinginprogress = false;
                            }
                            return;
                        }
                    }
                }

                // Add subtitles
                if( buildWithSubtitles )
                {
                    // One subtitle annotation covers all sentences, starting at 0 with zero
                    // period; the timing lives in its entries.
                    TAnnotation subtitleAnnotation = CCommon.AnnotationConstruct();
                    subtitleAnnotation.iAVQTrackType = TAVQTrackType.TAudioTrack;
                    subtitleAnnotation.iEffect = TAnnotationEffect.TClipText;
                    subtitleAnnotation.iId = audioTracksCount;
                    subtitleAnnotation.iLength = 0;
                    subtitleAnnotation.iStartPos = 0;
                    subtitleAnnotation.iPeriod = 0;
                    subtitleAnnotation.iType = TAnnotationType.TSubtitle;

                    subtitleAnnotation.iSubtitles = new CSubtitles();

                    // The RichTextBox converts each sentence's plain text into RTF in 8-point
                    // Microsoft Sans Serif, and is disposed after the loop.
                    RichTextBox reg = new RichTextBox();
                    reg.Font = new Font( "Microsoft Sans Serif", 8, FontStyle.Regular );

                    for( int i = 0; i < _sentences.Length; i++ )
                    {
                        reg.Text = _sentences[ i ].Text;

                        // Each entry spans StartTime to StartTime + Duration in milliseconds; for
                        // example, a start of 2000 and a duration of 1500 give 2000 to 3500.
                        subtitleAnnotation.iSubtitles.Add( (long)_sentences[ i ].StartTime.TotalMilliseconds, (long)(_sentences[ i ].StartTime.TotalMilliseconds + _sentences[ i ].Duration.TotalMilliseconds), reg.Rtf );
                    }

                    reg.Dispose();
                    reg = null;

                    _builtAnnotations.Add( subtitleAnnotation );

                    Timeline.SetAnnotation( audioTracksCount, subtitleAnnotation );
                    Timeline.AddAnnotation( subtitleAnnotation );
                }

                // The parser works over the filled timeline and asks for everything else through
                // the handlers attached next, which are in place before EventCall starts the
                // export.
                m_xmlParser = new CXmlParser( new XmlParserCallBack( _Callback2 ), Timeline );
                m_xmlParser.SetEventCall( TEventCall.TReqAborting );

                m_xmlParser.GetPropertyInt += new getpropertyintdelegate( m_xmlParser_GetPropertyInt );
                m_xmlParser.SetPropertyInt += new setpropertyintdelegate( m_xmlParser_SetPropertyInt );
                m_xmlParser.GetPropertyString += new getpropertystringdelegate( m_xmlParser_GetPropertyString );
                m_xmlParser.SetPropertyString += new setpropertystringdelegate( m_xmlParser_SetPropertyString );
                m_xmlParser.EventCallback += new eventcallbackdelegate( m_xmlParser_EventCallback );
                m_xmlParser.ReEventCall += new eventcalldelegate( m_xmlParser_ReEventCall );
                m_xmlParser.GetPropertyAnnotation += new getpropertyannotationdelegate( m_xmlParser_GetPropertyAnnotation );

                m_xmlParser.EventCall();

                // ReEventCall and SetPropertyInt have already raised Completed and cleared the
                // in-progress flag by the time this wait returns.
                _buildingwaiter.WaitOne();
                
                // Delete files
                foreach( Sentence sentence in _sentences )
                {
                    try
                    {
                        File.Delete( Path.ChangeExtension( sentence.FileName, ".WMA" ) );
                    }
                    catch
                    {
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure frees the builder for another build before the exception propagates.
                lock( _customlock )
                {
                    _buildinginprogress = false;
                }

                throw ex;
            }
        }

        /// <summary>
        /// Runs on its own thread and receives a two-element array: the source WAV path, then the
        /// target WMA path. It creates a CDxShHelper whose callbacks ignore everything, writes
        /// profiles.txt into the temp folder, passes both paths to wmaconv and disposes the helper.
        /// </summary>
        void _WmaConvert( object obj )
        {
            lock( this )
            {
                string[] strings = (string[])obj;

                string fromFileName = strings[ 0 ];
                string toFileName = strings[ 1 ];

                CDxShHelper yy = new CDxShHelper( new eventcallbackdelegate( _EventCallback ), new setpropertystringdelegate( _SetPropertyString ) );

                yy.listwmaprofiles( Path.GetTempPath() + "profiles.txt" );
                yy.wmaconv( 18, fromFileName, toFileName );
                yy.Dispose();
                yy = null;
            }
        }

        /// <summary>
        /// Marks a build as queued under the lock before starting the background thread, so a
        /// second call made before that thread reaches Build is refused; Build clears the mark when
        /// it takes over. Returns at once, and results arrive through Completed.
        /// </summary>
        public void BuildAsync()
        {
            lock( _customlock )
            {
                if( _buildinginprogress || _buildqueued )
                    throw new InvalidOperationException("Already building MFF");

                _buildqueued = true;
                Thread t = new Thread( new ThreadStart( Build ) );
                t.IsBackground = true;
                t.Name = "MffBuilder";
                t.Start();
            }
        }

        /// <summary>
        /// Answers description and content requests for the annotation index with the built
        /// annotation at the current export index; any other request gets a default TAnnotation.
        /// </summary>
        TAnnotation m_xmlParser_GetPropertyAnnotation( TProperty aPropertyType, TAnnotationPropertyType type )
        {
            if( aPropertyType == TProperty.TPropAnnotationIndex )
            {
                switch( type )
                {
                    case TAnnotationPropertyType.TPropAnnotationDescription:
                    case TAnnotationPropertyType.TPropAnnotationContent:
                        return _builtAnnotations[ _annotationsCount ];
                }
            }

            return new TAnnotation();
        }

        /// <summary>
        /// A restart request marks a finished export: it raises Completed with Aborted false, frees
        /// the builder and wakes Build. Other events are ignored, and the result is always
        /// TError.TNone.
        /// </summary>
        TError m_xmlParser_ReEventCall( TEventCall aEventCall )
        {
            if( aEventCall == TEventCall.TReqRestart )
            {
                if( Completed != null )
                {
                    MffCompletedEventArgs completedArgs = new MffCompletedEventArgs( _outputFile );

                    Completed( this, completedArgs );
                }

                lock( _customlock )
                {
                    _buildinginprogress = false;
                }

                _buildingwaiter.Set();
            }

            return TError.TNone;
        }

        /// <summary>
        /// Supplies the output path for the file-name property; every other string property reads
        /// as empty.
        /// </summary>
        string m_xmlParser_GetPropertyString( TProperty aProperty )
        {
            if( aProperty == TProperty.TPropStringFileName )
            {
                return _outputFile;
            }

            return "";
        }

        /// <summary>
        /// Stores the export index the parser is working on. Any error code, whatever its value,
        /// raises Completed with Aborted true, frees the builder and wakes Build.
        /// </summary>
        void m_xmlParser_SetPropertyInt( TProperty aPropertyType, long aValue )
        {
            switch( aPropertyType )
            {
                case TProperty.TPropIntExportAnnotationIndex:
                    _annotationsCount = (int)aValue;
                    break;

                case TProperty.TPropIntErrorCode:
                    if( Completed != null )
                    {
                        MffCompletedEventArgs completedArgs = new MffCompletedEventArgs( _outputFile );
                        completedArgs.Aborted = true;

                        Completed( this, completedArgs );
                    }

                    lock( _customlock )
                    {
                        _buildinginprogress = false;
                    }

                    _buildingwaiter.Set();

                    break;
            }
        }

        /// <summary>
        /// Reports the number of built annotations for both annotation and track counts, for
        /// example 5 for two sentences with bookmarks and subtitles. Also echoes the export index;
        /// other properties read as 0.
        /// </summary>
        long m_xmlParser_GetPropertyInt( TProperty aProperty )
        {
            switch( aProperty )
            {
                case TProperty.TPropIntCountOfAnnotation:
                case TProperty.TPropIntCountOfTrack:
                    return _builtAnnotations.Count;

                case TProperty.TPropIntExportAnnotationIndex:
                    return _annotationsCount;
            }

            return 0;
        }

        /// <summary>
        /// Gives the timeline the same counts as the parser, but has no export index.
        /// </summary>
        long Timeline_GetPropertyInt( TProperty aProperty )
        {
            switch( aProperty )
            {
                case TProperty.TPropIntCountOfAnnotation:
                case TProperty.TPropIntCountOfTrack:
                    return _builtAnnotations.Count;
            }

            return 0;
        }

        /// <summary>
        /// These handlers fill callback slots the helper, parser and timeline are given, and ignore
        /// what they receive.
        /// </summary>
        static void _EventCallback( TEventCallback aEventcallback )
        {
        }

        static void _Callback2( TError error, TEventCall eventcall )
        {
        }

        static void _SetPropertyString( TProperty aProperty, string aValue )
        {
        }

        static void Timeline_SetPropertyInt( TProperty aPropertyType, long aValue )
        {
        }

        static void Timeline_EventCallback( TEventCallback aEventcallback )
        {
        }

        static void m_xmlParser_SetPropertyString( TProperty aPropertyType, string aValue )
        {
        }

        static void m_xmlParser_EventCallback( TEventCallback aEventcallback )
        {
        }
    }
}
