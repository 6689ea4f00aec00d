/*
 * Defines the general commands, connect notices and packet type bytes used in screen transfer. The
 * byte-backed packet enums take their values from Messaging.PacketType, so one list of numbers is
 * shared by all of them. PeerNotice pairs a connect notice with an address and label.
 */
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

        // One set of type bytes (Messaging.PacketType) under the names the packets use
        public enum PacketTypes : byte
        {
            /// <summary>
            /// D_DATA equals PacketType.IMAGEDATA below, since both take ImgData's value 2, so a
            /// byte read as either enum means the same packet.
            /// </summary>
            D_DATA = Messaging.PacketType.ImgData,
            D_UPDATE_END = Messaging.PacketType.EndUpdate,
            D_INPUTS = Messaging.PacketType.Inputs,
            D_GENERALCMD = Messaging.PacketType.GeneralCmd,
            D_CURSOR = Messaging.PacketType.CursorPos
        }
        public enum PacketSource : byte
        {
            /// <summary>
            /// ConnectNotice is 7 and PLossInfo is 8, values that neither of the other packet enums
            /// here reuses.
            /// </summary>
            ConnectNotice = Messaging.PacketType.ConnectNotice,
            PacketLossNotice = Messaging.PacketType.PLossInfo
        }
        public enum PacketType : byte
        {
            SCREENINFO = Messaging.PacketType.ScreenInfo,
            IMAGEDATA = Messaging.PacketType.ImgData,
            CURSORINFO = Messaging.PacketType.CursorPos,
            ENDUPDATE = Messaging.PacketType.EndUpdate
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
        /// <summary>
        /// Implicit values run from 0 to 8 in declaration order, so reordering or inserting a
        /// member changes every byte the Packets enums use.
        /// </summary>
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
