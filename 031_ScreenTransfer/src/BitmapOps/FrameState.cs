using System.Drawing;

namespace BitmapOps
{
    class FrameState
    {
        public System.Drawing.Size FrameSize;
        public double DeltaTime;
        public Point Offset;
        public bool HasChanges;
        public byte[] CurrentFrame;
        public byte[] PreviousFrame;
        public int ChangeCount;
        public int FrameCount;
        public long Ticks;

        public FrameState()
        {
            CurrentFrame = new byte[3072000];
            PreviousFrame = new byte[3072000];
            ChangeCount = 0;
            FrameCount = 0;
            HasChanges = false;
            Ticks = 0;
        }
    }
}
