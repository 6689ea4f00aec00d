/*
 * Packs byte buffers with the native LZO library and unpacks them again. Compress runs
 * lzo1x_1_compress into a worst-case-sized scratch buffer, then returns an 8-byte header (original
 * length, compressed length) followed by the compressed bytes. Decompress reads that header,
 * checks it, and rebuilds the original with the bounded lzo1x_decompress_safe. The constructor
 * must initialise the library before either call, and both calls share one work-memory buffer.
 */
#region

using System;
using System.Runtime.InteropServices;

#endregion

namespace Whiteboard {
  public class LZO : IDisposable {

    /// <summary>
    /// Size of the scratch work memory that lzo1x_1_compress needs, allocated once per instance as
    /// wrkmem.
    /// </summary>
    private const int LZO1X_1_MEM_COMPRESS = 65536;

    [DllImport("lzo.dll", EntryPoint = "__lzo_init3")]
    private static extern int _lzo_init3();

    [DllImport("lzo.dll", EntryPoint = "lzo_version_string")]
    private static extern IntPtr lzo_version_string();

    [DllImport("lzo.dll", EntryPoint = "lzo_version_date")]
    private static extern IntPtr lzo_version_date();

    [DllImport("lzo.dll", EntryPoint = "lzo1x_1_compress")]
    private static extern int lzo1x_1_compress(byte[] src, IntPtr src_len, byte[] dst, ref IntPtr dst_len, byte[] wrkmem);

    [DllImport("lzo.dll", EntryPoint = "lzo1x_decompress")]
    private static extern int lzo1x_decompress(byte[] src, IntPtr src_len, byte[] dst, ref IntPtr dst_len, byte[] wrkmem);

    [DllImport("lzo.dll", EntryPoint = "lzo1x_decompress_safe")]
    private static extern int lzo1x_decompress_safe(byte[] src, IntPtr src_len, byte[] dst, ref IntPtr dst_len, byte[] wrkmem);
    private bool disposed;

    private byte[] wrkmem;
    private byte[] compressedData = new byte[66585];
    private byte[] decompressedData = new byte[65535];
    private int compressedDataLength;
    private int decompressedDataLength;

    public LZO() {
      // A non-zero result means the native library refused to start, so no instance is returned.
      int temp = _lzo_init3();
      if (temp != 0) {
        throw new Exception("Initialization of LZO-Compressor failed !");
      }
      wrkmem = new byte[LZO1X_1_MEM_COMPRESS];
    }

    ~LZO() {


      Dispose(false);
    }

    /// <summary>
    /// Only drops the references to the managed buffers; no native handle is held, so the finalizer
    /// and Dispose take the same path.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (!this.disposed) {

        if (wrkmem != null) {
          wrkmem = null;
        }
        if (compressedData != null) {
          compressedData = null;
        }
        if (decompressedData != null) {
          decompressedData = null;
        }
        this.disposed = true;
        if (disposing) {
          GC.SuppressFinalize(this);
        }
      }

    }

    public void Dispose() {
      Dispose(true);


    }

    public string Version {
      get { return Marshal.PtrToStringAnsi(lzo_version_string()); }
    }

    public string VersionDate {
      get { return Marshal.PtrToStringAnsi(lzo_version_date()); }
    }

    public byte[] CompressedData {
      get { return compressedData; }
    }

    public int CompressedDataLength {
      get { return compressedDataLength; }
    }

    public byte[] DecompressedData {
      get { return decompressedData; }
    }

    public int DecompressedDataLength {
      get { return decompressedDataLength; }
    }

    public byte[] Compress(byte[] src) {

      // Worst-case output size, because incompressible input can grow: 6400 bytes gives 6400 + 100
      // + 16 + 3 + 4 = 6523.
      byte[] dst = new byte[src.Length + (src.Length >> 6) + 16 + 3 + 4];

      int csize = 0;
      // compressedSize starts at 0 and comes back holding the number of compressed bytes actually
      // written to dst. The lengths are lzo_uint, as wide as a pointer.
      IntPtr compressedSize = IntPtr.Zero;
      lzo1x_1_compress(src, (IntPtr)src.Length, dst, ref compressedSize, wrkmem);
      csize = (int)compressedSize;
      byte[] dstx = new byte[csize + 4 + 4];

      // BitConverter uses the machine's byte order, so the header is only read back correctly on a
      // machine with the same order.
      byte[] srcLen = BitConverter.GetBytes(src.Length);
      Array.Copy(srcLen, 0, dstx, 0, 4);
      byte[] dstLen = BitConverter.GetBytes(csize);
      Array.Copy(dstLen, 0, dstx, 4, 4);
      Array.Copy(dst, 0, dstx, 8, csize);


      return dstx;


    }

    public byte[] Decompress(byte[] src) {
      // Header layout: bytes 0–3 hold the uncompressed size, and bytes 4–7 hold the payload size
      // written by Compress.
      int srcLen = BitConverter.ToInt32(src, 0);
      int dstLen = BitConverter.ToInt32(src, 4);
      // Rejects headers that cannot fit, such as dstLen 1200 with src shorter than 1208 bytes,
      // before any array is allocated.
      if (srcLen < 0 || dstLen < 0 || dstLen > src.Length - 8) {
        throw new ArgumentException("Invalid length header in compressed data.", "src");
      }
      byte[] dst = new byte[srcLen];
      byte[] srcDat = new byte[dstLen];
      Array.Copy(src, 8, srcDat, 0, dstLen);

      int length = srcLen;
      // decompressedSize goes in as the capacity of dst, so the safe decoder cannot write past
      // srcLen bytes.
      IntPtr decompressedSize = (IntPtr)length;
      lzo1x_decompress_safe(srcDat, (IntPtr)srcDat.Length, dst, ref decompressedSize, wrkmem);
      return dst;
    }

  }
}
