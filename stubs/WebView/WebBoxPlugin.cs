// Stand-in for the native web view plug-ins (WebBoxPlugin and its older version WebBoxPluginOld):
// a device this machine does not have. The view keeps its URL, rectangle, visibility and
// script setting, and shows nothing.
namespace bririlin.unity.ui
{
	/// <summary>State of one native web view.</summary>
	internal class WebViewState
	{
		internal bool created_;
		internal bool visible_;
		internal bool javaScript_;
		internal string url_;
		internal int[] rect_ = new int[4];

		internal bool Create()
		{
			created_ = true;
			visible_ = false;
			url_ = null;
			return true;
		}

		internal void Dispose()
		{
			created_ = false;
			visible_ = false;
			url_ = null;
		}

		internal void LoadUrl(string url)
		{
			if (created_)
			{
				url_ = url;
			}
		}

		/// <summary>An authentication page opens in a view of its own, shown at once.</summary>
		internal void OpenAuthWebView(string url)
		{
			Create();
			url_ = url;
			visible_ = true;
		}

		internal void SetViewRect(int x, int y, int width, int height)
		{
			rect_ = new int[] { x, y, width, height };
		}

		internal void SetVisible(bool visible)
		{
			visible_ = created_ && visible;
		}

		internal bool Visible()
		{
			return visible_;
		}
	}

	public static class WebBoxPlugin
	{
		private static readonly WebViewState view_ = new WebViewState();

		public static bool Create() { return view_.Create(); }
		public static void Dispose() { view_.Dispose(); }
		public static void LoadUrl(string url) { view_.LoadUrl(url); }
		public static void OpenAuthWebView(string url) { view_.OpenAuthWebView(url); }
		public static void SetJavaScriptEnabled(bool enabled) { view_.javaScript_ = enabled; }
		public static void SetViewRect(int x, int y, int width, int height) { view_.SetViewRect(x, y, width, height); }
		public static void SetVisible(bool visible) { view_.SetVisible(visible); }
		public static bool Visible() { return view_.Visible(); }
	}

	public static class WebBoxPluginOld
	{
		private static readonly WebViewState view_ = new WebViewState();

		public static bool Create() { return view_.Create(); }
		public static void Dispose() { view_.Dispose(); }
		public static void LoadUrl(string url) { view_.LoadUrl(url); }
		public static void OpenAuthWebView(string url) { view_.OpenAuthWebView(url); }
		public static void SetJavaScriptEnabled(bool enabled) { view_.javaScript_ = enabled; }
		public static void SetViewRect(int x, int y, int width, int height) { view_.SetViewRect(x, y, width, height); }
		public static void SetVisible(bool visible) { view_.SetVisible(visible); }
		public static bool Visible() { return view_.Visible(); }
	}
}
