namespace Listening
{
  using System;
  using System.Collections.Generic;
  using Roundabout;
  using Protocol;
  using Buffering;

  /// <summary>
  /// Buffered block.
  /// </summary>
  class OutgoingPacket
  {
    public int SequenceNumber;
    public byte[] packet;
    public Client[] destinations;
    public DateTime timestamp;

    public OutgoingPacket(int aSeqNum, byte[] aData, Client[] aDestination)
    {
      timestamp = DateTime.Now;
      destinations = aDestination;
      SequenceNumber = aSeqNum;
      PacketProtocol.PacketBuilder builder = new PacketProtocol.PacketBuilder(aSeqNum);
      builder.Append(aData);
      packet = builder.Finish();
    }
    public OutgoingPacket(int aSeqNum, byte[] aData, Client aDestination) :
      this(aSeqNum, aData, new Client[] { aDestination }) { }
    public override int GetHashCode()
    {
      return SequenceNumber;
    }

    public override bool Equals(object obj)
    {
      return obj.GetHashCode() == this.GetHashCode();
    }
  }

  /// <summary>
  /// Provides a fast retransmission buffer.
  /// </summary>
  class PacketHistory
  {
    DateTime mLastSweep;
    int mpreviousseq;
    SequenceList mData;
    TimeSpan mRetention;

    public PacketHistory()
    {
      mData = new SequenceList();
      // Default retention 5 minutes.
      mRetention = new TimeSpan(0, 5, 0);
      mpreviousseq = -1;
      mLastSweep = DateTime.MinValue;
    }

    public TimeSpan Retention
    {
      set { mRetention = value; }
      get { return mRetention; }
    }

    /// <summary>
    /// Removes sufficiently old nodes from the buffer.
    /// </summary>
    public void Prune()
    {
      lock (mData)
      {
        if (mpreviousseq == -1)
          return;

        DateTime now = DateTime.Now;
        // Don't sweep too often.
        if ((now - mLastSweep).TotalSeconds < 30)
          return;

        mLastSweep = now;

        LinkedListNode<OutgoingPacket> next;
        for (LinkedListNode<OutgoingPacket> node = mData.First; node != null; node = next)
        {
          next = node.Next;
          if (!((now - node.Value.timestamp) > mRetention))
            break;
          mData.Remove(node);
        }
      }
    }

    public void Add(OutgoingPacket item)
    {
      lock (mData)
      {
        if (item.SequenceNumber <= mpreviousseq)
          throw new InvalidOperationException("Cant add old sequences");
        mData.AddLast(item);
        mpreviousseq = item.SequenceNumber;
        Prune();
      }
    }

    public bool TryGetPackets(int prevseq, Client destination, out List<OutgoingPacket> data)
    {
      data = null;
      lock (mData)
      {
        data = new List<OutgoingPacket>();
        LinkedListNode<OutgoingPacket> node = mData.FindFirstAfter(prevseq);

        while (node != null)
        {
          for (int i = 0; i < node.Value.destinations.Length; i++)
          {
            if (node.Value.destinations[i].Equals(destination))
            {
              data.Add(node.Value);
            }
          }
          node = node.Next;
        }
      }
      return data.Count != 0;
    }

    public void Clear()
    {
      lock (mData) { mData.Clear(); }
    }
  }
}

namespace Buffering
{
  using System.Collections.Generic;
  using Listening;

  /// <summary>
  /// Represents data buffer for limited time.
  /// </summary>
  class SequenceList : LinkedList<OutgoingPacket>
  {
    public LinkedListNode<OutgoingPacket> FindFirstAfter(int seq)
    {
      if (this.First == null)
        return null;

      bool tail = (this.Last.Value.SequenceNumber - seq < seq - this.First.Value.SequenceNumber);

      if (tail)
      {
        for (var node = this.Last; node != null; node = node.Previous)
        {
          if (node.Value.SequenceNumber <= seq)
            return node.Next;
        }
      }
      else
      {
        for (var node = this.First; node != null; node = node.Next)
        {
          if (node.Value.SequenceNumber > seq)
            return node;
        }
      }
      return null;
    }
  }
}
