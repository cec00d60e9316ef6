/*
 * Runs data-driven script steps and condition rows against the saved game state held by AppData.
 * ExecuteScript takes one step whose first element is a step code and replaces argument references
 * with caller-supplied integers. It then changes state such as money, flags, stock, characters,
 * shop goods or durability, and usually queues forms with Push, returning the last form it built.
 * GetDelayId finds which data record owns a script array by reference, and GetScriptChara and the
 * special-talk step use that owner ID to choose a speaking character. CheckTermScript tests
 * condition rows against the same save values, reading flags in the same encoding the flag steps
 * write.
 */
using System;
using java.util;
using java.lang;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.form;
using form;
using game;
using game.@field;
using game.room;
using data;
using system;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Runs one step. scr holds the step code followed by its operands, args is tab-joined text
		/// used to fill placeholders, argi supplies values for argument references, and script is
		/// the full step list the step came from, used only to find its owner. popup is passed on
		/// to the Find and StartShopSale calls and controls the popup in step 19. Returns the last
		/// form created, or null for an empty step or a step that creates no form.
		/// </summary>
		public FormBase ExecuteScript(int[] scr, bool popup, string args, int[] argi, int[][] script)
		{
			if (scr == null || scr.Length == 0)
			{
				return (null);
			}
			
			FormBase newForm = null;
			// The code is read before substitution, and the loop below starts at index 1, so
			// element 0 is never treated as a reference.
			int scd = scr[0];

			// 参照番号
			int[] buff = new int[scr.Length];
			// Substitution works on a copy, so the caller's step array keeps its reference values
			// and can run again with other arguments.
			JSystem.Arraycopy(scr, 0, buff, 0, buff.Length);
			for (int i = 1; i < buff.Length; i++)
			{
				// 整数引数を参照する.
				if (buff[i] <= int.MinValue + 99)
				{
					// Values from int.MinValue up to int.MinValue + 99 are references to argi,
					// giving indices 0 to 99; for example, int.MinValue + 3 reads argi[3].
					int argiIndex = buff[i] - int.MinValue;
					// In debug builds, a missing argi or an out-of-range index shows an error
					// dialog before the read below.
					if (kairo.common.cfg.Config.DEBUG)
					{
						if (argi == null)
						{
							Dialog dialog = new Dialog(0, Language.LT("ｴﾗｰ", string.Empty));
							dialog.SetText(Language.LT("", scd));
							dialog.Show();
						}
						else if (argi.Length <= argiIndex)
						{
							Dialog dialog = new Dialog(0, Language.LT("ｴﾗｰ", string.Empty));
							dialog.SetText(Language.LT("スクリプトの実行に失敗しました。整数引数への参照番号が範囲外です。<0>/<1> (scrId=<2>)", argiIndex + "\t" + argi.Length + "\t" + scd));
							dialog.Show();
						}
					}
					buff[i] = argi[argiIndex];
				}
			}
			scr = buff;
			switch (scd)
			{
				case 0:
				{
					// [スクリプト]お金を増減する. スクリプトコード/増減金額/支払い理由
					int reason = 6;
					// The payment reason defaults to 6 when the step has no third element.
					if (2 < scr.Length)
					{
						reason = scr[2];
					}
					// The sign picks the call: -500 becomes SubMoney(500, reason), while 0 and
					// positive amounts go to AddMoney.
					if (scr[1] < 0)
					{
						SubMoney(-scr[1], reason);
					}
					else
					{
						AddMoney(scr[1], reason);
					}
					break;
				}
				
				case 1:
				{
					// [スクリプト]イベント実行
					newForm = ExecEvent(scr[1], args, argi);
					break;
				}
				
				case 2:
				{
					// [スクリプト]フォームを表示. スクリプトコード/メッセージID/[メッセージ引数]
					if (2 < scr.Length)
					{
						// Each element from index 2 onward is a string-table ID. Each text has its
						// placeholders filled from the incoming args, and the texts are joined
						// with tabs to form the new args; for example, {2, 40, 7, 9} yields text7
						// + "\t" + text9.
						string param = string.Empty;
						for (int i = 2; i < scr.Length; i++)
						{
							if (i != 2)
							{
								param += "\t";
							}
							string argText = EventData.stringTable_[scr[i]];
							param += StringUtil.Replace(argText, args);
						}
						args = param;
					}
					newForm = SubForm.MakeTalkForm(scr[1], args);
					Push(newForm);
					break;
				}
				
				case 3:
				{
					// [スクリプト]ダイアログを表示. スクリプトコード/メッセージID/[メッセージ引数]
					if (2 < scr.Length)
					{
						string param = string.Empty;
						for (int i = 2; i < scr.Length; i++)
						{
							if (i != 2)
							{
								param += "\t";
							}
							string argText = EventData.stringTable_[scr[i]];
							param += StringUtil.Replace(argText, args);
						}
						args = param;
					}
					// The talk entry is split on tabs and its first four fields are skipped, so it
					// needs at least four fields. Each remaining field becomes its own dialog, and
					// newForm ends as the last one. An entry with exactly four fields queues
					// nothing and leaves newForm null.
					string[] txts = StringUtil.Split(StringUtil.Replace(talks_[scr[1]], args), "\t");
					string[] dialogTexts = new string[txts.Length - 4];
					JSystem.Arraycopy(txts, 4, dialogTexts, 0, txts.Length - 4);
					for (int j = 0; j < dialogTexts.Length; j++)
					{
						newForm = SubForm.MakeDialog(dialogTexts[j]);
						Push(newForm);
					}
					break;
				}
				
				case 4:
				{
					// [スクリプト]ニュース表示. スクリプトコード/メッセージID/[メッセージ引数]
					backnumber_.AddElement(new object[]
					{
						new JInteger(scr[1]),
						args
					});
					// The back-number record is appended first in every case. When the news type
					// is 0, a header dialog is queued ahead of the news form.
					if (newsTypes_[scr[1]] == 0)
					{
						Push(SubForm.MakeDialog(Language.LT("", NEWS_NAME)));
					}
					newForm = SubForm.MakeNews(scr[1], args);
					Push(newForm);
					break;
				}
				
				case 5:
				{
					// [スクリプト]イベントの終了を表示. スクリプトコード/メッセージID/[メッセージ引数]
					if (2 < scr.Length)
					{
						string param = string.Empty;
						for (int i = 2; i < scr.Length; i++)
						{
							if (i != 2)
							{
								param += "\t";
							}
							string argText = EventData.stringTable_[scr[i]];
							param += StringUtil.Replace(argText, args);
						}
						args = param;
					}
					// Argument handling matches step 2, but the text comes from eventMsgs_ instead
					// of a talk ID.
					newForm = SubForm.MakeEvent(eventMsgs_[scr[1]], args);
					Push(newForm);
					break;
				}
				
				case 7:
				{
					// [スクリプト]制御を戻す. スクリプトコード/時間[/引数]
					newForm = SubForm.MakeWait(scr[1]);
					// waitArg_ is set only when the third element is exactly 1; any other value
					// leaves it untouched.
					if (2 < scr.Length && scr[2] == 1)
					{
						((SubForm)newForm).waitArg_ = 1;
					}
					Push(newForm);
					break;
				}

				case 8:
				case 9:
				{
					// [スクリプト]フラグをON/OFFする. スクリプトコード/フラグ番号[/拡張]
					long flag = scr[1];
					if (2 < scr.Length)
					{
						// scr[1] forms the low part of the flag and scr[2] is shifted left by 31.
						// For example, {8, 5, 1} gives 5 | 2^31 = 2147483653. CheckTermScript kind
						// 7 decodes the same layout.
						flag |= (long)scr[2] << 31;
					}
					if (scd == 8)
					{
						On(flag);
					}
					else if (scd == 9)
					{
						Off(flag);
					}
					break;
				}

				case 10:
				{
					// [スクリプト]アイテム入手. スクリプトコード/ID[/ポップアップ表示]
					ItemData item = itemData_[scr[1]];
					// The popup path needs scr[3] == 1, and scr[2] is not read. That path marks
					// the item new only while its state is 0. Otherwise Find(true) runs, because
					// scd is always 10 here.
					if (3 < scr.Length && scr[3] == 1)
					{
						AddPopupMessage(0, Language.LT("『<co=0,0,200><0></co>』を入手しました", item.name_));
						if (item.state_ == 0)
						{
							item.new_ = true;
						}
					}
					else
					{
						item.Find(scd == 10);
					}
					// One unit of stock is added on both paths. Category 8 items also queue a
					// TYPE_NEW_LUNCH form.
					item.AddStock(1);
					if (item.category_ == 8)
					{
						SubForm frm = new SubForm(SubForm.TYPE_NEW_LUNCH);
						frm.itemData_ = item;
						newForm = frm;
						Push(newForm);
					}
					break;
				}
				
				case 27:
				{
					// [スクリプト]ドロップセットを入手. スクリプトコード/ID[/個数]
					int num = 1;
					if (2 < scr.Length)
					{
						num = scr[2];
					}
					// When UnpackElements gives null, scr[1] is used directly as an item ID.
					DataPack items = UnpackElements(scr[1]);
					if (items == null)
					{
						items = new DataPack(new Item(itemData_[scr[1]]));
					}
					if (items.type_ == 10)
					{
						Item packItem = items.GetItem();
						packItem.AddStock(num);
						ItemData item = packItem.GetData();
						// Find runs only for a positive count on an unfound item, so a zero or
						// negative num only adjusts stock.
						if (num > 0 && item.state_ == 0)
						{
							item.Find(true);
						}
					}
					else if (items.type_ == 0)
					{
						Parts parts = items.GetParts();
						for (int i = 0; i < num; i++)
						{
							// a new parts for each one added
							parts = new Parts(parts.GetData());
							AddStockParts(parts);
						}
					}
					break;
				}
				
				case 11:
				{
					// [スクリプト]カレッジメンバーを入手. スクリプトコード/ID
					characters_[scr[1]].Find();
					break;
				}
				
				case 12:
				{
					// [スクリプト]クエストを報酬付クリア. スクリプトコード/ID
					Quest quest = GetQuest(scr[1]);
					if (quest != null)
					{
						quest.AcquirePrize();
					}
					break;
				}
				
				// [スクリプト]採用イベント. スクリプトコード/キャラ
				case 13:
				{
					// The character is found and employed, its sortie maximum is set to 12, and an
					// employ form showing it is queued.
					Character chara = characters_[scr[1]];
					chara.Find();
					Employ(chara);
					chara.mercenarySortieMax_ = 12;
					newForm = new SubForm(SubForm.TYPE_EMPLOY);
					((SubForm)newForm).chara_ = characters_[scr[1]];
					if (newForm != null)
					{
						Push(newForm);
					}
					// This runs only while the field form is on top. The character fills the first
					// empty battleTeam_ slot. The loop stops at that first empty slot even when no
					// default airplane can be made, and a full team is left unchanged.
					if (FormManager.GetInstance().GetForm(0) == frmField_)
					{
						for (int i = 0; i < battleTeam_.Length; i++)
						{
							if (battleTeam_[i] == null)
							{
								Airplane airplane = chara.MakeDefaultAirplane(false);
								if (airplane == null)
								{
									break;
								}
								AddAirplane(airplane);
								chara.plane_ = airplane;
								battleTeam_[i] = chara;
								Fighter fighter = new Fighter();
								fighter.Init(2, airplane, 1, chara, 0, 100, 100, false, 0);
								fighter.SetShapeParts();
								fighter.SetPosition(0f, 0f, 3000f);
								// Each equipped part in group 1 is refilled to its use maximum, so
								// the new fighter enters the field fully stocked.
								for (int j = 0; j < airplane.parts_[1].Length; j++)
								{
									if (airplane.parts_[1][j] != null)
									{
										airplane.parts_[1][j].useNum_ = airplane.parts_[1][j].GetUseMax();
									}
								}
								FieldUnit unit = new FieldUnit();
								unit.Init(0, fighter);
								// The same index i is used for the group's front slot and
								// statusBox_, which keeps the status display aligned with the team
								// slot.
								frmField_.myGroup_.SetFrontUnit(unit, i);
								unit.Ready();
								statusBox_[i].SetUnit(unit);
								break;
							}
						}
					}
					break;
				}

				case 14:
				{
					// [スクリプト]クエストを出現. スクリプトコード/ID
					questData_[scr[1]].Find();
					break;
				}

				case 15:
				case 22:
				{
					RoomObject repObject = null;
					// Room objects are looked up by the label in scr[1]. With a third element, the
					// first object whose character ID equals scr[2] is chosen; without one, the
					// first object is chosen.
					RoomObject[] objs = frmGame_.GetRoomObjects(scr[1], 0);
					if (2 < scr.Length)
					{
						int cid = scr[2];
						for (int i = 0; i < objs.Length && repObject == null; i++)
						{
							RoomObject ro = objs[i];
							if (ro.GetChara() != null && ro.GetChara().id_ == cid)
							{
								repObject = ro;
							}
						}
					}
					else if (objs.Length > 0)
					{
						repObject = objs[0];
					}
					// When no object matches, an emphasis is added, carrying the character when
					// one is given. Label 8 with a character also makes that character a guest. A
					// match is flagged with 4 for step 15 and removed from pubObjects_ for step
					// 22.
					if (repObject == null)
					{
						// [スクリプト]周辺オブジェクトを強調. スクリプトコード/ラベル[/キャラクターID]
						DataPack pack = null;
						if (2 < scr.Length)
						{
							pack = new DataPack(characters_[scr[2]]);
						}
						// 0=イベント後、即座に消す
						AddRoomObjectEmphasis(0, scr[1], pack);
						if (scr[1] == 8 && 2 < scr.Length)
						{
							SetGuestChara(scr[2], true);
						}
					}
					else if (scd == 15)
					{
						repObject.FlagOn(4);
					}
					else
					{
						pubObjects_.RemoveElement(repObject);
					}
					break;
				}

				case 16:
				{
					// [スクリプト]階級が上がる. スクリプトコード/[位階]
					int ranks = 1;
					// The number of ranks defaults to 1 when only the code is given.
					if (1 < scr.Length)
					{
						ranks = scr[1];
					}
					// Both values are read from save_.ints[24] before RankUp runs, so the form
					// shows before and after; for example, rank 5 with ranks = 2 shows 5 then 7.
					newForm = new SubForm(SubForm.TYPE_RANKUP);
					((SubForm)newForm).value1_ = (int)save_.ints[24];
					((SubForm)newForm).value2_ = (int)save_.ints[24] + ranks;
					Push(newForm);
					RankUp(ranks);
					break;
				}

				case 17:
				{
					// [スクリプト]スタミナ回復上限UP. スクリプトコード
					save_.ints[25] = (SecureInt)GetStaminaMax();
					save_.lngs[3] = (SecureLong)GetTimeMillis();
					if (scr.Length == 1 || scr[1] == 1)
					{
						ExecEvent(EVENT_STAMINA_HEAL);
					}
					break;
				}
				
				case 18:
				{
					// [スクリプト]地域出現. スクリプトコード/地域ID
					if (areaData_[scr[1]].state_ == 0)
					{
						// This runs only for an area in state 0, so repeating the step does
						// nothing and queues no form.
						areaData_[scr[1]].Find(popup);
						newForm = new SubForm(SubForm.TYPE_NEW_FIELD);
						((SubForm)newForm).area_ = areaData_[scr[1]];
						Push(newForm);
					}
					break;
				}
				
				case 19:
				{
					// [スクリプト]探検先出現. スクリプトコード/探検先ID
					if (stageData_[scr[1]].state_ == 0)
					{
						// The stage moves from state 0 to 1 only once, and the popup appears only
						// when popup is true.
						stageData_[scr[1]].ChangeState(1);
						if (popup)
						{
							AddPopupMessage(0, MyFormBase.LT("探検先『<co=60,100,200><0></co>』が追加", stageData_[scr[1]].name_));
						}
					}
					break;
				}

				case 20:
				{
					// [スクリプト]限定品ショップ追加. スクリプトコード/ID
					// *1000+0:アイテム、*1000+1:パーツ、*1000+2:機体
					int goodsType = scr[1] / 1000;
					int goodsId = scr[1] % 1000;
					int stockNum = 1;
					if (2 < scr.Length)
					{
						stockNum = scr[2];
					}
					if (goodsType == 0)
					{
						Item item = new Item(itemData_[goodsId]);
						item.SetRandomQuality(0);
						AddShopGoods(new DataPack(item), stockNum);
					}
					else if (goodsType == 1)
					{
						// The attribute is first randomized, then overwritten by scr[3] when it is
						// present. Quality is rolled afterwards in both cases.
						Parts parts = new Parts();
						parts.Init(partsData_[goodsId]);
						parts.SetRandomAttribute();
						if (3 < scr.Length)
						{
							parts.attribute_ = scr[3];
						}
						parts.SetRandomQuality();
						AddShopGoods(new DataPack(parts), stockNum);
					}
					else if (goodsType == 2)
					{
						AddShopGoods(new DataPack(airplaneData_[goodsId]), stockNum);
					}
					break;
				}
				
				case 21:
				{
					// [スクリプト]通常商品追加
					int goodsType = scr[1] / 1000;
					int goodsId = scr[1] % 1000;
					// Each branch acts only for goods still in state 0, so an already known item,
					// part or airplane is not added again.
					if (goodsType == 0 && itemData_[goodsId].state_ == 0)
					{
						itemData_[goodsId].Find(popup);
						itemData_[goodsId].StartShopSale(popup);
					}
					else if (goodsType == 1 && partsData_[goodsId].state_ == 0)
					{
						partsData_[goodsId].Find(popup);
						partsData_[goodsId].StartShopSale(popup);
					}
					else if (goodsType == 2 && airplaneData_[goodsId].state_ == 0)
					{
						airplaneData_[goodsId].Find(popup);
						airplaneData_[goodsId].StartShopSale(popup);
					}
					break;
				}

				case 23:
				{
					// [スクリプト]床研究. スクリプトコード/設計図ID[/個数][/拡張]
					FloorData floor = floorData_[scr[1]];
					int count = 1;
					if (2 < scr.Length)
					{
						count = scr[2];
					}
					// The floor is built at once when it passes Check(8) while still unfound, or
					// when scr[3] is 1. The hangar expands, one floor is built, and that floor is
					// deducted from count. Otherwise a notice form is prepared instead,
					// TYPE_NEW_FLOOR for an unfound floor and type 117 for a known one.
					if ((floor.Check(8) && floor.state_ == 0) || (3 < scr.Length && scr[3] == 1))
					{
						hangar_.ExpandFloor();
						hangar_.BuildFloor(scr[1], null, true, 0);
						count--;
					}
					else
					{
						SubForm frm;
						if (floor.state_ == 0)
						{
							frm = new SubForm(SubForm.TYPE_NEW_FLOOR);
						}
						else
						{
							frm = new SubForm(117);
						}
						frm.floorData_ = floor;
						newForm = frm;
					}
					if (floor.state_ == 0)
					{
						floor.Find(popup);
					}
					// Unique floors add the remaining count; for example, count 3 with an
					// immediate build adds 2 to haveNum_.
					if (floor.IsUnique())
					{
						floor.haveNum_ += count;
					}
					if (newForm != null)
					{
						Push(newForm);
					}
					break;
				}
				
				case 24:
				{
					// [スクリプト]ダイアログ表示. スクリプトコード/メッセージ/[ID]/[メッセージ引数]
					int dialogId = -1;
					if (2 < scr.Length)
					{
						dialogId = scr[2];
					}
					// A missing third element and an explicit -1 both fall back to dialog ID 8001.
					if (dialogId == -1)
					{
						dialogId = 8001;
					}
					// Message arguments start at index 3 here because index 2 holds the dialog ID.
					if (scr.Length > 3)
					{
						string param = string.Empty;
						for (int i = 3; i < scr.Length; i++)
						{
							if (i != 3)
							{
								param += "\t";
							}
							string argText = EventData.stringTable_[scr[i]];
							param += StringUtil.Replace(argText, args);
						}
						args = param;
					}
					string[] txts = StringUtil.Split(StringUtil.Replace(talks_[scr[1]], args), "\t");
					string[] dialogTexts = new string[txts.Length - 4];
					JSystem.Arraycopy(txts, 4, dialogTexts, 0, txts.Length - 4);
					// Only the first text after the four header fields is used, shown with yes and
					// no choices.
					SubForm dialog = SubForm.MakeDialog(dialogTexts[0], Language.LT("はい\tいいえ", string.Empty));
					dialog.dialogId_ = dialogId;
					// 対象フォームの末尾にダイアログを入れる.
					FormBase borrowForm = FormManager.GetInstance().GetForm(0);
					// When the top form is the battle, field or main form, the dialog is also
					// stored as its dialog_. It is pushed either way.
					if (borrowForm.GetId() == FormConst.FORMID_BATTLE || borrowForm.GetId() == FormConst.FORMID_FIELD || borrowForm.GetId() == FormConst.FORMID_MAIN)
					{
						((MyFormBase)borrowForm).dialog_ = dialog;
					}
					newForm = dialog;
					Push(newForm);
					break;
				}
				
				case 25:
				{
					// [スクリプト]TRPGフォームを戦闘敗北に差し替え
					FormBase form = FormManager.GetInstance().GetForm(0);
					if (form.GetId() == FormConst.FORMID_BATTLE)
					{
						((BattleForm)form).ChangeResult(2);
					}
					else if (form.GetId() == FormConst.FORMID_FIELD)
					{
						((FieldForm)form).ChangeResult(2);
					}
					break;
				}
				
				case 26:
				{
					// [スクリプト]施設研究. スクリプトコード/技術予定ID
					TechnologyData technology = technologyData_[scr[1]];
					// The level is raised before the form is built, so the form's technology_
					// already carries the new level. The guild update follows.
					technology.level_++;
					newForm = new SubForm(SubForm.TYPE_TECHNOLOGY_LVUP);
					((SubForm)newForm).technology_ = technology;
					Push(newForm);
					// ギルド情報更新.
					StartUpdateGuildRankOrTechnology();
					break;
				}

				case 28:
				{
					// [スクリプト]スタミナ全回復. スクリプトコード
					AddStamina(GetStaminaMax() - (int)save_.ints[25]);
					break;
				}
				
				case 29:
				{
					// [スクリプト]全カレッジメンバーのやる気回復. スクリプトコード
					for (int i = 0; i < characters_.Length; i++)
					{
						Character chara = characters_[i];
						if (chara != null)
						{
							chara.energy_ = chara.GetEnergyMax();
						}
					}
					break;
				}
				
				case 30:
				{
					// [スクリプト]ポイント増減. スクリプトコード/増減値
					AddPoint(scr[1]);
					break;
				}
				
				case 31:
				{
					// [スクリプト]メダル増減. スクリプトコード/増減数[/支出項目]
					int reason = 4;
					// The spending category defaults to 4 when the step has no third element.
					if (2 < scr.Length)
					{
						reason = scr[2];
					}
					AddMedal(scr[1], reason, new int[0]);
					break;
				}

				case 32:
				{
					ItemData item = itemData_[scr[1]];
					// The recipe event receives the item name as its text argument and the item ID
					// as its only integer argument.
					ExecEvent(EVENT_RECIPE_LUNCH, item.name_, new int[]
					{
						item.id_
					});
					break;
				}

				case 33:
				{
					// [スクリプト]カレッジ依頼を入手. スクリプトコード/ID
					TrainingData training = trainingData_[scr[1]];
					training.Find();
					newForm = new SubForm(SubForm.TYPE_NEW_TRAINING);
					((SubForm)newForm).training_ = training;
					Push(newForm);
					break;
				}
				
				case 34:
				case 38:
				case 43:
				case 47:
				{
					// [スクリプト]ドロップセット入手演出
					// スクリプトコード/ドロップセットID[/演出][/キャラクターID][/ランダムセットID..N]
					int elementsId = scr[1];
					// Step 47 picks its set at random from the elements after the code instead of
					// always using scr[1].
					if (scd == 47)
					{
						elementsId = scr[1 + Util.Random(scr.Length - 1)];
					}
					DataPack pack = UnpackElements(elementsId);
					// Pack types 2 and 5 take the airplane path: the data is marked acquired, the
					// airplane is registered and added, and an airplane form is queued. Every
					// other type goes to a gift-style form.
					if (pack.type_ == 2 || pack.type_ == 5)
					{
						// 機体 or 飛行訓練
						Airplane airplane = pack.GetPlane();
						airplane.GetData().SetAcquire();
						airplane.Regist();
						AddAirplane(airplane);
						newForm = new SubForm(SubForm.TYPE_GET_AIRPLANE);
						((SubForm)newForm).airplane_ = airplane;
						Push(newForm);
					}
					else
					{
						SubForm frm = null;
						if (scd == 34)
						{
							frm = new SubForm(SubForm.TYPE_GIFT);
						}
						else if (scd == 43)
						{
							frm = new SubForm(SubForm.TYPE_PHOTO_BONUS);
						}
						else if (scd == 38)
						{
							frm = new SubForm(SubForm.TYPE_WAIRO_GIFT);
						}
						else if (scd == 47)
						{
							frm = new SubForm(SubForm.TYPE_GIFT);
						}
						// data_ comes from a second UnpackElements call rather than reusing pack,
						// so the form holds its own instance.
						frm.data_ = UnpackElements(elementsId);
						// Step 47 always takes its character from the calling script. The other
						// steps apply scr[2] as an option and use scr[3] as the character when
						// present, otherwise the script's character.
						if (scd == 47)
						{
							frm.chara_ = GetScriptChara(scr, script);
						}
						else
						{
							if (2 < scr.Length)
							{
								frm.data_.SetOption(scr[2]);
							}
							if (3 < scr.Length)
							{
								frm.chara_ = characters_[scr[3]];
							}
							else
							{
								frm.chara_ = GetScriptChara(scr, script);
							}
						}
						newForm = frm;
						Push(newForm);
					}
					break;
				}
				
				case 35:
				{
					// [スクリプト]装飾を入手. スクリプトコード/ID[/拡張]
					DecorationData decoration = decorationData_[scr[1]];
					if (decoration.state_ == 0)
					{
						decoration.ChangeState(1);
					}
					// acquireOk_ is set on both paths; scr[2] == 0 only suppresses the acquisition
					// form.
					if (2 < scr.Length && scr[2] == 0)
					{
						decoration.acquireOk_ = true;
					}
					else
					{
						decoration.acquireOk_ = true;
						newForm = new SubForm(SubForm.TYPE_ACQUIRE_DECORATION);
						((SubForm)newForm).decoration_ = decoration;
						Push(newForm);
					}
					break;
				}
				
				case 36:
				{
					// [スクリプト]キャップを入手. スクリプトコード
					SubForm frm = new SubForm(SubForm.TYPE_RATING_UP);
					newForm = frm;
					Push(newForm);
					break;
				}
				
				case 37:
				{
					// [スクリプト]キャラクター登場. スクリプトコード/ID
					SetGuestChara(scr[1], true);
					// The guest is set in every case, but the guest form is queued only when
					// scr[2] is 1.
					if (2 < scr.Length && scr[2] == 1)
					{
						newForm = new SubForm(SubForm.TYPE_GUEST);
						((SubForm)newForm).chara_ = characters_[scr[1]];
						Push(newForm);
					}
					break;
				}
				
				case 39:
				{
					// [スクリプト]ラウンジお喋り表示. スクリプトコード/ID
					residentTalkData_[scr[1]].Find();
					break;
				}
				
				// The guide is skipped when the third element is 1 and the guide's second entry is
				// already nonzero; otherwise SetTouchGuide runs.
				case 44:
				{
					// スクリプトコード/ガイドID[/除外フラグ]
					if (2 < scr.Length && scr[2] == 1 && touchGuide_[scr[1]][1] != 0)
					{
						break;
					}
					SetTouchGuide(scr[1]);
					break;
				}
				
				case 45:
				{
					// [スクリプト]インストール誘導ダイアログ表示. スクリプトコード/テキストID/広告URL
					SubForm diag = SubForm.MakeInstallDialog(EventData.stringTable_[scr[1]], EventData.stringTable_[scr[2]]);
					// The form is queued only when MakeInstallDialog returns one.
					if (diag != null)
					{
						newForm = diag;
						Push(newForm);
					}
					break;
				}
				
				case 40:
				{
					// [スクリプト]特別会話表示. スクリプトコード/ID
					int scpId = GetDelayId(script);
					// The owner ID is split by decimal position; for example, 10005 gives msgId 5
					// and specialId 10000. Only owners in the character block supply talk text. A
					// character whose execTalkChara_ is -1 speaks as itself.
					int msgId = scpId % 1000;
					int specialId = scpId / 10000 * 10000;
					int firstArg = 1;
					string text = null;
					string[] allText = null;
					int charaId = -1;
					if (specialId == 10000)
					{
						charaId = characters_[msgId].execTalkChara_;
						allText = characters_[msgId].execTalkText_;
						if (charaId == -1)
						{
							charaId = msgId;
						}
					}
					// Message arguments start at index 1, because this step has no message ID
					// operand.
					if (scr.Length > firstArg)
					{
						string param = string.Empty;
						for (int i = firstArg; i < scr.Length; i++)
						{
							if (i != firstArg)
							{
								param += "\t";
							}
							string argText = EventData.stringTable_[scr[i]];
							param += StringUtil.Replace(argText, args);
						}
						args = param;
					}
					if (text != null)
					{
						newForm = SubForm.MakeTalkForm(text, args);
					}
					else if (allText != null)
					{
						newForm = SubForm.MakeTalkForm(charaId, allText, args);
					}
					else if (kairo.common.cfg.Config.PRINT)
					{
						Log.Info("特殊会話の実行に失敗:" + scpId + " が見つからない", null);
					}
					// When no talk text is found, nothing is queued and newForm stays null; the
					// failure is logged only when PRINT is on.
					if (newForm != null)
					{
						Push(newForm);
					}
					break;
				}

				case 41:
				{
					// [スクリプト]キャラ直会話. スクリプトコード/キャラクターID/メッセージID/[メッセージ引数]
					string text = StringUtil.Replace(EventData.stringTable_[scr[2]], args);
					// scr[1] is the speaking character and scr[2] a string-table ID whose
					// placeholders are filled from args. No further arguments are passed to the
					// form.
					newForm = SubForm.MakeTalkForm(scr[1], text, null);
					if (newForm != null)
					{
						Push(newForm);
					}
					break;
				}
				
				case 46:
				{
					// [スクリプト]レベル上限更新. スクリプトコード/レベル
					if ((int)save_.ints[157] < scr[1])
					{
						// The level cap only rises; a lower value leaves save_.ints[157]
						// unchanged.
						save_.ints[157] = (SecureInt)scr[1];
					}
					break;
				}
				
				case 42:
				{
					// [スクリプト]機体のメンテナンス進行.スクリプトコード
					if (scr[1] == 0)
					{
						// For scr[1] == 0, the first airplane data entry with rare_ equal to 1 is
						// used to initialize the airplane, which is then registered, added and
						// shown on a runway form.
						Airplane airplane = new Airplane();
						for (int i = 0; i < airplaneData_.Length; i++)
						{
							AirplaneData ad = airplaneData_[i];
							if (ad != null && ad.rare_ == 1)
							{
								airplane.Init(airplaneData_[i]);
								break;
							}
						}
						airplane.Regist();
						AddAirplane(airplane);
						newForm = new RunwayForm(0);
						((RunwayForm)newForm).airplane_ = airplane;
						Push(newForm);
					}
					else
					{
						if (scr[1] == 2)
						{
							Airplane airplane = new Airplane();
							// For scr[1] == 2, the airplane data index comes from save_.ints[31],
							// and the data is marked acquired after the airplane is added.
							airplane.Init(airplaneData_[(int)save_.ints[31]]);
							airplane.Regist();
							AddAirplane(airplane);
							airplane.GetData().SetAcquire();
							newForm = new RunwayForm(0);
							((RunwayForm)newForm).airplane_ = airplane;
							Push(newForm);
						}
						else
						{
							if (scr[1] == 3)
							{
								newForm = new SubForm(SubForm.TYPE_TEAM_REGIST);
								Push(newForm);
							}
							else if (scr[1] == 4)
							{
								// Each airplane's durability is recorded as a percentage of its
								// current maximum; for example, 50 of 200 is 25.
								int[] lastpoints = new int[airplanes_.Size()];
								for (int i = 0; i < airplanes_.Size(); i++)
								{
									Airplane airplane = (Airplane)airplanes_.ElementAt(i);
									lastpoints[i] = airplane.durability_ * 100 / airplane.GetDurabilityMax(true);
								}
								// The flag is turned on between the two passes, so the second pass
								// reads maxima that reflect the flag.
								On(FLAG_DURABILITY_UP);
								for (int i = 0; i < airplanes_.Size(); i++)
								{
									Airplane airplane = (Airplane)airplanes_.ElementAt(i);
									airplane.durabilityMax_ = ClampMin(airplane.durabilityMax_, airplane.GetDurabilityMax(false) * 30 / 100);
									// Durability is recomputed from the saved percentage against
									// the new maximum; for example, 25 percent of 240 gives 60.
									// The result is then capped at that maximum.
									airplane.durability_ = ClampMin(lastpoints[i] * airplane.GetDurabilityMax(true) / 100, airplane.durability_);
									airplane.durability_ = ClampMax(airplane.durability_, airplane.GetDurabilityMax(true));
								}
							}
							else if (scr[1] == 5)
							{
								newForm = new SubForm(SubForm.TYPE_ARENA_EXPLAIN);
								Push(newForm);
							}
							else if (scr[1] == 6)
							{
								Push(new SubForm(SubForm.TYPE_ARENA));
							}
						}
					}
					break;
				}
			}
			// Forms are already queued by Push, so callers can use the return value only to refer
			// to the last one.
			return newForm;
		}

		/// <summary>
		/// Finds the character tied to a step. The caller script's owner comes from GetDelayId;
		/// script's owner ID picks the rule. For events (block 0) and for quests or campaigns
		/// (blocks 50000 and 60000), the steps are walked up to this one. Character owners map
		/// directly to the character. If nothing is found, the character in save_.ints[6] is used
		/// when that value is not -1.
		/// </summary>
		public Character GetScriptChara(int[] scr, int[][] script)
		{
			Character chara = null;
			int scpId = GetDelayId(script);
			if (scpId != -1)
			{
				int msgId = scpId % 1000;
				int specialId = scpId / 10000 * 10000;
				if (specialId == 0)
				{
					// Each talk step (code 2) reads its speaker from the first tab field of its
					// talk text. A value of -1 there means the character in save_.ints[6].
					for (int i = 0; i < script.Length; i++)
					{
						if (script[i][0] == 2)
						{
							string[] mess = StringUtil.Split(talks_[script[i][1]], "\t");
							int charaId = JInteger.ParseInt(mess[0]);
							if (charaId == -1)
							{
								charaId = (int)save_.ints[6];
							}
							if (charaId != -1)
							{
								chara = characters_[charaId];
							}
						}
						// Steps are compared by length and content, and the walk stops at the
						// first equal step, so chara ends as the last speaker at or before it.
						// When nothing matches, the last speaker in the whole script is kept.
						bool find = script[i].Length == scr.Length;
						if (find)
						{
							for (int k = 0; k < scr.Length; k++)
							{
								if (script[i][k] != scr[k])
								{
									find = false;
								}
							}
						}
						if (find)
						{
							break;
						}
					}
				}
				if (specialId == 50000 || specialId == 60000)
				{
					for (int i = 0; i < script.Length; i++)
					{
						if (script[i][0] == 2)
						{
							string[] mess = StringUtil.Split(talks_[script[i][1]], "\t");
							int charaId = JInteger.ParseInt(mess[0]);
							if (charaId == -1)
							{
								charaId = (int)save_.ints[6];
							}
							if (charaId != -1)
							{
								chara = characters_[charaId];
							}
						}
						// Quest and campaign scripts also count direct character talk steps (code
						// 41), whose speaker ID is element 1.
						if (script[i][0] == 41)
						{
							int charaId = script[i][1];
							if (charaId == -1)
							{
								charaId = (int)save_.ints[6];
							}
							if (charaId != -1)
							{
								chara = characters_[charaId];
							}
						}
						bool find = script[i].Length == scr.Length;
						if (find)
						{
							for (int k = 0; k < scr.Length; k++)
							{
								if (script[i][k] != scr[k])
								{
									find = false;
								}
							}
						}
						if (find)
						{
							break;
						}
					}
				}
				// A character owner maps straight to that character; for example, 10012 gives
				// characters_[12].
				if (specialId == 10000)
				{
					chara = characters_[msgId];
				}
			}
			if (chara == null && (int)save_.ints[6] != -1)
			{
				chara = characters_[(int)save_.ints[6]];
			}
			return (chara);
		}

		// 前提条件を満たしているかを調べる.
		public bool CheckTermScript(int[][] terms)
		{
			// Rows are combined with AND. A null or empty list passes, and checking stops at the
			// first failing row.
			bool result = true;
			if (terms == null)
			{
				return true;
			}
			for (int i = 0; i < terms.Length; i++)
			{
				result = CheckTermScript(terms[i]);
				if (!result)
				{
					break;
				}
			}
			return (result);
		}
		/// <summary>
		/// Row layout: terms[0] equal to 1 negates the result, terms[1] selects the kind, and the
		/// kind's own operands start at index 2. Any elements left after them form an inclusive
		/// minimum and an optional maximum applied to cmpNum; for example, {0, 1, 1000, 5000}
		/// passes for money from 1000 to 5000.
		/// </summary>
		public bool CheckTermScript(int[] terms)
		{
			long cmpNum = 0L;
			cmpNum = 0L;
			int index = 2;
			bool isLeftCheck = true;
			switch (terms[1])
			{
				// Kind 0 fails before negation, so {0, 0} is always false and {1, 0} always true.
				case 0:
				{
					isLeftCheck = false;
					break;
				}
				
				case 1:
				{
					// お金(*_STATE_MONEY)
					cmpNum = (long)save_.lngs[1];
					break;
				}

				// Kinds that set isLeftCheck directly can still take a trailing range, which is
				// then tested against cmpNum, left at 0 for these kinds.
				case 2:
				{
					// イベント
					isLeftCheck = CheckAlreadyEvent(terms[index++]);
					break;
				}

				case 3:
				{
					// 年(*_STATE_YEAR)
					cmpNum = (int)save_.ints[0] + 1;
					break;
				}

				case 4:
				{
					// 月(*_STATE_MONTH)
					cmpNum = (int)save_.ints[1] + 1;
					break;
				}

				case 5:
				{
					// 日(*_STATE_DATE)
					cmpNum = (int)save_.ints[2] + 1;
					break;
				}

				case 6:
				{
					// 時間(*_STATE_HOUR)
					cmpNum = GetHour();
					break;
				}
				
				case 7:
				{
					// フラグ(*_STATE_FLAG)
					long flag = terms[index++];
					// The flag is rebuilt with the same layout as steps 8 and 9: the first operand
					// forms the low part, and an optional second one is shifted left by 31. When
					// the second operand is present, both are consumed.
					if (index < terms.Length)
					{
						flag |= (long)terms[index++] << 31;
					}
					isLeftCheck = Check(flag);
					break;
				}
				
				case 8:
				{
					// キャラクターの状態(*_STATE_CHARACTER)
					isLeftCheck = characters_[terms[index++]].state_ == 1;
					break;
				}
				
				case 9:
				{
					// 日時(*_STATE_DATETIME)
					int dateCmp = terms[index++];
					// The packed value is read as YMMDHHmm in decimal: the year is above 10^7, two
					// digits for the month, one digit for the date, then hour and minute.
					int pYear = dateCmp / 10000000;
					int pMonth = dateCmp % 10000000 / 100000;
					int pDate = dateCmp % 100000 / 10000;
					int pHour = dateCmp % 10000 / 100;
					int pMinute = dateCmp % 100;
					int date = 0;
					// save_.ints[3] holds the time of day; dividing by TIME_HOUR gives the hour,
					// and the remainder divided by 60 gives the minute.
					int hour = (int)save_.ints[3] / TIME_HOUR;
					int minute = (int)save_.ints[3] % TIME_HOUR / 60;
					// Only the parts that are nonzero in the pattern are added to the current
					// value. For example, a pattern of 300 tests only the hour, building hour *
					// 100, and passes from 3 o'clock onward.
					if (pMinute != 0)
					{
						date += minute;
					}
					if (pHour != 0)
					{
						date += hour * 100;
					}
					if (pDate != 0)
					{
						date += ((int)save_.ints[2] + 1) * 10000;
					}
					if (pMonth != 0)
					{
						date += ((int)save_.ints[1] + 1) * 100000;
					}
					if (pYear != 0)
					{
						date += ((int)save_.ints[0] + 1) * 10000000;
					}
					isLeftCheck = dateCmp <= date;
					break;
				}
				
				case 10:
				{
					// 階級(*_STATE_STANDING)
					cmpNum = (int)save_.ints[24];
					break;
				}

				case 11:
				{
					// クエストの状態(*_STATE_QUEST)
					isLeftCheck = questData_[terms[index++]].state_ == 3;
					break;
				}

				case 12:
				{
					// 地域の状態(*_STATE_AREA)
					isLeftCheck = areaData_[terms[index++]].state_ == 2;
					break;
				}

				case 13:
				{
					// 探検先の状態(*_STATE_STAGE)
					isLeftCheck = stageData_[terms[index++]].state_ == 2;
					break;
				}

				case 16:
				{
					// アイテムの在庫(*_STATE_ITEM)
					cmpNum = itemData_[terms[index++]].GetStock();
					// With no range after the item ID, the row passes when stock is at least 1.
					if (index >= terms.Length)
					{
						isLeftCheck = cmpNum >= 1L;
					}
					break;
				}
				
				case 17:
				{
					// 技術の研究度(*_STATE_TECHNOLOGY)
					cmpNum = technologyData_[terms[index++]].level_;
					break;
				}
				
				case 18:
				{
					// 床の状態(*_STATE_FLOOR)
					cmpNum = hangar_.GetFloorNum(terms[index++], true);
					break;
				}

				case 19:
				{
					// スタミナ(*_STATE_SPIRIT)
					cmpNum = (int)save_.ints[84];
					break;
				}

				case 14:
				{
					// !地域の状態(*_STATE_AREA)
					isLeftCheck = areaData_[terms[index++]].state_ != 0;
					break;
				}

				case 15:
				{
					// !探検先の状態(*_STATE_STAGE)
					isLeftCheck = stageData_[terms[index++]].state_ != 0;
					break;
				}

				case 20:
				{
					// 装飾の開放度(*_STATE_DECORATION)
					cmpNum = decorationData_[terms[index++]].acquireRank_;
					break;
				}

				case 21:
				{
					// フィールドプレイヤーのHP(FIELD_STATE_PLAYER_HP)
					cmpNum = (int)save_.ints[93];
					break;
				}

				case 22:
				{
					// 階級差(*_STATE_MILITARY_RANK)
					cmpNum = (int)save_.ints[57];
					break;
				}
				
				// Kind 23 sets nothing, so the row passes unless a trailing range excludes 0.
				case 23:
				{
					// SPショップの状態(STATE_SPSHOP)
					break;
				}

				case 24:
				{
					// 引数(*_STATE_INTEGER_ARG)
					KairoService service = KairoService.GetInstance();
					// Two operands are consumed: the argument index and the exact value it must
					// equal. Any further elements are tested as a range on the same argument.
					cmpNum = service.GetArgumentInt(terms[index++]);
					isLeftCheck = cmpNum == terms[index++];
					break;
				}

				case 25:
				{
					// プレイヤー部隊の最高レベル
					cmpNum = 1L;
					// The highest level among members and pupils of type 3 or 4 is taken, with 1
					// as the floor when none qualify.
					for (int i = 0; i < members_.Size(); ++i)
					{
						Character chara = (Character)members_.ElementAt(i);
						if (chara.type_ == 3 || chara.type_ == 4)
						{
							if (chara.level_ > cmpNum)
							{
								cmpNum = chara.level_;
							}
						}
					}
					for (int i = 0; i < pupilList_.Size(); ++i)
					{
						Character chara = (Character)pupilList_.ElementAt(i);
						if (chara.type_ == 3 || chara.type_ == 4)
						{
							if (chara.level_ > cmpNum)
							{
								cmpNum = chara.level_;
							}
						}
					}
					break;
				}
			}
			if (isLeftCheck && index < terms.Length)
			{
				// The maximum is optional: {0, 10, 3} checks rank >= 3, and {0, 10, 3, 5} checks 3
				// <= rank <= 5.
				isLeftCheck = (terms[index] <= cmpNum && (terms.Length <= index + 1 || cmpNum <= terms[index + 1]));
			}
			if (terms[0] == 1)
			{
				isLeftCheck = !isLeftCheck;
			}
			if (!isLeftCheck)
			{
				return (false);
			}
			return (true);
		}

		// スクリプトの呼び出し元データのインスタンスIDを得る.
		// [-1]=無し, [0～]=イベント, [10000～]=キャラクター, [20000～]=アイテム, [30000～]=求人, [40000～]=マップイベント, [50000～]=クエスト, [60000～]=キャンペーン
		public int GetDelayId(int[][] script)
		{
			// Searches record script fields by reference and returns the first match in this
			// order: events, characters, items, jobs, map events, quests, campaigns. Each field of
			// a record type adds its own thousand offset to the record index; for example, the
			// success script of quest 7 gives 52007 and item 4's get script gives 21004. Returns
			// -1 when no field holds this array.
			for (int i = 0; i < eventData_.Length; i++)
			{
				if (eventData_[i] != null && script == eventData_[i].execsScript_)
				{
					return i;
				}
			}
			for (int j = 0; j < characters_.Length; j++)
			{
				if (characters_[j] != null && script == characters_[j].execsScript_)
				{
					return 10000 + j;
				}
			}
			for (int k = 0; k < itemData_.Length; k++)
			{
				if (itemData_[k] != null && script == itemData_[k].findsScript_)
				{
					return 20000 + k;
				}
				if (itemData_[k] != null && script == itemData_[k].getScript_)
				{
					return 21000 + k;
				}
				if (itemData_[k] != null && script == itemData_[k].execsScript_)
				{
					return 22000 + k;
				}
			}
			for (int l = 0; l < jobData_.Length; l++)
			{
				if (jobData_[l] != null && script == jobData_[l].findsScript_)
				{
					return 30000 + l;
				}
			}
			for (int m = 0; m < mapEventData_.Length; m++)
			{
				if (mapEventData_[m] != null && script == mapEventData_[m].execsScript_)
				{
					return 40000 + m;
				}
				if (mapEventData_[m] != null && script == mapEventData_[m].successScript_)
				{
					return 41000 + m;
				}
				if (mapEventData_[m] != null && script == mapEventData_[m].failureScript_)
				{
					return 42000 + m;
				}
				if (mapEventData_[m] != null && script == mapEventData_[m].battleScript_)
				{
					return 43000 + m;
				}
				if (mapEventData_[m] != null && script == mapEventData_[m].winScript_)
				{
					return 44000 + m;
				}
				if (mapEventData_[m] != null && script == mapEventData_[m].loseScript_)
				{
					return 45000 + m;
				}
			}
			for (int n = 0; n < questData_.Length; n++)
			{
				if (questData_[n] != null && script == questData_[n].findsScript_)
				{
					return 50000 + n;
				}
				if (questData_[n] != null && script == questData_[n].execsScript_)
				{
					return 51000 + n;
				}
				if (questData_[n] != null && script == questData_[n].successScript_)
				{
					return 52000 + n;
				}
				if (questData_[n] != null && script == questData_[n].failureScript_)
				{
					return 53000 + n;
				}
				if (questData_[n] != null && script == questData_[n].bossScript_)
				{
					return 54000 + n;
				}
				if (questData_[n] != null && script == questData_[n].bossWinScript_)
				{
					return 55000 + n;
				}
				if (questData_[n] != null && script == questData_[n].bossLoseScript_)
				{
					return 56000 + n;
				}
				if (questData_[n] != null && script == questData_[n].goalScript_)
				{
					return 57000 + n;
				}
			}
			for (int n2 = 0; n2 < campaignData_.Length; n2++)
			{
				if (campaignData_[n2] != null && script == campaignData_[n2].successFirstScript_)
				{
					return 60000 + n2;
				}
				if (campaignData_[n2] != null && script == campaignData_[n2].successNormalScript_)
				{
					return 61000 + n2;
				}
				if (campaignData_[n2] != null && script == campaignData_[n2].failureFirstScript_)
				{
					return 62000 + n2;
				}
				if (campaignData_[n2] != null && script == campaignData_[n2].failureNormalScript_)
				{
					return 63000 + n2;
				}
			}
			return -1;
		}
	}
}
