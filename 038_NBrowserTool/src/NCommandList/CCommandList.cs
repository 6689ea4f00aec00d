/*
 * Collects command strings in an ArrayList, either as raw text or built as "name=value". The whole
 * list can be swapped or read out by reference, and ClearList returns 0 on success and -1 on
 * failure. Dispose clears the list and sets it to null, so later calls on the same object fail.
 */
using System;
using System.Runtime.InteropServices;

namespace NCommandList
{
    public class CCommandList : System.IDisposable
    {
        private System.Collections.ArrayList mCommand;
        private bool m_bInShutDown;
        public CCommandList()
        {
            mCommand = new System.Collections.ArrayList();
            m_bInShutDown = false;
        }
        public void AddCommand(string aCommandWithParameter)
        {
            mCommand.Add(aCommandWithParameter);
        }
        /// <summary>
        /// Calling this with "open" and "page1" stores "open=page1". If the list is null after
        /// Dispose, nothing is stored and no error is raised, whereas the single-argument overload
        /// throws.
        /// </summary>
        public void AddCommand(string aCommand, string aParameter)
        {
            string strCommand = "";
            strCommand = strCommand + aCommand + "=" + aParameter;
            var refVar_ = mCommand;
            if (refVar_ != null)
            {
                refVar_.Add(strCommand);
            }
        }
        /// <summary>
        /// Keeps the caller's list object rather than a copy. Any later ClearList or Dispose
        /// therefore empties the caller's list too.
        /// </summary>
        public void AddCommandList(System.Collections.ArrayList aArrayList)
        {
            mCommand = aArrayList;
        }
        /// <summary>
        /// Returns the live list, so changes the caller makes show up here.
        /// </summary>
        public System.Collections.ArrayList GetCommandList()
        {
            return mCommand;
        }
        public int ClearList()
        {
            int returnValue = (int)-1;
            try
            {
                mCommand.Clear();
                returnValue = (int)0;
            }
            catch (Exception)
            {
                returnValue = (int)-1;
            }
            return returnValue;
        }
        private void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!m_bInShutDown)
            {
                if (disposing)
                {
                    mCommand.Clear();
                    mCommand = null;
                }
                m_bInShutDown = true;
            }
        }
        /// <summary>
        /// The shutdown flag keeps a second call from dereferencing the list after it has been set
        /// to null.
        /// </summary>
        public virtual void Dispose()
        {
            if (!m_bInShutDown)
            {
                mCommand.Clear();
                mCommand = null;
                m_bInShutDown = true;
            }
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Unlike Dispose, this leaves the list intact and only suppresses finalization.
        /// </summary>
        public void Destroy()
        {
            GC.SuppressFinalize(this);
        }
    }
}
