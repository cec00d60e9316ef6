/*
 * Declares a class with only an empty no-argument constructor.
 */
namespace bririlin.unity.iOSsupport {
public class DeviceUtil
{
	public DeviceUtil ()
	{
	}
}
}
