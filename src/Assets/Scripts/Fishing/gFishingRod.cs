/*
 * Holds fixed lookup tables of fishing rod offsets: a default five-entry Vector2 table, one
 * five-entry table per boat kind, and a five-entry integer depth table. Nothing here computes
 * anything, so callers pick a table and index it.
 */
using UnityEngine;

namespace Game.Const
{
	public static class gFishingRod
	{
		/// <summary>
		/// readonly fixes only the array reference; its elements can still be overwritten at
		/// runtime, and every reader would then see the change.
		/// </summary>
		public static readonly Vector2[] FishingRodPosition = new Vector2 [5] {
			new Vector2(28,45),
			new Vector2(16,35),
			new Vector2(2,21),
			new Vector2(9,13),
			new Vector2(29,10)
		};
		
		public static readonly Vector2[] Canoe_FishingRodPosition = new Vector2 [5] {
			new Vector2(-28,45),
			new Vector2(-11,44),
			new Vector2(-25,26),
			new Vector2(-12,8),
			new Vector2(27,4)
		};
		
		public static readonly Vector2[] SailBoat_FishingRodPosition = new Vector2 [5] {
			new Vector2(-28,45),
			new Vector2(-21,49),
			new Vector2(-41,19),
			new Vector2(-26,-1),
			new Vector2(28,-6)
		};

		public static readonly Vector2[] SteamBoat_FishingRodPosition = new Vector2 [5] {
			new Vector2(-22,78),
			new Vector2(-35,62),
			new Vector2(-61,35),
			new Vector2(-36,5),
			new Vector2(25,-8)
		};

		public static readonly Vector2[] Raft_FishingRodPosition = new Vector2 [5] {
			new Vector2(-30,45),
			new Vector2(-4,42),
			new Vector2(-23,24),
			new Vector2(-4,4),
			new Vector2(27,3)
		};

		public static readonly Vector2[] Yacht_FishingRodPosition = new Vector2 [5] {
			new Vector2(-28,62),
			new Vector2(-35,52),
			new Vector2(-61,25),
			new Vector2(-44,-8),
			new Vector2(24,-27)
		};

		/// <summary>
		/// Has the same length as each position table, so any index from 0 to 4 that is valid for
		/// them is valid here too.
		/// </summary>
		public static readonly int[] FishingRodDepth = new int [5]{0,1,1,1,12};
	}
}
