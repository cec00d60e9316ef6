/*
 * Wraps one Android interstitial ad object obtained from AdMobPlugin. Callers set a unit ID
 * (optionally tagged per language), load it, then call Show. Show blocks the calling thread while
 * it waits for loading, runs a four-second countdown, waits for the ad to close, and finally
 * disposes the object. Show raises static flags that DrawLoading reads to paint either a loading
 * box or a countdown box, so those flags are shared by every instance.
 */
using System;
using UnityEngine;
using bririlin.unity.native;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.common.cfg;
using java.lang;
using java.util;
using bririlin.unity.util;

namespace bririlin.unity.ad {
public class InterstitialAd: IDisposable
{
	/// <summary>
	/// Values match the integer returned by AdMobPlugin.GetInterstitialAdState. None (-1) is used
	/// locally when no object is held, and the others count up from 0.
	/// </summary>
	public enum State {
		None = -1,
		Load,
		Loaded,
		Show,
		Close,
	}
	
	private string adUnitId_;
	
	public void SetAdUnitId(string adUnitId) {
		// An ID containing '@' tags is split by language. For example, "@ja A @en B" gives A on a
		// Japanese device and B otherwise.
		if(adUnitId.Contains("@")) {
			if(bririlin.unity.util.Language.Japanese()) {
				adUnitId = System.Text.RegularExpressions.Regex.Match(adUnitId, @"@ja\s+([^\s@]+)").Groups[1].Value;
			}else{
				adUnitId = System.Text.RegularExpressions.Regex.Match(adUnitId, @"@en\s+([^\s@]+)").Groups[1].Value;
			}
		}
		adUnitId_ = adUnitId;
	}
	public bool Load() {
		if(adUnitId_ == null) {
			throw new System.ArgumentException("広告IDが未設定");
		}
		object_ = AdMobPlugin.LoadInterstitialAd(adUnitId_);
		return object_ != null;
	}
	
	private static bool showLoading_ = false;
	
	public static void DisableShowLoading() {
		showLoading_ = false;
	}
	
	public static void DrawLoading(bririlin.unity.ui.Graphics g) {
		// The countdown box takes priority, so the loading box is drawn only when no countdown is
		// running.
		if(showCountDown_) {
			long time = java.lang.JSystem.CurrentTimeMillis() - showCountBegin_;
			// Gives whole seconds left, and drops to 0 once the time passes. For example, 1500 ms
			// elapsed gives (4000-1500)/1000 = 2.
			int sec = (int)((COUNTDOWN_MILISECOND - time) / 1000);
			if(sec < 0) sec = 0;
			float scale = IApplication.GetCurrentApp().GetScaleRatio(false);
			float oldScale = g.GetScale();
			Vector<SurfaceBase> list = bririlin.unity.ui.Canvas.GetInstance().GetSurfaceManager().GetSurfaceList();
			
			g.Scale(scale);
			g.PushFont(9);
			// The empty catch still lets the font and scale be restored after drawing.
			try {
				string text = Language.LT("まもなく広告が表示されます", (long)sec);
				int width = g.StringWidth(text) + 10 + 10;
				int height = 17;
				// Screen pixels are multiplied by 100 and divided by scale to match the space set
				// by g.Scale(scale). The box sits at the bottom-right, or just above the bottom
				// edge of the first surface when one exists.
				float x = UnityEngine.Screen.width * 100f / scale - width + 10f;
				float y = UnityEngine.Screen.height * 100f / scale - height - 5f;
				if(list.Size() > 0) {
					SurfaceBase surface = list.ElementAt(0);
					y = (surface.GetY()+surface.GetHeight()) * 100f / scale - height - 5;
				}
				g.SetColor(0,0,0,128);
				g.FillRect(x, y, width, height);
				g.SetColor(255,255,255);
				g.DrawRect2(x, y, width, height);
				g.SetColor(255,255,255);
				g.DrawString(text, x+5, y+4);
			}catch {
			}
			g.PopFont();
			g.Scale(oldScale);
		}else
		if(showLoading_) {
			float scale = IApplication.GetCurrentApp().GetScaleRatio(false);
			float oldScale = g.GetScale();
			
			g.Scale(scale);
			g.PushFont(10);
			try {
				string text = Language.LT("広告読み込み中", "Loading");
				// Width is measured with three dots, so the box keeps one size while the dots
				// animate.
				int width = g.StringWidth(text + "...");
				int height = g.GetFont(null).GetHeight();
				float x = UnityEngine.Screen.width * 100f / scale / 2 - width / 2;
				float y = UnityEngine.Screen.height * 100f / scale / 2 - height / 2;
				// Shows 0 to 3 dots, stepping every 200 ms, so the cycle repeats every 800 ms.
				int n = (int)((java.lang.JSystem.CurrentTimeMillis() / 200L) % 4L);
				for(int i=0;i<n;i++) {
					text += ".";
				}
				g.SetColor(0,0,0,128);
				g.FillRect(x-12, y-2, width+24, height+4);
				g.SetColor(255,255,255);
				g.DrawRect2(x-13, y-3, width+26, height+6);
				g.SetColor(255,255,255);
				g.DrawString(text, x, y);
			}catch {
			}
			g.PopFont();
			g.Scale(oldScale);
		}
	}
	
	private UnityEngine.AndroidJavaObject object_ = null;
	
	private static bool showCountDown_ = false;
	private static long showCountBegin_ = 0;
	private const int COUNTDOWN_MILISECOND = 4000;
	
	public void Show() {
		// Polls every 10 ms while the plugin reports Load. It gives up after 20 seconds, or if the
		// clock goes backwards.
		if(GetState() == State.Load) { // ロード中
			showLoading_ = true;
			long time = java.lang.JSystem.CurrentTimeMillis();
			while(GetState() == State.Load) {
				java.lang.JThread.Sleep(10);
				long now = java.lang.JSystem.CurrentTimeMillis();
				long diff = now - time;
				if(diff < 0 || diff > 20000) {
					break;
				}
			}
			showLoading_ = false;
		}
		if(object_ != null) {
			// Runs the four-second countdown that DrawLoading displays. The loop also ends if the
			// clock goes backwards.
			showCountBegin_ = java.lang.JSystem.CurrentTimeMillis();
			showCountDown_ = true;
			long time;
			while(true) {
				time = java.lang.JSystem.CurrentTimeMillis() - showCountBegin_;
				if(time >= COUNTDOWN_MILISECOND || time < 0) break;
			}
			showCountDown_ = false;
		}
		if(object_ == null) return;
		AdMobPlugin.ShowInterstitialAd(object_);
		// Blocks until the plugin reports a state other than Show, then releases the object, so
		// GetState returns None afterwards.
		while(GetState() == State.Show) {
			java.lang.JThread.Sleep(10);
		}
		Dispose();
	}
	
	public State GetState() {
		if(object_ == null) return State.None;
		return (State)AdMobPlugin.GetInterstitialAdState(object_);
	}
	
	public void Dispose() {
		if(object_ != null) {
			object_.Dispose();
		}
		object_ = null;
	}
	
	/// <summary>
	/// An ad that is currently showing also counts as loaded.
	/// </summary>
	public bool IsLoaded() {
		if(GetState() == State.Loaded) return true;
		if(GetState() == State.Show) return true;
		return false;
	}
	
}
}
