/*
 * Parses an INI-like language settings text into a global flag set, a file version and a list of
 * per-language entries. It then answers per-locale queries by merging a matching entry with the
 * global flag and a built-in default table. Load must run first: it clears and rebuilds settings_
 * and flag_, which GetLanguageSettings then reads without changing. Sections are [config], [global
 * settings] and [language settings], and the last two may carry a ja, en or mu suffix so that only
 * the one matching Config.LANGUAGE is taken. Flag.Empty, not zero, marks a value as unspecified,
 * so an explicit empty flag set (0) stops inheritance while Empty lets later layers fill it in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using bririlin.common.cfg;

namespace bririlin.unity.util {

	/// <summary>
	/// 多言語化用の設定ファイルを読み込むクラス。(GalvoTo独自の機能)
	/// </summary>
	class LanguageConfig
	{
		/// <summary>
		/// 設定の読込の設定フラグ。
		/// </summary>
		internal Flag flag_ = Flag.Empty;

		/// <summary>
		/// 言語設定のリスト。
		/// </summary>
		internal List<Settings> settings_ = new List<Settings>();

		/// <summary>
		/// 設定ファイルのバージョン。
		/// </summary>
		internal int version_;

		/// <summary>
		/// 言語切り替え可否判定用のフラグ
		/// </summary>
		internal bool switchable_;

		/// <summary>
		/// 新規言語生成可否判定用のフラグ
		/// </summary>
		internal bool creatable_;

		/// <summary>
		/// 各言語個別の有効化設定しているかどうか
		/// </summary>
		internal bool enable_;

		/// <summary>
		/// 指定された設定データを読み込む。
		/// </summary>
		/// <param name="src">設定データのバイナリデータ。</param>
		internal void Load(byte[] src)
		{
			// A null buffer leaves every field as it was, including the result of any earlier
			// load.
			if (src == null) {
				return;
			}

			// 解析用変数
			settings_.Clear();
			// Reset to Empty so a file without a global flag key leaves the global flag
			// unspecified instead of keeping the previous load's value.
			flag_ = Flag.Empty;
			var isGlobal = false;//共通設定取得済み判定
			var isLang = false;//言語個別設定取得済み判定
			// The section language to accept: Config.LANGUAGE 1 gives en, 0 gives ja, and any
			// other value gives mu.
			var lang = "mu";//無指定時のデフォルト言語
			if (Config.LANGUAGE == 1) {
				lang = "en";
			} else if (Config.LANGUAGE == 0) {
				lang = "ja";
			}

			// 解析。テキスト行ごとに適当にしらべる
			var lines = StringUtil.GetString(src).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			// Current section: -1 skips lines, 0 is [config], 1 is an accepted global section and
			// 2 is an accepted language section.
			var config = -1;//現在解析処理中のカテゴリ
			Settings cur = null;
			for (var i = 0; i < lines.Length; i++) {
				// Trimming also drops the carriage return left when CRLF text is split on newline
				// only; lines starting with a semicolon are comments.
				var line = lines[i].Trim();
				if (line.Length==0 || line.StartsWith(";")) {
					continue;
				}

				// Built up front so every parse error reports the one-based index among the
				// non-empty split lines, and that line's text with tabs turned into spaces.
				var msg = "Failed to load language setting.\r\n" + (i + 1) + ":" + line.Replace("\t", " ");

				//カテゴリ情報の更新
				if (Regex.IsMatch(line, @"\[\s*config\s*\]", RegexOptions.IgnoreCase)) {
					config = 0;
					continue;
				}
				{
					// The optional .? allows one separator before the language, e.g. [Global
					// Settings:en]. An unsuffixed section is taken only if no global section was
					// accepted earlier, and a suffixed one only when it equals lang. With lang en,
					// [global settings ja] sets the section to -1, so its keys are skipped.
					var m = Regex.Match(line, @"\[\s*global\s*settings\s*.?(ja|en|mu)?\s*\]", RegexOptions.IgnoreCase);
					if (m.Success) {
						config = -1;
						var l = m.Groups[1].Value.ToLower().Trim();
						if ((l.Length == 0 && !isGlobal) ||
							l == lang) {
							config = 1;
							isGlobal = true;
						}//else 言語選択で全体設定を取得しない場合もある
						continue;
					}
				}
				{
					// Uses the same selection rule as the global section, tracked separately
					// through isLang.
					var m = Regex.Match(line, @"\[\s*language\s*settings\s*.?(ja|en|mu)?\s*\]", RegexOptions.IgnoreCase);
					if (m.Success) {
						config = -1;
						var l = m.Groups[1].Value.ToLower().Trim();
						if ((l.Length == 0 && !isLang) ||
							l == lang) {
							config = 2;
							isLang = true;
						}//else 言語選択で言語情報を取得しない場合もある
						continue;
					}
				}
				// Lines inside skipped or unknown sections are ignored without checking their
				// syntax.
				if (config == -1) {// 未知のカテゴリに属する設定
					continue;
				}

				//設定情報の更新
				var m2 = Regex.Match(line, @"([a-zA-Z0-9]+)\s*=\s*(.*)");
				// In an accepted section, any line that is not key=value aborts the whole load;
				// unknown keys are accepted and ignored.
				if (!m2.Success) {
					throw new Exception(msg);
				}
				var s = true;
				var key = m2.Groups[1].Value.ToLower().Trim();
				var value = m2.Groups[2].Value.Trim();

				if (config == 0) {
					//共通設定の取得
					if (key == "version") {
						s = TryReadInt(value, out version_);
					}

				} else if (config == 1) {
					//グローバル指定の設定の取得
					if (key == "flag") {
						s = TryReadFlag(value, out flag_);
					}

				} else if (config == 2) {
					//言語設定の取得
					if (key == "code") {
						// A ! anywhere in the code marks the language disabled and is stripped, so
						// fr! stores code fr with Flag.Disable.
						var disable = value.Contains('!');
						value = value.Replace("!", "");

						// Each code key starts a new entry; the priority and flag keys that follow
						// apply to the most recent one.
						cur = new Settings(value);
						settings_.Add(cur);
						if (disable) {
							cur.flag_ = Flag.Disable;
						}
					}
					if (key == "priority") {
						// Priority is scaled by 100 to leave room for the order tie-break added
						// after parsing, e.g. priority=2 on the second of three entries ends as
						// 200 + 2 = 202.
						s = TryReadInt(value, out cur.priority_);
						cur.priority_ *= 100;
					}
					if (key == "flag") {
						var f = default(Flag);
						s = TryReadFlag(value, out f);
						// A flag set by ! is combined with later flag keys, so fr! followed by
						// flag=switch gives Disable|Switch (5).
						if (cur.flag_ == Flag.Empty) {
							cur.flag_ = f;
						} else {
							cur.flag_ |= f;
						}
					}
				}

				// A bad number or an unknown flag word also aborts the load with the line message.
				if (!s) {
					throw new Exception(msg);
				}
			}

			for (int i = 0; i < settings_.Count; i++) {
				Settings s = settings_[i];
				// Earlier entries get a larger tie-break. With three entries, the bonuses are +3,
				// +2 and +1. An unset priority (-1) is kept so defaults can apply.
				if (s.priority_ != -1) {
					s.priority_ += (settings_.Count - i);
				}
			}

		}

		/// <summary>
		/// 数値に変換する。
		/// </summary>
		/// <param name="value">数値文字列。</param>
		private static bool TryReadInt(string value,out int v)
		{
			// Empty text yields -1, the unset marker, and counts as success; otherwise the result
			// of int.TryParse is returned.
			v = -1;
			value = value.ToLower().Trim();
			if (value.Length <= 0) {
				return true;
			}
			return int.TryParse(value, out v);
		}
		
		/// <summary>
		/// 設定用フラグ値に変換する。
		/// </summary>
		/// <param name="value">設定用フラグ値文字列。</param>
		private static bool TryReadFlag(string value,out Flag v)
		{
			// An empty value means unspecified and returns Empty. Otherwise the words separated by
			// | are OR-ed together, e.g. switch|create gives 3, and any unknown word fails the
			// parse.
			if (value.Length <= 0) {
				v = Flag.Empty;
				return true;
			}
			v = 0;
			foreach (string s in value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)) {	//区切り文字列で分割
				var ss = s.ToLower().Trim();
				if (ss == "switch") {
					v |= Flag.Switch;
				} else if (ss == "create") {
					v |= Flag.Create;
				} else if (ss == "disable") {
					v |= Flag.Disable;
				} else {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// 設定コードに対応する
		/// </summary>
		/// <param name="code">ロケールコード</param>
		internal Settings GetLanguageSettings(string code)
		{
			// The lookup tries the full lower-cased code first, then only the part before the
			// first hyphen, so en-US tries en-us and then en. If several entries match, the last
			// one wins, and the copy keeps the stored entry unchanged.
			code = code.ToLower().Trim();
			var codes = code.Split('-');
			var code2 = codes[0];
			Settings res = null;
			foreach (Settings s in settings_) {
				if (s.code_ == code) {
					res = new Settings(s);
				}
			}
			if (res == null) {
				foreach (Settings s in settings_) {
					if (s.code_ == code2) {
						res = new Settings(s);
					}
				}
			}
			// With no matching entry, a fresh Settings has priority -1 and flag Empty, so every
			// value comes from the layers below.
			if (res == null) {
				res = new Settings(code);
			}
			// Layering order is the entry's own flag, then the global flag from the file, then the
			// built-in default, then zero.
			if (res.flag_ == Flag.Empty) {
				res.flag_ = this.flag_;
			}
			Settings def = null;
			// Built-in defaults depend on Config.LANGUAGE and enable_. For example, LANGUAGE 1
			// with enable_ set gives ja-JP priority 100 with Disable, and en priority 200 with
			// Switch|Create.
			if (Config.LANGUAGE == 0) {//言語強制：日本語
				if (this.enable_) {//言語規定機能が有効：日
					if (code2 == "ja") {
						def = new Settings(code, 200, Flag.Empty);
					} else {
						def = new Settings(code, 0, Flag.Disable);
					}
				} else {
					if (code2 == "ja") {
						def = new Settings(code, 0, 0);
					} else {
						def = new Settings(code, 0, Flag.Disable);
					}
				}
			}

			if (Config.LANGUAGE == 1) {//言語強制：英語
				if (this.enable_) {//言語規定機能が有効：日,英
					if (code2 == "en") {
						def = new Settings(code, 200, Flag.Switch | Flag.Create);
					} else if (code2 == "ja") {
						def = new Settings(code, 100, Flag.Disable);
					} else {
						def = new Settings(code, 0, Flag.Switch | Flag.Create);
					}
				} else {
					if (code2 == "en") {
						def = new Settings(code, 0, 0);
					} else {
						def = new Settings(code, 0, Flag.Disable);
					}
				}
			}

			// With no forced language, the Language.English and Language.Japanese checks decide
			// whether en or ja gets 200; without enable_, every other language is disabled.
			if (Config.LANGUAGE == -1) {//言語強制：無し
				if (this.enable_) {//言語規定機能が有効：日,英
					if (code2 == "en") {
						def = new Settings(code, Language.English() ? 200 : 100, Flag.Switch | Flag.Create);
					} else if (code2 == "ja") {
						def = new Settings(code, Language.Japanese() ? 200 : 100, Flag.Switch | Flag.Create);
					} else {
						def = new Settings(code, 0, Flag.Switch | Flag.Create);
					}
				} else {
					if (code2 == "en" && Language.English()) {
						def = new Settings(code, 200, 0);
					} else if (code2 == "ja" && Language.Japanese()) {
						def = new Settings(code, 200, 0);
					} else {
						def = new Settings(code, 0, Flag.Disable);
					}
				}
			}

			// Defaults fill only values that are still unset, so a priority or flag from the file
			// always overrides them.
			if (def != null) {
				if (res.priority_ == -1) {
					res.priority_ = def.priority_;
				}
				if (res.flag_ == Flag.Empty) {
					res.flag_ = def.flag_;
				}
			}
			// Anything still unset becomes priority 0 with no flags, e.g. when Config.LANGUAGE is
			// outside -1..1 and no default applies.
			if (res.priority_ == -1) {
				res.priority_ = 0;
			}
			if (res.flag_ == Flag.Empty) {
				res.flag_ = 0;
			}
			return res;
		}

		/// <summary>
		/// 各言語個別の設定内容。
		/// </summary>
		internal class Settings
		{
			internal string code_;
			internal int priority_;
			internal Flag flag_;

			/// <summary>
			/// The code is stored lower-cased and trimmed; the default priority -1 and flag Empty
			/// mark values as unspecified for GetLanguageSettings.
			/// </summary>
			internal Settings(string code, int priority = -1, Flag flag = Flag.Empty)
			{
				code_ = code.ToLower().Trim();
				priority_ = priority;
				flag_ = flag;
			}

			internal Settings(Settings copy)
			{
				code_ = copy.code_;
				priority_ = copy.priority_;
				flag_ = copy.flag_;
			}

			internal bool Check(Flag flag)
			{
				// True when any bit of the given flag is set in this entry's flags.
				return (flag_ & flag) != 0;
			}
		}

		/// <summary>
		/// 設定用のフラグ。
		/// </summary>
		[Flags]
		internal enum Flag
		{
			/// <summary>
			/// 空。
			/// </summary>
			Empty = 255,

			/// <summary>
			/// 言語の切り替えを有効化します。
			/// </summary>
			Switch = 1,

			/// <summary>
			/// 言語の生成を有効化します。
			/// </summary>
			Create = 2,

			/// <summary>
			/// 言語の利用を無効化します。
			/// </summary>
			Disable = 4,
		}
	}

}
