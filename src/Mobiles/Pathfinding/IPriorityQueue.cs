/*
 * Declares a generic priority queue: push, pop, peek and update by index.
 */
namespace Mobiles.Pathfinding
{
	public interface IPriorityQueue<T>
	{
		int Push(T item);
		T Pop();
		T Peek();
        void Update(int i);
    }
}
