/*
 * Keeps an ordered list of CFrame objects that is looked up by index, where adding a frame whose
 * name already exists replaces that entry. Every method catches exceptions and reports failure
 * with a sentinel: -1 for the short results and "-1" for the getters. After Dispose the list is
 * null, so every call then takes its failure path.
 */
using System;
using System.Runtime.InteropServices;

namespace NFrameList
{
    public class CFrameList
    {
        private bool m_bInShutDown;
        private System.Collections.ArrayList mFrameList;
        public CFrameList()
        {
            m_bInShutDown = false;
            mFrameList = new System.Collections.ArrayList();
        }
        /// <summary>
        /// Returns -1 when the list is null after Dispose. The cast to short wraps for counts above
        /// 32767.
        /// </summary>
        public short Count()
        {
            short returnValue;
            try
            {
                returnValue = (short)mFrameList.Count;
            }
            catch (Exception)
            {
                returnValue = (short)-1;
            }
            return returnValue;
        }
        /// <summary>
        /// Uses a linear, culture-sensitive name comparison. On a match it replaces that whole
        /// entry through UpdateFrame, which drops the stored dispatch object and resets the
        /// completed flag. It returns 0 even if UpdateFrame failed. A null stored name throws in
        /// the comparison and yields -1.
        /// </summary>
        public short AddFrame(string aFrameName, string aFrameUrl, string aPostData, string aHeader)
        {
            short returnValue;
            try
            {
                if (this.Count() > 0)
                {
                    int i = 0;
                    while (i < this.Count())
                    {
                        if ((mFrameList[i] as CFrame).GetFrameName().ToString().CompareTo(aFrameName) == 0)
                        {
                            UpdateFrame((short)i, aFrameName, aFrameUrl, aPostData, aHeader, null);
                            return (short)0;
                        }
                        i++;
                    }
                }
                CFrame frameToAdd;
                frameToAdd = new CFrame(aFrameName, aFrameUrl, aHeader, aPostData, null, false);
                mFrameList.Add(frameToAdd);
                returnValue = (short)0;
            }
            catch (Exception)
            {
                returnValue = (short)-1;
            }
            return returnValue;
        }
        /// <summary>
        /// Writes a new CFrame into the slot instead of changing the old one, so the completion
        /// flag starts over at false. An index equal to Count or greater is caught and returns -1,
        /// so this call cannot append.
        /// </summary>
        public short UpdateFrame(short aIndex, string aFrameName, string aFrameUrl, string aPostData, string aHeader, object inpDisp)
        {
            short returnValue;
            try
            {
                CFrame frameToUpdate;
                frameToUpdate = new CFrame(aFrameName, aFrameUrl, aHeader, aPostData, inpDisp, false);
                mFrameList[aIndex] = frameToUpdate;
                returnValue = (short)0;
            }
            catch (Exception)
            {
                returnValue = (short)-1;
            }
            return returnValue;
        }
        public short ClearList()
        {
            short returnValue;
            try
            {
                mFrameList.Clear();
                returnValue = (short)0;
            }
            catch (Exception)
            {
                returnValue = (short)-1;
            }
            return returnValue;
        }
        /// <summary>
        /// A frame whose name really is "-1" cannot be told apart from a failed lookup.
        /// </summary>
        public string GetFrameName(int aIndex)
        {
            string returnValue;
            try
            {
                returnValue = (mFrameList[aIndex] as CFrame).GetFrameName();
            }
            catch (Exception)
            {
                returnValue = "-1";
            }
            return returnValue;
        }
        public string GetFrameURL(int aIndex)
        {
            string returnValue;
            try
            {
                returnValue = (mFrameList[aIndex] as CFrame).GetFrameUrl();
            }
            catch (Exception)
            {
                returnValue = "-1";
            }
            return returnValue;
        }
        public string GetFrameHeader(int aIndex)
        {
            string returnValue;
            try
            {
                returnValue = (mFrameList[aIndex] as CFrame).GetFrameHeader();
            }
            catch (Exception)
            {
                returnValue = "-1";
            }
            return returnValue;
        }
        public string GetFramePostData(int aIndex)
        {
            string returnValue;
            try
            {
                returnValue = (mFrameList[aIndex] as CFrame).GetFramePostData();
            }
            catch (Exception)
            {
                returnValue = "-1";
            }
            return returnValue;
        }
        /// <summary>
        /// On failure this returns the string "-1" as an object, so callers must check the type
        /// before using the result as a dispatch object.
        /// </summary>
        public object GetFramepDisp(int aIndex)
        {
            object returnValue;
            try
            {
                returnValue = (mFrameList[aIndex] as CFrame).GetFramepDisp();
            }
            catch (Exception)
            {
                returnValue = "-1";
            }
            return returnValue;
        }
        /// <summary>
        /// Returns the live list itself, not a copy.
        /// </summary>
        public System.Collections.ArrayList GetArrayList()
        {
            return this.mFrameList;
        }
        private void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!this.m_bInShutDown)
            {
                if (disposing)
                {
                    this.mFrameList.Clear();
                    this.mFrameList = null;
                }
                this.m_bInShutDown = true;
            }
        }
        /// <summary>
        /// After this, Count returns -1, AddFrame fails on Add and returns -1, and the getters
        /// return "-1".
        /// </summary>
        public void Dispose()
        {
            if (!m_bInShutDown)
            {
                mFrameList.Clear();
                mFrameList = null;
                m_bInShutDown = true;
            }
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only suppresses finalization; the frames remain in the list.
        /// </summary>
        public void Destroy()
        {
            GC.SuppressFinalize(this);
        }
    }
}
