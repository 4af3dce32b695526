/*
 * Checks that the game's own SimplePriorityQueue dequeues in ascending priority, respects
 * UpdatePriority, and breaks ties in enqueue order. After the updates the priorities are 40:0.5,
 * 41:1.5, 42:3, 43:3, 44:9, so the order is 40, 41, 42, 43, 44, with 42 ahead of 43 by insertion.
 */
using System.Collections.Generic;
using Priority_Queue;
using UnityEngine;
using Xunit;

public class PriorityQueueTests
{
    [Fact]
    public void TheQueueGivesItemsBackInPriorityOrderAfterUpdatesAndTiesInTheirOrder()
    {
        Host.Reset();
        // The game's SimplePriorityQueue<int>, which AStar names (the package has one of that name too).
        var type = typeof(AStar).Assembly.GetType("Priority_Queue.SimplePriorityQueue`1").MakeGenericType(typeof(int));
        var queue = (SimplePriorityQueue<int, float>)System.Activator.CreateInstance(type);
        queue.Enqueue(40, 5f);
        queue.Enqueue(41, 1.5f);
        queue.Enqueue(42, 3f);
        queue.Enqueue(43, 3f);
        queue.Enqueue(44, 4f);
        Assert.True(queue.Contains(44));
        queue.UpdatePriority(40, 0.5f);
        queue.UpdatePriority(44, 9f);
        var order = new List<int>();
        while (queue.Count > 0) order.Add(queue.Dequeue());
        Assert.Equal(new[] { 40, 41, 42, 43, 44 }, order);
        Assert.False(queue.Contains(44));
    }
}
