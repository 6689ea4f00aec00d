using System.Collections;

namespace Pridelio.ExternalApplicationUtil
{
	/// <summary>
	/// Messages waiting for their application to connect
	/// </summary>
	public class DynamicMessageQueue
	{
		private Queue messages = new Queue();

		public void QueueMessage(byte[] data, int datalen, int utilId)
		{
			MessageQueueItem item = new MessageQueueItem();
			item.Data = data;
			item.DataLen = datalen;
			item.UtilId = utilId;
			lock (this.messages)
			{
				this.messages.Enqueue(item);
			}
		}

		/// <returns>the oldest message, null when empty</returns>
		public MessageQueueItem DequeueMessage()
		{
			lock (this.messages)
			{
				return this.messages.Count == 0 ? null : (MessageQueueItem)this.messages.Dequeue();
			}
		}
	}
}
