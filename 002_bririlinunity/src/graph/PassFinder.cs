/*
 * A*-style path search over a grid of cell weights given to Init, indexed [y][x], where a negative
 * weight blocks a cell. Every Search overload reduces its goal to a list of cells for the last
 * overload, which resets a reused per-cell node grid and a ring-buffer queue kept sorted by cost
 * plus estimate. Nodes are expanded only while their estimate is below the cheapest goal reached,
 * and the route is rebuilt from that goal's predecessor links.
 */
using System.Collections.Generic;

using bririlin.unity.type;

namespace bririlin.unity.graph
{
    public class PassFinder
    {
        /// <summary>
        /// The caller's array itself is kept, so later edits to it affect later searches.
        /// </summary>
        int[][] graph_;

        /// <summary>
        /// Applied twice to cell weights but once to the heuristic distance.
        /// </summary>
        const int ONE_STEP_COST = 10;

        /// <summary>
        /// Ring of at least 256 slots; each search grows it to hold every cell of the map, so
        /// queued nodes never overwrite entries.
        /// </summary>
        PassNode[] routeQueue_ = new PassNode[256];
        /// <summary>
        /// Head slot of the queue; entries run from here for routeQueueSize_ slots, wrapping modulo
        /// the array length.
        /// </summary>
        int routeQueueIndex_;
        int routeQueueSize_;

        /// <summary>
        /// Reallocated only when the map outgrows it; otherwise reset in place by each search.
        /// </summary>
        PassNode[][] route_;

        /// <summary>
        /// Must run before any Search, which throws while no map is set.
        /// </summary>
        public void Init(int[][] map)
        {
            graph_ = map;
        }

        public Location[] Search(int xi1, int yi1, int xi2, int yi2, int priorityDir = -1)
        {
            return Search(xi1, yi1, new Rect(xi2, yi2, 1, 1), priorityDir);
        }

        public Location[] Search(Location start, Location goal, int priorityDir = -1)
        {
            return Search(start.Xi, start.Yi, new Rect(goal.Xi, goal.Yi, 1, 1), priorityDir);
        }

        public Location[] Search(int xi, int yi, Rect goal, int priorityDir = -1)
        {
            return Search(new Location(xi, yi), goal, priorityDir);
        }
        /// <summary>
        /// Expands the rectangle to its Width*Height cells starting at (X, Y).
        /// </summary>
        public Location[] Search(Location start, Rect goal, int priorityDir = -1)
        {
            List<Location> goals = new List<Location>();
            for (int yi = 0; yi < goal.Height; yi++)
            {
                for (int xi = 0; xi < goal.Width; xi++)
                {
                    goals.Add(new Location(goal.X + xi, goal.Y + yi));
                }
            }
            return Search(start, goals, priorityDir);
        }
        /// <summary>
        /// Returns the cells from start to the chosen goal inclusive, or null when no goal is
        /// reached; a start that is a goal yields one cell. The start cell's own weight is never
        /// read.
        /// </summary>
        public Location[] Search(Location start, List<Location> goals, int priorityDir = -1)
        {
            if (graph_ == null)
            {
                throw new System.Exception("グラフが設定されていません");
            }

            int width = graph_[0].Length;
            int height = graph_.Length;

            if (route_ == null || route_.Length < height || route_[0].Length < width)
            {
                route_ = new PassNode[height][];
                for (int yi = 0; yi < route_.Length; yi++)
                {
                    route_[yi] = new PassNode[width];
                    for (int xi = 0; xi < route_[yi].Length; xi++)
                    {
                        route_[yi][xi] = new PassNode(xi, yi);
                    }
                }
            }

            // Only the current map's area is reset, clearing the previous search's goal flags and
            // links.
            for (int yi = 0; yi < height; yi++)
            {
                for (int xi = 0; xi < width; xi++)
                {
                    PassNode node = route_[yi][xi];
                    node.From = null;
                    node.Cost = int.MaxValue;
                    node.Hcost = int.MaxValue;
                    node.Flag = 0;
                    node.Dist = 0;
                }
            }

            foreach (Location goal in goals)
            {
                route_[goal.Yi][goal.Xi].Flag |= PassNode.FLAG_GOAL;
            }

            route_[start.Yi][start.Xi].Cost = 0;
            route_[start.Yi][start.Xi].Hcost = 0;
            // A node sits in the queue at most once at a time (FLAG_QUEUE), so one slot per cell
            // bounds its size.
            if (routeQueue_.Length < width * height + 1)
            {
                routeQueue_ = new PassNode[width * height + 1];
            }
            routeQueueIndex_ = 0;
            routeQueue_[routeQueueIndex_] = route_[start.Yi][start.Xi];
            routeQueueSize_ = 1;

            PassNode goalNode = null;

            while (routeQueueSize_ > 0)
            {
                // A pass pops as many entries as were queued when it began; a node inserted at the
                // head meanwhile is taken in the same pass.
                int queued = routeQueueSize_;
                for (int popped = 0; popped < queued; popped++)
                {
                    PassNode node = routeQueue_[routeQueueIndex_];
                    routeQueueIndex_ = (routeQueueIndex_ + 1) % routeQueue_.Length;
                    routeQueueSize_--;
                    node.Flag &= ~PassNode.FLAG_QUEUE;
                    node.Flag |= PassNode.FLAG_FIX;
                    // A node without a cost ends only this pass, not the search.
                    if (node.Cost == int.MaxValue)
                    {
                        break;
                    }
                    if (node.IsGoal)
                    {
                        if (goalNode == null || node.Cost < goalNode.Cost)
                        {
                            goalNode = node;
                        }
                    }
                    // A goal's estimate equals its cost, its distance term being 0, so this keeps
                    // expanding only nodes whose estimate is below the best goal; others are
                    // popped without expansion.
                    if (goalNode == null || goalNode.Hcost > node.Hcost)
                    {
                        for (int dir = 0; dir < Dir.END; dir++)
                        {
                            int nextXi = node.Xi + Dir.CELL_OFFSET[dir][0];
                            int nextYi = node.Yi + Dir.CELL_OFFSET[dir][1];
                            if (nextYi < 0 || height <= nextYi || nextXi < 0 || width <= nextXi)
                            {
                                continue;
                            }
                            int nextWeight = graph_[nextYi][nextXi];
                            // A weight w costs (w*10 + penalty)*10: with w=1, a straight step
                            // costs 100 and a turning one 110.
                            if (nextWeight >= 0)
                            {
                                nextWeight *= ONE_STEP_COST;

                                PassNode nextNode = route_[nextYi][nextXi];
                                // Changing direction from the previous step adds 1, so straighter
                                // routes win among otherwise equal ones.
                                if (node.From != null)
                                {
                                    if (nextXi - node.Xi != node.Xi - node.From.Xi
                                        || nextYi - node.Yi != node.Yi - node.From.Yi)
                                    {
                                        // 角抜け対策
                                        nextWeight++;
                                    }
                                }
                                else if (priorityDir != -1 && dir != priorityDir)
                                {
                                    // Only on steps leaving the start: a direction whose index has
                                    // the same parity as priorityDir adds 2, others add 1, and
                                    // priorityDir itself adds nothing.
                                    if (dir % 2 == priorityDir % 2)
                                    {
                                        // 対角
                                        nextWeight += 2;
                                    }
                                    else
                                    {
                                        // 角抜け対策
                                        nextWeight++;
                                    }
                                }

                                nextWeight *= ONE_STEP_COST;

                                int cost = node.Cost + nextWeight;
                                int hcost = 0;
                                int distMin = int.MaxValue;
                                foreach (Location goal in goals)
                                {
                                    int dist = System.Math.Abs(nextXi - goal.Xi) + System.Math.Abs(nextYi - goal.Yi);
                                    if (dist < distMin)
                                    {
                                        distMin = dist;
                                    }
                                }
                                // Manhattan distance to the nearest goal times 10, while a step
                                // onto a weight-1 cell costs at least 100, so the estimate stays
                                // below the remaining cost on such cells.
                                hcost = distMin * ONE_STEP_COST;
                                // Hcost stores cost plus estimate; with <=, an equal estimate also
                                // takes over the predecessor and can requeue a node already
                                // popped.
                                if (cost + hcost <= nextNode.Hcost)
                                {
                                    nextNode.From = node;
                                    nextNode.Cost = cost;
                                    nextNode.Hcost = cost + hcost;
                                    nextNode.Dist = (short)(node.Dist + 1);

                                    if (!nextNode.IsQueue)
                                    {
                                        int add;
                                        // Tail-first insertion: larger estimates shift back a slot
                                        // and the node lands after the last entry not larger, so
                                        // ties keep arrival order.
                                        for (add = routeQueueSize_ - 1; 0 <= add; add--)
                                        {
                                            PassNode pnode = routeQueue_[
                                                (routeQueueIndex_ + add) % routeQueue_.Length];
                                            if (nextNode.Hcost >= pnode.Hcost)
                                            {
                                                break;
                                            }
                                            routeQueue_[
                                                (routeQueueIndex_ + add + 1) % routeQueue_.Length] = pnode;
                                        }
                                        routeQueue_[
                                            (routeQueueIndex_ + add + 1) % routeQueue_.Length] = nextNode;
                                        routeQueueSize_++;
                                        nextNode.Flag |= PassNode.FLAG_QUEUE;
                                    }
                                    else
                                    {
                                        // Already queued: front is the first entry whose estimate
                                        // is not below the new one, last the node's own slot,
                                        // which already holds the new estimate so front cannot
                                        // pass it; entries in [front, last) shift back one and the
                                        // node moves to front.
                                        int front;
                                        for (front = 0; front < routeQueueSize_; front++)
                                        {
                                            PassNode pnode = routeQueue_[
                                                (routeQueueIndex_ + front) % routeQueue_.Length];
                                            if (nextNode.Hcost <= pnode.Hcost)
                                            {
                                                break;
                                            }
                                        }
                                        int last;
                                        for (last = front; last < routeQueueSize_; last++)
                                        {
                                            PassNode pnode = routeQueue_[
                                                (routeQueueIndex_ + last) % routeQueue_.Length];
                                            if (nextNode == pnode)
                                            {
                                                break;
                                            }
                                        }
                                        for (int i = last - 1; front <= i; i--)
                                        {
                                            routeQueue_[
                                                    (routeQueueIndex_ + i + 1) % routeQueue_.Length] =
                                                routeQueue_[
                                                    (routeQueueIndex_ + i) % routeQueue_.Length];
                                        }
                                        routeQueue_[
                                                (routeQueueIndex_ + front) % routeQueue_.Length] =
                                            nextNode;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (goalNode == null)
            {
                return null;
            }

            List<Location> result = new List<Location>();
            // The start's From is null, so the walk ends there; inserting at index 0 puts the
            // start first.
            for (; goalNode != null; goalNode = goalNode.From)
            {
                result.Insert(0, new Location(goalNode.Xi, goalNode.Yi));
            }
            return result.ToArray();
        }
    }
}
