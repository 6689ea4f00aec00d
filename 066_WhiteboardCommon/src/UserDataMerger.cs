/*
 * Reassembles a user's data from chunks using a Hashtable keyed by user.ToString(). Each key maps
 * to a two-item ArrayList holding a preallocated byte buffer and the next write offset.
 * CreateUserDataArray must run first to size the buffer. AddChunk then appends each chunk's bytes
 * after its header until the buffer is full, and GetUserDataArray and RemoveUserData read and drop
 * the entry.
 */
using System;
using System.Collections;

namespace Whiteboard.Common
{
	public class UserDataMerger : Hashtable
	{
		public UserDataMerger()
		{
		}

		public bool IsUserDataSplit(Array dataobj)
		{
			bool b = false;
			int dataobjheader = Utility.GetHeaderLength(Constants.CLDAT);

			// Requires at least the 8 header bytes: the first 5 are compared with CLDAT and the
			// next 3 with WBDELIM. Because object.Equals compares boxed values including their
			// type, only a byte array can match.
			if (dataobj.Length > (dataobjheader - 1))
			{
				for (int i = 0; i < dataobjheader; i++)
				{
					if (i < Constants.CLDAT.Length)
						b = object.Equals(dataobj.GetValue(i), Constants.CLDAT[i]);
					else
						b = object.Equals(dataobj.GetValue(i), Constants.WBDELIM[i - Constants.CLDAT.Length]);
					if (b == false)
						break;
				}
			}
			return b;
		}

		public bool CreateUserDataArray(object user, int length)
		{
			try
			{
				ArrayList al = new ArrayList(2);
				al.Add(new byte[length]);
				al.Add(0);
				// Hashtable.Add throws ArgumentException on a duplicate key, which the handler
				// below turns into a reset.
				this.Add(user.ToString(), al);
			}
			catch(ArgumentException)
			{
				// if key already exists, reset the buffer
				ResetUserDataArray(user, length);
			}

			return true;
		}

		private bool ResetUserDataArray(object user, int length)
		{
			try
			{
				ArrayList al = GetUserInfo(user);
				al.Clear();
				al.Add(new byte[length]);
				al.Add(0);
			}
			catch(ArgumentException)
			{
				// on failure, create a new entry
				this.RemoveUserData(user);
				this.CreateUserDataArray(user, length);
			}
			return true;
		}

		public bool CheckUserData(object user)
		{
			return this.ContainsKey(user.ToString());
		}

		public bool AddChunk(object user, Array chunk)
		{
			bool ret = false;
			ArrayList al = GetUserInfo(user);

			int readPosition = (int)al[1];

			try
			{
				long chunkLength = chunk.LongLength;

				// Skips the header and copies the rest at the write offset. With a 1000-byte
				// buffer, two 508-byte chunks move 500 bytes each, the offset goes 0, 500, 1000,
				// and the second call returns true. A chunk that would overrun the buffer, or is
				// shorter than the header, throws an ArgumentException and leaves the offset
				// unchanged.
				System.Array.Copy(chunk, Utility.GetHeaderLength(Constants.CLDAT), (byte [])al[0], readPosition, chunkLength - Utility.GetHeaderLength(Constants.CLDAT));
				al[1] = readPosition + (int)(chunkLength - Utility.GetHeaderLength(Constants.CLDAT));

				if ((int)al[1] >= ((byte [])al[0]).Length)
					ret = true;
			}
			catch(ArgumentException) // if the chunk cannot be copied, return false
			{
				ret = false;
			}

			return ret;
		}

		public byte[] GetUserDataArray(object user)
		{
			foreach(DictionaryEntry di in this)
			{
				// Linear scan over all entries instead of a key lookup; returns null when the user
				// has no entry.
				if (user.ToString().Equals(di.Key))
				{
					ArrayList al = (ArrayList)di.Value;
					return (byte [])al[0];
				}
			}
			return null;
		}

		private ArrayList GetUserInfo(object user)
		{
			foreach(DictionaryEntry di in this)
			{
				if (user.ToString().Equals(di.Key))
				{
					ArrayList al = (ArrayList)di.Value;
					return al;
				}
			}
			return null;
		}

		public void RemoveUserData(object user)
		{
			ArrayList al = GetUserInfo(user);
			// Empties the list before removing the key, so any caller still holding it sees it
			// empty.
			al[0] = null;
			al.Clear();
			al = null;

			this.Remove(user.ToString());
		}
	}
}
