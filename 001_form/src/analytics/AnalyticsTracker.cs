
/*
 * Joins the path segments with "/" into one string (for example {"menu","shop"} becomes
 * "menu/shop") and forwards it as a single-element array to the library tracker, using either the
 * fixed property ID or a given one; DispatchPageView does nothing.
 */
namespace analytics {
	
public class AnalyticsTracker {

    private const string PROPERTY_ID = "UA-00000000-0";

    public AnalyticsTracker() {
      
    }

    public static void TrackPageView(bool packageName, params string[] p) {
        TrackPageViewId(packageName, PROPERTY_ID, p);
    }

    public static void TrackPageViewId(bool packageName, string id, params string[] p) {
        string str = string.Empty;
        for(int i = 0;i < p.Length;++i) {
            if (i != 0) {
                str += "/";
            }
            str += p[i];
        }

        bririlin.unity.analytics.AnalyticsTracker.TrackPageView(packageName, id, new string[]{ str });
    }

    public static void DispatchPageView() {}
  }
}
