/*
 * Singleton surface that draws an overlay under the game view: a special button with a cost and
 * medal count, and blinking guide icons at either side. Draw returns early on the boot or title
 * form or without save data. It then picks guides from the touchGuide_ flags and the current soft
 * labels, scales drawing by the game view's ratio, and registers touch area 37 only for an enabled
 * button. Touch events and rotation clearing do nothing.
 */
using bririlin.unity.form;
using bririlin.unity.ui;
namespace surface
{
	public class GameFront : bririlin.unity.surface.SurfaceBase
	{
		/// <summary>
		/// Single shared instance, created by the first GetInstance call.
		/// </summary>
		internal static GameFront instance_;
		internal IApplication app_;
		internal Canvas canvas_;
		internal TouchEffectManager effMan_;
		internal form.FormManager formMan_;
		private int frame_;
		private GameFront()
		{
			this.app_ = IApplication.GetCurrentApp();
			this.canvas_ = Canvas.GetInstance();
			this.effMan_ = TouchEffectManager.GetInstance();
			this.formMan_ = form.FormManager.GetInstance();
			IApplication currentApp = IApplication.GetCurrentApp();
			// The surface scale is taken from the app's ratio once, at construction.
			base.SetScaleRatio(currentApp.GetScaleRatio(false));
		}
		public static GameFront GetInstance()
		{
			if (GameFront.instance_ == null)
			{
				GameFront.instance_ = new GameFront();
			}
			return GameFront.instance_;
		}
		public override void RotateClear()
		{
		}
		protected override void OnTouchEvent(bririlin.unity.surface.TouchEvent e)
		{
		}
		public override bool IsGameSurface()
		{
			return false;
		}
		public override void Draw(Graphics g)
		{
			GameView gameView = GameView.GetInstance();
			GamePad gamePad = GamePad.GetInstance();
			main.AppData appData = main.AppData.GetInstance();
			form.FormManager formManager = form.FormManager.GetInstance();
			FormBase rootForm = formManager.GetForm(0);
			// Nothing is drawn while the root form is the boot or title form, or before save data
			// exists.
			if (rootForm == appData.frmBoot_ || rootForm == appData.frmTitle_ || appData.save_ == null)
			{
				return;
			}
			FormBase topForm = formManager.GetTopForm();
			bool showLeftGuide = false;
			bool showRightGuide = false;
			// Only enabled guide entries count. Each one sets a side only while the matching soft
			// label text is shown, and entry 27 can turn on the left side through its own label.
			for (int i = 0; i < appData.touchGuide_.Length; i++)
			{
				if (appData.touchGuide_[i][0] == 1)
				{
					if (main.AppData.TOUCHGUIDE_PARAMS[i][0] == 0 && this.canvas_.GetSoftLabelR() == system.KairoText.LT(main.AppData.softLabels_[8]))
					{
						showRightGuide = true;
					}
					if (main.AppData.TOUCHGUIDE_PARAMS[i][0] == 1 && this.canvas_.GetSoftLabelL() == system.KairoText.LT(main.AppData.softLabels_[42]) && topForm.GetId() == 6 && ((form.SubForm)topForm).type_ == 181)
					{
						showLeftGuide = true;
					}
					if (i == 27 && this.canvas_.GetSoftLabelL() == system.KairoText.LT(main.AppData.softLabels_[51]))
					{
						showLeftGuide = true;
					}
				}
			}
			g.SetRenderRect(base.GetX(), base.GetY(), base.GetWidth(), base.GetHeight());
			Font font = g.GetFont(null);
			// The finally block restores the font and clears the render rect even if drawing
			// throws.
			try
			{
				int bottom = gameView.GetY() + gameView.GetHeight();
				float scale = gameView.GetScaleRatio() / 100f;
				g.PushMatrix(Matrix.Scale(scale, scale, 0f, 0f));
				// -1 hides the button, 0 draws it disabled and 1 draws it enabled; a soft label in
				// slot 2 or 3 hides it.
				int buttonState = -1;
				if (rootForm.GetId() == 3)
				{
					buttonState = (((form.FieldForm)rootForm).SpecialButtonEnable ? 1 : 0);
				}
				if (rootForm.GetId() == 4)
				{
					buttonState = (((form.BattleForm)rootForm).SpecialButtonEnable ? 1 : 0);
				}
				if (this.canvas_.GetSoftLabel(2) != null || this.canvas_.GetSoftLabel(3) != null)
				{
					buttonState = -1;
				}
				if (buttonState != -1)
				{
					int[] boundingRect = appData.resField_.seb[61].GetBoundingRect();
					int buttonX = base.GetWidth() / 2;
					int buttonY = bottom + 2;
					// The button is drawn at half size inside the view scale. While area 37 is
					// touched, it is drawn again on top in render mode 1.
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
					appData.resField_.DrawSeb(g, (float)buttonX, (float)buttonY, 61, buttonState);
					if (gameView.CheckTouch(37))
					{
						g.SetRenderMode(1, 255, 255);
						appData.resField_.DrawSeb(g, (float)buttonX, (float)buttonY, 61, buttonState);
						g.SetRenderMode();
					}
					g.PopMatrix();
					int costX = (int)((float)buttonX + 39f * scale);
					int costY = (int)((float)buttonY + 18f * scale);
					int medal = appData.GetMedal();
					int cardResetCost = appData.GetCardResetCost();
					g.BeginLocalCoordination(ref costX, ref costY);
					appData.resField_.DrawSeb(g, (float)costX, (float)costY, 62);
					g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0f, 0f));
					// The cost number uses style 38 when the medal count covers it and 41
					// otherwise.
					appData.DrawNumImage(g, (cardResetCost <= medal) ? 38 : 41, (long)cardResetCost, (float)(costX - 3), (float)(costY - 2), 0, 68);
					appData.DrawNumImage(g, 38, (long)medal, (float)(costX + 5), (float)(costY + 1), 0, 2);
					g.PopMatrix();
					g.EndLocalCoordination();
					// The touch rectangle scales the sprite's bounding rect by half the view
					// scale, so it matches the drawn button. Example: scale 1.0 and a rect width
					// of 100 give a touch width of 50.
					float touchScale = scale * 1f / 2f;
					if (buttonState == 1)
					{
						// The touch area is registered only for an enabled button, so a disabled
						// one is drawn but cannot be touched.
						GameView.AddTouch(g, 37, buttonX + (int)((float)boundingRect[0] * touchScale), buttonY + (int)((float)boundingRect[1] * touchScale), (int)((float)boundingRect[2] * touchScale), (int)((float)boundingRect[3] * touchScale), 0, bririlin.unity.surface.TouchOption.Create(2));
					}
				}
				if (showLeftGuide)
				{
					// frame_ / 10 % 2 is 0 for ten draws and then 1 for ten, so the icon moves
					// down by scale and back to blink.
					appData.resCom_.DrawSeb(g, 43f * gamePad.GetScaleRatio() / 100f, bottom + 15 + this.frame_ / 10 % 2 * scale, 205, 1);
				}
				if (showRightGuide)
				{
					appData.resCom_.DrawSeb(g, (float)base.GetWidth() - 43f * gamePad.GetScaleRatio() / 100f, bottom + 15 + this.frame_ / 10 % 2 * scale, 205, 1);
				}
				g.PopMatrix();
				// The counter advances only on draws that reach this point, so the blink pauses
				// while Draw returns early.
				this.frame_++;
			}
			finally
			{
				g.SetFont(font);
				g.ClearRenderRect();
			}
		}
	}
}
