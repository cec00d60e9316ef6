// Stand-in for the analytics plug-in behind the framework (page views sent to an analytics
// service). There is no analytics service here: the page views are only kept, the last first out.
using System.Collections.Generic;

namespace bririlin.unity.analytics
{
	public static class AnalyticsTracker
	{
		/// <summary>The page views tracked so far, as "id:path".</summary>
		public static readonly List<string> Tracked = new List<string>();

		public static void TrackPageView(bool packageName, string id, string[] paths)
		{
			Tracked.Add(id + ":" + string.Join("/", paths));
		}
	}
}
