/*
 * Runs five Tapjoy-related flows from one form class, chosen by type_: a reward notice that turns
 * the Tapjoy balance into medals, the offerwall, a movie ad, a free movie, and a currency-sale
 * notice that leads into the offerwall. Init sets up per-type state and, for the two notice types,
 * loads the billing sprites into the static resBilling_. Each tick, Update either advances frame_
 * for the notice animations or polls MyTapjoy's offer state and pops the form. Draw renders the
 * animated notice window from frame_ or a connecting indicator for the other types. The static
 * Show helpers push a new form only when no TapjoyForm of the same type is already in the
 * FormManager.
 */
using form;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.io;
using bririlin.unity.native;
using bririlin.unity.ui;
using bririlin.unity.util;
using surface;
using system.tapjoy;
using system.tapjoy.ui;
using OfferState = system.tapjoy.ui.Tapjoy.OfferState;

namespace system.form
{
    public class TapjoyForm : MyFormBase
    {
        /// <summary>
        /// Form id handed to the base constructor for every instance, whatever its type.
        /// </summary>
        public const int FORMID_TAPJOY = 907;
        /// <summary>
        /// Values for type_, fixed at construction; Init, Draw and Update each branch on them, and
        /// the static helpers compare them to find a duplicate form.
        /// </summary>
        public const int TYPE_GET_TAP_JOY = 0;
        public const int TYPE_OFFERWALL = 1;
        public const int TYPE_MOVIEAD = 2;
        public const int TYPE_FREEMOVIE = 3;
        public const int TYPE_CURRENCYSALE = 4;
        public int type_;
        /// <summary>
        /// Sprite indices into resBilling_.seb that Draw uses by name.
        /// </summary>
        internal static int RESBILLING_OWNER_L = 0;
        internal static int RESBILLING_OWNER_R = 1;
        internal static int RESBILLING_TICKET = 2;
        internal static int RESBILLING_TALK_ASSIST00R = 3;
        internal static int RESBILLING_TALK_ASSIST01R = 4;
        internal static int RESBILLING_FOUNDATION = 5;
        internal static int RESBILLING_JUMP_ASSIST00 = 6;
        internal static int RESBILLING_JUMP_ASSIST01 = 7;
        internal static int RESBILLING_GET = 8;
        internal static int RESBILLING_EFFECT00 = 9;
        private static readonly int[][] configData_ = new int[][] { new int[] { 0, 0 }, new int[] { 0, 0 }, new int[] { 0, 0 }, new int[] { 0, 0 }, new int[] { 0, 0 } };
        /// <summary>
        /// Frame from which the reward notice's delivery text starts to unroll; Draw also subtracts
        /// it from the balance line's y position.
        /// </summary>
        private const int MARKET_ITEM_GET_END_FRAME = 25;
        /// <summary>
        /// Frame from which the push prompt is drawn and animated, and from which a key press
        /// closes the notice instead of skipping ahead.
        /// </summary>
        private const int MARKET_ITEM_GET_END_FRAME2 = 50;
        private const int SE_GET = 6;
        private const int SEB_PUSH = 42;
        private MyTapjoy tapjoy_;
        /// <summary>
        /// Balance read once in Init; Update credits this same amount and subtracts it from Tapjoy,
        /// so later changes to the balance are not reflected.
        /// </summary>
        private int balance_;
        /// <summary>
        /// Tick counter advanced only by the notice types; Draw derives every animation step from
        /// it.
        /// </summary>
        private int frame_;
        /// <summary>
        /// 0 until the movie has been requested on the first Update, then 1 while the offer state
        /// is polled.
        /// </summary>
        private int process_;
        /// <summary>
        /// Extra sale text, set by ShowCurrencySale before the form is pushed.
        /// </summary>
        private string text_;
        /// <summary>
        /// Static, so every TapjoyForm instance shares the one loaded billing resource.
        /// </summary>
        internal static ResourceManager resBilling_;

        public TapjoyForm(int type) : base(FORMID_TAPJOY)
        {
            type_ = type;
        }

        public override string ToString()
        {
            return "TapjoyForm";
        }

        public override bool Init()
        {
            base.Init();
            tapjoy_ = MyTapjoy.GetInstance();
            if (type_ == TYPE_GET_TAP_JOY)
            {
                balance_ = tapjoy_.GetBalance();
                // With nothing to claim, Init returns the result of Pop, so the notice removes
                // itself before any resource is loaded or anything is drawn.
                if (balance_ <= 0)
                {
                    return Pop();
                }
                resBilling_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
                resBilling_.Load(Storage.Read(3, false, "billing.dat"), 3);
            }
            else if (type_ == TYPE_OFFERWALL)
            {
                // The offerwall is requested right away; Update then only waits on the offer
                // state.
                tapjoy_.ShowOffers();
            }
            else if (type_ == TYPE_MOVIEAD)
            {
                // Leaving process_ at 0 defers ShowMovie to the first Update.
                process_ = 0;
            }
            else if (type_ == TYPE_FREEMOVIE)
            {
                process_ = 0;
            }
            else if (type_ == TYPE_CURRENCYSALE)
            {
                process_ = 0;
                // Update closes the notice through the "back" soft label.
                SetSoftLabel(0, 3);
                resBilling_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
                resBilling_.Load(Storage.Read(3, false, "billing.dat"), 3);
            }
            return true;
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);
            // Shifts the origin to centre a 240 by 240 layout in the game area, 13 pixels lower;
            // the finally block puts it back to 0,0 even if drawing throws.
            g.SetOrigin(
            (view_.GetGameWidth() - 240) / 2,
            (view_.GetGameHeight() - 240) / 2 + 13);
            try
            {
                if (type_ == TYPE_GET_TAP_JOY)
                {
                    string s = KairoText.LT("報告");
                    int n = 4;
                    // DrawWindow returns an int array whose elements 1, 2, 6, 7, 8 and 9 anchor
                    // everything drawn inside and around the window.
                    int[] t = DrawWindow(g, 214, 118, s, 6, 4, 7, n);
                    resBilling_.DrawSeb(g, t[9] + 4, t[6] + 6, 5, 0);
                    int k = 20;
                    int l = t[9] + 46;
                    int m = t[6] + 70;
                    // j stays 0 for the first 20 frames so the character holds one pose, then
                    // follows frame_.
                    int j = 0;
                    if (frame_ >= k)
                    {
                        j = frame_;
                    }
                    data.Character c = apdat_.GetLeader();
                    if (c != null)
                    {
                        apdat_.DrawChara(g, l, m, 5, apdat_.GetBodyFrame(5, j), c, 0, 0, -1);
                    }
                    else
                    {
                        // Without a leader a fallback sprite is drawn, and j % o wraps the frame;
                        // with o = 8 at frame 21 it shows frame 5.
                        int o = resBilling_.seb[RESBILLING_JUMP_ASSIST00].GetMaxFrame();
                        resBilling_.seb[RESBILLING_JUMP_ASSIST00].DrawFrame(g, l, m, resBilling_.img, j % o);
                    }
                    l = t[9] + 14 + 10;
                    m = t[6] + 15;
                    resBilling_.DrawSeb(g, l, m, RESBILLING_TICKET);
                    resBilling_.DrawSeb(g, l + 20, m + 3, RESBILLING_GET);
                    if (frame_ >= 4 && frame_ < 20)
                    {
                        // Splits frames 4 to 19 into four effect frames; frame 13 gives (13 - 4) /
                        // 4 = 2.
                        j = (frame_ - 4) / 4;
                        resBilling_.DrawSeb(g, l + 8, m + 8, RESBILLING_EFFECT00, j);
                        if (frame_ == 4)
                        {
                            // Plays the sound again as the effect starts, in addition to the play
                            // Update makes on the first tick.
                            apdat_.PlaySe(SE_GET);
                        }
                    }
                    int w = 0;
                    // Works out to t[6] + 16, the row of the balance line.
                    m = t[6] + 41 - MARKET_ITEM_GET_END_FRAME;
                    g.SetColor(0, 128, 255);
                    if (frame_ < 10)
                    {
                        // During the first 10 frames Graph.Easing computes a horizontal offset
                        // from -80 and 0; from frame 10 w stays 0. The clip to x 117–217 hides
                        // whatever lies outside that band.
                        w = Graph.Easing(-80, 0, 10, frame_, -80);
                    }
                    g.SetClip(117, m, 100, 16);
                    g.DrawString(KairoText.LT("青空ﾒﾀﾞﾙ") + balance_ + KairoText.LT("枚"), 167 + w, m, 2);
                    g.ClearClip();
                    if (frame_ >= MARKET_ITEM_GET_END_FRAME)
                    {
                        m = t[6] + 41;
                        // The clip height grows one pixel per frame from frame 25 and is capped at
                        // the distance to the bottom of the game area; at frame 40 it is 15
                        // pixels.
                        int h = frame_ - MARKET_ITEM_GET_END_FRAME;
                        if (h > view_.GetGameHeight() - m)
                        {
                            h = view_.GetGameHeight() - m;
                        }
                        g.SetClip(0, m, view_.GetGameWidth(), h);
                        string s2 = KairoText.LT("アイテムが無事に\n届きました");
                        TextLayout.Draw(g, s2, t[9] + 102 - 4, m, 100, 30, Graphics.GetColorOfRGB(55, 55, 55), 4, 1);
                        g.ClearClip();
                    }
                    if (frame_ >= MARKET_ITEM_GET_END_FRAME2)
                    {
                        apdat_.resCom_.seb[SEB_PUSH].Draw(g, t[1] - 17, t[2] - 14, apdat_.resCom_.img);
                    }
                    GameView.AddTouch(2);
                }
                else if (type_ == TYPE_OFFERWALL)
                {
                    // The other three types only show the connecting indicator while the Tapjoy
                    // view is up.
                    ConnectForm.DrawConnect(g);
                }
                else if (type_ == TYPE_MOVIEAD)
                {
                    ConnectForm.DrawConnect(g);
                }
                else if (type_ == TYPE_FREEMOVIE)
                {
                    ConnectForm.DrawConnect(g);
                }
                else if (type_ == TYPE_CURRENCYSALE)
                {
                    string s = KairoText.LT("報告");
                    int n = 4;
                    int[] t = DrawWindow(g, 214, 118, s, 6, 4, 7, n);
                    resBilling_.DrawSeb(g, t[9] + 4, t[6] + 6, 5, 0);
                    int k = 20;
                    int l = t[9] + 46;
                    int m = t[6] + 70;
                    int j = 0;
                    if (frame_ >= k)
                    {
                        j = frame_;
                    }
                    data.Character c = apdat_.GetLeader();
                    if (c != null)
                    {
                        apdat_.DrawChara(g, l, m, 5, apdat_.GetBodyFrame(5, j), c, 0, 0, -1);
                    }
                    else
                    {
                        int o = resBilling_.seb[RESBILLING_JUMP_ASSIST00].GetMaxFrame();
                        resBilling_.seb[RESBILLING_JUMP_ASSIST00].DrawFrame(g, l, m, resBilling_.img, j % o);
                    }
                    l = t[9] + 14 + 10;
                    m = t[6] + 15;
                    // Same layout as the reward notice, but without the ticket sprite.
                    resBilling_.DrawSeb(g, l + 20, m + 3, RESBILLING_GET);
                    if (frame_ >= 4 && frame_ < 20)
                    {
                        j = (frame_ - 4) / 4;
                        resBilling_.DrawSeb(g, l + 8, m + 8, RESBILLING_EFFECT00, j);
                        if (frame_ == 4)
                        {
                            apdat_.PlaySe(SE_GET);
                        }
                    }
                    int w = 0;
                    m = t[6] + 41 - MARKET_ITEM_GET_END_FRAME;
                    g.SetColor(0, 128, 255);
                    if (frame_ < 10)
                    {
                        w = Graph.Easing(-80, 0, 10, frame_, -80);
                    }
                    g.SetClip(117, m, 100, 16);
                    g.ClearClip();
                    // With tx at 68 the offset term below is 0, so the text starts at t[6] + 9; tx
                    // is also the layout height passed to TextLayout.Draw.
                    int tx = 68;
                    if (frame_ >= 10)
                    {
                        string s2 = LT("カレンシーセールが\n始まりました！");
                        // When ShowCurrencySale supplied non-empty text, StringUtil.Replace merges
                        // it into the suffix template and the result is appended after the sale
                        // message.
                        if(text_ != null && text_.Length > 0)
                        {
                            s2 += StringUtil.Replace("\n\n<0>", text_);
                        }
                        m = t[6] + 9 -  (tx-68)/2;
                        // The text unrolls two pixels per frame from frame 10, capped at the
                        // screen bottom; at frame 30 the clip is 40 pixels high.
                        int h = (frame_ - 10) * 2;
                        if (h > view_.GetGameHeight() - m)
                        {
                            h = view_.GetGameHeight() - m;
                        }
                        g.SetClip(0, m, view_.GetGameWidth(), h);
                        TextLayout.Draw(g, s2, t[9] + 90, m, 108, tx, Graphics.GetColorOfRGB(55, 55, 55), 4, 34);
                        g.ClearClip();
                        // From frame 50 a box under the window announces that the offerwall
                        // follows, which Update opens when the notice closes.
                        if (frame_ >= MARKET_ITEM_GET_END_FRAME2)
                        {
                            g.PushFont(10);

                            int by = t[8] +12;
                            int bx = t[9];
                            int bw = t[7] - t[9];
                            apdat_.DrawRirekiBox(g, bx, by, bw);
                            g.SetColor(0,0,0);
                            g.DrawString(LT("この後、オファーウォールが表示されるよ"),  bx + bw/2, by + 7, 2);
                            g.PopFont();
                        }
                    }
                    if (frame_ >= MARKET_ITEM_GET_END_FRAME2)
                    {
                        apdat_.resCom_.seb[SEB_PUSH].Draw(g, t[1] - 17, t[2] - 14, apdat_.resCom_.img);
                    }
                    GameView.AddTouch(2);
                }
            }
            finally
            {
                g.SetOrigin(0, 0);
            }
        }

        /// <summary>
        /// Returns false only through Pop or Push; true keeps the form running.
        /// </summary>
        public override bool Update()
        {
            base.Update();
            if (type_ == TYPE_GET_TAP_JOY)
            {
                if (frame_ == 0)
                {
                    apdat_.PlaySe(SE_GET);
                }
                // Taking the remainder makes the counter come back to 0 instead of passing
                // int.MaxValue.
                frame_ = (frame_ + 1) % int.MaxValue;
                if (frame_ >= MARKET_ITEM_GET_END_FRAME2)
                {
                    apdat_.resCom_.seb[SEB_PUSH].Frame();
                }
                // The first press before frame 50 jumps to the end of the animation; a press after
                // that claims the reward.
                if (canvas_.CheckKeyPulse(1048576))
                {
                    if (frame_ < MARKET_ITEM_GET_END_FRAME2)
                    {
                        frame_ = MARKET_ITEM_GET_END_FRAME2;
                    }
                    else
                    {
                        // Medals are added and saved before the Tapjoy balance drops by the amount
                        // read in Init, and only then is the form popped.
                        apdat_.AddMedal(balance_);
                        apdat_.AutoSave();
                        tapjoy_.SubBalance(balance_);
                        return Pop();
                    }
                }
            }
            else if (type_ == TYPE_OFFERWALL)
            {
                // Polled every tick: Failed swaps this form for an error dialog, Currency closes
                // it, and any other state keeps waiting.
                OfferState state = tapjoy_.GetOfferState();
                if (state == OfferState.Failed)
                {
                    // The result of Pop is ignored; the result of pushing the dialog is what
                    // Update returns.
                    Pop();
                    return Push(SubForm.MakeDialog(LT("通信に失敗しました")));
                }
                else if (state == OfferState.Currency)
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_MOVIEAD)
            {
                // The first tick starts the movie and later ticks poll its outcome, with the same
                // handling as the offerwall.
                if (process_ == 0)
                {
                    tapjoy_.ShowMovie();
                    process_++;
                }
                else
                {
                    OfferState state = tapjoy_.GetOfferState();
                    if (state == OfferState.Failed)
                    {
                        Pop();
                        return Push(SubForm.MakeDialog(LT("通信に失敗しました")));
                    }
                    else if (state == OfferState.Currency)
                    {
                        return Pop();
                    }
                }
            }
            else if (type_ == TYPE_FREEMOVIE)
            {
                if (process_ == 0)
                {
                    // Same two-step flow as the movie ad, but through ShowFreeMovie.
                    tapjoy_.ShowFreeMovie();
                    process_++;
                }
                else
                {
                    OfferState state = tapjoy_.GetOfferState();
                    if (state == OfferState.Failed)
                    {
                        Pop();
                        return Push(SubForm.MakeDialog(LT("通信に失敗しました")));
                    }
                    else if (state == OfferState.Currency)
                    {
                        return Pop();
                    }
                }
            }
            else if (type_ == TYPE_CURRENCYSALE)
            {
                if (frame_ == 0)
                {
                    apdat_.PlaySe(SE_GET);
                }
                frame_ = (frame_ + 1) % int.MaxValue;
                if (frame_ >= MARKET_ITEM_GET_END_FRAME2)
                {
                    apdat_.resCom_.seb[SEB_PUSH].Frame();
                }
                // Soft label 3 is the one Init set up.
                if (apdat_.IsPushSoftLabel(3, 1048576))
                {
                    if (frame_ < MARKET_ITEM_GET_END_FRAME2)
                    {
                        frame_ = MARKET_ITEM_GET_END_FRAME2;
                    }
                    else
                    {
                        // ShowOfferwall only looks for an open offerwall form, so this
                        // currency-sale form does not stop it from pushing one before this form
                        // pops itself.
                        ShowOfferwall();
                        return Pop();
                    }
                }
            }
            return true;
        }

        public override bool Finish()
        {
            // resBilling_ is static, so disposing it here affects any other instance still holding
            // it.
            base.Finish();
            if (resBilling_ != null)
            {
                resBilling_.Dispose();
            }
            resBilling_ = null;
            return true;
        }

        /// <summary>
        /// Returns false when the balance is zero or less, or when a reward notice is already open;
        /// otherwise pushes one and returns true. The form reads the balance again in Init.
        /// </summary>
        public static bool AcquireBalance()
        {
            MyTapjoy tapjoy = MyTapjoy.GetInstance();
            if (tapjoy.GetBalance() <= 0)
            {
                return false;
            }
            FormManager m = FormManager.GetInstance();
            for (int i = 0; i < m.GetFormsNum(); i++)
            {
                FormBase f = m.GetForm(i);
                if (f is TapjoyForm)
                {
                    if ((f as TapjoyForm).type_ == TYPE_GET_TAP_JOY)
                    {
                        return false;
                    }
                }
            }
            m.Push(new TapjoyForm(TYPE_GET_TAP_JOY));
            return true;
        }

        public static void ShowOfferwall()
        {
            MyTapjoy tapjoy = MyTapjoy.GetInstance();

            FormManager m = FormManager.GetInstance();
            for (int i = 0; i < m.GetFormsNum(); i++)
            {
                FormBase f = m.GetForm(i);
                if (f is TapjoyForm)
                {
                    if ((f as TapjoyForm).type_ == TYPE_OFFERWALL)
                    {
                        return;
                    }
                }
            }

            // When the plugin reports the tracking restriction, a dialog with instructions is
            // pushed instead of the offerwall form.
            if (KairoPlugin.IsTapjoyRestriction())
            {
                m.Push(SubForm.MakeDialog(KairoText.LT("Tapjoyの機能をご利用する際には\n追跡型広告制限を解除し、アプリを再起動してください。\n設定アプリ > プライバシー > 広告 > 追跡型広告制限")));
            }
            else
            {
                m.Push(new TapjoyForm(TYPE_OFFERWALL));
            }
        }

        public static void ShowMovieAd()
        {
            MyTapjoy tapjoy = MyTapjoy.GetInstance();
            // Movie ad form is pushed only if none is already open.
            if (AlreadyTapjoyForm(TYPE_MOVIEAD))
            {
                return;
            }

            FormManager m = FormManager.GetInstance();
            m.Push(new TapjoyForm(TYPE_MOVIEAD));
        }

        public static void ShowFreeMovie()
        {
            MyTapjoy tapjoy = MyTapjoy.GetInstance();

            // Free movie form is pushed only if none is already open.
            if (AlreadyTapjoyForm(TYPE_FREEMOVIE))
            {
                return;
            }

            FormManager m = FormManager.GetInstance();
            m.Push(new TapjoyForm(TYPE_FREEMOVIE));
        }

        public static void ShowCurrencySale(string v)
        {
            MyTapjoy tapjoy = MyTapjoy.GetInstance();

            if (AlreadyTapjoyForm(TYPE_CURRENCYSALE))
            {
                return;
            }

            string s = string.Empty;
            // Keeps the second "_"-separated piece of v; "sale_Bonus_x" gives "Bonus", and fewer
            // than two pieces leave it empty, so Draw appends nothing.
            string[] text = StringUtil.Split(v, "_");
            if (text.Length >= 2)
            {
                s = text[1];
            }

            TapjoyForm form = new TapjoyForm(TYPE_CURRENCYSALE);
            form.text_ = s;
            FormManager m = FormManager.GetInstance();
            m.Push(form);
        }

        /// <summary>
        /// Scans every form in the FormManager by index and returns true as soon as any TapjoyForm
        /// has the given type.
        /// </summary>
        public static bool AlreadyTapjoyForm(int type)
        {
            MyTapjoy tapjoy = MyTapjoy.GetInstance();
            FormManager m = FormManager.GetInstance();
            for (int i = 0; i < m.GetFormsNum(); i++)
            {
                FormBase f = m.GetForm(i);
                if (f is TapjoyForm)
                {
                    if ((f as TapjoyForm).type_ == type)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override bool CheckMainWindow()
        {
            return false;
        }
    }
}
