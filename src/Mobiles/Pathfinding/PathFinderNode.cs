/*
 * Stores a search node where F is G plus H and PX, PY give the parent cell. PathFinderNodeType
 * uses distinct bit values, and HeuristicFormula numbers its choices 1 to 6.
 */
namespace Mobiles.Pathfinding
{
	#region Structures
	public struct PathFinderNode
	{
		#region Variables Declaration
		public int F;
        public int G;
        public int H;
        public	int	X;
		public int	Y;
		public int	PX;
		public int	PY;
		#endregion
	}
	#endregion
	#region Enumerations
	public enum PathFinderNodeType
	{
		Start	= 1, 
		End		= 2, 
        Open	= 4,
		Close	= 8, 
		Current	= 16, 
		Path	= 32
	}
	public enum HeuristicFormula
	{
		Manhattan			= 1,
		MaxDXDY				= 2,
		DiagonalShortCut	= 3,
		Euclidean			= 4,
		EuclideanNoSQR		= 5,
		Custom1				= 6
	}
	#endregion
}
