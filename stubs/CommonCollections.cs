// Stand-in for the maker's library of the namespace Zenlelio.WELVIREL.PiWeb.Common.Collections.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Zenlelio.WELVIREL.PiWeb.Common.Collections
{
	public static class CollectionExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (var item in items)
				action(item);
		}

		public static IEnumerable<T> FilterNull<T>(this IEnumerable<T> items) where T : class
		{
			return items.Where(item => item != null);
		}

		public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
		{
			return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
		}

		public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
		{
			return items == null || !items.Any();
		}
	}

	public class BulkObservableCollection<T> : ObservableCollection<T>
	{
		public void AddRange(IEnumerable<T> items)
		{
			foreach (var item in items.ToList())
				Add(item);
		}

		public void RemoveRange(IEnumerable<T> items)
		{
			foreach (var item in items.ToList())
				Remove(item);
		}
	}
}
