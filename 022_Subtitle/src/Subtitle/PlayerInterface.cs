/*
 * Contract the host player implements for the editor: it raises playback-position and annotation
 * events, and accepts calls to set or query subtitle annotations and to start or stop playback.
 */
using System.Collections.Generic;

namespace Subtitle
{
    public delegate void delegatePlayerPositionChanged(long currentPos);
    public delegate void delegateAnnotationListComplete(List<NCommon.TAnnotation> annotations);
    
    public delegate void delegateAnnotationsUpdated();

    public interface PlayerInterface
    {
        event delegatePlayerPositionChanged OnPlayerPositionChanged;
        event delegateAnnotationListComplete OnAnnotationListComplete;
        event delegateAnnotationsUpdated OnAnnotationsUpdated;

        void SetSubtitleAnnotations(List<NCommon.TAnnotation> a_Annotations);

        /// <summary>
        /// Returns nothing, so any answer has to reach the editor through one of the events above.
        /// </summary>
        void QuerySubtitleAnnotations();

        void PlayerPlay(long a_StartPosition);

        void PlayerStop();

    }
}
