using System;
using System.Collections;

namespace Pridelio.ExternalApplicationUtil
{

	/// <summary>
	/// Store dynamic length bytearray messages into queue
	/// </summary>
	public class DynamicByteQueue
	{
		#region Variables

		ArrayList messages;

		#endregion // Variables

		#region Constructors

		/// <summary>
		/// Construct queue object
		/// </summary>
		public DynamicByteQueue()
		{
			messages = new ArrayList();
		}

		#endregion // Constructors

		#region Methods
		
		public int Length
		{
			get
			{
				int totalLength = 0;
				System.Threading.Monitor.Enter(this.messages);
				foreach (byte[] item in messages)
				{
					totalLength += item.Length;
				}
				System.Threading.Monitor.Exit(this.messages);
				return totalLength;
			}
		}

		/// <summary>
		/// Queue message into the queue
		/// </summary>
		public bool Enqueue(byte[] data, int datalen)
		{
			if (data != null)
			{
				byte[] buf = new byte[datalen];
				
				Array.Copy(data, 0, buf, 0, datalen);

				System.Threading.Monitor.Enter(this.messages);
				messages.Insert(messages.Count, buf);
				System.Threading.Monitor.Exit(this.messages);

				return true;
			}
			return false;
		}

		/// <summary>
		/// Dequeue bytes from the queue
		/// </summary>
		/// <param name="count">byte count</param>
		/// <param name="dequeued">dequeued bytes</param>
		/// <returns>dequeued bytes</returns>
		public byte[] Dequeue(int count, out int dequeued)
		{
			dequeued = 0;
			byte[] msg = null;

			System.Threading.Monitor.Enter(this.messages);

			if(Length >= count && count > 0)
			{ // total length is requested or even more, send count amount of bytes
				msg = new byte[count];
				do
				{
					byte[] msgPart = (byte[])messages[0];

					if (dequeued + msgPart.Length <= count)
					{ // whole element fit the message and remove from the queue
						Array.Copy(msgPart, 0, msg, dequeued, msgPart.Length);
        
						dequeued += msgPart.Length;
						messages.RemoveAt(0);
					}
					else
					{ // contents of element doesn't fit whole array, remove whats needed and leave rest
						Array.Copy(msgPart, 0, msg, dequeued, count - dequeued);
						
						byte[] buf = new byte[msgPart.Length - (count - dequeued)];
						Array.Copy(msgPart, count - dequeued, buf, 0, msgPart.Length - (count - dequeued));
						messages[0] = buf;

						dequeued += (count - dequeued);
					}
				}
				while(dequeued < count);
			}
			else if (Length > 0 && count > 0)
			{ //queued length is less than requested amount of bytes, dequeue all
				msg = new byte[Length];

				foreach (byte[] item in messages)
				{
					Array.Copy(item, 0, msg, dequeued, item.Length);
					dequeued += item.Length;
				}
				messages.Clear();
			}

			System.Threading.Monitor.Exit(this.messages);

			return msg;
		}

		/// <summary>
		/// Peek bytes from the queue
		/// </summary>
		/// <param name="count">byte count</param>
		/// <param name="peeked">peeked bytes</param>
		/// <returns>peeked bytes</returns>
		public byte[] Peek(int count, out int peeked)
		{
			peeked = 0;
			byte[] msg = null;
			int index = 0;

			System.Threading.Monitor.Enter(this.messages);

			if(count <= Length && count > 0)
			{ // total length is requested or even more, send count amount of bytes
				msg = new byte[count];
				do
				{
					byte[] msgPart = (byte[])messages[index];

					if (peeked + msgPart.Length <= count)
					{ // whole element fits the message
						Array.Copy(msgPart, 0, msg, peeked, msgPart.Length);
        
						peeked += msgPart.Length;
						index++;
					}
					else
					{ // contents of element doesn't fit whole array, copy whats needed
						Array.Copy(msgPart, 0, msg, peeked, count - peeked);
						peeked += (count - peeked);
					}
				}
				while(peeked < count);
			}
			else if (Length > 0 && count > 0)
			{ //queued length is less than requested amount of bytes, peek all
				msg = new byte[Length];

				foreach (byte[] item in messages)
				{
					Array.Copy(item, 0, msg, peeked, item.Length);
					peeked += item.Length;
				}
			}

			System.Threading.Monitor.Exit(this.messages);

			return msg;
		}

		public void Clear()
		{
			System.Threading.Monitor.Enter(this.messages);
			messages.Clear();
			System.Threading.Monitor.Exit(this.messages);
		}

		#endregion // Methods
	}

	/// <summary>
	/// Element stored into the message queue
	/// </summary>
	public class MessageQueueItem
	{
		public byte[] Data;
		public int DataLen;
		public int UtilId;
		public DateTime TimeStamp;

		public MessageQueueItem()
		{
			this.TimeStamp = System.DateTime.Now;
		}
	}
}
