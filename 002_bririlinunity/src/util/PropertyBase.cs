/*
 * Base class for properties, with five numeric type codes that each map to a three-letter tag, and
 * abstract conversions to bytes and to Property.
 */
namespace bririlin.unity.util {
	/// <summary>
	/// プロパティの基本クラス。
	/// </summary>
	public abstract class PropertyBase
	{
		public const  int TYPE_PRO = 0;

		public const int TYPE_INT =1;

		public const int TYPE_LNG = 2;

		public const int TYPE_STR = 3;

		public const int TYPE_BIN = 4;

		private const int TYPE_END = 5;

		public byte[][] bins;

		/// <summary>
		/// Returns the number of type codes, 5, so codes 0 through GetTypeNum() - 1 all have tags;
		/// GetTypeTag returns null for any other code.
		/// </summary>
		public int GetTypeNum()
		{
			return TYPE_END;
		}

		public string GetTypeTag(int type)
		{
			if (type == TYPE_PRO)
				return "pro";
			if (type == TYPE_INT)
				return "int";
			if (type == TYPE_LNG)
				return "lng";
			if (type == TYPE_STR)
				return "str";
			if (type == TYPE_BIN)
				return "bin";
			return null;
		}

		public abstract byte[] ToByteArray();

		public abstract Property ToProperty();
	};

}
