/*
 * Defines the store item-type strings "inapp" and "subs" as constants on an otherwise empty class.
 */
using System;
using java.io;
using java.util;
using bririlin.unity.io;

namespace system.billing.util
{
	/// <summary>
	/// Helper外部型マッピング(Androidネイティブ)
	/// </summary>
	public class IabHelper
	{

		public const String ITEM_TYPE_INAPP = "inapp";

		public const String ITEM_TYPE_SUBS = "subs";

		public IabHelper()
		{
		}
		
	}
}
