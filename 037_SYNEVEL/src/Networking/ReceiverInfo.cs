/*
 * Tracks one transfer receiver: its client object, status, error and a Selected flag. Static
 * helpers scan an ArrayList of receivers to set one client's status, set or filter by selection,
 * or split the list by status. Equality is by client, which lets the helpers match a bare client
 * object against stored receivers.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SYNEVEL.FileUtility;

namespace Networking
{
	internal class ReceiverInfo : ITransferReceiver
	{
    /// <summary>
    /// Public field with no accessor; SetSelectedAll writes it and FilterBySelected reads it.
    /// </summary>
    public bool Selected;
		private object m_Client;
		private FileTransferStatus m_Status;
		private FileTransferError m_Error;
		/// <summary>
		/// A new receiver starts Waiting, with no error, and unselected.
		/// </summary>
		public ReceiverInfo(object a_Client)
		{
			m_Client = a_Client;
			m_Status = FileTransferStatus.Waiting;
			m_Error = FileTransferError.OK;
      Selected = false;
		}

		[SpecialName]
    public void SetClient(object a_Client)
		{
			m_Client = a_Client;
		}

		public virtual object Client {
		  get {
				return m_Client;
			}
		}

		[SpecialName]
    public void SetStatus(FileTransferStatus a_Status)
		{
			m_Status = a_Status;
		}

		public virtual FileTransferStatus Status {
		  get {
				return m_Status;
			}
		}

		[SpecialName]
    public void SetError(FileTransferError a_Err)
		{
			m_Error = a_Err;
		}

		public virtual FileTransferError Error {
		  get {
				return m_Error;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object a_Compare)
		{
			if (a_Compare == null)
				return false;

      // Only an exact ReceiverInfo is unwrapped to its client; any other object, a subclass
      // included, is compared as is, so a receiver equals both another receiver with the same
      // client and that client itself.
      object obj = a_Compare.GetType().Equals(typeof(ReceiverInfo)) ? ((ReceiverInfo) a_Compare).Client : a_Compare;
			if (obj == null)
				return false;

			return obj.Equals(Client) ? true : false;
		}

		/// <summary>
		/// Set Client Status
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool SetStatusForClient(ArrayList a_Receivers,
												object a_Client,
												FileTransferStatus a_Status)
		{
			// Updates only the first receiver whose client matches and returns true; returns false
			// when none matches or the list is empty. Every element is cast, so a list item that
			// is not a ReceiverInfo throws.
			int i, len = a_Receivers.Count;
			for (i = 0; i < len; ++i)
			{
				ReceiverInfo recv = (ReceiverInfo)a_Receivers[i];
			  if (!recv.Equals(a_Client))
				  continue;
				
        recv.m_Status = a_Status;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Get array list with client of given status
		/// </summary>
		public static ArrayList FilterByStatus(ArrayList a_Receivers,
															FileTransferStatus a_Status)
		{
		  // Builds a new list in the original order and leaves the input untouched; empty input
		  // gives an empty list.
		  ArrayList list = new ArrayList();
			int i, len = a_Receivers.Count;
			for (i = 0; i < len; ++i)
			{
				ReceiverInfo recv = (ReceiverInfo)a_Receivers[i];
			  if (recv.Status == a_Status)
				  list.Add(recv);
      }
			return list;
		}

		/// <summary>
		/// Get all receivers with not given status
		/// </summary>
		public static ArrayList FilterExcludingStatus(ArrayList a_Receivers,
															FileTransferStatus a_Status)
		{
		  // Complement of FilterByStatus: for the same status the two results together hold every
		  // receiver exactly once.
		  ArrayList list = new ArrayList();
			int i, len = a_Receivers.Count;
			for (i = 0; i < len; ++i)
			{
				ReceiverInfo recv = (ReceiverInfo)a_Receivers[i];
			  if (recv.Status != a_Status)
				  list.Add(recv);
      }
			return list;
		}

		/// <summary>
		/// Set received value for all receivers
		/// </summary>
		public static void SetSelectedAll(ArrayList a_Receivers, [MarshalAs(UnmanagedType.U1)] bool a_Value)
		{
			int i, len = a_Receivers.Count;
			for (i = 0; i < len; ++i)
			{
				ReceiverInfo recv = (ReceiverInfo)a_Receivers[i];
				recv.Selected = a_Value;
			}
		}

		/// <summary>
		/// Get all receivers with given receive status
		/// </summary>
		public static ArrayList FilterBySelected(ArrayList a_Receivers, [MarshalAs(UnmanagedType.U1)] bool a_Value)
		{
		  // Keeps receivers whose Selected equals a_Value, in their original order.
		  ArrayList list = new ArrayList();
			int i, len = a_Receivers.Count;
			for (i = 0; i < len; ++i)
			{
				ReceiverInfo recv = (ReceiverInfo)a_Receivers[i];
			  if (recv.Selected == a_Value)
				  list.Add(recv);
      }
			return list;
		}
	}
}
