using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ScreenTransfer.Tests
{
    public class ScreenTransferTests
    {
        [Fact]
        public void PacketsReadBackToBackDecodeToTheSentData()
        {
            RSEncoding encoding = new RSEncoding(16, 0.5);
            byte[] data = new byte[1000];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i * 7 + 1);
            RSEncoding.EncodeResult encoded = encoding.UnsafeEncode(5, data, data.Length, 200, 16, 0.5);

            // the packets one after another in one buffer, the second data packet lost
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            foreach (RSEncoding.EncodedBlock block in encoded.Blocks)
            {
                for (int i = 0; i < block.Data.Count; i++)
                    if (i != 1) stream.Write(block.Data[i].Data, 0, block.Data[i].Data.Length);
                stream.Write(block.Parity[0].Data, 0, block.Parity[0].Data.Length);
            }
            Assert.Equal(data, encoding.Decode(stream.ToArray(), (int)stream.Length));
        }

        [Fact]
        public void ScheduledPacketsAreRecoveredWithTheirData()
        {
            byte[][] blocks = { new byte[] { 1, 2, 3 }, new byte[] { 4, 5 }, new byte[] { 6 } };
            Assert.Equal(blocks, Recover(Schedule(blocks)));

            // the packets of a set arrive out of order
            List<byte[]> packets = Schedule(blocks);
            packets.Reverse();
            Assert.Equal(blocks, Recover(packets));

            // a set that lost too many packets is dropped when a later set is recovered
            packets = Schedule(blocks);
            foreach (byte[] packet in packets)
                BitConverter.GetBytes(1L).CopyTo(packet, 0);   // the next set
            packets.Insert(0, Schedule(blocks)[0]);
            object decoder = Activator.CreateInstance(typeof(Client).Assembly.GetType("BitmapOps.FecDecoder"), 0.5f);
            Assert.Equal(blocks, Recover(packets, decoder));
            Assert.Equal(0, ((IDictionary)decoder.GetType().GetField("m_datas", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(decoder)).Count);
        }

        /// <summary>The packets that the packet scheduler makes of the blocks, serialized.</summary>
        private static List<byte[]> Schedule(byte[][] aBlocks)
        {
            Type type = typeof(Client).Assembly.GetType("BitmapOps.PacketScheduler");
            object scheduler = Activator.CreateInstance(type, true);
            type.GetMethod("SendPackets").Invoke(scheduler, new object[] { aBlocks });
            List<byte[]> packets = new List<byte[]>();
            foreach (IEnumerable batch in ((IDictionary)type.GetField("pendingBatches", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scheduler)).Values)
                foreach (object packet in batch)
                    packets.Add((byte[])packet.GetType().GetMethod("Serialize").Invoke(packet, null));
            return packets;
        }

        /// <summary>The blocks that the packet decoder (a new one by default) recovers from the packets.</summary>
        private static byte[][] Recover(IEnumerable<byte[]> aPackets, object aDecoder = null)
        {
            Type type = typeof(Client).Assembly.GetType("BitmapOps.FecDecoder");
            object decoder = aDecoder ?? Activator.CreateInstance(type, true);
            foreach (byte[] packet in aPackets)
                type.GetMethod("AddPacket").Invoke(decoder, new object[] { packet });
            return (byte[][])type.GetMethod("RecoverPackets").Invoke(decoder, null);
        }

        [Fact]
        public void ReceiverViewShowsTheSendersScreen()
        {
            using (Desktop d = new Desktop(38311))
            {
                Rectangle red = new Rectangle(0, 0, d.Screen.Width / 2, d.Screen.Height / 2);
                Form area = d.Area(red, Color.Red);
                d.Start(Desktop.Properties(1000));

                Point middle = new Point(red.Width / 2, red.Height / 2);
                Assert.True(Desktop.Pump(() => Desktop.Near(d.View.ImageSize.IsEmpty ? Color.Empty : d.Seen(middle), Color.Red), 30000),
                    "the view shows " + d.Seen(middle));
                Assert.Equal(d.Screen.Size, d.View.ImageSize);

                // the stopped receiver starts again
                d.Client.Stop();
                d.Client.Start("127.0.0.1", "127.0.0.1", false, Desktop.Properties(1000), d.View);
                area.BackColor = Color.Blue;
                Assert.True(Desktop.Pump(() => Desktop.Near(d.Seen(middle), Color.Blue), 30000), "the view shows " + d.Seen(middle));
            }
        }

        [Fact]
        public void LostUpdateIsRepairedByAFullUpdate()
        {
            using (Desktop d = new Desktop(38321))
            using (LossyRelay relay = new LossyRelay(38323, 38321))
            {
                Rectangle a = new Rectangle(0, 0, d.Screen.Width / 4, d.Screen.Height / 4);
                Rectangle b = new Rectangle(0, d.Screen.Height / 2, d.Screen.Width / 4, d.Screen.Height / 4);
                Form areaA = d.Area(a, Color.Red);
                Form areaB = d.Area(b, Color.White);
                Point inA = new Point(a.Width / 2, a.Height / 2), inB = new Point(b.X + b.Width / 2, b.Y + b.Height / 2);
                // the receiver listens on 38321, the sender sends through the relay
                d.Start(Desktop.Properties(0));
                Assert.True(Desktop.Pump(() => !d.View.ImageSize.IsEmpty && Desktop.Near(d.Seen(inA), Color.Red), 30000));
                Common.Port = 38323;
                Desktop.Pump(() => false, 500);

                relay.Armed = true;
                areaA.BackColor = Color.Lime;      // this update is lost
                Assert.True(Desktop.Pump(() => relay.Dropped >= 0, 20000));
                Desktop.Pump(() => false, 500);
                areaB.BackColor = Color.Blue;      // the next one shows the gap

                Assert.True(Desktop.Pump(() => Desktop.Near(d.Seen(inA), Color.Lime) && Desktop.Near(d.Seen(inB), Color.Blue), 30000),
                    "the view shows " + d.Seen(inA) + " and " + d.Seen(inB));
            }
        }

        [Fact]
        public void RemoteControlMovesTheSendersPointer()
        {
            using (Desktop d = new Desktop(38331))
            {
                d.Start(Desktop.Properties(1000));
                Assert.True(Desktop.Pump(() => !d.View.ImageSize.IsEmpty, 30000));
                d.Client.RemoteControl = true;
                Assert.True(Desktop.Pump(() => d.View.CaptureInputs, 20000));

                Point target = new Point(d.View.Width / 3, d.View.Height / 4);
                d.View.Move(target);
                Point expected = new Point(target.X * 2, target.Y * 2);
                Assert.True(Desktop.Pump(() => Distance(Cursor.Position, expected) <= 3, 20000), "pointer at " + Cursor.Position);
                d.Client.RemoteControl = false;
            }
        }

        private static int Distance(Point a, Point b)
        {
            return System.Math.Max(System.Math.Abs(a.X - b.X), System.Math.Abs(a.Y - b.Y));
        }
    }
}
