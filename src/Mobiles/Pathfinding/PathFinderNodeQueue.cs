using System.Collections.Generic;

namespace Mobiles.Pathfinding
{
	/// <summary>
	/// The path finder's open list: a binary heap whose first node has the lowest F.
	/// </summary>
	public class PathFinderNodeQueue : IPriorityQueue<PathFinderNode>
	{
		private List<PathFinderNode> heap = new List<PathFinderNode>();

		public int Count
		{
			get { return heap.Count; }
		}

		public int Push(PathFinderNode item)
		{
			heap.Add(item);
			return siftUp(heap.Count - 1);
		}

		public PathFinderNode Pop()
		{
			PathFinderNode first = heap[0];
			heap[0] = heap[heap.Count - 1];
			heap.RemoveAt(heap.Count - 1);
			if (heap.Count > 0)
				siftDown(0);
			return first;
		}

		public PathFinderNode Peek()
		{
			return heap[0];
		}

		/// <summary>
		/// puts the node at index i back in order after its F changed
		/// </summary>
		public void Update(int i)
		{
			siftDown(siftUp(i));
		}

		private int siftUp(int i)
		{
			while (i > 0 && heap[(i - 1) / 2].F > heap[i].F)
			{
				swap(i, (i - 1) / 2);
				i = (i - 1) / 2;
			}
			return i;
		}

		private void siftDown(int i)
		{
			while (true)
			{
				int smallest = i;
				if (2 * i + 1 < heap.Count && heap[2 * i + 1].F < heap[smallest].F)
					smallest = 2 * i + 1;
				if (2 * i + 2 < heap.Count && heap[2 * i + 2].F < heap[smallest].F)
					smallest = 2 * i + 2;
				if (smallest == i)
					return;
				swap(i, smallest);
				i = smallest;
			}
		}

		private void swap(int a, int b)
		{
			PathFinderNode node = heap[a];
			heap[a] = heap[b];
			heap[b] = node;
		}
	}
}
