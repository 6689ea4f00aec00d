/*
 * Holds two integers behind properties whose accessors each lock the instance, so reads and writes
 * happen one thread at a time.
 */
namespace NProperty
{
    public class CProperty
    {
        private int iPlayerPosition;
        private int iGraphMode;

        public int PropertyPlayerPosition
        {
            // Both properties lock the same object, so they also block each other.
            set { lock (this) { iPlayerPosition = value; } }
            get { lock (this) { return iPlayerPosition; } }
        }

        public int PropertyGraphMode
        {
            set { lock (this) { iGraphMode = value; } }
            get { lock (this) { return iGraphMode; } }
        }
    }
}
