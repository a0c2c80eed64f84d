/*
 * Keeps items in a linked list where each dependency sits before the items that need it. One
 * dictionary finds an item's node without walking the list. A second gives each node a ulong key
 * whose order follows list order, so two nodes can be compared directly. Add appends with the
 * maximum key, and AddDependency inserts before a node with the midpoint of its neighbours' keys.
 * When two different nodes share a key, every key is respaced from the list before they are
 * compared again.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion Using Directives

namespace Atomic.Libraries.Mathematics.Functions
{
    ///<summary> 
    /// An ordered, non-repeating list of items that keeps dependencies before the items depending on them.
    ///</summary>
	public class DependencyList<T>
		where T : class
	{
        ///<summary> 
        /// A linked list of the dependant items.
        ///</summary>
		private LinkedList<T> items;

        ///<summary> 
        /// Associates item values with their nodes in the linked list.
        ///</summary>
		private Dictionary<T, LinkedListNode<T>> nodes;

        ///<summary> 
        /// Maintains a value used to place dependant items relative to their dependencies.
        ///</summary>
        private Dictionary<LinkedListNode<T>, ulong> positions;

        ///<summary> 
        /// Initializes a newly created instance of the dependency list.
        ///</summary>
		public DependencyList()
		{
			items = new LinkedList<T>();
			nodes = new Dictionary<T, LinkedListNode<T>>();
			positions = new Dictionary<LinkedListNode<T>, ulong>();
		}
		
        ///<summary> 
        /// Creates a new DependencyList containing the elements of the given enumeration.
        ///</summary>
		public DependencyList(IEnumerable<T> items)
			: this()
		{
			if (items == null)
			{
				throw new ArgumentNullException();
			}
			foreach (T item in items)
			{
				Add(item);
			}
		}

        ///<summary> 
        /// Add an item to the end of the list.
        ///</summary>
		public bool Add(T item)
		{
			if (item == null)
			{
				throw new ArgumentNullException();
			}
			if (nodes.ContainsKey(item))
			{
				return false;
			}
			LinkedListNode<T> node = items.AddLast(item);
			nodes.Add(item, node);
			// Every appended item gets the same maximum key, so appended items stay tied until a
			// comparison finds the tie and respaces them.
			positions.Add(node, UInt64.MaxValue);
			return true;
		}

        ///<summary> 
        /// Add the dependency item before the item.
        /// If the dependency was previously added after the item, the dependency 
        /// is removed and added before the item.
        /// Returns true if the dependency item was added, false if the
        /// dependency was already in the list.
        ///</summary>
		public bool AddDependency(T item, T dependencyItem)
		{
			if (item == null || dependencyItem == null)
			{
				throw new ArgumentNullException();
			}
			LinkedListNode<T> node;
			if (!nodes.TryGetValue(item, out node))
			{
				throw new ArgumentException("Can't add relative to an item not in the list.", "item");
			}
			LinkedListNode<T> dependencyNode;
			if (nodes.TryGetValue(dependencyItem, out dependencyNode))
			{
				// A negative result means the item's key is lower, so the item is nearer the front
				// and its dependency currently comes after it.
				int comparison = ComparePositions(node, dependencyNode);
				if (comparison < 0)
				{
					// Dependency is added after the item, move it before.
					items.Remove(dependencyNode);
					AddDependency(node, dependencyItem);
				}
				// Returns false whether or not the dependency moved, since it was already in the
				// list.
				return false;
			}
			AddDependency(node, dependencyItem);
			return true;
		}

		private void AddDependency(LinkedListNode<T> node, T dependencyItem)
		{
			LinkedListNode<T> newNode = items.AddBefore(node, dependencyItem);
			ulong nodeAPos;
			if (newNode.Previous != null)
			{
				nodeAPos = positions[newNode.Previous];
			}
			else
			{
				nodeAPos = 0;
			}
			ulong nodeBPos = positions[node];
			// Halving each key before adding keeps the sum within ulong. For example, neighbours 0
			// and 10 give 5, while 3 and 5 give 1 + 2 = 3, which ties with the lower neighbour
			// until the next reset.
			ulong newNodePos = (nodeAPos / 2) + (nodeBPos / 2);
			positions[newNode] = newNodePos;
			// The indexer replaces the entry for a moved dependency, so the item maps to its new
			// node.
			nodes[dependencyItem] = newNode;
		}

		private int ComparePositions(LinkedListNode<T> node1, LinkedListNode<T> node2)
		{
			// The same item is equal to itself without consulting keys; T is a class, so this
			// compares references.
			if (node1.Value == node2.Value)
			{
				return 0;
			}
			int diff;
			diff = positions[node1].CompareTo(positions[node2]);
			// Equal keys can come from appends or rounded midpoints, so the keys are rebuilt from
			// the actual list order and compared again.
			if (diff == 0)
			{
				// Reset the positions
				UpdatePositions();
				diff = positions[node1].CompareTo(positions[node2]);
			}
			return diff;
		}
		
		private void UpdatePositions()
		{
			ulong curPos = UInt64.MaxValue;
			// Walks back from the last node and spaces the keys by MaxValue divided by Count. With
			// 4 items, each key is a quarter of MaxValue below the next, so key order matches list
			// order.
			ulong incr = UInt64.MaxValue / (ulong)items.Count;
			for (LinkedListNode<T> node = items.Last; node != null; node = node.Previous)
			{
				positions[node] = curPos;
				curPos -= incr;
			}
		}

        ///<summary> 
        /// Returns an array containing the items in the list.
        ///</summary>
		public T[] ToArray()
		{
			T[] array = new T[items.Count];
			// Copies in list order, with dependencies before the items that use them.
			items.CopyTo(array, 0);
			return array;
		}

        ///<summary> 
        /// Returns the number of items in the list.
        ///</summary>
		public int Count
		{
			get { return items.Count; }
		}
	}
}
