// Stand-in for the C5 collections library's IList<T> and ArrayList<T>: the members the game calls, over a List<T>.
using System.Collections.Generic;

namespace C5
{
	/// <summary>An indexed list.</summary>
	public interface IList<T>
	{
		int Count { get; }
		T this[int index_] { get; }
		void Add(T item_);
		void AddAll(IEnumerable<T> items_);
	}

	/// <summary>A list stored in an array.</summary>
	public class ArrayList<T> : IList<T>
	{
		private readonly List<T> _items = new List<T>();

		public int Count { get { return _items.Count; } }

		public T this[int index_] { get { return _items[index_]; } }

		public void Add(T item_) { _items.Add(item_); }

		/// <summary>Appends the items in order.</summary>
		public void AddAll(IEnumerable<T> items_) { _items.AddRange(items_); }

		public void RemoveAt(int index_) { _items.RemoveAt(index_); }
	}
}
