using System.Collections;
using System.Collections.Generic;

namespace FunGame
{
    /// <summary>
    /// A fixed set of items made up front. Get hands out a free node, Return frees it again;
    /// enumerating the pool yields the active items only.
    /// </summary>
    public class Pool<T> : IEnumerable<T> where T : new()
    {
        public class Node
        {
            public T Item;
            public int Index;
            internal bool Active;
        }

        Node[] nodeArray;
        int activeCount;

        public Node[] NodeArray { get { return nodeArray; } }
        public int AvailableCount { get { return nodeArray.Length - activeCount; } }
        public int ActiveCount { get { return activeCount; } }
        public int Count { get { return activeCount; } }

        public Pool(int capacity)
        {
            nodeArray = new Node[capacity];
            for (int i = 0; i < capacity; i++)
                nodeArray[i] = new Node { Item = new T(), Index = i };
        }

        /// <summary>
        /// Takes the first free node, or null when none is free.
        /// </summary>
        public Node Get()
        {
            foreach (Node node in nodeArray)
                if (!node.Active)
                    return Get(node.Index);
            return null;
        }

        /// <summary>
        /// Takes the node at that index, whether or not it was free.
        /// </summary>
        public Node Get(int index)
        {
            Node node = nodeArray[index];
            if (!node.Active)
                activeCount++;
            node.Active = true;
            return node;
        }

        public void Return(Node node)
        {
            if (node.Active)
                activeCount--;
            node.Active = false;
        }

        public bool IsNodeActive(Node node)
        {
            return node.Active;
        }

        public Node GetActiveNode(int index)
        {
            return nodeArray[index];
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (Node node in nodeArray)
                if (node.Active)
                    yield return node.Item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
