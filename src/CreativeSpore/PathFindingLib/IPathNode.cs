/*
 * Base node for grid path finding; subclasses override passability, neighbors, step cost and
 * heuristic, and by default a node is impassable with no neighbors.
 */
namespace CreativeSpore.PathFindingLib
{
	public class IPathNode
	{
		internal IPathNode ParentNode;
		internal float Cost;
		internal float Score;
		internal int openTicks;
		internal int closeTicks;

		public virtual bool IsPassable()
		{
			return false;
		}

		public virtual int GetNeighborCount()
		{
			return 0;
		}

		public virtual IPathNode GetNeighbor(int idx)
		{
			return null;
		}

		public virtual float GetNeigborMovingCost(int neigborIdx)
		{
			return 1f;
		}

		public virtual float GetHeuristic()
		{
			return 0f;
		}
	}
}
