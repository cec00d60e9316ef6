/*
 * Frame-based profiler that times nested named sections with stopwatches, averages them per frame
 * about once a second and draws the result as an overlay. BeginSample pushes a record onto a
 * shared stack and returns a Controller whose Dispose calls EndSample, so a using block pairs
 * them. FrameUpdate must run once per frame to fold elapsed ticks into the period totals,
 * SecondUpdate turns those totals into display rows, and Draw only renders the rows. In Normal
 * mode times include children, Unit mode pauses the parent while a child runs, and Flat mode also
 * pauses the parent but keeps every record at the top level.
 */
using java.lang;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using graph = bririlin.unity.ui.Graphics;
using app = bririlin.unity.ui.IApplication;

namespace bririlin.unity.util {
	/// <summary>
	/// プロファイラ。
	/// </summary>
	public class Profiler {
		/// <summary>
		/// 表示フラグ。
		/// </summary>
		private static bool visible_ = false;
		/// <summary>
		/// 有効フラグ。
		/// </summary>
		private static bool enabled_ = false;
		/// <summary>
		/// 表示モード。
		/// </summary>
		private static Modes mode_ = Modes.Normal;

		/// <summary>
		/// 表示フラグ。
		/// </summary>
		public static bool Visible {
			get{
				return visible_;
			}
			set {
				// Turning on the display or measurement, or changing the mode, discards all
				// records so figures from the old setting are not mixed in.
				visible_ = value;
				if(visible_) {
					Reset();
				}
			}
		}

		/// <summary>
		/// 有効フラグ。
		/// </summary>
		public static bool Enabled {
			get{
				return enabled_;
			}
			set {
				enabled_ = value;
				if(enabled_) {
					Reset();
				}
			}
		}

		/// <summary>
		/// 表示モード。
		/// </summary>
		public static Modes Mode {
			get{
				return mode_;
			}
			set {
				mode_ = value;
				Reset();
			}
		}

		/// <summary>
		/// リセットします。
		/// </summary>
		private static void Reset()
		{
			// Calls FrameUpdate, which also clears the open-sample stack while enabled, then drops
			// every record and display row.
			FrameUpdate();
			records_.Clear();
			Logs = new string[0][];
		}

		/// <summary>
		/// Cycles on each call: hidden goes to shown and measuring in Normal, measuring goes to
		/// stopped, stopped Normal goes to measuring Unit, stopped Unit goes to measuring Flat, and
		/// stopped Flat goes back to hidden in Normal.
		/// </summary>
		public static void ChangePattern()
		{
			if(Visible == false) {
				//不可視で設定開始
				Visible = true;
				Enabled = true;
				Mode = Modes.Normal;
			} else { 
				if(Enabled) {
					//計測中なら中断
					Enabled = false;
				} else {
					//操作中はモード切り替え?
					if(Mode == Modes.Normal) {
						Mode = Modes.Unit;
						Enabled = true;
					} else if(Mode == Modes.Unit) {
						Mode = Modes.Flat;
						Enabled = true;
					} else {
						Mode = Modes.Normal;
						Visible = false;
					}
				}
			}
		}

		/// <summary>
		/// フレーム更新処理です。
		/// </summary>
		internal static void FrameUpdate()
		{
			if (!Enabled) {
				return;
			}
			foreach (var v in records_.Values) {
				v.FrameUpdate();
			}
			// Open samples are forgotten at each frame boundary, and an EndSample that arrives
			// with an empty stack is ignored.
			stacks_.Clear();
		}

		/// <summary>
		/// 計測を開始します。
		/// </summary>
		/// <param name="name">処理の名前。</param>
		/// <returns>計測を終了する為に使用するコントローラ。</returns>
		public static Controller BeginSample(string name)
		{
			if (!Enabled) {
				// A disabled Controller makes the matching Dispose do nothing.
				return new Controller();
			}
			if (UnityEngine.Debug.isDebugBuild) {
				UnityEngine.Profiling.Profiler.BeginSample(name);
			}

			//スタックの積み上げ。
			int rank = 0;
			var records = records_;
			// Outside Flat mode, a section started inside another is stored under its parent's
			// children one rank deeper, so the same name under two parents gives two records.
			if (Mode != Modes.Flat) {
				if (stacks_.Count > 0) {
					var p = stacks_.Last();
					records = p.childs_;
					rank = p.rank_ + 1;
				}
			}
			Record record;
			records.TryGetValue(name, out record);
			if (record == null) {
				record = records[name] = new Record(name);
				record.rank_ = rank;
			}
			record.timer_.Start();
			record.call_++;

			//脱Tree型、C↓ ←記録
			if (Mode == Modes.Unit || Mode == Modes.Flat) {
				// In Unit and Flat modes the parent's stopwatch pauses while this child runs, so
				// each record shows only its own time.
				if (stacks_.Count > 0) {
					//子計測中親計測
					var p = stacks_.Last();
					p.timer_.Stop();
				}
			}
			stacks_.Add(record);
			return new Controller() {
				Enabled = true
			};
		}

		/// <summary>
		/// 計測を終了します。
		/// </summary>
		public static void EndSample()
		{
			if (!Enabled) {
				return;
			}
			if (stacks_.Count <= 0) {//ここに発生することはありえないが一応確認。
				return;
			}
			var record = stacks_.Last();
			record.timer_.Stop();
			stacks_.RemoveAt(stacks_.Count-1);
			if (UnityEngine.Debug.isDebugBuild) {
				UnityEngine.Profiling.Profiler.EndSample();
			}

			// The paused parent resumes once its child ends.
			if (Mode == Modes.Unit || Mode == Modes.Flat) {
				if (stacks_.Count > 0) {
					//子計測中親計測
					var p = stacks_.Last();
					p.timer_.Start();
				}
			}
		}

		/// <summary>
		/// 1秒余りが経過したタイミングで呼び出される処理。
		/// </summary>
		internal static void SecondUpdate()
		{
			if (!Enabled) {
				return;
			}
			var rs = new List<Record>();
			foreach (var v in records_.Values) {
				GetLog(v, rs);
			}
			var logs = new List<string[]>();
			for (int i = 0; i < rs.Count; i++) {
				var r = rs[i];
				// secondCount_ counts the frames since the last second update. For example,
				// 30,000,000 ticks over 60 frames at a 10 MHz frequency gives 500,000 ticks per
				// frame, which is 50 ms, and 120 calls give Count 2; the tick division is integer.
				r.secondTicks_ += r.timer_.ElapsedTicks;
				r.Time = 0;
				r.Count = 0;
				if (r.secondCount_ > 0) {
					r.Time = (double)(r.secondTicks_ / r.secondCount_) / Stopwatch.Frequency * 1000;
					r.Count = r.call_ / r.secondCount_;
				}
				r.secondTicks_ = 0;
				r.secondCount_ = 0;
				r.call_ = 0;
				var s = "";
				// Indentation uses one full-width space per nesting level; rank-0 rows have an
				// empty first column, which Draw uses to colour them.
				for (int j = 0; j < r.rank_; j++) {
					s += "　";
				}
				// Rows with no calls per frame and under 1 ms are hidden; Count is 0 when there
				// are fewer calls than frames, e.g. 30 calls over 60 frames.
				if (r.Count > 0 || r.Time >= 1) {
					logs.Add(new string[] {
						s,
						s + r.name_ + " (" + r.Count + ")",
						r.Time.ToString("000.00") + " ms "
					});
				}
			}
			Logs = logs.ToArray();
		}

		/// <summary>
		/// 記録を取得します。
		/// </summary>
		/// <param name="record">計測情報。</param>
		/// <param name="records">表示用の計測情報のリスト。</param>
		private static void GetLog(Record record, List<Record> records)
		{
			// A record not called during this period is skipped together with all its children;
			// the list is built parent first, depth first.
			if (record.call_ <= 0) {
				return;
			}
			records.Add(record);
			foreach (var v in record.childs_.Values) {
				GetLog(v, records);
			}
		}

		/// <summary>
		/// 計測用情報。
		/// </summary>
		private class Record {
			public string name_;
			public int call_ = 0;
			public int rank_ = 0;
			public long secondTicks_ = 0;
			public int secondCount_ = 0;
			public double Time { get; set; }
			public int Count { get; set; }
			public Stopwatch timer_ = new Stopwatch();
			public Dictionary<string, Record> childs_ = new Dictionary<string, Record>();

			/// <summary>
			/// インスタンスを初期化します。
			/// </summary>
			/// <param name="name">処理の名前。</param>
			public Record(string name)
			{
				name_ = name;
			}

			/// <summary>
			/// 描画前にフレーム更新を行います。
			/// 描画時のFPSを考慮して作ってありその為「描画する前に」コールしている。
			/// </summary>
			public void FrameUpdate()
			{
				// Adds this frame's ticks to the period total, counts the frame and restarts the
				// stopwatch from zero, then does the same for every child.
				if (secondCount_ >= 0) {
					secondTicks_ += timer_.ElapsedTicks;
				}
				secondCount_++;
				timer_.Reset();
				foreach (var v in childs_.Values) {
					v.FrameUpdate();
				}
			}
		}

		/// <summary>
		/// コントローラー用構造体。
		/// </summary>
		public struct Controller : IDisposable
		{
			public bool Enabled { get; internal set; }

			public void Dispose()
			{
				// Clearing Enabled makes a second Dispose on the same value do nothing.
				if (Enabled) {
					Profiler.EndSample();
					Enabled = false;
				}
			}
		}

		/// <summary>
		/// 表示モードを表す列挙。
		/// </summary>
		public enum Modes {
			/// <summary>
			/// 通常状態。
			/// </summary>
			Normal,
			/// <summary>
			/// 単体測定
			/// </summary>
			Unit,
			/// <summary>
			/// 単純に平坦な行表示相当。
			/// </summary>
			Flat
		}

		/// <summary>
		/// リソース。
		/// </summary>
		private static Dictionary<string, Record> records_ = new Dictionary<string, Record>();
		/// <summary>
		/// スタック用。
		/// </summary>
		private static List<Record> stacks_ = new List<Record>();
		/// <summary>
		/// 描画文字列。
		/// </summary>
		private static string[][] Logs { get; set;} = new string[0][];

		/// <summary>
		/// 描画処理。
		/// </summary>
		/// <param name="g">Graphics。</param>
		/// <param name="x">描画可能領域のX座標。</param>
		/// <param name="y">描画可能領域のY座標。</param>
		/// <param name="width">描画可能領域の横幅。</param>
		/// <param name="height">描画可能領域の縦幅。</param>
		internal static void Draw(bririlin.unity.ui.Graphics g, int x, int y, int width, int height)
		{
			var c = Enabled ? bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255) :
				bririlin.unity.ui.Graphics.GetColorOfRGB(230, 230, 230);
			// Measurement is switched off while drawing, so any sampling reached from here does
			// nothing; the saved value is restored at the end and decides the [stop] label.
			var enabled = enabled_;
			enabled_ = false;
			float r = bririlin.unity.ui.IApplication.GetCurrentApp().GetScaleRatio(false) / 100f;
			int fs = 9;
			int ls = 1;

			// The scale is the app ratio, reduced so that all rows plus the header fit. Height 200
			// with 9 rows gives 200 / (10 × 10) = 2, so a ratio of 3 drops to 2, giving font 18,
			// spacing 2 and line height 20.
			float f = (float)height / ((Logs.Length +1) * (fs + ls));
			if (f < r) {
				r = f;
			}
			int fontSize = (int)(fs * r);
			ls = (int)(ls * r);
			int lineHeight = fontSize + ls;

			g.SetColor(0, 0, 0, 128);
			g.FillRect(x, y, width, height);
			g.PushFont(fontSize);
			int s = 0;
			foreach(string[] row in Logs) {
				int ww = g.StringWidth(row[1]);
				if(ww > s) {
					s = ww;
				}
			}
			int sw = g.StringWidth("000.00 ms");
			int startStringPos = 10;
			int startNumberMargin = 20;
			// The name column is as wide as the widest name, but capped so the times column,
			// placed 20 px after it, still fits within the width.
			int startNumberPos = width - (startStringPos + startNumberMargin + sw);
			if (s > startNumberPos) {
				s = startNumberPos;
			}

			y++;

			int count = 0;
			g.SetColor(0xFF, 0x80, 0xFF);
			g.DrawString(Mode.ToString() + (enabled?"":" [stop]"), startStringPos, y);
			y += lineHeight;
			foreach (var info in Logs) {
				// Every other row gets a darker band.
				if (count % 2 == 0) {
					g.SetColor(0, 0, 0, 64);
					g.FillRect(x, y - ls / 2, width, fontSize + ls / 2 * 2);
				}
				g.SetColor(c);
				// Top-level rows are cyan in Normal, yellow in Unit and the plain colour in Flat.
				if(info[0].Length == 0) {
					if(Mode == Modes.Normal) {
						g.SetColor(0x00, 0xFF, 0xFF);
					} else if(Mode == Modes.Unit) {
						g.SetColor(0xFF, 0xFF, 0x00);
					}
				}
				g.DrawString(info[1], startStringPos, y);
				g.DrawString(info[2], startStringPos + s + startNumberMargin, y);
				y += lineHeight;
				count++;
			}
			g.PopFont();
			enabled_ = enabled;
		}

	}

}
