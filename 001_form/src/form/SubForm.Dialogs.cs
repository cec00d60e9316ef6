/*
 * Builds and configures SubForm instances for the game's pop-up windows: plain and medal dialogs,
 * stamina and money shortfall prompts, install prompts, waits, character talk windows, event lists
 * and paged news. Static factories create a form, set type_ to pick the window kind, and fill the
 * shared fields (text_, selectButtons_, value1_, object_, textLay_) that this kind reads. Talk,
 * event and news text is first passed through AppData.Replace with the caller's argument, then
 * split on tabs into pages or entries. Talk and news windows also get a TextLayout that is sized
 * and coloured here.
 */
using System;
using System.Collections.Generic;
using java.io;
using java.lang;
using java.util;
using game;
using data;
using main;
using bririlin.unity.ui;
using bririlin.unity.util;
using UnityEngine;

namespace form {

		public partial class SubForm : MyFormBase, JRunnable {
				public override string ToString() {
						return "SubForm:" + type_;
				}

				public int cactNo_ = -1;

				private bool enableInventory_ = true;

				private int SHOW_MEDALSHOP_H = 7;

				private int NEWS_LINES = 6;

				public int dialogId_ = -1;

				private int arenaRequestFriendId_ = -1;

				private Dictionary<int, DataPack> lotSampleList_ = new Dictionary<int, DataPack>();

				private int[][] drawAirplaneView_result = new int[10][];
				private int[][] drawAirplaneView_buffer = (int[][])JTool.MakeArray<int[][]>(new int[]{10, 2});
			

				private bool drawAirplaneViewRenderPlane_ = true;

				private int menuHeight_ = MENUHEIGHT_L;

				/// <summary>
				/// The constructor without a type leaves type_ unset, so each factory that uses it
				/// assigns type_ itself.
				/// </summary>
				public SubForm() : base(6) {
						this.untilActiveHide_ = true;
				}

				public SubForm(int type) : base(6) {
						this.type_ = type;
						this.select_ = 0;
						this.untilActiveHide_ = true;
				}

				public SubForm(int type, int x, int y) : base(6) {
						this.type_ = type;
						this.x_ = x;
						this.y_ = y;
						this.select_ = 0;
						this.untilActiveHide_ = true;
				}

				/// <summary>
				/// Resets position and selection and turns a tab-separated button string into
				/// selectButtons_. An empty string falls back to one localized default button.
				/// </summary>
				public void InitDialog(string text, string buttons) {
						this.x_ = 0;
						this.y_ = 0;
						this.select_ = 0;
						this.text_ = text;
						if (StringEx.Length (buttons) == 0) {
								buttons = LT("了解");
						}
						this.selectButtons_ = StringUtil.Split (buttons, "\t");
				}

				/// <summary>
				/// Without an explicit type the dialog gets type 1.
				/// </summary>
				public static SubForm MakeDialog(string text, string buttons) {
						return SubForm.MakeDialog (1, text, buttons);
				}

				public static SubForm MakeDialog(int type, string text, string buttons) {
						SubForm subForm = new SubForm ();
						subForm.type_ = type;
						subForm.InitDialog (text, buttons);
						return subForm;
				}

				public static SubForm MakeDialog(string text) {
						SubForm subForm = SubForm.MakeDialog (text, string.Empty);
						return subForm;
				}

				/// <summary>
				/// defaultSelect becomes the initially selected button index and is not
				/// range-checked against the button count.
				/// </summary>
				public static SubForm MakeDialog(string text, string buttons, int defaultSelect) {
						SubForm subForm = SubForm.MakeDialog (text, buttons);
						subForm.select_ = defaultSelect;
						return subForm;
				}

				/// <summary>
				/// value1_ carries the medal amount for the medal dialog, and dialogId_ lets the
				/// caller tell which dialog answered.
				/// </summary>
				public static SubForm MakeMedalDialogYesNo(string text, int medal, int dialogId = -1) {
						return new SubForm(TYPE_DIALOG_MEDAL) {
								dialogId_ = dialogId,
								value1_ = medal,
								text_ = text,
								selectButtons_ = new string[] { LT("はい"), LT("いいえ") }
						};
				}

				public static SubForm MakeMedalDialogInfo(string text, int medal, int dialogId = -1) {
						return new SubForm(TYPE_DIALOG_MEDAL) {
								dialogId_ = dialogId,
								value1_ = medal,
								text_ = text,
								selectButtons_ = new string[]{LT("了解")}
						};
				}

				/// <summary>
				/// The second button's label fills its placeholder with the medal cost of item 450
				/// in itemData_.
				/// </summary>
				public static SubForm MakeStaminaDialog() {
						var appdata = AppData.GetInstance();
						return new SubForm(TYPE_DIALOG_STAMINA) {
								text_ = LT("スタミナが足りません"),
								selectButtons_ = new string[] { LT("了解"), LT("<pic=medal><0>枚で回復", appdata.itemData_[450].GetMedalCost()) }
						};
				}

				public static SubForm MakeMoneyDialog(long money) {
						var appdata = AppData.GetInstance();
						// Rounds up to whole thousands, so money 2500 gives (2500+999)/1000 = 3
						// medals, 1000 gives 1 and 0 gives 0. The long result is then cast to int.
						var medal = (int)((money + 1000L - 1L)/1000L);
						return new SubForm(TYPE_DIALOG_MONEY) {
								text_ = LT("お金が足りません"),
								value1_ = medal,
								selectButtons_ = new string[] { LT("了解"), LT("", medal) }
						};
				}

				public static SubForm MakeInstallDialog(string appliName, string packageid) {
						var appdata = AppData.GetInstance();
						// object_ stores the package id so that whoever handles the confirmation
						// can use it.
						return new SubForm(TYPE_DIALOG_INSTALL) {
								text_ = LT("", appliName),
								object_ = packageid,
								selectButtons_ = new string[] { LT("はい"), LT("いいえ") }
						};
				}

				/// <summary>
				/// Creates a normal two-button dialog first, then replaces its type so it is
				/// treated as TYPE_NO_MYMENU.
				/// </summary>
				public static SubForm MakeNoMymenu(string text) {
						SubForm subForm = SubForm.MakeDialog (text, LT(SubForm.BUTTONSTR_HAI_IIE));
						subForm.type_ = TYPE_NO_MYMENU;
						return subForm;
				}

				public static SubForm MakeWait(int wait) {
						return new SubForm (TYPE_WAIT) {
								wait_ = wait
						};
				}

				public static SubForm MakeWait(int wait, int waitArg) {
						return new SubForm (TYPE_WAIT) {
								wait_ = wait,
								waitArg_ = waitArg
						};
				}

				public static SubForm MakeTalkForm(int msgId, string arg) {
						// msgId indexes AppData.talks_, and the entry is parsed by InitTalkWindow.
						return SubForm.MakeTalkForm (AppData.talks_ [msgId], arg);
				}

				public static SubForm MakeTalkForm(string text, string arg) {
						SubForm subForm = new SubForm ();
						subForm.InitTalkWindow (text, arg);
						subForm.x_ = 0;
						subForm.y_ = 0;
						subForm.select_ = 0;
						subForm.type_ = TYPE_TALK;
						return subForm;
				}

				/// <summary>
				/// Expects tab-separated fields: character index, fallback character index, talk
				/// type, next index, then one or more text pages. At least five fields are needed
				/// because textAry_[0] is read at the end.
				/// </summary>
				public void InitTalkWindow(string text, string arg) {
						AppData appData = AppData.GetInstance ();
						text = appData.Replace (text, arg);
						string[] fields = StringUtil.Split (text, "\t");
						int charaIndex = JInteger.ParseInt (fields [0]);
						// The character index falls back in order: field 1, then save slot
						// ints[6], then 0. For example, fields "-1\t-1" with a saved 3 gives 3.
						if (charaIndex == -1) {
								charaIndex = JInteger.ParseInt (fields [1]);
						}
						if (charaIndex == -1) {
								charaIndex = (int)appData.save_.ints [6];
						}
						if (charaIndex == -1) {
								charaIndex = 0;
						}
						this.talkArg_ = arg;
						this.humanCharaIndex_ = charaIndex;
						this.talkType_ = JInteger.ParseInt (fields [2]);
						this.nextIndex_ = JInteger.ParseInt (fields [3]);
						// With talk type 0 or 99, a character index of 10000 or more forces talk
						// type 2. The other talk factories apply the same rule.
						if (this.talkType_ == 99 || this.talkType_ == 0) {
								if (charaIndex >= 10000) {
										this.talkType_ = 2;
								}
						}
						// Pages are the fields from index 4 onward. textIdx_ starts at the first
						// page.
						this.textAry_ = new string[fields.Length - 4];
						JSystem.Arraycopy (fields, 4, this.textAry_, 0, fields.Length - 4);
						this.textIdx_ = 0;
						this.textLay_ = new TextLayout (true, false);
						this.textLay_.SetSize (174f, 60f);
						this.textLay_.SetSpeed (3000);
						this.textLay_.SetColor (Graphics.GetColorOfRGB (7, 7, 7));
						this.textLay_.SetLineSpace (4);
						this.textLay_.SetText (this.textAry_ [this.textIdx_]);
				}

				public static SubForm MakeTalkForm(int characterIndex, string text, string arg) {
						return SubForm.MakeTalkForm (characterIndex, 0, text, arg);
				}

				public static SubForm MakeTalkForm(int characterIndex, int talkType, string text, string arg) {
						AppData appData = AppData.GetInstance ();
						// Only the save-slot fallback applies here, so a saved value of -1 leaves
						// the index at -1. The overloads that take a string array also fall back
						// to 0.
						if (characterIndex == -1) {
								characterIndex = (int)appData.save_.ints [6];
						}
						text = appData.Replace (text, arg);
						SubForm subForm = new SubForm ();
						subForm.talkType_ = talkType;
						subForm.talkArg_ = arg;
						subForm.type_ = TYPE_TALK;
						subForm.x_ = 0;
						subForm.y_ = 0;
						subForm.select_ = 0;
						subForm.humanCharaIndex_ = characterIndex;
						// A talk built from raw text has no follow-up message, so nextIndex_ is
						// -1.
						subForm.nextIndex_ = -1;
						if (subForm.talkType_ == 99 || subForm.talkType_ == 0) {
								if (characterIndex >= 10000) {
										subForm.talkType_ = 2;
								}
						}
						// Every tab-separated segment becomes a page. The layout here is 172 wide,
						// while InitTalkWindow uses 174.
						subForm.textAry_ = StringUtil.Split (text, "\t");
						subForm.textIdx_ = 0;
						subForm.textLay_ = new TextLayout (true, false);
						subForm.textLay_.SetSize (172f, 60f);
						subForm.textLay_.SetSpeed (3000);
						subForm.textLay_.SetColor (Graphics.GetColorOfRGB (7, 7, 7));
						subForm.textLay_.SetLineSpace (4);
						subForm.textLay_.SetText (subForm.textAry_ [subForm.textIdx_]);
						return subForm;
				}

				public static SubForm MakeTalkForm(int charaIndex, string[] textList, string arg) {
						return SubForm.MakeTalkForm (charaIndex, 0, textList, arg);
				}

				public static SubForm MakeTalkForm(int charaIndex, int talkType, string[] textList, string arg) {
						AppData appData = AppData.GetInstance ();
						Vector vector = new Vector ();
						// Stops at the first empty entry, so later entries are dropped. The
						// replaced strings are written back into the caller's textList array.
						for (int i = 0; i < textList.Length; i++) {
								if (StringEx.Length (textList [i]) == 0) {
										break;
								}
								textList [i] = appData.Replace (textList [i], arg);
								vector.AddElement (textList [i]);
						}
						// Guarantees at least one page so textAry_[textIdx_] below is valid.
						if (vector.Size () == 0) {
								vector.AddElement (string.Empty);
						}
						if (charaIndex == -1) {
								charaIndex = (int)appData.save_.ints [6];
						}
						if (charaIndex == -1) {
								charaIndex = 0;
						}
						SubForm subForm = new SubForm ();
						subForm.talkType_ = talkType;
						subForm.talkArg_ = arg;
						subForm.type_ = TYPE_TALK;
						subForm.x_ = 0;
						subForm.y_ = 0;
						subForm.select_ = 0;
						subForm.humanCharaIndex_ = charaIndex;
						subForm.nextIndex_ = -1;
						if (subForm.talkType_ == 99 || subForm.talkType_ == 0) {
								if (charaIndex >= 10000) {
										subForm.talkType_ = 2;
								}
						}
						subForm.textAry_ = new string[vector.Size ()];
						for (int j = 0; j < vector.Size(); j++) {
								subForm.textAry_ [j] = (string)vector.ElementAt (j);
						}
						subForm.textIdx_ = 0;
						subForm.textLay_ = CreateTextLayout (172, 60, 3000, Graphics.GetColorOfRGB (7, 7, 7), 4, subForm.textAry_ [subForm.textIdx_]);
						// Disables the localized font for text built from a supplied list.
						subForm.textLay_.SetLocalizeFontEnable (false);
						return subForm;
				}

				public static SubForm MakeEvent(string eventText, string arg) {
						AppData appData = AppData.GetInstance ();
						eventText = appData.Replace (eventText, arg);
						string[] entries = StringUtil.Split (eventText, "\t");
						SubForm subForm = new SubForm ();
						subForm.eventIds_ = new int[entries.Length];
						subForm.eventTexts_ = new string[entries.Length];
						for (int i = 0; i < entries.Length; i++) {
								// Each entry has the form "id&text". The part before '&' is parsed
								// as the event id and the part after it becomes the label.
								string[] idAndText = StringUtil.Split (entries [i], "&", false, false, false);
								subForm.eventIds_ [i] = JInteger.ParseInt (idAndText [0]);
								subForm.eventTexts_ [i] = idAndText [1];
						}
						subForm.type_ = TYPE_EVENT;
						subForm.x_ = 0;
						subForm.y_ = 0;
						subForm.select_ = 0;
						// Four animation slots are allocated per event window, whatever the number
						// of entries.
						subForm.eventAnim_ = new int[4];
						return subForm;
				}

				public static SubForm MakeNews(int id, string arg) {
						AppData appData = AppData.GetInstance ();
						string text = appData.Replace (appData.newsTexts_ [id], arg);
						SubForm subForm = new SubForm ();
						subForm.type_ = TYPE_NEWS;
						subForm.x_ = 0;
						subForm.y_ = 0;
						subForm.select_ = 0;
						subForm.text_ = text;
						subForm.textLay_ = new TextLayout (false, false);
						// News type 1 gets one extra line: height 106+18 = 124 and seven lines per
						// page instead of six.
						int num = 0;
						if (appData.newsTypes_ [id] == 1) {
								num = 1;
						}
						subForm.textLay_.SetSize (146f, (float)(106 + num * 18));
						subForm.textLay_.SetColor (Graphics.GetColorOfRGB (37, 35, 54));
						subForm.textLay_.SetLineSpace (6);
						subForm.textLay_.SetText (text);
						subForm.textLay_.Flush ();
						subForm.NEWS_LINES += num;
						subForm.page_ = 0;
						// Converts the layout height to lines with (height+6)/18, then divides by
						// lines per page, rounding up. For example, height 120 gives 126/18 = 7
						// lines, and with 6 lines per page that is (7+5)/6 = 2 pages.
						subForm.pagesNum_ = ((subForm.textLay_.GetHeight () + 6) / 18 + (subForm.NEWS_LINES - 1)) / subForm.NEWS_LINES;
						// value1_ keeps the news type and object_ the title, for use when the
						// window is drawn.
						subForm.value1_ = appData.newsTypes_ [id];
						subForm.object_ = appData.newsTitles_ [id];
						return subForm;
				}
		}
}
