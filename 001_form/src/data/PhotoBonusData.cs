/*
 * Holds one photo bonus row, made of a point ratio, a reward item and count, and a script, loaded
 * from tab-separated columns. Only its state_ is saved. NewGame makes it found from the start when
 * FLAG_INIT_FIND is set.
 */
using java.lang;
using java.io;

using data;

using main;

using bririlin.unity.util;

namespace data
{
	public class PhotoBonusData : BaseData
	{
		public int pointRatio_;
		public int item_;
		public int itemNum_;
		public int[][] script_;

		public const int FLAG_INIT_FIND = 1;

		public const int STATE_UNFOUND = 0;
		public const int STATE_FOUND = 1;
		public const int STATE_COMPLETE = 2;

		public int state_;

		public int points_;

		public static AppData apdat_;

		public PhotoBonusData()
		{
		}

		public PhotoBonusData(string src)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			Load(src);
		}

		/// <summary>
		/// Columns are read in fixed order through the running index i, and the flag bits come
		/// last.
		/// </summary>
		public void Load(string src)
		{
			int i = 0;

			string[] strs = StringUtil.Split(src, "\t");

			id_ = JInteger.ParseInt(strs[i++]);
			pointRatio_ = JInteger.ParseInt(strs[i++]);
			item_ = JInteger.ParseInt(strs[i++]);
			itemNum_ = JInteger.ParseInt(strs[i++]);
			script_ = EventData.ReadScript(strs[i++]);
			flag_ = JInteger.ParseInt(strs[i++]);
		}

		public void ChangeState(int state)
		{
			state_ = state;
		}

		public override void NewGame()
		{
			state_ = STATE_UNFOUND;
			ChangeState(Check(FLAG_INIT_FIND) ? STATE_FOUND : STATE_UNFOUND);
		}

		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
		}

		/// <summary>
		/// Writes only state_, as one byte, matching Deserialize. points_ is not saved here.
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, (sbyte)state_);
		}
	}
}
