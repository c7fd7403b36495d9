#region Using directives
#endregion
namespace Mobiles.Pathfinding
{
	#region Delegates
	public delegate void PathFinderDebugHandler(int fromX, int fromY, int x, int y, PathFinderNodeType type, int totalCost, int cost);
	#endregion
}
