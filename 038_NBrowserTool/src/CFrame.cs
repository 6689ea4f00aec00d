/*
 * Holds the data for one frame: its name, URL, header, post data, an opaque dispatch object and a
 * completion flag. The constructor sets every value, and the getters read them back without
 * locking. Each setter locks on the instance with Monitor while it writes.
 */
using System;
using System.Runtime.InteropServices;

public class CFrame
{
    private string mName;
    private string mUrl;
    private string mHeader;
    private string mPostData;
    private object m_pDisp;
    private bool bCompleted;
    /// <summary>
    /// The header comes before the post data in this argument list, so callers must keep that
    /// order. MarshalAs U1 marshals the bool as a single byte for interop callers.
    /// </summary>
    public CFrame(string aName, string aUrl, string aHeader, string aPostData, object inpDisp, [MarshalAs(UnmanagedType.U1)] bool IsCompleted)
    {
        this.mName = aName;
        this.mUrl = aUrl;
        this.mHeader = aHeader;
        this.mPostData = aPostData;
        m_pDisp = inpDisp;
        bCompleted = IsCompleted;
    }
    public string GetFrameName()
    {
        return this.mName;
    }
    public string GetFrameUrl()
    {
        return this.mUrl;
    }
    public string GetFrameHeader()
    {
        return this.mHeader;
    }
    public string GetFramePostData()
    {
        return this.mPostData;
    }
    public object GetFramepDisp()
    {
        return m_pDisp;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetCompletedStatus()
    {
        return bCompleted;
    }
    public void SetFrameName(string aName)
    {
        System.Threading.Monitor.Enter(this);
        this.mName = aName;
        System.Threading.Monitor.Exit(this);
    }
    public void SetFrameUrl(string aUrl)
    {
        System.Threading.Monitor.Enter(this);
        this.mUrl = aUrl;
        System.Threading.Monitor.Exit(this);
    }
    public void SetFrameHeader(string aHeader)
    {
        System.Threading.Monitor.Enter(this);
        this.mHeader = aHeader;
        System.Threading.Monitor.Exit(this);
    }
    public void SetFramePostData(string aPostData)
    {
        System.Threading.Monitor.Enter(this);
        this.mPostData = aPostData;
        System.Threading.Monitor.Exit(this);
    }
    public void SetFrameDisp(object indisp)
    {
        System.Threading.Monitor.Enter(this);
        m_pDisp = indisp;
        System.Threading.Monitor.Exit(this);
    }
    /// <summary>
    /// The flag can only be changed to true, so once a frame is marked completed it stays
    /// completed.
    /// </summary>
    public void SetFrameCompleted()
    {
        System.Threading.Monitor.Enter(this);
        bCompleted = true;
        System.Threading.Monitor.Exit(this);
    }
    /// <summary>
    /// Only tells the runtime to skip finalization; no fields are cleared and nothing is released.
    /// </summary>
    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }
}
