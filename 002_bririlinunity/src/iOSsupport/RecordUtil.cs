/*
 * Offers a static old-save lookup that always returns null.
 */
using bririlin.unity.io;
using bririlin.unity.ui;

namespace bririlin.unity.iOSsupport {
public class RecordUtil
{
	public static byte[] GetOldSave(string path) {
		return null;
	}
}
}
