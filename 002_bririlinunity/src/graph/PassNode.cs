/*
 * Per-cell record of one grid search: cost so far, cost plus estimate, step count, predecessor and
 * state bits; coordinates are stored as short, so both must fit that range.
 */
using bririlin.unity.type;

namespace bririlin.unity.graph
{
    class PassNode
    {
        /// <summary>
        /// int.MaxValue marks a cell not yet reached.
        /// </summary>
        public int Cost;
        /// <summary>
        /// Cost plus heuristic estimate, the queue's sort key.
        /// </summary>
        public int Hcost;
        public short Xi;
        public short Yi;
        /// <summary>
        /// Steps from the start along From links.
        /// </summary>
        public short Dist;
        public PassNode From;
        internal sbyte Flag;

        internal const sbyte FLAG_FIX = 0x01;
        internal const sbyte FLAG_QUEUE = 0x02;
        internal const sbyte FLAG_GOAL = 0x04;
        internal const sbyte FLAG_GOAL_GROUP = 0x08;

        public bool IsFix { get { return (Flag & FLAG_FIX) != 0; } }
        public bool IsGoal { get { return (Flag & FLAG_GOAL) != 0; } }
        public bool IsGoalGroup { get { return (Flag & FLAG_GOAL_GROUP) != 0; } }
        internal bool IsQueue { get { return (Flag & FLAG_QUEUE) != 0; } }

        PassNode()
        {
        }
        public PassNode(int xi, int yi)
        {
            Cost = int.MaxValue;
            Hcost = int.MaxValue;
            Xi = (short)xi;
            Yi = (short)yi;
            Dist = 0;
            From = null;
            Flag = 0;
        }
        /// <summary>
        /// Shallow copy: From still refers to the same predecessor node.
        /// </summary>
        public PassNode Clone()
        {
            PassNode node = new PassNode();
            node.Cost = Cost;
            node.Hcost = Hcost;
            node.Xi = Xi;
            node.Yi = Yi;
            node.Dist = Dist;
            node.From = From;
            node.Flag = Flag;
            return node;
        }
    }
}
