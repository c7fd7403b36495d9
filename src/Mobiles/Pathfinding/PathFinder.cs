/*
 * Runs an A* search over a byte grid held by reference, so setCell affects later searches.
 * FindPath builds fresh arrays on each call: cost holds the best step cost found per cell, and
 * closed holds settled nodes with their parent cells. The open queue may hold several entries for
 * one cell.
 */
#region Using directives
using System.Collections.Generic;
#endregion
namespace Mobiles.Pathfinding
{
	#region Delegates
	public delegate void PathFinderDebugHandler(int fromX, int fromY, int x, int y, PathFinderNodeType type, int totalCost, int cost);
	#endregion

	/// <summary>
	/// Finds shortest paths over a room's grid, where 0 blocks a cell: 8 directions, a straight
	/// step costs 10 and a diagonal one 14.
	/// </summary>
	public class PathFinder
	{
		private byte[,] grid;

		public PathFinder(byte[,] grid)
		{
			this.grid = grid;
		}

		public void setCell(int x, int y, byte value)
		{
			if (inside(x, y))
				grid[x, y] = value;
		}

		/// <summary>
		/// returns the cells from the start to the end, both included, or null when the end can't be reached
		/// </summary>
		public List<PathFinderNode> FindPath(int startX, int startY, int endX, int endY)
		{
			// Only the end cell is checked for blocking, so a blocked start cell is still
			// expanded.
			if (!inside(startX, startY) || !inside(endX, endY) || grid[endX, endY] == 0)
				return null;
			int[,] cost = new int[grid.GetLength(0), grid.GetLength(1)];
			PathFinderNode?[,] closed = new PathFinderNode?[grid.GetLength(0), grid.GetLength(1)];
			PathFinderNodeQueue open = new PathFinderNodeQueue();
			open.Push(node(startX, startY, startX, startY, 0, endX, endY));
			while (open.Count > 0)
			{
				PathFinderNode current = open.Pop();
				// Stale duplicates of a cell that is already settled are skipped here.
				if (closed[current.X, current.Y] != null)
					continue;
				closed[current.X, current.Y] = current;
				if (current.X == endX && current.Y == endY)
				{
					List<PathFinderNode> path = new List<PathFinderNode>();
					path.Add(current);
					// Walks the parent links back to the start. The start node is its own parent,
					// which ends the loop.
					while (current.X != startX || current.Y != startY)
					{
						current = closed[current.PX, current.PY].Value;
						path.Insert(0, current);
					}
					return path;
				}
				for (int dx = -1; dx <= 1; dx++)
				{
					for (int dy = -1; dy <= 1; dy++)
					{
						int x = current.X + dx, y = current.Y + dy;
						if ((dx == 0 && dy == 0) || !inside(x, y) || grid[x, y] == 0 || closed[x, y] != null)
							continue;
						int g = current.G + (dx != 0 && dy != 0 ? 14 : 10);
						// Zero marks a cell with no cost yet, which works because any reached cell
						// costs at least 10. A node is pushed only for a strictly cheaper route.
						if (cost[x, y] != 0 && cost[x, y] <= g)
							continue;
						cost[x, y] = g;
						open.Push(node(x, y, current.X, current.Y, g, endX, endY));
					}
				}
			}
			return null;
		}

		private static PathFinderNode node(int x, int y, int px, int py, int g, int endX, int endY)
		{
			int dx = System.Math.Abs(endX - x), dy = System.Math.Abs(endY - y);
			PathFinderNode result = new PathFinderNode();
			result.X = x;
			result.Y = y;
			result.PX = px;
			result.PY = py;
			result.G = g;
			// Octile distance: for dx 3 and dy 1 it gives 14*1 + 10*2 = 34.
			result.H = 14 * System.Math.Min(dx, dy) + 10 * System.Math.Abs(dx - dy);
			result.F = result.G + result.H;
			return result;
		}

		private bool inside(int x, int y)
		{
			return x >= 0 && y >= 0 && x < grid.GetLength(0) && y < grid.GetLength(1);
		}
	}
}
