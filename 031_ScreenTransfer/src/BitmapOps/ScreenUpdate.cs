using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using ScreenTransfer.Packets;

namespace BitmapOps
{
    /// <summary>
    /// Reads a change set written by ScreenCapturer.CopyBitmapPart and draws it on the screen picture.
    /// </summary>
    internal class ScreenUpdate
    {
        private static int PerRow(int aSections)
        {
            return Math.Max(1, (int)Math.Ceiling(Math.Sqrt(aSections)));
        }

        /// <summary>
        /// Decodes a change set.
        /// </summary>
        /// <param name="aImage">The changed sections, row by row in a square grid</param>
        /// <param name="aBlockSize">Edge of a section on the screen picture</param>
        /// <param name="aSections">Number of changed sections</param>
        /// <param name="aRects">Screen position (x, y) of each section in the grid</param>
        /// <param name="aStripBlock">Edge of a section in the grid</param>
        public static unsafe void DecompressChangeSet(byte[] aData, int aOffset, int aCount, out Bitmap aImage, out int aBlockSize, out int aSections, out int[] aRects, out int aStripBlock)
        {
            int i = aOffset + 4;
            aBlockSize = DataBlock.ReadInt16(aData, ref i);
            aStripBlock = DataBlock.ReadInt16(aData, ref i);
            int cols = DataBlock.ReadByte(aData, ref i);
            int mapLen = DataBlock.ReadInt16(aData, ref i);
            int sectionsX = DataBlock.ReadInt16(aData, ref i);

            // bit j of map byte k: section k * 8 + j has changed
            List<int> rects = new List<int>();
            for (int k = 0; k < mapLen * 8; k++)
            {
                if ((aData[i + k / 8] & (1 << (k % 8))) != 0)
                {
                    rects.Add((k % sectionsX) * aBlockSize);
                    rects.Add((k / sectionsX) * aBlockSize);
                }
            }
            i += mapLen;
            aRects = rects.ToArray();
            aSections = aRects.Length / 2;

            // the sections stand in a square grid: a strip wider than 32767 pixels can't be drawn here
            int perRow = PerRow(aSections);
            aImage = new Bitmap(Math.Max(perRow * aStripBlock, 1), Math.Max(((aSections + perRow - 1) / perRow) * aStripBlock, 1), PixelFormat.Format32bppArgb);
            BitmapData grid = aImage.LockBits(new Rectangle(Point.Empty, aImage.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                int k = 0;
                for (int c = 0; c < cols; c++)
                {
                    int len = DataBlock.ReadInt32(aData, ref i);
                    if (len < 0 || i + len > aOffset + aCount)
                        throw new InvalidDataException("Change set image exceeds the data!");
                    using (MemoryStream ms = new MemoryStream(aData, i, len))
                    using (Bitmap part = new Bitmap(ms))
                    {
                        BitmapData from = part.LockBits(new Rectangle(Point.Empty, part.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                        for (int x = 0; x + aStripBlock <= part.Width && k < aSections; x += aStripBlock, k++)
                        {
                            for (int y = 0; y < aStripBlock && y < part.Height; y++)
                            {
                                byte* src = (byte*)from.Scan0 + y * from.Stride + x * 4;
                                byte* dst = (byte*)grid.Scan0 + ((k / perRow) * aStripBlock + y) * grid.Stride + (k % perRow) * aStripBlock * 4;
                                ScreenTransfer.Common.MemCpy(dst, src, aStripBlock * 4);
                            }
                        }
                        part.UnlockBits(from);
                    }
                    i += len;
                }
            }
            finally
            {
                aImage.UnlockBits(grid);
            }
        }

        /// <summary>
        /// Draws the sections of a decoded change set at their place on the screen picture.
        /// </summary>
        public static void DrawChanges(Bitmap aImage, Bitmap aScreen, int[] aRects, int aSections, int aBlockSize)
        {
            int perRow = PerRow(aSections);
            int strip = aImage.Width / perRow;
            using (Graphics g = Graphics.FromImage(aScreen))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.PixelOffsetMode = PixelOffsetMode.Half;
                for (int k = 0; k < aSections; k++)
                {
                    g.DrawImage(aImage, new Rectangle(aRects[2 * k], aRects[2 * k + 1], aBlockSize, aBlockSize),
                        new Rectangle((k % perRow) * strip, (k / perRow) * strip, strip, strip), GraphicsUnit.Pixel);
                }
            }
        }
    }
}
