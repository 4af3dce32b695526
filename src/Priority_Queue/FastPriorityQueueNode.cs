/*
 * Node base for float priorities whose priority and queue index are set by queue-side code.
 */
namespace Priority_Queue
{
	public class FastPriorityQueueNode
	{
		public float Priority { get; protected internal set; }
        public int QueueIndex { get; internal set; }
	}
}
