/*
 * Wraps each array of payloads as one batch of FecPacket objects that share a timestamp and id,
 * stored in id order.
 */
using System;
using System.Collections.Generic;

namespace BitmapOps
{
	class PacketScheduler
	{
		/// <summary>
		/// Static, so it is shared by all schedulers and reset to zero by each constructor.
		/// </summary>
		private static long nextBatchId;
		private SortedList<long, Queue<FecPacket>> pendingBatches;

		public PacketScheduler() {
			nextBatchId = 0;
			pendingBatches = new SortedList<long, Queue<FecPacket>>();
		}

		private static long CurrentMilliseconds() {
			// Ticks are 100-nanosecond units, so dividing by 10000 gives milliseconds.
			return DateTime.Now.Ticks / 10000;
		}

		public byte[] GetPendingPacket() {
			return null;
		}

		public void SendPackets(byte[][] packetsToSend) {
			var curTime = CurrentMilliseconds();
			var queuingPacket = new Queue<FecPacket>(packetsToSend.Length);
			
			for (int i = 0; i < packetsToSend.Length; i++) {
				// For example, the third of five packets gets count 5 and index 2.
				FecPacket newPacket = new FecPacket(curTime, nextBatchId, packetsToSend.Length, i);
				newPacket.PacketData = packetsToSend[i];
				queuingPacket.Enqueue(newPacket);
			}

			pendingBatches.Add(nextBatchId, queuingPacket);
			nextBatchId++;
		}
	}
}
