/*
 * Runs several screens of one form class. The shop handler spends or sells the selected goods. A
 * two-page character creator is split into UpdateTest for input and DrawTest for drawing, and both
 * read and write the same row table `clist1_`, choice lists `qlist1_`, point pool `value1_` and
 * draft `chara_`. In that table each row holds its kind in [0], a value or index in [1], and the
 * points added in [2]. `MethodLoad` steps one static `SubForm` through create, update and draw
 * stages on the UI thread. Helpers draw equipment stat columns, build a padded minimap grid for a
 * stage, and set up and advance a single-fighter preview viewport.
 */
using System;
using java.lang;
using java.util;
using bririlin.unity;
using bririlin.unity.surface;
using bririlin.unity.ui;
using dalviren;
using dalviren.panel;
using main;

namespace form
{
public partial class SubForm:MyFormBase,java.lang.JRunnable
{
	/// <summary>
	/// Acts on the goods at `select_` on the current page. A pawn shop buys them at a price worked
	/// out from their type. Any other shop type passes them to ShopBuyGoods along with `free`.
	/// </summary>
	private void ShopProcess(bool free = false)
	{
		game.DataPack goods = (game.DataPack)this.aryList_[this.page_].ElementAt(this.select_);
		bririlin.unity.form.FormBase formBase = null;
		this.switch1_ = true;
		if (this.type_ == TYPE_PAWN_SHOP)
		{
			long price = 0L;
			if (goods.type_ == 10)
			{
				price = goods.GetItem().GetPurchasePrice();
			}
			else if (goods.type_ == 0)
			{
				price = goods.GetParts().GetPurchasePrice();
			}
			else if (goods.type_ == 2)
			{
				price = goods.GetPlane().GetPurchasePrice();
			}
			// `list5_[3]` holds an event id, and -1 means no event is fired. Here the event text
			// is the name and the formatted price, separated by a tab.
			if (this.list5_[3] != -1)
			{
				this.apdat_.ExecEvent(this.list5_[3], goods.GetName() + "\t" + MyFormBase.YEN(price));
			}
			this.ShopPurchaseGoods(goods);
		}
		else
		{
			if (this.list5_[3] != -1)
			{
				this.apdat_.ExecEvent(this.list5_[3], goods.GetName());
			}
			this.ShopBuyGoods(goods, free);
		}
		// Keeps the cursor valid after the purchase, in case the list size changed. For example,
		// if a list shrinks to 2 while select is 2, the cursor becomes 1. If the list becomes
		// empty, the upper bound is -1 and the next line raises it back to 0.
		this.select_ = AppData.ClampMax(this.select_, this.aryList_[this.page_].Size() - 1);
		this.select_ = AppData.ClampMin(this.select_, 0);
		// The gift shop shows `SHOW_MEDALSHOP_H` rows per screen, and other shops show 5.
		if (this.type_ == TYPE_WAIRO_GIFT)
		{
			this.ScrollUpdate(this.aryList_[this.page_].Size(), this.SHOW_MEDALSHOP_H);
		}
		else
		{
			this.ScrollUpdate(this.aryList_[this.page_].Size(), 5);
		}
	}

	/// <summary>
	/// Handles one frame of input for the creator. Row kinds are 0 for name, 1 for gender, 2 for
	/// face, 3 for job, 4 for a stat, 5 for next or finish, 6 for the short name and 7 for random
	/// reset. Once the player confirms, the draft choices are written into `chara_`.
	/// </summary>
	public void UpdateTest()
	{
		bool confirmed = false;
		// A dialog left open from an earlier frame is used up here. A result of 0 counts as
		// confirmation and skips input handling for this frame.
		if (this.dialog_ != null)
		{
			if (this.dialog_.result_ == 0)
			{
				confirmed = true;
			}
			this.dialog_ = null;
		}
		if (!confirmed)
		{
			if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP))
			{
				// The cursor wraps around the rows of the page. With 6 rows, pressing up from 0
				// gives (0-1+6)%6 = 5.
				this.select_ = (this.select_ - 1 + this.clist1_[this.page_].Length) % this.clist1_[this.page_].Length;
			}
			else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN))
			{
				this.select_ = (this.select_ + 1 + this.clist1_[this.page_].Length) % this.clist1_[this.page_].Length;
			}
			int[] row = this.clist1_[this.page_][this.select_];
			int rowKind = row[0];
			// `frame2_` counts frames while the finish row on page 1 is selected. DrawTest uses it
			// to animate the pose. Any other row resets the count to 0.
			if (this.page_ == 1 && rowKind == 5)
			{
				this.frame2_++;
			}
			else
			{
				this.frame2_ = 0;
			}
			this.formMan_.DrawAllForms();
			if (rowKind == 1)
			{
				int[] genders = this.qlist1_[0];
				int oldGender = row[1];
				if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
				{
					row[1] = (row[1] - 1 + genders.Length) % genders.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
				{
					row[1] = (row[1] + 1 + genders.Length) % genders.Length;
				}
				// A new gender rebuilds the face choices from `PC_HEADS`. The next row, which is
				// expected to be the face row, gets the face index stored for that gender in
				// `list5_`.
				if (oldGender != row[1])
				{
					this.chara_.gender_ = row[1];
					Vector heads = new Vector();
					for (int i = 0; i < data.Character.PC_HEADS[this.chara_.gender_].Length; i++)
					{
						heads.AddElement(new JInteger(data.Character.PC_HEADS[this.chara_.gender_][i]));
					}
					this.qlist1_[1] = main.Util.IntegerVectorToIntAry(heads);
					this.clist1_[this.page_][this.select_ + 1][1] = this.list5_[this.chara_.gender_];
					// The default name is swapped only if the player is still using the previous
					// gender's default. A custom name is left alone.
					if (StringEx.Length(this.chara_.name_) > 0 && SubForm.CREATEPC_DEFAULT_NAMES[oldGender][0].Equals(this.chara_.name_))
					{
						this.chara_.name_ = SubForm.CREATEPC_DEFAULT_NAMES[this.chara_.gender_][0];
						this.chara_.omit_ = SubForm.CREATEPC_DEFAULT_NAMES[this.chara_.gender_][1];
					}
				}
			}
			else if (rowKind == 2)
			{
				int[] faces = this.qlist1_[1];
				if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
				{
					row[1] = (row[1] - 1 + faces.Length) % faces.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
				{
					row[1] = (row[1] + 1 + faces.Length) % faces.Length;
				}
				// Remembers the face index for each gender, so switching gender and back restores
				// it.
				this.list5_[this.chara_.gender_] = row[1];
			}
			else if (rowKind == 3)
			{
				int[] jobs = this.qlist1_[2];
				if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
				{
					row[1] = (row[1] - 1 + jobs.Length) % jobs.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
				{
					row[1] = (row[1] + 1 + jobs.Length) % jobs.Length;
				}
			}
			else if (rowKind == 4)
			{
				// Moves one point at a time between the shared pool `value1_` and the row's
				// `row[2]`. Points go back only while `row[2]` is above 0.
				int step = 1;
				int stat = row[1];
				if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT) && row[2] > 0)
				{
					step = AppData.ClampMax(step, row[2]);
					row[2] -= step;
					this.value1_ += step;
				}
				else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT) && this.value1_ > 0 && (int)this.chara_.status_[stat] + row[2] < 50)
				{
					int added = AppData.ClampMax(step, this.value1_);
					added = AppData.ClampMax(added, 50 - ((int)this.chara_.status_[stat] + row[2]));
					row[2] += added;
					this.value1_ -= added;
				}
			}
			if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK))
			{
				// The name row opens a text panel with a length limit of 12 and returns at once.
				// The name is applied later, in the callback.
				if (rowKind == 0)
				{
					string label = (this.type_ == TYPE_CREATE_PC) ? MyFormBase.LT("リーダーの名前(全角６文字)") : MyFormBase.LT("弟子の名前(全角６文字)");
					MainPanel mainPanel = new MainPanel(label, this.chara_.name_, 12);
					mainPanel.Show(this.canvas_, delegate(string name)
					{
						// A null result or an unchanged name keeps the current short name.
						if (name != null && !this.chara_.name_.Equals(name))
						{
							this.chara_.name_ = name;
							string shortName = string.Empty;
							int width = 0;
							int widthLimit = 0;
							// Builds the short name from the start of the new name. The width
							// limit is 5 if the first character measures 1, and 4 otherwise. For
							// example, characters measuring 2 each keep the first two (2, then 4),
							// and the third (6 > 4) stops the loop.
							for (int l = 0; l < StringEx.Length(name); l++)
							{
								char c = StringEx.CharAt(name, l);
								int stringLength = main.Util.GetStringLength(JString.ValueOf(c));
								if (l == 0)
								{
									if (stringLength == 1)
									{
										widthLimit = 5;
									}
									else
									{
										widthLimit = 4;
									}
								}
								width += stringLength;
								if (width > widthLimit)
								{
									break;
								}
								shortName += JString.ValueOf(c);
							}
							this.chara_.omit_ = shortName;
						}
					});
					return;
				}
				// The short name row uses the same panel with a limit of 5 and stores any non-null
				// result as it is.
				if (rowKind == 6)
				{
					string label2 = (this.type_ == TYPE_CREATE_PC) ? MyFormBase.LT("リーダーの略称(全角2.5文字)") : MyFormBase.LT("弟子の略称(全角2.5文字)");
					MainPanel mainPanel2 = new MainPanel(label2, this.chara_.omit_, 5);
					mainPanel2.Show(this.canvas_, delegate(string name)
					{
						if (name != null)
						{
							this.chara_.omit_ = name;
						}
					});
					return;
				}
				if (rowKind == 7)
				{
					this.ResetPcStatus();
				}
				else if (rowKind == 5)
				{
					// Page 0 moves on only when both names are non-blank after trimming. The
					// cursor then starts at row 0 of page 1.
					if (this.page_ == 0)
					{
						if (StringEx.Length(this.chara_.name_.Trim()) == 0)
						{
							return;
						}
						if (StringEx.Length(this.chara_.omit_.Trim()) == 0)
						{
							return;
						}
						this.page_++;
						this.select_ = 0;
					}
					else
					{
						// Finishing is blocked until every pool point has been placed.
						if (this.value1_ > 0)
						{
							return;
						}
						confirmed = true;
					}
				}
			}
			else if (this.apdat_.IsPushSoftLabel(3))
			{
				// Going back from page 1 puts the cursor on row 5 of page 0, and there is no page
				// before page 0.
				if (this.page_ == 0)
				{
					return;
				}
				this.page_--;
				this.select_ = 5;
			}
			else if (this.apdat_.IsPushSoftLabel(32))
			{
				// On page 0, the character is randomized and then rows 2, 3 and 4 of page 0 are
				// resynced from it. The face list is rebuilt for the new gender before the head is
				// searched in it. If the search finds nothing, the face row keeps its old index.
				if (this.page_ == 0)
				{
					this.ResetRandomChara(this.chara_, false);
					Vector heads = new Vector();
					for (int j = 0; j < data.Character.PC_HEADS[this.chara_.gender_].Length; j++)
					{
						heads.AddElement(new JInteger(data.Character.PC_HEADS[this.chara_.gender_][j]));
					}
					this.qlist1_[1] = main.Util.IntegerVectorToIntAry(heads);
					this.clist1_[0][2][1] = this.chara_.gender_;
					int face = main.Util.Search(this.qlist1_[1], (int)this.chara_.head_, 0, -1);
					if (face != -1)
					{
						this.clist1_[0][3][1] = face;
					}
					this.clist1_[0][4][1] = main.Util.Search(this.qlist1_[2], (int)this.chara_.job_, 0, -1);
				}
				else
				{
					this.ResetPcStatus();
				}
			}
		}
		// Confirming clears job ranks, skill levels and their maximums, and sets equipped skills
		// to -1. It then maps the row indices through `qlist1_` to real gender, head and job
		// values. Points added in every stat row on every page are added to `status_`, and
		// ChangeJob is applied last, once the job is set.
		if (confirmed)
		{
			for (int k = 0; k < this.chara_.jobRank_.Length; k++)
			{
				this.chara_.jobRank_[k] = 0;
			}
			for (int k = 0; k < this.chara_.skillLevel_.Length; k++)
			{
				this.chara_.skillLevel_[k] = 0;
			}
			for (int k = 0; k < this.chara_.skillLevelMax_.Length; k++)
			{
				this.chara_.skillLevelMax_[k] = 0;
			}
			for (int k = 0; k < this.chara_.equipSkill_.Length; k++)
			{
				this.chara_.equipSkill_[k] = -1;
			}
			this.chara_.gender_ = this.qlist1_[0][this.clist1_[0][2][1]];
			this.chara_.head_ = this.qlist1_[1][this.clist1_[0][3][1]];
			this.chara_.job_ = this.qlist1_[2][this.clist1_[0][4][1]];
			for (int pageIndex = 0; pageIndex < this.clist1_.Length; pageIndex++)
			{
				for (int rowIndex = 0; rowIndex < this.clist1_[pageIndex].Length; rowIndex++)
				{
					if (this.clist1_[pageIndex][rowIndex][0] == 4)
					{
						this.chara_.status_[this.clist1_[pageIndex][rowIndex][1]] += (short)this.clist1_[pageIndex][rowIndex][2];
					}
				}
			}
			this.chara_.ChangeJob(this.chara_.job_, false);
			return;
		}
	}

	/// <summary>
	/// Draws the creator from the same row table UpdateTest edits. Page 0 shows the names, gender,
	/// face and job with a character preview. Page 1 shows the point pool and the stat rows. Each
	/// touch region carries 131072 combined with a row index.
	/// </summary>
	public void DrawTest(Graphics g)
	{
		// Page 0 ends up 218 by 202 and page 1 ends up 178 by 250, since 170 + 36 + 44 = 250.
		int windowWidth = 218;
		int windowHeight = 170;
		if (this.page_ == 1)
		{
			windowWidth -= 40;
			windowHeight += 36;
		}
		if (this.page_ == 0)
		{
			windowHeight += 32;
		}
		else if (this.page_ == 1)
		{
			windowHeight += 44;
		}
		string title = MyFormBase.LT("リーダーの作成");
		if (this.type_ == TYPE_CREATE_PUPIL)
		{
			title = MyFormBase.LT("弟子の作成");
		}
		int[] wnd = this.DrawWindow(g, windowWidth, windowHeight, title, 8, 24, 21, 4);
		int labelX = wnd[9] + 10;
		int textY = MyFormBase.GetBoxHeaderY(wnd[6]);
		int[] row = this.clist1_[this.page_][this.select_];
		int rowKind = row[0];
		int gender = 0;
		int face = 0;
		int jobIndex = 0;
		// Finds the current gender, face and job indices by row kind across all pages. If a kind
		// appears on more than one row, the last one wins.
		for (int i = 0; i < this.clist1_.Length; i++)
		{
			for (int j = 0; j < this.clist1_[i].Length; j++)
			{
				if (this.clist1_[i][j][0] == 1)
				{
					gender = this.clist1_[i][j][1];
				}
				if (this.clist1_[i][j][0] == 2)
				{
					face = this.clist1_[i][j][1];
				}
				if (this.clist1_[i][j][0] == 3)
				{
					jobIndex = this.clist1_[i][j][1];
				}
			}
		}
		data.JobData jobData = this.apdat_.jobData_[(int)this.qlist1_[2][jobIndex]];
		g.SetColor(60, 100, 200);
		string guide = MyFormBase.LT("↑↓で移動 ");
		// The hint text depends on the selected row kind. For job rows and stat rows it is
		// replaced below by the job or stat explanation.
		if (rowKind == 0 || rowKind == 6)
		{
			guide += MyFormBase.LT("決定ｷｰで変更");
		}
		else if (rowKind == 1 || rowKind == 2 || rowKind == 3)
		{
			guide += MyFormBase.LT("左右ｷｰで変更");
		}
		else if (rowKind == 5)
		{
			if (this.page_ == 0)
			{
				guide += MyFormBase.LT("決定ｷｰで次へ");
			}
			else if (this.arg1_ == 0)
			{
				guide += MyFormBase.LT("決定ｷｰでｽﾀｰﾄ");
			}
			else
			{
				guide += MyFormBase.LT("決定ｷｰで完了");
			}
		}
		else if (rowKind == 4)
		{
			guide += MyFormBase.LT("左右ｷｰで増減");
		}
		else if (rowKind == 7)
		{
			guide = MyFormBase.LT("↑↓←→で移動 決定ｷｰでﾘｾｯﾄ");
		}
		if (rowKind == 3)
		{
			g.DrawString2(jobData.explain_, 120f, (float)textY, 2);
		}
		else if (rowKind == 4)
		{
			g.DrawString2(data.Character.STATUSEXPLAIN[row[1]], 120f, (float)textY, 2);
		}
		else
		{
			g.DrawString(guide, 120f, (float)textY, 2);
		}
		int rowStep = 24;
		textY = wnd[6] + 13;
		int rowY = textY;
		labelX = wnd[9] + 70;
		int valueRight = wnd[7] - 10;
		int valueLeft = labelX + 24 + 5;
		rowY = textY;
		// On page 0 the draft choices are written into `chara_` on every frame, so the preview
		// figure always matches the selectors. UpdateTest overwrites these again when the player
		// confirms.
		if (this.page_ == 0)
		{
			this.chara_.job_ = jobData.id_;
			this.chara_.gender_ = gender;
			this.chara_.head_ = this.qlist1_[1][face];
			int x = wnd[9] + 36;
			int y = rowY + 48 + 16;
			this.apdat_.DrawHuman(g, x, y, 3, this.apdat_.GetBodyFrame(3, this.loopCounter_), this.chara_, 0, 0, -1);
			for (int k = 0; k < 5; k++)
			{
				if (k == 0)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("名前"), (float)labelX, (float)rowY);
					string name = this.chara_.name_;
					g.SetColor(0, 0, 0);
					if (StringEx.Length(name) == 0)
					{
						name = MyFormBase.LT("(未設定)");
						g.SetColor(128, 128, 128);
					}
					int[] rect = this.DrawSelect(g, name, valueLeft, rowY, valueRight - valueLeft, 2, rowKind == 0, rowKind == 0);
					surface.GameView.AddTouch(g, 3, rect[0], rect[1], rect[2], rect[3], 131072 | k, TouchOption.Create(256));
				}
				if (k == 1)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("略称"), (float)labelX, (float)rowY);
					string shortName = this.chara_.omit_;
					g.SetColor(0, 0, 0);
					if (StringEx.Length(shortName) == 0)
					{
						shortName = MyFormBase.LT("(未設定)");
						g.SetColor(128, 128, 128);
					}
					int[] rect = this.DrawSelect(g, shortName, valueLeft, rowY, valueRight - valueLeft, 2, rowKind == 6, rowKind == 6);
					surface.GameView.AddTouch(g, 3, rect[0], rect[1], rect[2], rect[3], 131072 | k, TouchOption.Create(256));
				}
				if (k == 2)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("性別"), (float)labelX, (float)rowY);
					g.SetColor(0, 0, 0);
					int[] rect = this.DrawSelect(g, data.Character.GENDERNAMES[gender], valueLeft, rowY, valueRight - valueLeft, 2, false, false);
					// Arrow touch regions sit on both sides of the value. They shift by one pixel
					// every 5 frames, driven by `loopCounter_`, in opposite directions.
					surface.GameView.AddTouch(g, 27, valueLeft + 10 - this.loopCounter_ / 5 % 2, rowY + 5, this.apdat_.resCom_.seb[44], 0, 131072 | k, TouchOption.Create(4));
					surface.GameView.AddTouch(g, 28, valueRight - 10 + this.loopCounter_ / 5 % 2, rowY + 5, this.apdat_.resCom_.seb[44], 1, 131072 | k, TouchOption.Create(4));
				}
				if (k == 3)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("顔"), (float)(labelX + 6), (float)rowY);
					g.SetColor(0, 0, 0);
					int[] rect = this.DrawSelect(g, JString.ValueOf(face + 1), valueLeft, rowY, valueRight - valueLeft, 2, false, false);
					surface.GameView.AddTouch(g, 27, valueLeft + 10 - this.loopCounter_ / 5 % 2, rowY + 5, this.apdat_.resCom_.seb[44], 0, 131072 | k, TouchOption.Create(4));
					surface.GameView.AddTouch(g, 28, valueRight - 10 + this.loopCounter_ / 5 % 2, rowY + 5, this.apdat_.resCom_.seb[44], 1, 131072 | k, TouchOption.Create(4));
				}
				if (k == 4)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("職業"), (float)labelX, (float)rowY);
					g.SetColor(30, 30, 30);
					int jobWidth = g.GetFont((Font)null).StringWidth(jobData.name_) + 20;
					this.apdat_.resCom_.DrawSeb(g, (float)(valueLeft + (valueRight - valueLeft) / 2 - jobWidth / 2), (float)(rowY - 3), 79, jobData.icon_);
					g.DrawString(jobData.name_, (float)(valueLeft + (valueRight - valueLeft) / 2 - jobWidth / 2 + 20), (float)rowY);
					surface.GameView.AddTouch(g, 27, valueLeft + 10 - this.loopCounter_ / 5 % 2, rowY + 5, this.apdat_.resCom_.seb[44], 0, 131072 | k, TouchOption.Create(4));
					surface.GameView.AddTouch(g, 28, valueRight - 10 + this.loopCounter_ / 5 % 2, rowY + 5, this.apdat_.resCom_.seb[44], 1, 131072 | k, TouchOption.Create(4));
				}
				rowY += rowStep;
			}
		}
		else
		{
			// Page 1 narrows the columns. The value column is the 50 pixels to the left of the
			// right margin.
			labelX = wnd[9] + 20;
			valueRight = wnd[7] - 20;
			valueLeft = valueRight - 50;
			g.SetColor(60, 100, 200);
			g.DrawString(MyFormBase.LT("残り"), (float)labelX, (float)rowY);
			g.SetColor(30, 30, 30);
			g.DrawString((long)this.value1_, (float)(labelX + 24 + 20), (float)rowY, 4);
			g.SetColor(60, 100, 200);
			g.DrawString("P", (float)(labelX + 24 + 20 + 2), (float)rowY);
			int buttonWidth = 34;
			g.SetColor(0, 0, 0);
			int[] rect = this.DrawSelect(g, MyFormBase.LT("ﾗﾝﾀﾞﾑ"), valueLeft + (valueRight - valueLeft) / 2 - buttonWidth / 2, rowY, buttonWidth, 2, rowKind == 7, rowKind == 7);
			// The random button registers 131072 with no row index.
			surface.GameView.AddTouch(g, 3, rect[0], rect[1], rect[2], rect[3], 131072, TouchOption.Create(256));
			rowY += rowStep + 2;
			for (int stat = 0; stat < 8; stat++)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)labelX, (float)(rowY - 1), 86, data.Character.STATUSICONS[stat]);
				g.SetColor(60, 100, 200);
				g.DrawString(data.Character.STATUSNAME[stat], (float)(labelX + 20), (float)rowY);
				g.SetColor(30, 30, 30);
				// Finds the points added to this stat by scanning every row. The value shown is
				// base plus added.
				int added = 0;
				for (int m = 0; m < this.clist1_.Length; m++)
				{
					for (int n = 0; n < this.clist1_[m].Length; n++)
					{
						if (this.clist1_[m][n][0] == 4 && this.clist1_[m][n][1] == stat)
						{
							added = this.clist1_[m][n][2];
						}
					}
				}
				g.DrawString((long)((int)this.chara_.status_[stat] + added), (float)(valueLeft + (valueRight - valueLeft) / 2), (float)rowY, 2);
				int rowIndex = -1;
				int[] statRow = null;
				for (int i = 0; i < this.clist1_[this.page_].Length; i++)
				{
					if (this.clist1_[this.page_][i][0] == 4 && this.clist1_[this.page_][i][1] == stat)
					{
						statRow = this.clist1_[this.page_][i];
						rowIndex = i;
						break;
					}
				}
				// statRow is taken from the current page's status rows. The left arrow appears only
				// when points can be given back, and the right arrow only under the same rule as
				// the key input (pool above 0 and total under 50).
				if (statRow[2] > 0)
				{
					surface.GameView.AddTouch(g, 27, valueLeft + 10 - this.loopCounter_ / 5 % 2, rowY + 5, this.apdat_.resCom_.seb[44], 0, 131072 | rowIndex, TouchOption.Create(4));
				}
				if (this.value1_ > 0 && (int)this.chara_.status_[stat] + added < 50)
				{
					surface.GameView.AddTouch(g, 28, valueRight - 10 + this.loopCounter_ / 5 % 2, rowY + 5, this.apdat_.resCom_.seb[44], 1, 131072 | rowIndex, TouchOption.Create(4));
				}
				rowY += rowStep;
			}
		}
		textY = MyFormBase.GetBoxFooterY(wnd[8]);
		g.SetColor(0, 0, 0);
		if (this.page_ == 0)
		{
			int[] nextButton = this.DrawCommand(g, MyFormBase.LT("次へ"), 120, textY, 2, rowKind == 5, 10, rowKind == 5);
			// The Next button maps to the last row of the page, which is the next or finish row.
			// The method returns here, so page 0 draws no second figure.
			surface.GameView.AddTouch(g, 2, nextButton[0], nextButton[1], nextButton[2], nextButton[3], 131072 | this.clist1_[this.page_].Length - 1, TouchOption.Create(2));
			return;
		}
		int[] button;
		// The "start game" label needs both a leader creator and `arg1_` of 0. The hint text above
		// checks only `arg1_`.
		if (this.type_ == TYPE_CREATE_PC && this.arg1_ == 0)
		{
			button = this.DrawCommand(g, MyFormBase.LT("ゲームを開始する"), 120, textY, 2, rowKind == 5, 10, rowKind == 5);
		}
		else
		{
			button = this.DrawCommand(g, MyFormBase.LT("作成完了"), 120, textY, 2, rowKind == 5, 10, rowKind == 5);
		}
		surface.GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3], 131072 | this.clist1_[this.page_].Length - 1, TouchOption.Create(2));
		int pose = 2;
		int bodyFrame;
		// While the finish row is selected, pose 5 is drawn with a frame taken from `frame2_`,
		// reduced to 0 or 1. Otherwise pose 2 follows `loopCounter_`.
		if (rowKind == 5)
		{
			pose = 5;
			bodyFrame = (1 + this.apdat_.GetBodyFrame(pose, this.frame2_)) % 2;
		}
		else
		{
			bodyFrame = this.apdat_.GetBodyFrame(pose, this.loopCounter_);
		}
		this.apdat_.DrawHuman(g, wnd[9] + 6, textY + 14, pose, bodyFrame, this.chara_, 0, 0, -1);
	}

	/// <summary>
	/// Steps the shared static instance through stages. Stage 0 creates it and runs Init. Stage 1
	/// runs Update, Resume and CheckMainWindow. Stage 2 resets two fields, draws once, and clears
	/// the static reference.
	/// </summary>
	public static void MethodLoad(int prg)
	{
		if (prg == 0)
		{
			SubForm.methodLoad_ = new SubForm(TYPE_METHODLOAD);
			IApplication.GetCurrentApp().RunOnUiThread(delegate()
			{
				try
				{
					SubForm.methodLoad_.Init();
				}
				catch (global::System.Exception)
				{
				}
			}, true);
		}
		if (prg == 1)
		{
			// Each call has its own try block, so an exception in one does not stop the later
			// calls.
			IApplication.GetCurrentApp().RunOnUiThread(delegate()
			{
				try
				{
					SubForm.methodLoad_.Update();
				}
				catch (global::System.Exception)
				{
				}
				try
				{
					SubForm.methodLoad_.Resume();
				}
				catch (global::System.Exception)
				{
				}
                try
                {
                    SubForm.methodLoad_.CheckMainWindow();
                }
                catch (global::System.Exception)
                {
                }
            }, true);
		}
		if (prg == 2)
		{
			IApplication.GetCurrentApp().RunOnUiThread(delegate()
			{
				SubForm.methodLoad_.untilActiveHide_ = false;
				SubForm.methodLoad_.waitArg_ = -1;
				Graphics g = new Graphics();
				try
				{
					SubForm.methodLoad_.Draw(g);
				}
				catch (global::System.Exception)
				{
				}
			}, true);
			SubForm.methodLoad_ = null;
		}
	}

	/// <summary>
	/// Converts item data into the first item in the item table row for its id, then calls the
	/// overload that takes an item.
	/// </summary>
	public void DrawEquipInfo(Graphics g, int[] wnd, data.ItemData item, data.Character chara = null, int equipIndex = -1)
	{
        DrawEquipInfo(g, wnd, item == null ? null : apdat_.itemTable_[item.id_][0], chara, equipIndex);
    }

	/// <summary>
	/// Draws a ruled footer strip at the bottom of the window. It has a category cell on the left
	/// and one column for each stat bonus of the item, plus an optional column for potential text.
	/// </summary>
	public void DrawEquipInfo(Graphics g, int[] wnd, game.Item item, data.Character chara = null, int equipIndex = -1)
	{
		data.ItemData itemData = null;
		if (item != null)
		{
			itemData = item.GetData();
		}
        int y = wnd[8] - 21;
        g.SetColor(AppData.COLOR_RULED_LINE);
		g.DrawLine((float)(wnd[9] + 2), (float)y, (float)(wnd[7] - 3), (float)y, 1f);
		g.DrawLine((float)(wnd[9] + 10 + 24 + 6), (float)y, (float)(wnd[9] + 10 + 24 + 6), (float)(wnd[8] - 3), 1f);
		y += 4;
		// The item's own equip id replaces the `equipIndex` argument. The argument is used only
		// when no item data is present.
		if (itemData != null)
		{
			equipIndex = itemData.GetEquipId();
		}
		if (equipIndex == -1)
		{
			return;
		}
		int category = data.Character.EQUIP_TO_CATEGORY[equipIndex];
		if (item == null)
		{
			return;
		}
		string categoryName = data.ItemData.CATEGORYNAMES[category];
		int x = wnd[9] + 10;
		g.SetColor(60, 100, 200);
		TextLayout.Draw(g, categoryName, (float)(x - 5), (float)y, 34f, 12f, Graphics.GetColorOfRGB(60, 100, 200), 0, 34);
		x += 44;
		if (item != null)
		{
			// Splits the width evenly into the columns. A single stat with no text still uses 2
			// divisions, so it takes half the width.
			int columnCount = itemData.equipStatus_.Length;
			if (itemData.equipPotentText_.Length > 0)
			{
				columnCount++;
			}
			int divisions = columnCount;
			if (divisions <= 1 && itemData.equipPotentText_.Length == 0)
			{
				divisions = 2;
			}
			for (int i = 0; i < columnCount; i++)
			{
				int[] evenlyDivisionArea = this.apdat_.GetEvenlyDivisionArea(x, wnd[7] - 15, 0, i, divisions);
				if (i < itemData.equipStatus_.Length)
				{
					int stat = (int)itemData.equipStatus_[i][0];
					g.SetColor(60, 100, 200);
					g.DrawString(data.Character.STATUSNAME[stat], (float)evenlyDivisionArea[0], (float)y);
					int value = (int)itemData.equipStatus_[i][2];
					if (value < 0)
					{
						g.SetColor(200, 0, 0);
					}
					else
					{
						g.SetColor(30, 30, 30);
					}
					if (chara != null)
					{
						// With a character given, the color comes from comparing against the item
						// equipped in slot `arg1_`. A result of 1 is blue, -1 is red, and anything
						// else is dark. Otherwise the color is red for a negative value.
						int compare = data.ItemData.EquipTest(chara.equips_[(int)this.arg1_], item, stat, (int)itemData.equipStatus_[i][1] == 1);
						if (compare == 1)
						{
							g.SetColor(0, 0, 200);
						}
						else if (compare == -1)
						{
							g.SetColor(200, 0, 0);
						}
						else
						{
							g.SetColor(30, 30, 30);
						}
					}
				    // Prints a sign only for positive values and adds "%" when the second field is
				    // nonzero. For example, the values 5 and 1 print "+5%".
				    g.DrawString(
				        (value > 0 ? "+" : string.Empty) + value +
				        (itemData.equipStatus_[i][1] == 0 ? string.Empty : "%"),
				        (float) (evenlyDivisionArea[0] + g.StringWidth(data.Character.STATUSNAME[stat]) + 1), (float) y);
				}
				else
				{
					// With no stat columns, the potential text spans the full width up to the
					// right margin.
					if (i == 0)
					{
						evenlyDivisionArea[1] = wnd[7] - 15;
					}
					TextLayout.Draw(g, itemData.equipPotentText_, (float)evenlyDivisionArea[0], (float)y, (float)(evenlyDivisionArea[1] - evenlyDivisionArea[0]), 12f, Graphics.GetColorOfRGB(30, 30, 30), 0, 33);
				}
			}
		}
	}

    /// <summary>
    /// Builds a marker grid from the stage. Chips are shifted by one cell, and the extra rows and
    /// columns are padding. The grid is clamped with floors of 7 rows and 30 columns, so a 5 by 20
    /// stage gives 7 by 30. Cells start at -1, and later passes overwrite earlier markers.
    /// </summary>
    private int[][] MakeMiniMap(data.StageData stage)
    {
        int goalX = -1;
        int goalY = -1;
        bool allSeen = true;
        int rows = AppData.ClampMin(stage.mapchips_.Length + 2, 7);
        int cols = AppData.ClampMin(stage.mapchips_[0].Length + 1, 30);
        int[][] map = JTool.MakeArray<int[][]>(new int[]
        {
            rows,
            cols
        });
        main.Util.ArrayInit(map, -1);
        for (int i = 0; i < stage.mapchips_.Length; i++)
        {
            for (int j = 0; j < stage.mapchips_[i].Length; j++)
            {
                int[] chip = stage.mapchips_[i][j];
                int kind = chip[2];
                int x = j + 1;
                int y = i + 1;
                // allSeen remains true only when every chip with chip[1] != -1 has already been
                // seen, which is what lets the 304 marker be drawn at the end.
                if (chip[1] != -1 && stage.visibleMapChips_[i][j] == 0)
                {
                    allSeen = false;
                }
                if (kind == 2 || kind == 1)
                {
                    goalX = j + 1;
                    goalY = i + 1;
                }
                // For kind 3 chips, the marker comes from the first neighbour whose `chip[1]` is
                // not -1. Neighbours are checked in the order right, left, down, up.
                if (kind == 3)
                {
                    if (j + 1 < stage.mapchips_[i].Length && stage.mapchips_[i][j + 1][1] != -1)
                    {
                        map[y][x] = 201;
                    }
                    else if (0 <= j - 1 && stage.mapchips_[i][j - 1][1] != -1)
                    {
                        map[y][x] = 203;
                    }
                    else if (i + 1 < stage.mapchips_.Length && stage.mapchips_[i + 1][j][1] != -1)
                    {
                        map[y][x] = 202;
                    }
                    else if (0 <= i - 1 && stage.mapchips_[i - 1][j][1] != -1)
                    {
                        map[y][x] = 200;
                    }
                }
                else
                {
                    if (chip[1] != -1)
                    {
                        map[y][x] = 100;
                    }
                    // Goal, kind 7 and event markers appear only on chips already seen. Unseen
                    // chips show only the 100 floor marker when `chip[1]` is not -1.
                    if (stage.visibleMapChips_[i][j] > 0)
                    {
                        if (kind == 2 || kind == 1)
                        {
                            map[y][x] = 204;
                        }
                        else if (kind == 7)
                        {
                            map[y][x] = 205;
                        }
                        else if (kind >= 100)
                        {
                            // Event chips index `mapEventData_` at kind minus 100. The marker
                            // depends on event type and on whether `state_` is 2.
                            data.MapEventData mapEventData = this.apdat_.mapEventData_[kind - 100];
                            if (mapEventData.type_ == 1 && mapEventData.state_ != 2)
                            {
                                map[y][x] = 206;
                            }
                            else if (mapEventData.type_ == 4)
                            {
                                if (mapEventData.state_ != 2)
                                {
                                    map[y][x] = 400;
                                }
                                else
                                {
                                    map[y][x] = 401;
                                }
                            }
                        }
                    }
                }
            }
        }
        // When goalY and goalX are still -1, which happens when no chip of kind 1 or 2 exists, this
        // index is out of range.
        if (allSeen && stage.achieveRatio_ < 10000)
        {
            map[goalY][goalX] = 304;
        }
        // Dropped items mark their cell only once it has been seen. `opt_[1]` is the column and
        // `opt_[2]` is the row.
        for (int k = 0; k < stage.fieldDropItems_.Size(); k++)
        {
            game.DataPack drop = (game.DataPack)stage.fieldDropItems_.ElementAt(k);
            int dropX = drop.opt_[1];
            int dropY = drop.opt_[2];
            if (stage.visibleMapChips_[dropY][dropX] > 0)
            {
                map[dropY + 1][dropX + 1] = 206;
            }
        }
        // Marks rescue points for quests that have state 1, quest type 4 and this same stage, once
        // their cell has been seen.
        for (int l = 0; l < this.apdat_.questList_.Size(); l++)
        {
            game.Quest quest = (game.Quest)this.apdat_.questList_.ElementAt(l);
            if (quest != null)
            {
                if (quest.state_ == 1)
                {
                    if (quest.questType_ == 4)
                    {
                        if (quest.GetStage() == stage)
                        {
                            if (quest.rescueX_ != -1)
                            {
                                if (stage.visibleMapChips_[quest.rescueY_][quest.rescueX_] > 0)
                                {
                                    map[quest.rescueY_ + 1][quest.rescueX_ + 1] = 207;
                                }
                            }
                        }
                    }
                }
            }
        }
        return map;
    }

	/// <summary>
	/// Builds a preview fighter from the unit's airplane and pilot, places it at depth 3000, and
	/// wraps it in a new field unit. A viewport reused across calls follows it with the camera, and
	/// vapour is cleared before the first trail is made.
	/// </summary>
	private void MakeViewport(game.field.FieldUnit unit)
	{
		this.fighter_ = new game.Fighter();
		this.fighter_.Init(4, unit.fighter_.airplane_, 1, unit.fighter_.pilot_, 0, 100, 100, false, 0);
		this.fighter_.SetShapeParts();
		this.fighter_.SetPosition(0f, 0f, 3000f);
		this.unit_ = new game.field.FieldUnit();
		this.unit_.Init(unit.type_, this.fighter_);
		this.fighter_.speed_ = this.fighter_.ReviseMoveSpeed(16f, (float)this.fighter_.GetBattleMoveSpeedRevise());
		this.fighter_.SetVapour(this.fighter_.airplane_.GetData().Check(4));
		if (this.viewport_ == null)
		{
			this.viewport_ = new game.field.Viewport();
		}
		this.viewport_.Init(new game.field.FieldUnit[]
		{
			this.unit_
		}, 0, 0, 100, 100, true, 0f, 0f, 3010f, 0, false, game.field.Viewport.ViewTypes.Command);
		this.viewport_.SetCameraFollow(this.fighter_, 0f, 0f, 10f, 1);
		this.apdat_.ClearVapour(this.viewport_);
		this.fighter_.MakeInitialVapour();
	}

	/// <summary>
	/// Advances the preview by one frame between BeginUpdate and EndUpdate. Vapour is added only
	/// while the fighter reports it, and the shared vapour and sky effects update in the same
	/// frame.
	/// </summary>
	private void UpdateViewport()
	{
		this.viewport_.BeginUpdate();
		this.fighter_.UpdateUpDown();
		this.fighter_.Update();
		if (this.fighter_.IsVapour())
		{
			this.fighter_.AddVapour();
		}
		this.apdat_.UpdateVapour();
		this.apdat_.field_.BlinkStarlitSky();
		this.viewport_.EndUpdate();
	}
}
}
