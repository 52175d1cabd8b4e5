namespace Priority_Queue
{
    /// <summary>
    /// The base class of all of the nodes contained in any FastPriorityQueue implementation.
    /// </summary>
    public class FastPriorityQueueNode
    {
        /// <summary>
        /// The Priority to insert this node at.  Must be set BEFORE adding a node to the queue (ideally just once, using the constructor).
        /// Should not be manually edited once the node has been enqueued -- use queue.UpdatePriority() instead.
        /// </summary>
        public double Priority { get; set; }

        /// <summary>
        /// Used by the priority queue -- do not edit this value.
        /// Represents the order the node was inserted in
        /// </summary>
        public long InsertionIndex { get; set; }

        /// <summary>
        /// Used by the priority queue -- do not edit this value.
        /// Represents the index the node currently occupies in the queue's internal storage
        /// </summary>
        public int QueueIndex { get; set; }
    }
}
