/*
 * Orders items so each follows everything it depends on. It starts from the given items, walks
 * their Dependencies breadth first and inserts each dependency before its dependant in a
 * DependencyList, then returns that list as an array.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace Atomic.Libraries.Mathematics.Functions
{
	public class DependencySorter
	{
        ///<summary> 
        /// Disallows instances of this class.
        ///</summary>
		private DependencySorter()
        {
        }

        ///<summary> 
        /// Returns a sorted array, with dependencies sorted before the items depending on them.
        ///</summary>
		public static T[] Sort<T>(params T[] items)
            where T : class, IDependency<T>
		{
			DependencyList<T> sortedList = new DependencyList<T>(items);
			LinkedList<T> toVisit = new LinkedList<T>(items);
			while (toVisit.Count > 0)
			{
				// Visit in breadth-first order.
				T item = toVisit.First.Value;
				toVisit.RemoveFirst();
				foreach (T dependencyItem in item.Dependencies)
				{
					// Only dependencies new to the list are queued, so each one is visited once
					// and cycles cannot loop forever.
					if (sortedList.AddDependency(item, dependencyItem))
					{
						toVisit.AddLast(dependencyItem);
					}
				}
			}
			return sortedList.ToArray();
		}
	}
}
