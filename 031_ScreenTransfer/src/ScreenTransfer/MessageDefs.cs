using System;

namespace ScreenTransfer
{
    namespace Packets
    {
        /// <summary>
        /// //General commands
        /// </summary>
        [Flags]
        public enum GeneralCommand
        {
            None,
            LostFocus,
            Hello,
            Bye,
            FullScreenUpdate
        }
        [Flags]
        public enum ConnectNoticeType
        {
            HelloUnicast,
            Bye,
            FullUpdate,
            HelloMulticast
        }
    }

    public enum CaptureMode
    {
        GDI,
        MirrorDriver,
    }

}
namespace BitmapOps
{
    internal struct PeerNotice
    {
        public ScreenTransfer.Packets.ConnectNoticeType Notice;
        public string Address;
        public string Label;
    }
}
namespace Messaging
{
    [Flags]
    internal enum PacketType : byte
    {
        ScreenInfo,
        ImgHeader,
        ImgData,
        EndUpdate,
        Inputs,
        GeneralCmd,
        CursorPos,
        ConnectNotice,
        PLossInfo
    }
}
