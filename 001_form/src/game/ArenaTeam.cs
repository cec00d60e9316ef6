/*
 * Plain data for one arena opponent team, together with its display codes and the score cap that
 * ArenaLog also uses.
 */
using bririlin.unity.util;

using data;
using main;

namespace game
{
	public class ArenaTeam
	{
		public int friendId_;
		public string teamName_;
		
		public int teamRank_;
		public int score_;
		public long defensed_;
		/// <summary>
		/// Three hours in milliseconds, which is 10800000.
		/// </summary>
		public const long DEFENSED_INTERVAL=3*60*60*1000;
		public const int SCORE_MAX=5000;

		public int chara_code;
		public int plane_code;
		
		public bool exist_;
		
		public Character[] pilots_;
		
		public ArenaTeam()
		{
			chara_code=Character.UPLOAD_CODE;
			plane_code=3;
			exist_=true;
		}
	}
}
