using bririlin.unity.util;

namespace system.coin.ui
{
	/// <summary>
	/// A lot of coins (medals) in the wallet: the billing item that brought them (-1: not bought),
	/// how many, and when.
	/// </summary>
	public class CoinSet
	{
		public SecureInt ItemId;
		public SecureInt Num;
		public long Time;

		public CoinSet(int itemId, int num, long time)
		{
			ItemId = itemId;
			Num = num;
			Time = time;
		}

		/// <summary>
		/// "itemId,num,time", as the wallet keeps it.
		/// </summary>
		public override string ToString()
		{
			return (int)ItemId + "," + (int)Num + "," + Time;
		}

		/// <summary>
		/// The set written by ToString, or null when text is not one.
		/// </summary>
		public static CoinSet Parse(string text)
		{
			string[] v = text.Split(',');
			int itemId, num;
			long time;
			if (v.Length != 3 || !int.TryParse(v[0], out itemId) || !int.TryParse(v[1], out num) || !long.TryParse(v[2], out time))
			{
				return null;
			}
			return new CoinSet(itemId, num, time);
		}
	}
}
