using System;
using System.Collections.Generic;

namespace Renvenor.Database.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each element in order. It walks a copy, so the action may change the
        /// source, as DbDataSet.Clear does when it removes each item.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in new List<T>(source))
            {
                action(item);
            }
        }
    }
}
