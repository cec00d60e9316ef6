using bririlin.unity.util;

namespace system.billing.ui
{
	/// <summary>
	/// Something to give to (type 0) or take back from (type 1) the player: a billing item's
	/// provision, or a gift from the server. A gift is "type:value" (e.g. "medal:100"), optionally
	/// followed by "|chara id|talk text" said when it is given; a gift that starts with '#' is a
	/// compensation script (the rest), run as it is.
	/// </summary>
	public class ApplyTask
	{
		public const int TYPE_APPLY = 0;
		public const int TYPE_CANCEL = 1;

		public int type_;
		// shown on a notice before it is given
		public bool notice_;
		public SecureString provisionType_ = new SecureString("");
		public SecureInt provisionValueI_;
		public BillingItem item_;
		public SecureString gift_;
		public SecureString talkText_;
		public int talkCharaId_;

		/// <summary>
		/// The provision (or the taking back) of a billing item.
		/// </summary>
		public ApplyTask(BillingItem item, int type)
		{
			item_ = item;
			type_ = type;
			notice_ = item.IsNotice();
			provisionType_ = new SecureString(item.GetProvisionType());
			provisionValueI_ = item.GetProvisionValue();
		}

		/// <summary>
		/// A gift as the server gives it.
		/// </summary>
		public ApplyTask(string gift)
		{
			type_ = TYPE_APPLY;
			gift_ = new SecureString(gift ?? "");
			if (IsGiftScript())
			{
				return;
			}
			string[] parts = gift_.Get().Split('|');
			string[] v = parts[0].Split(':');
			int value;
			if (v.Length == 2 && int.TryParse(v[1], out value))
			{
				provisionType_ = new SecureString(v[0]);
				provisionValueI_ = value;
			}
			int chara;
			if (parts.Length >= 3 && int.TryParse(parts[1], out chara))
			{
				talkCharaId_ = chara;
				talkText_ = new SecureString(parts[2]);
			}
		}

		public bool IsGift()
		{
			return gift_ != null;
		}

		public bool IsGiftScript()
		{
			return gift_ != null && gift_.Length() > 1 && gift_.Get()[0] == '#';
		}

		/// <summary>
		/// Whether the task gives something: a script, or a type with a value above 0.
		/// </summary>
		public bool Enable()
		{
			return IsGiftScript() || (provisionType_.Length() > 0 && provisionValueI_.Get() > 0);
		}
	}
}
