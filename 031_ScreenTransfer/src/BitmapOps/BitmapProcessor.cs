/*
 * Pixel-level routines for System.Drawing bitmaps: copying and alpha-blending rectangles, fitting
 * sizes, resizing, downsampling, and testing regions or raw buffers for differences. Most methods
 * lock the bitmaps, take Scan0 as an unsafe pointer, and walk rows by adding the stride, so every
 * row offset is stride times row, plus column times bytes per pixel. Rectangles are first trimmed
 * at the right and bottom edges of their bitmap so the pointer walks stay inside the locked
 * buffers. Row copies go through MemCpy and byte comparisons through memcmp. All members are
 * static and the class keeps no state, but each LockBits call must be matched by an UnlockBits
 * before the bitmap is locked again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Logger;

namespace BitmapOps;

/// <summary>
/// Contains methods for bitmap transformations and comparisons.
/// </summary>
internal class BitmapProcessor
{
    /// <summary>
    /// Makes a section cut clone of a bitmap based on sender. If bitmap section is larger, the area is used.
    /// </summary>
    /// <param name="srcBitmap">Bitmap to use is source.</param>
    /// <param name="section">Rectangle to use in source.</param>
    /// <returns>Cloned bitmap.</returns>
    public static Bitmap CloneRegion(Bitmap srcBitmap, ref Rectangle section)
    {
        // section is passed by ref, so the caller gets back the rectangle as trimmed to the source
        // bounds, and the clone is sized from that trimmed rectangle.
        ClipRectangleToBitmap(srcBitmap, ref section);
        Bitmap bitmap = null;
        try
        {
            // The clone takes the source pixel format, so the later raw byte copy needs no
            // conversion.
            bitmap = new Bitmap(section.Width, section.Height, srcBitmap.PixelFormat);
        }
        catch (Exception)
        {
            // If the constructor throws, the requested size and source format are logged and the
            // same exception is rethrown unchanged.
            LoggerClient.Log.LogError(
                "ScreenTransfer_General",
                "Bitmap create failed. w=" + section.Width + " h=" + section.Height + " pix=" +
                (srcBitmap == null
                    ? "null"
                    : srcBitmap.PixelFormat.ToString()));
            throw;
        }

        // The source section is placed at the clone's origin.
        return CopyRegion(srcBitmap, bitmap, section);
    }

    public static Bitmap CopyRegion(Bitmap srcBitmap, Bitmap dstBitmap, Rectangle rect)
    {
        // The destination area is the whole destination bitmap from (0,0), so rect's top-left
        // source pixel lands at the destination's top-left.
        var rectangle = new Rectangle(0, 0, dstBitmap.Width, dstBitmap.Height);
        return CopyRectangle(srcBitmap, rect, dstBitmap, rectangle);
    }

    /// <summary>
    /// Copies from src bitmap to dst bitmap. Making picture to be drawn in position.
    /// </summary>
    /// <param name="srcBitmap">Source bitmap</param>
    /// <param name="srcRect">Area to read from the source</param>
    /// <param name="dstBitmap">Destination bitmap</param>
    /// <param name="dstRect">Area to write in the destination</param>
    public static unsafe Bitmap CopyRectangle(
        Bitmap srcBitmap,
        Rectangle srcRect,
        Bitmap dstBitmap,
        Rectangle dstRect)
    {
        // Both rectangles are trimmed to their own bitmaps, then the source size is cut to the
        // destination size, so neither buffer is read or written past its edge.
        ClipRectangleToBitmap(srcBitmap, ref srcRect);
        ClipRectangleToBitmap(dstBitmap, ref dstRect);
        ClampRectangle(ref srcRect, dstRect);
        var result = dstBitmap;
        // whole bitmaps are locked: libgdiplus also writes a locked part back at the bitmap's origin
        var bitmapData = result.LockBits(new Rectangle(Point.Empty, result.Size), ImageLockMode.ReadWrite, srcBitmap.PixelFormat);
        var bitmapData2 = srcBitmap.LockBits(new Rectangle(Point.Empty, srcBitmap.Size), ImageLockMode.ReadOnly, srcBitmap.PixelFormat);
        var scan = bitmapData.Scan0;
        var scan2 = bitmapData2.Scan0;
        void* pointer;
        void* pointer2;
        byte* ptr;
        byte* ptr2;
        try
        {
            pointer = scan.ToPointer();
            pointer2 = scan2.ToPointer();
            // Start address of the destination area: with stride 4096 and 4 bytes per pixel,
            // dstRect (10,3) begins 3*4096 + 10*4 = 12328 bytes into the buffer. The destination
            // is locked in the source format, so bytes are copied as they are.
            ptr = (byte*)pointer + (dstRect.Y * bitmapData.Stride) + (dstRect.X * GetBytesPerPixel(srcBitmap.PixelFormat));
            ptr2 = (byte*)pointer2 + (srcRect.Y * bitmapData2.Stride) + (srcRect.X * GetBytesPerPixel(srcBitmap.PixelFormat));
            // Bytes per row to copy. GetBytesPerPixel returns 0 for formats it does not list, and
            // a zero width also gives 0; either way the destination is returned untouched, and the
            // finally block still unlocks both bitmaps.
            var num = srcRect.Width * GetBytesPerPixel(srcBitmap.PixelFormat);
            if (num == 0)
            {
                return result;
            }

            // Each row advances by its own bitmap's stride, because the two bitmaps can have
            // different widths and paddings.
            for (var i = 0; i < srcRect.Height; i++)
            {
                ScreenTransfer.Common.MemCpy.Invoke(
                        ptr + (i * bitmapData.Stride),
                        ptr2 + (i * bitmapData2.Stride),
                        num);
            }
        }
        finally
        {
            // Unlocking in finally keeps both bitmaps usable even if a copy throws.
            result.UnlockBits(bitmapData);
            srcBitmap.UnlockBits(bitmapData2);
        }

        return result;
    }

    /// <summary>
    /// Only width and height are cut down, and the position is kept. For example, rect 300x200 with
    /// limit 250x400 becomes 250x200.
    /// </summary>
    public static void ClampRectangle(ref Rectangle rect, Rectangle limit)
    {
        rect.Width = Math.Min(rect.Width, limit.Width);
        rect.Height = Math.Min(rect.Height, limit.Height);
    }

    /// <summary>
    /// Makes sure that the requested rectangle is contained in actual bitmap.
    /// </summary>
    /// <param name="bmp">Bitmap that bounds the rectangle</param>
    /// <param name="rect">Rectangle to clip</param>
    public static void ClipRectangleToBitmap(Bitmap bmp, ref Rectangle rect)
    {
        // Only the right and bottom edges are trimmed, and X and Y stay as given. A bitmap 100
        // wide and a rect at X=80 with Width 50 gives Width 20.
        if (rect.X + rect.Width > bmp.Width)
        {
            rect.Width = bmp.Width - rect.X;
        }

        if (rect.Y + rect.Height > bmp.Height)
        {
            rect.Height = bmp.Height - rect.Y;
        }
    }

    /// <summary>
    /// Returns 3 for 24bpp RGB, 4 for the three listed 32bpp formats and 0 for any other format;
    /// CopyRectangle reads 0 as nothing to copy.
    /// </summary>
    public static int GetBytesPerPixel(PixelFormat format)
    {
        var num = format;
        switch (num)
        {
            case PixelFormat.Format24bppRgb:
                return 3;
            case PixelFormat.Format32bppArgb:
                return 4;
            case PixelFormat.Format32bppPArgb:
                return 4;
            case PixelFormat.Format32bppRgb:
                return 4;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Draws the source rectangle over the destination rectangle using the source alpha, and
    /// returns the destination bitmap.
    /// </summary>
    public static unsafe Bitmap BlendRectangle(
        Bitmap srcBitmap,
        Rectangle srcRect,
        Bitmap dstBitmap,
        Rectangle dstRect)
    {
        ClipRectangleToBitmap(srcBitmap, ref srcRect);
        ClipRectangleToBitmap(dstBitmap, ref dstRect);
        ClampRectangle(ref srcRect, dstRect);
        var result = dstBitmap;
        // The manual per-byte blend runs only when both bitmaps are 32bpp ARGB; any other pair
        // goes to GDI+ below.
        if (srcBitmap.PixelFormat == PixelFormat.Format32bppArgb &&
            dstBitmap.PixelFormat == PixelFormat.Format32bppArgb)
        {
            var bitmapData = result.LockBits(new Rectangle(Point.Empty, result.Size), ImageLockMode.ReadWrite, srcBitmap.PixelFormat);
            var scan = bitmapData.Scan0;
            var bitmapData2 = srcBitmap.LockBits(new Rectangle(Point.Empty, srcBitmap.Size), ImageLockMode.ReadOnly, srcBitmap.PixelFormat);
            var scan2 = bitmapData2.Scan0;
            try
            {
                var pointer = scan.ToPointer();
                var pointer2 = scan2.ToPointer();
                // Offsets use 4 bytes per pixel, which this branch has ensured.
                var ptr = (byte*)pointer + (dstRect.Y * bitmapData.Stride) + (dstRect.X * 4);
                var ptr2 = (byte*)pointer2 + (srcRect.Y * bitmapData2.Stride) + (srcRect.X * 4);
                for (var i = 0; i < srcRect.Height; i++)
                {
                    var ptr3 = ptr2 + (i * bitmapData2.Stride);
                    var ptr4 = ptr + (i * bitmapData.Stride);
                    for (var j = 0; j < srcRect.Width; j++)
                    {
                        // Source alpha as a weight from 0.0 to 1.0.
                        var num = *(ptr3 + 3) / (double)byte.MaxValue;
                        // Each of the three color bytes becomes dst*(1-a) + src*a, truncated by
                        // the byte cast. With dst 200, src 100 and alpha 128 (a≈0.502), the result
                        // is 99.6 + 50.2 = 149.8, stored as 149.
                        for (var k = 0; k < 3; k++)
                        {
                            *ptr4 = (byte)(((*ptr4) * (1 - num)) + ((*(ptr3++)) * num));
                            ptr4++;
                        }

                        // The destination alpha byte is skipped and left as it was, and the source
                        // alpha byte is skipped on the next line, so both pointers move to the
                        // next pixel.
                        ptr4++;
                        ptr3++;
                    }
                }
            }
            finally
            {
                result.UnlockBits(bitmapData);
                srcBitmap.UnlockBits(bitmapData2);
            }

            return result;
        }

        // Fallback for other formats: GDI+ draws srcRect into dstRect. dstRect is only
        // edge-trimmed here, so DrawImage stretches the source if the two sizes differ.
        using (var graphics = Graphics.FromImage(dstBitmap))
        {
            graphics.DrawImage(srcBitmap, dstRect, srcRect, GraphicsUnit.Pixel);
        }

        return result;
    }

    /// <summary>
    /// Returns the largest size that has the source aspect ratio and fits inside the destination
    /// size.
    /// </summary>
    public static Size FitSize(Size aDestSize, Size aSourceSize)
    {
        // Equal sizes are returned at once with no ratio arithmetic.
        if (aDestSize.Equals(aSourceSize))
        {
            return aDestSize;
        }

        var result = new Size(0, 0);
        var num = (double)aDestSize.Width / aDestSize.Height;
        var num2 = (double)aSourceSize.Width / aSourceSize.Height;
        // A destination wider in ratio than the source keeps the full height. For example, dest
        // 1920x1080 (1.78) and source 1024x768 (1.33) give 1440x1080. Otherwise the width is kept:
        // dest 800x800 and source 1600x900 give 800x450, with fractions truncated.
        if (num > num2)
        {
            result.Height = aDestSize.Height;
            result.Width = (int)(aDestSize.Height * num2);
        }
        else
        {
            result.Width = aDestSize.Width;
            result.Height = (int)(aDestSize.Width * (1.0 / num2));
        }

        return result;
    }

    /// <summary>
    /// Reports whether two buffers with the same stride differ anywhere in rect, comparing byte
    /// spans row by row and stopping at the first row that differs.
    /// </summary>
    public static unsafe bool HasByteDifference(
        byte* scan1,
        byte* scan2,
        int stride,
        Size imageSize,
        Rectangle rect,
        int bytesPerPixel)
    {
        // The rectangle is trimmed to imageSize so the row loop stays inside both buffers.
        if (rect.Y + rect.Height > imageSize.Height)
        {
            rect.Height = imageSize.Height - rect.Y;
        }

        if (rect.X + rect.Width > imageSize.Width)
        {
            rect.Width = imageSize.Width - rect.X;
        }

        var num = rect.Width * bytesPerPixel;
        var height = rect.Height;
        var y = rect.Y;
        var num2 = rect.X * bytesPerPixel;
        // The loop runs over byte offsets of row starts. With stride 4000, Y=10 and Height 5, i
        // goes 40000, 44000, and so on up to but not including 60000, which is five rows.
        var num3 = stride * (y + height);
        for (var i = y * stride; i < num3; i += stride)
        {
            var ptr = scan1 + i + num2;
            var ptr2 = scan2 + i + num2;
            // A nonzero memcmp result means at least one byte in this row span differs.
            if (ScreenTransfer.Common.memcmp((void*)ptr, (void*)ptr2, num) != 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same test as HasByteDifference, but it compares whole 32-bit values, so the buffers are
    /// treated as 4 bytes per pixel.
    /// </summary>
    public static unsafe bool HasPixelDifference(
        byte* scan1,
        byte* scan2,
        int stride,
        Size imageSize,
        Rectangle rect,
        int bytesPerPixel)
    {
        if (rect.Y + rect.Height > imageSize.Height)
        {
            rect.Height = imageSize.Height - rect.Y;
        }

        if (rect.X + rect.Width > imageSize.Width)
        {
            rect.Width = imageSize.Width - rect.X;
        }

        var width = rect.Width;
        var height = rect.Height;
        var y = rect.Y;
        var x = rect.X;
        var ptr = (int*)scan1;
        var ptr2 = (int*)scan2;
        // Stride in ints, so row offsets can be added to int pointers; X is added as a pixel
        // count.
        var num = stride / 4;
        var num2 = num * (y + height);
        for (var i = y * num; i < num2; i += num)
        {
            var ptr3 = ptr + i + x;
            var ptr4 = ptr2 + i + x;
            for (var j = 0; j < width; j++)
            {
                if ((*(ptr3++)) != (*(ptr4++)))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Compares two bitmaps of equal size inside rect, one 32-bit value per pixel, and returns true
    /// at the first difference.
    /// </summary>
    public static unsafe bool AreRegionsDifferent(Bitmap bmp1, Bitmap bmp2, Rectangle rect)
    {
        if (bmp1.Size != bmp2.Size)
        {
            // Different sizes are rejected before any locking takes place.
            throw new InvalidDataException("Bitmaps aren't equal in size");
        }

        if (rect.Y + rect.Height > bmp1.Height)
        {
            rect.Height = bmp1.Height - rect.Y;
        }

        if (rect.X + rect.Width > bmp1.Width)
        {
            rect.Width = bmp1.Width - rect.X;
        }

        // Only rect is locked, so each Scan0 points at rect's top-left pixel and the loops index
        // from 0.
        var bitmapData = bmp1.LockBits(rect, ImageLockMode.ReadOnly, bmp1.PixelFormat);
        var bitmapData2 = bmp2.LockBits(rect, ImageLockMode.ReadOnly, bmp2.PixelFormat);
        try
        {
            var scan = bitmapData.Scan0;
            var ptr = scan.ToPointer();
            var ptr2 = bitmapData2.Scan0.ToPointer();
            // Each bitmap's stride is used for its own rows.
            var num = bitmapData.Stride / 4;
            var num2 = bitmapData2.Stride / 4;
            for (var i = 0; i < rect.Height; i++)
            {
                var num3 = i * num;
                var num4 = i * num2;
                for (var j = 0; j < rect.Width; j++)
                {
                    if (*((int*)ptr + num3 + j) != *((int*)ptr2 + num4 + j))
                    {
                        return true;
                    }
                }
            }
        }
        finally
        {
            bmp1.UnlockBits(bitmapData);
            bmp2.UnlockBits(bitmapData2);
        }

        return false;
    }

    /// <summary>
    /// Fills the destination by taking every second pixel of every second source row: destination
    /// (x,y) comes from source (2x,2y). The destination's size drives the loops, so the source must
    /// be at least twice as wide and tall. Pixels are copied as 32-bit values.
    /// </summary>
    public static unsafe void HalveBitmap(Bitmap source, Bitmap destination)
    {
        var bitmapData = source.LockBits(
            new Rectangle(0, 0, source.Width, source.Height),
            ImageLockMode.ReadOnly,
            source.PixelFormat);
        var bitmapData2 = destination.LockBits(
            new Rectangle(0, 0, destination.Width, destination.Height),
            ImageLockMode.WriteOnly,
            destination.PixelFormat);
        var width = destination.Width;
        var height = destination.Height;
        var ptr = (int*)bitmapData.Scan0;
        var ptr2 = (int*)bitmapData2.Scan0;
        var num = bitmapData.Stride / 4;
        var num2 = bitmapData2.Stride / 4;
        var num3 = height * num2;
        // Source step per destination row is two source rows, in ints.
        var num4 = num * 2;
        var i = 0;
        for (var j = 0; i < num3; j += num4)
        {
            var num5 = 0;
            for (var k = 0; k < width; k++)
            {
                // num5 advances by 2 per destination pixel, so source columns are 0, 2, 4 and so
                // on.
                ptr2[i + k] = ptr[j + num5];
                num5 += 2;
            }

            i += num2;
        }

        destination.UnlockBits(bitmapData2);
        source.UnlockBits(bitmapData);
    }

    /// <summary>
    /// Nearest-neighbor resize of 32-bit pixels from the whole source into the whole destination.
    /// </summary>
    public static unsafe void ResizeNearest(Bitmap source, Bitmap destination)
    {
        var bitmapData = source.LockBits(
            new Rectangle(0, 0, source.Width, source.Height),
            ImageLockMode.ReadOnly,
            source.PixelFormat);
        var bitmapData2 = destination.LockBits(
            new Rectangle(0, 0, destination.Width, destination.Height),
            ImageLockMode.WriteOnly,
            destination.PixelFormat);
        var width = destination.Width;
        var height = destination.Height;
        var num = (double)source.Width / width;
        var num2 = (double)source.Height / height;
        var ptr = (int*)bitmapData.Scan0;
        var ptr2 = (int*)bitmapData2.Scan0;
        // Source column for each destination column, truncated. Source 1000 wide to destination
        // 400 gives a step of 2.5, so destination column 3 reads source column 7 (from 7.5).
        var array = new int[width];
        int num3;
        for (num3 = 0; num3 < width; num3++)
        {
            array[num3] = (int)(num3 * num);
        }

        var num4 = bitmapData.Stride / 4;
        var num5 = bitmapData2.Stride / 4;
        var ptr3 = ptr2;
        var num6 = num5 * height;
        var num7 = 0;
        var num8 = 0;
        while (num7 < num6)
        {
            ptr3 = ptr2 + num7;
            var ptr4 = ptr + (int)(num8 * num2);
            for (var i = 0; i < width; i++)
            {
                *(ptr3++) = *(ptr4 + array[i]);
            }

            num7 += num5;
            num8 += num4;
        }

        // Destination row j reads source row (int)(j * vertical step), with columns taken from the
        // table above.
        for (var j = 0; j < height; j++)
        {
            var num9 = j * num5;
            var num10 = ((int)(j * num2)) * num4;
            for (var k = 0; k < width; k++)
            {
                *(ptr2 + num9 + k) = *(ptr + num10 + array[k]);
            }
        }

        destination.UnlockBits(bitmapData2);
        source.UnlockBits(bitmapData);
    }

    /// <summary>
    /// Bilinear resize of 32-bit pixels. Each destination pixel blends the four source pixels
    /// around its mapped position, with each of the 4 bytes, alpha included, handled on its own.
    /// </summary>
    public static unsafe void ResizeBilinear(Bitmap source, Bitmap destination)
    {
        var bitmapData = source.LockBits(
            new Rectangle(0, 0, source.Width, source.Height),
            ImageLockMode.ReadOnly,
            source.PixelFormat);
        var bitmapData2 = destination.LockBits(
            new Rectangle(0, 0, destination.Width, destination.Height),
            ImageLockMode.WriteOnly,
            destination.PixelFormat);
        var width = destination.Width;
        var height = destination.Height;
        var num = (double)source.Width / width;
        var num2 = (double)source.Height / height;
        var ptr = (int*)bitmapData.Scan0;
        var ptr2 = (int*)bitmapData2.Scan0;
        var array = new int[width];
        int num3;
        for (num3 = 0; num3 < width; num3++)
        {
            array[num3] = (int)(num3 * num);
        }

        var num4 = bitmapData.Stride / 4;
        var num5 = bitmapData2.Stride / 4;
        for (var i = 0; i < height; i++)
        {
            var num6 = i * num5;
            var num7 = ((int)(i * num2)) * num4;
            var num8 = i * num2;
            // Offset to the row below, in ints. On the last source row it is 0, so the same row is
            // used again instead of reading past the buffer.
            var num14 = ((int)(i * num2)) + 1 < bitmapData.Height ? num4 : 0;
            for (var j = 0; j < width; j++)
            {
                var num9 = j * num;
                // Weight of the left column, equal to 1 minus the fractional x. With a step of 1.5
                // and j=1, x=1.5, so columns 1 and 2 each get 0.5. num11 does the same for the
                // upper row.
                var num10 = 1 - (num9 - Math.Floor(num9));
                var num11 = 1 - (num8 - Math.Floor(num8));
                var num12 = array[j];
                // On the last source column the right neighbor offset is 0, so the edge pixel
                // stands in for it.
                var num15 = num12 + 1 < bitmapData.Width ? 1 : 0;
                var ptr3 = (byte*)(ptr + (num7 + num12));
                var ptr4 = (byte*)(ptr + (num7 + num12 + num15));
                var ptr5 = (byte*)(ptr + (num7 + num14 + num12));
                var ptr6 = (byte*)(ptr + (num7 + num14 + num12 + num15));
                var num13 = 0;
                // Each byte is found by interpolating horizontally on both rows and then
                // vertically, and the result is truncated. With top-left 100, top-right 200, num10
                // 0.5 and num11 1, the byte is 150.
                for (var k = 0; k < 4; k++)
                {
                    ((byte*)(&num13))[k] = (byte)
                    (((ptr3[k] * num10) + (ptr4[k] * (1 - num10))) * num11
                        + (((ptr5[k] * num10) + (ptr6[k] * (1 - num10))) * (1 - num11)));
                }

                *(ptr2 + num6 + j) = num13;
            }
        }

        destination.UnlockBits(bitmapData2);
        source.UnlockBits(bitmapData);
    }

    /// <summary>
    /// Locks both whole bitmaps and passes their buffers to ReduceChannelPrecision, so the
    /// destination receives the 2x2 averaged, half-size image.
    /// </summary>
    public static unsafe void ConvertPixels(Bitmap source, Bitmap destination)
    {
        var bitmapData = source.LockBits(
            new Rectangle(0, 0, source.Width, source.Height),
            ImageLockMode.ReadOnly,
            source.PixelFormat);
        var bitmapData2 = destination.LockBits(
            new Rectangle(0, 0, destination.Width, destination.Height),
            ImageLockMode.WriteOnly,
            destination.PixelFormat);
        ReduceChannelPrecision(
                    (byte*)bitmapData.Scan0,
                    bitmapData.Stride,
                    source.Size,
                    (byte*)bitmapData2.Scan0,
                    bitmapData2.Stride,
                    destination.Size,
                    source.PixelFormat);
        destination.UnlockBits(bitmapData2);
        source.UnlockBits(bitmapData);
    }

    /// <summary>
    /// Shrinks the picture attributes with 50%
    /// </summary>
    /// <param name="sourceData">Source</param>
    /// <param name="sourceStride">Source stride</param>
    /// <param name="sourceSize">Source size</param>
    /// <param name="destData">Destination</param>
    /// <param name="destStride">Destination stride</param>
    /// <param name="destSize">Destination size</param>
    /// <param name="format">Bitmap format</param>
    public static unsafe void ReduceChannelPrecision(
        void* sourceData,
        int sourceStride,
        Size sourceSize,
        void* destData,
        int destStride,
        Size destSize,
        PixelFormat format)
    {
        // Each destination pixel byte is the sum of the matching bytes of a 2x2 source block, each
        // shifted right by 2. Four bytes of 100 give 100, four of 255 give 252, and four of 3 give
        // 0, because the low bits are dropped before adding.
        var width = destSize.Width;
        var height = destSize.Height;
        var ptr = (byte*)sourceData;
        var ptr2 = (byte*)destData;
        var num = height * destStride;
        // Each destination row uses two source rows.
        var num2 = sourceStride * 2;
        var num3 = 0;
        var num4 = 0;
        while (num3 < num)
        {
            var ptr3 = ptr + num4;
            // Pointers to the right-hand pixel, the pixel below and the pixel below-right of the
            // block, assuming 4 bytes per pixel.
            var ptr4 = ptr + num4 + 4;
            var ptr5 = ptr + num4 + sourceStride;
            var ptr6 = ptr + num4 + 4 + sourceStride;
            var ptr7 = ptr2 + num3;
            for (var i = 0; i < width; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    *(ptr7++) = (byte)
                        (((*(ptr3++)) >> 2) + ((*(ptr4++)) >> 2)
 + ((*(ptr5++)) >> 2) + ((*(ptr6++)) >> 2));
                }

                // The inner loop already moved each pointer 4 bytes; 4 more skips the block's
                // second column, so the next block starts 8 bytes on.
                ptr3 += 4;
                ptr4 += 4;
                ptr5 += 4;
                ptr6 += 4;
            }

            num3 += destStride;
            num4 += num2;
        }
    }

    /// <summary>
    /// Shrinks the picture attributes with 50%
    /// </summary>
    /// <param name="sourceData">Source</param>
    /// <param name="sourceStride">Source stride</param>
    /// <param name="sourceSize">Source size</param>
    /// <param name="destData">Destination</param>
    /// <param name="destStride">Destination stride</param>
    /// <param name="destSize">Destination size</param>
    /// <param name="format">Bitmap format</param>
    public static unsafe void DecimateByTwo(
        void* sourceData,
        int sourceStride,
        Size sourceSize,
        void* destData,
        int destStride,
        Size destSize,
        PixelFormat format)
    {
        // Copies the first 32-bit pixel of every 2x2 block: every second pixel of every second
        // source row, up to the destination's size.
        var width = destSize.Width;
        var height = destSize.Height;
        var ptr = (byte*)sourceData;
        var ptr2 = (byte*)destData;
        var num = height * destStride;
        var num2 = sourceStride * 2;
        var num3 = 0;
        var num4 = 0;
        while (num3 < num)
        {
            var ptr3 = (int*)(ptr + num4);
            var ptr4 = (int*)(ptr2 + num3);
            for (var i = 0; i < width; i++)
            {
                *(ptr4++) = *(ptr3++);
                // Skips the odd source column.
                ptr3++;
            }

            num3 += destStride;
            num4 += num2;
        }
    }

    /// <summary>
    /// Shrinks the picture attributes to 25%
    /// </summary>
    /// <param name="sourceData">Source</param>
    /// <param name="sourceStride">Source stride</param>
    /// <param name="sourceSize">Source size</param>
    /// <param name="destData">Destination</param>
    /// <param name="destStride">Destination stride</param>
    /// <param name="destSize">Destination size</param>
    /// <param name="format">Bitmap format</param>
    public static unsafe void DecimateByFour(
        void* sourceData,
        int sourceStride,
        Size sourceSize,
        void* destData,
        int destStride,
        Size destSize,
        PixelFormat format)
    {
        // Copies the first 32-bit pixel of every 4x4 block: every fourth pixel of every fourth
        // source row.
        var width = destSize.Width;
        var height = destSize.Height;
        var ptr = (byte*)sourceData;
        var ptr2 = (byte*)destData;
        var num = height * destStride;
        var num2 = sourceStride * 4;
        var num3 = 0;
        var num4 = 0;
        while (num3 < num)
        {
            var ptr3 = (int*)(ptr + num4);
            var ptr4 = (int*)(ptr2 + num3);
            for (var i = 0; i < width; i++)
            {
                *(ptr4++) = *(ptr3++);
                // 4 bytes already read plus 12 skipped makes a 16-byte step, which is four pixels.
                ptr3 = (int*)(((byte*)ptr3) + 12);
            }

            num3 += destStride;
            num4 += num2;
        }
    }

    public static unsafe void ScaleRegion(
        Bitmap source,
        Rectangle sourceRect,
        Bitmap dest,
        Rectangle destRect)
    {
        // The scale ratios come from the requested rectangles before any trimming, so trimming at
        // an edge does not change the scale.
        double width = sourceRect.Width / (double)destRect.Width;
        var num = sourceRect.Height / (double)destRect.Height;
        if (sourceRect.X + sourceRect.Width > source.Width)
        {
            sourceRect.Width = source.Width - sourceRect.X;
        }

        if (sourceRect.Y + sourceRect.Height > source.Height)
        {
            sourceRect.Height = source.Height - sourceRect.Y;
        }

        if (destRect.X + destRect.Width > dest.Width)
        {
            destRect.Width = dest.Width - destRect.X;
        }

        if (destRect.Y + destRect.Height > dest.Height)
        {
            destRect.Height = dest.Height - destRect.Y;
        }

        // Only the two rectangles are locked, so each Scan0 is the rectangle's top-left corner.
        var bitmapData = source.LockBits(sourceRect, ImageLockMode.ReadOnly, source.PixelFormat);
        var bitmapData2 = dest.LockBits(destRect, ImageLockMode.WriteOnly, dest.PixelFormat);
        try
        {
            if ((source.PixelFormat == PixelFormat.Format32bppArgb ||
                source.PixelFormat == PixelFormat.Format32bppRgb) &&
                dest.PixelFormat == PixelFormat.Format32bppArgb)
            {
                var ptr = (int*)bitmapData.Scan0;
                var ptr2 = (int*)bitmapData2.Scan0;
                // Same size after trimming: rows are copied straight across with no scaling.
                if (sourceRect.Width == destRect.Width && sourceRect.Height == destRect.Height)
                {
                    var num2 = bitmapData2.Stride / 4;
                    var num3 = bitmapData.Stride / 4;
                    // Bytes per row are the locked source width times 4.
                    var num4 = bitmapData.Width * 4;
                    for (var num5 = 0; num5 < sourceRect.Height; num5++)
                    {
                        ScreenTransfer.Common.MemCpy.Invoke(ptr2 + (num5 * num2), ptr + (num5 * num3), num4);
                    }

                    return;
                }

                var ptr3 = (int*)bitmapData.Scan0;
                var ptr4 = (int*)bitmapData2.Scan0;
                var width2 = destRect.Width;
                var height = destRect.Height;
                var array = new int[width2];
                // Nearest-neighbor column table. A step of 2 makes destination column 5 read
                // source column 10; rows are picked the same way with the vertical step.
                for (var num6 = 0; num6 < width2; num6++)
                {
                    array[num6] = (int)(num6 * width);
                }

                for (var num7 = 0; num7 < height; num7++)
                {
                    var num8 = num7 * (bitmapData2.Stride / 4);
                    var num9 = ((int)(num7 * num)) * (bitmapData.Stride / 4);
                    for (var num10 = 0; num10 < width2; num10++)
                    {
                        ptr4[num8 + num10] = ptr3[num9 + array[num10]];
                    }
                }
            }
            else
            {
                // The second path handles 24bpp source to ARGB destination. Any other format pair
                // writes nothing and only unlocks.
                if (source.PixelFormat == PixelFormat.Format24bppRgb &&
                    dest.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    var ptr5 = (byte*)bitmapData.Scan0;
                    var ptr6 = (int*)bitmapData2.Scan0;
                    var width3 = destRect.Width;
                    var height2 = destRect.Height;
                    var array2 = new int[width3];
                    for (var num11 = 0; num11 < width3; num11++)
                    {
                        // Byte distance from the source pixel used by column n to the one used by
                        // n+1. With a step of 1.5, n=0 gives 3*1 - 0 = 3 and n=1 gives 3*3 - 3*1 =
                        // 6, so the source columns read are 0, 1 and 3.
                        array2[num11] = (((int)((num11 + 1) * width)) * 3) - (((int)(num11 * width)) * 3);
                    }

                    for (var num12 = 0; num12 < height2; num12++)
                    {
                        var num13 = num12 * (bitmapData2.Stride / 4);
                        var num14 = ((int)(num12 * num)) * bitmapData.Stride;
                        var ptr7 = ptr6 + num13;
                        var ptr8 = ptr5 + num14;
                        // Every pixel except the last is read as a 4-byte int from a 3-byte pixel,
                        // and its top byte is forced to opaque alpha. The final pixel of each row
                        // is then built from its three bytes alone, so nothing past that pixel is
                        // read.
                        for (var num15 = 0; num15 < width3 - 1; num15++)
                        {
                            *(ptr7++) = *(int*)ptr8 | unchecked((int)0xFF000000);
                            ptr8 += array2[num15];
                        }

                        *ptr7 = ((*ptr8) + ((*(ptr8 + 1)) << 8) + ((*(ptr8 + 2)) << 16)) | unchecked((int)0xFF000000);
                    }

                    return;
                }
            }
        }
        finally
        {
            source.UnlockBits(bitmapData);
            dest.UnlockBits(bitmapData2);
        }
    }

    public static unsafe void CopyBitmapMemory(Bitmap source, Bitmap destination)
    {
        // Copies the source pixel buffer into the destination in one block, with no format
        // conversion.
        var bitmapData = source.LockBits(
            new Rectangle(0, 0, source.Width, source.Height),
            ImageLockMode.ReadOnly,
            source.PixelFormat);
        var bitmapData2 = destination.LockBits(
            new Rectangle(0, 0, destination.Width, destination.Height),
            ImageLockMode.WriteOnly,
            destination.PixelFormat);
        // stride*height bytes of the source are copied, so the destination's locked buffer has to
        // be at least that large, as it is with the same size and format.
        ScreenTransfer.Common.MemCpy.Invoke(
                                       (void*)bitmapData2.Scan0,
                (void*)bitmapData.Scan0,
                                       bitmapData.Stride * bitmapData.Height);
        destination.UnlockBits(bitmapData2);
        source.UnlockBits(bitmapData);
    }
}
