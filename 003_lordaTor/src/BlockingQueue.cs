using System.Collections;
using System.Threading;

namespace lordaTor
{
	/// <summary>
	/// A bounded queue shared between the receiving and the decoding threads.
	/// </summary>
	public class BlockingQueue
	{
		private readonly Queue queue = new Queue();
		private readonly int capacity;

		public BlockingQueue(int capacity)
		{
			this.capacity = capacity;
		}

		public int Count
		{
			get { lock (queue) { return queue.Count; } }
		}

		public void Clear()
		{
			lock (queue) { queue.Clear(); }
		}

		/// <summary>
		/// False when the queue is full.
		/// </summary>
		public bool TryEnqueue(object item)
		{
			lock (queue)
			{
				if (queue.Count >= capacity)
				{
					return false;
				}
				queue.Enqueue(item);
				Monitor.PulseAll(queue);
				return true;
			}
		}

		/// <summary>
		/// False, with a null item, when the queue is empty.
		/// </summary>
		public bool TryDequeue(out object item)
		{
			lock (queue)
			{
				item = queue.Count > 0 ? queue.Dequeue() : null;
				return item != null;
			}
		}

		/// <summary>
		/// Waits up to timeoutMs for an item; throws QueueTimeoutException when none comes.
		/// </summary>
		public object Dequeue(int timeoutMs)
		{
			lock (queue)
			{
				while (queue.Count == 0)
				{
					if (!Monitor.Wait(queue, timeoutMs))
					{
						throw new QueueTimeoutException();
					}
				}
				return queue.Dequeue();
			}
		}
	}
}
