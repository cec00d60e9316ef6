/*
 * Direction indices from UP to LEFT, plus offset tables indexed by them; END is one past the last
 * direction index.
 */
using java.io;

using bririlin.unity.util;

namespace bririlin.unity.type {
	public static class Dir {
		public static readonly int UP=0,RIGHT=1,DOWN=2,LEFT=3,END=4;
		public static readonly int[][] VECTOR={ // +Right+Down
			new int[]{0,-1},new int[]{1,0},
			new int[]{0,1},new int[]{-1,0}
		};
		public static readonly int[][] CELL_OFFSET={
			new int[]{0,-1},new int[]{1,0},
			new int[]{0,1},new int[]{-1,0}
		};
		public static readonly int[][] ISOMETRIC_OFFSET={ // up right down left
			new int[]{2,-1},new int[]{2,1},
			new int[]{-2,1},new int[]{-2,-1}
		};
	}
}
