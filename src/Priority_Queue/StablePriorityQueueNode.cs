/*
 * Float-priority node that adds an insertion index settable only inside its assembly.
 */
namespace Priority_Queue
{
	public class StablePriorityQueueNode : FastPriorityQueueNode
	{
		public long InsertionIndex { get; internal set; }
	}
}
