/*
 * Fixes the priority type of the two-parameter SimplePriorityQueue to float, so callers name only
 * the item type. Each constructor passes its comparer, or none, straight to the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Priority_Queue
{
    public class SimplePriorityQueue<TItem> : SimplePriorityQueue<TItem, float>
    {
        #region Constructors
        
        public SimplePriorityQueue() : base() { }
        public SimplePriorityQueue(IComparer<float> comparer) : base(comparer) { }
        public SimplePriorityQueue(Comparison<float> comparer) : base(comparer) { }
        #endregion
    }
}
