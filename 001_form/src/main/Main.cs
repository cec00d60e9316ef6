/*
 * Drives the application's lifecycle. OnCreate starts the native plugin and sets the viewport,
 * surfaces and library images, then queues a splash form that leads to the title menu. It then
 * loads the soft-key and text language tables from an archive in record 1, followed by master
 * data, resources and a login key. OnUpdate runs the forms each frame, restores the music volume
 * once a jingle has finished, and chooses the frame rate; on an exception it shows a dialog, may
 * log or save error details, clears the forms and terminates when none remain. RecordStoreResume
 * frees resources one at a time so a failed record write can be flushed, then reloads them.
 */
namespace main
{
    public class Main : bririlin.unity.ui.IApplication
    {
        /// <summary>
        /// The jingle being waited on; while it is non-null, SetJingle has muted sound channel 0,
        /// and OnUpdate polls its state to decide when to restore the volume.
        /// </summary>
        public static bririlin.unity.ui.SoundBase jingle_;
        /// <summary>
        /// Frames still to wait, counted only while the jingle is in state 3 or 0, before
        /// SetJingle(null) restores the volume.
        /// </summary>
        public static int jingleWait_;
        
        public Main()
        {
            base.Init(this);
        }
        
        public static Main GetInstance()
        {
            // Casts whatever GetCurrentApp returns, so this works only while this Main is the
            // current application.
            return (Main)bririlin.unity.ui.IApplication.GetCurrentApp();
        }
        
        protected override void OnCreate()
        {
            base.OnCreate();
            native.AppPlugin.Init(bririlin.unity.util.Language.Get(), kairo.common.cfg.Config.PRINT, kairo.common.cfg.Config.BASE64_PUBLIC_KEY);
            
            SetViewport(240, 280);
            //the surfaces (view, pad, front, banner) that draw the forms and take the touches
            surface.SurfaceManager.Setup();
            //the library's images (splash, dialog windows, connecting animation)
            R.Library.Kairolib.resource = new bririlin.unity.ui.ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
            R.Library.Kairolib.resource.Load("kairolib", 3);
            
            AppData appData = AppData.GetInstance();
            bririlin.unity.ui.Canvas canvas = bririlin.unity.ui.Canvas.GetInstance();
            canvas.SetBackground(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
            
            form.FormManager formManager = form.FormManager.GetInstance();
            // The canvas is made current before the splash form is installed, so the first form
            // has a display to draw on.
            canvas.SetDisplayCurrent(this);
            //起動画面(スプラッシュ)からタイトルメニューへ
            appData.frmTitle_ = new form.SubForm(form.SubForm.TYPE_SAVE_MENU);
            appData.frmBoot_ = new bririlin.unity.form.SplashForm() { nextForm_ = appData.frmTitle_ };
            formManager.ChangeCurrentForm(appData.frmBoot_, false);
            
            //言語ファイルの読み込み
            bririlin.unity.util.JarInflater inf = null;
            // Any failure while reading the language archive is logged only when PRINT is set, and
            // startup goes on. Any table already set stays in place, and the finally block closes
            // the inflater even after an error.
            try
            {
                string[] strs = null;
                string[][] strss = null;
                inf = new bririlin.unity.util.JarInflater(bririlin.unity.io.RecordStore.ReadRecord(1, 0));
                
                //softkey.txtの読み込み
                strs = bririlin.unity.util.StringUtil.LoadStringArray(inf, "softkey.txt");
                // A missing file leaves the existing table unchanged instead of installing an
                // empty one.
                if(strs != null)
                {
                    strss = new string[strs.Length][];
                    for(int icnt = 0;icnt < strss.Length;icnt++)
                    {
                        // Each line becomes one row of tab-separated columns, for example
                        // "OK\tBack" gives ["OK", "Back"].
                        strss[icnt] = bririlin.unity.util.StringUtil.Split(strs[icnt], "\t", false, false, false);
                    }
                    bririlin.unity.util.Language.SetSoftLabelTable(strss);
                }
                
                //text.txtの読み込み
                strs = bririlin.unity.util.StringUtil.LoadStringArray(inf, "text.txt");
                if(strs != null)
                {
                    strss = new string[strs.Length][];
                    for(int icnt = 0;icnt < strss.Length;icnt++)
                    {
                        // The two-character sequence backslash-n is turned into a real newline
                        // before the split, so "A\\nB\tC" becomes ["A\nB", "C"].
                        strs[icnt] = bririlin.unity.util.StringUtil.Replace(strs[icnt], "\\n", "\n");
                        strss[icnt] = bririlin.unity.util.StringUtil.Split(strs[icnt], "\t", false, false, false);
                    }
                    bririlin.unity.util.Language.SetTextTable(strss);
                }
            }
            catch(System.Exception e)
            {
                //エラーを出力
                if(kairo.common.cfg.Config.PRINT)
                {
                    bririlin.unity.util.Log.Info(e);
                }
            }
            finally
            {
                if(inf != null)
                {
                    inf.Close();
                }
            }
            //マスターデータの読み込み
            appData.LoadMasterData();
            appData.LoadCommonResources();
            appData.LoadResources();
            // A key is generated only when GetKey returns an empty string, so an existing key is
            // kept across launches.
            if(string.Empty.Equals(system.form.LoginForm.GetKey()))
            {
                system.form.LoginForm.SetKey();
            }
        }
        
        protected override void OnUpdate()
        {
            //インスタンスの取得
            AppData appData = AppData.GetInstance();
            bririlin.unity.ui.Canvas canvas = bririlin.unity.ui.Canvas.GetInstance();
            form.FormManager formManager = form.FormManager.GetInstance();
            
            try
            {
                //FPSの設定
                formManager.SetTargetFps(20);
                //各フォームの描画
                formManager.Execute();
                
                //ジングルの停止
                if(jingle_ != null)
                {
                    if((jingle_.GetState() == 3) ||
                       (jingle_.GetState() == 0))
                    {
                        // This is a post-decrement, so with a wait of 20 the values 20 down to 1
                        // fail the test. The volume comes back on the 21st frame in which the
                        // jingle is in state 3 or 0.
                        if(jingleWait_-- <= 0)
                        {
                            //ジングルを再生しない設定にする
                            SetJingle(null, 20);
                        }
                    }
                }
                
                //FPS上限解除
                if(kairo.common.cfg.Config.FPS_UNLIMITED)
                {
                    formManager.SetTargetFps(120);
                }
                
                //早送りモード時のプレイ速度
                if(kairo.common.cfg.Config.DEBUG_FAST && canvas.CheckKeyState(16))
                {
                    formManager.SetTargetFps(400);
                }
                //スローモード時のプレイ速度
                if(kairo.common.cfg.Config.DEBUG_SLOW && canvas.CheckKeyState(1024))
                {
                    formManager.SetTargetFps(2);
                }
                
                // setTargetFps(int)より後に呼び出してください。
                //FPSの設定
                UnityEngine.QualitySettings.vSyncCount = 0;
                UnityEngine.Application.targetFrameRate = formManager.GetTargetFps();
            }
            catch(bririlin.unity.util.NotPermitException e)
            {
                //専用のダイアログ
                bririlin.unity.ui.Dialog dialog = new bririlin.unity.ui.Dialog(0, "確認");
                dialog.SetText(bririlin.unity.util.Language.LT("起動できません。", string.Empty) + "<br>" + e.DisplayMessage);
                dialog.Show();
                
                //各フォームを削除
                formManager.RemoveAllForms();
                
                if(formManager.GetFormsNum() == 0)
                {
                    Terminate();
                }
            }
            catch(System.Exception e)
            {                
                //エラーを出力
                if(kairo.common.cfg.Config.PRINT)
                {
                    bririlin.unity.util.Log.Info(e);
                }
                
                // isSp is set only in the saved-game branch, so errors raised on the title screen
                // never push an SpForm.
                bool isSp = false;
                if(appData.save_ == null)//title
                {
                    //タイトルでのエラーはエラー情報を送る
                    if(appData.sysSave_ != null && (int)appData.sysSave_.ints[6] == -1)
                    {
                        bririlin.unity.ui.Dialog dialog = new bririlin.unity.ui.Dialog(3, bririlin.unity.util.Language.LT("ｴﾗｰ"));
                        dialog.SetText(bririlin.unity.util.Language.LT("エラーが発生しました。\n問題解決の為にエラー情報を送信して頂けませんか？\n（※個人情報は送信されません）"));
                        int selIndex = dialog.Show();
                        if(selIndex == 4)
                        {
                            try
                            {
                                //設置国のログを取る
                                //国別判別でエラーが起きた時はスキップ
                                AppData.GetInstance().AddErrorLog("国ｺｰﾄﾞ:" + java.util.JLocale.GetDefault().GetCountry() + "\n");
                            }
                            catch(System.Exception)
                            {
                                //何もしない
                            }
                            AppData.GetInstance().AddErrorLog("e:" + e + "\n");
                            AppData.GetInstance().AddErrorLog("http_utl:" + bririlin.unity.io.Http.GetErrorUrl() + "\n");
                            AppData.GetInstance().AddErrorLog("http_err:" + bririlin.unity.io.Http.GetErrorText() + "\n");
                            form.SpForm.Show(e, true);
                            // This return skips the form removal and Terminate below, leaving
                            // SpForm.Show in charge of what follows.
                            return;//onUpdateを抜ける
                        }
                    }
                    else if(appData.sysSave_ == null)
                    {
                        //ダイアログの表示のみ（sysSaveはnullの為保存不可能）
                        bririlin.unity.ui.Dialog dialog = new bririlin.unity.ui.Dialog(0, bririlin.unity.util.Language.LT("ｴﾗｰ"));
                        // With no system save there is nowhere to store the error, so it is only
                        // shown.
                        dialog.SetText(bririlin.unity.util.Language.LT("", e));
                        dialog.Show();
                    }
                    else
                    {
                        bririlin.unity.ui.Dialog dialog = new bririlin.unity.ui.Dialog(0, bririlin.unity.util.Language.LT("ｴﾗｰ"));
                        dialog.SetText(bririlin.unity.util.Language.LT("エラーが発生しました。") + ((kairo.common.cfg.Config.DEBUG)?"\n" + e:""));
                        dialog.Show();
                    }
                }
                else
                {
                    //エラー情報を保存する
                    string str = "";
                    //表示中だったformを出力
                    for(int icnt = 0;icnt < formManager.GetFormsNum();icnt++)
                    {
                        // The names of all forms open at the time of the failure are added after
                        // the exception text.
                        str += formManager.GetForm(icnt) + "\n";
                    }
                    appData.sysSave_.strs[5] += e.ToString() + ":" + str;
                    // The log is capped at its last 10240 characters; a 10300-character log keeps
                    // the part from index 60 on.
                    if(appData.sysSave_.strs[5].Length() > 10240)
                    {
                        appData.sysSave_.strs[5] = appData.sysSave_.strs[5].SubstringJ(appData.sysSave_.strs[5].Length() - 10240);
                    }
                    //sysSaveの書き込み
                    try
                    {
                        // Save errors are swallowed so the dialog below is still shown.
                        appData.SaveSystem();
                    }
                    catch(System.Exception)
                    {
                        //セーブエラー
                    }
                    
                    //ダイアログの表示
                    bririlin.unity.ui.Dialog dialog = new bririlin.unity.ui.Dialog(0, bririlin.unity.util.Language.LT("ｴﾗｰ"));
                    dialog.SetText(bririlin.unity.util.Language.LT("エラーが発生しました。") + ((kairo.common.cfg.Config.DEBUG)?"\n" + e:""));
                    dialog.Show();
                    
                    // If keypad bit 2048 is held when the dialog closes, an SpForm is pushed
                    // instead of leaving the stack empty.
                    if((canvas.GetKeypadState() & 2048) != 0)
                    {
                        isSp = true;
                    }
                }
                
                if(isSp)
                {
                    //SpFormはaddFormしない
                    formManager.RemoveAllForms();
                    // Pushing after RemoveAllForms leaves one form, so the count check below skips
                    // Terminate.
                    formManager.Push(new form.SpForm(e));
                }
                else
                {
                    //各フォームを削除
                    formManager.RemoveAllForms();
                }
                
                // Terminate runs only when nothing could be kept or pushed.
                if(formManager.GetFormsNum() == 0)
                {
                    Terminate();
                }
            }
        }
        
        protected override void OnDraw()
        {
            try
            {
                form.FormManager formManager = form.FormManager.GetInstance();
                // Draw errors are always logged, whatever PRINT is set to, and the frame goes on.
                formManager.OnDraw();
            }
            catch(System.Exception e)
            {
                bririlin.unity.util.Log.Info(e);
            }
        }
        
        protected override void OnResume()
        {
            // On resume, if the login page had been opened, the user id is fetched from the server
            // by a coroutine run on the Main instance.
            if(system.form.LoginForm.isOpenLoginPage())
            {
                system.form.LoginForm loginForm = new system.form.LoginForm();
                GetInstance().StartCoroutine(loginForm.GetUsrObjIdFromSrv(system.form.LoginForm.GetKey()));
            }
        }
        
        //ポーズされたときに呼ばれる
        protected override void OnSuspend()
        {
            //アクセス解析データを送信
            analytics.AnalyticsTracker.DispatchPageView();
        }

        protected override void OnDestroy()
        {
            // Releases what AppPlugin.Init set up in OnCreate.
            native.AppPlugin.Finish();
        }
        
        //ジングルを再生したい場合に設定する
        public static void SetJingle(bririlin.unity.ui.SoundBase sound, int wait = 20)
        {
            AppData appData = AppData.GetInstance();
            bririlin.unity.ui.SoundPlayer soundPlayer = bririlin.unity.ui.SoundPlayer.GetInstance();
            
            jingle_ = sound;
            jingleWait_ = wait;
            // A jingle mutes channel 0 so it plays alone. Clearing it restores channel 0 to
            // sysSave_.ints[3] * 51, for example 5 gives 255, so sysSave_ must be loaded before
            // SetJingle(null) is called.
            if(jingle_ == null)
            {
                soundPlayer.SetVolume(0, (int)appData.sysSave_.ints[3] * 51);
            }
            else
            {
                soundPlayer.SetVolume(0, 0);
            }
        }
        
        public static bririlin.unity.ui.SoundBase GetJingle()
        {
            return jingle_;
        }
        
        public override bririlin.unity.form.FormManagerBase GetFormManager()
        {
            // The app-specific FormManager singleton is handed to the base class under its base
            // type.
            return (bririlin.unity.form.FormManagerBase)form.FormManager.GetInstance();
        }
    }
    
    
    
    /**
    * RecordStoreが書き込みに失敗したときリトライするクラス
    */
    public class RecordStoreResume : bririlin.unity.io.RecordStoreListener
    {
        
        public RecordStoreResume() : base()
        {
            //nop
        }
        
        /**
        * 戻り値が true であれば、リトライをします。
        * 戻り値が false の場合、例外を発生させます。
        */
        public bool OnWriteRecordError(java.io.DataOutputStream dos, System.Exception err)
        {
            // When a write fails, resources are freed one row at a time, with a flush tried after
            // each. The first flush that succeeds stops the loop, and every row that may have been
            // freed is then reloaded.
            AppData appData = AppData.GetInstance();
            java.lang.JInteger resType = new java.lang.JInteger(0);
            // Each row holds a type tag, the resource to free and the raw record indexes to reload
            // it from. Both rows use the same resType object, so the reference checks below always
            // match.
            object[][] resParams = new object[][]{
                new object[]{resType, appData.resResident_, new int[]{2}},
                new object[]{resType, appData.resCom_,      new int[]{1}},
            };
            
            // Counts the rows that may have been freed. It rises with step in the loop header, but
            // break skips that increment, so a break at step 0 leaves it at 1, and a break at step
            // 1 leaves it at 2.
            int iCntMax = 1;
            
            try
            {
                for(int step = 0;step < resParams.Length;step++,iCntMax++)
                {
                    //1回の開放で記録できなければ、順に削減していく
                    if(kairo.common.cfg.Config.PRINT)
                    {
                        bririlin.unity.util.Log.Info("書き込み失敗:step-" + step, (System.Exception)null);
                    }
                    
                    java.lang.JInteger jInteger = (java.lang.JInteger)resParams[step][0];//type
                    if(jInteger == resType)
                    {
                        bririlin.unity.ui.ResourceManager resource = (bririlin.unity.ui.ResourceManager)resParams[step][1];//res
                        if(resource == null)
                        {
                            // A null resource is skipped with no flush attempt, though the loop
                            // header still advances iCntMax.
                            continue;
                        }
                        else
                        {
                            resource.Dispose(true);
                        }
                    }
                    
                    // Memory is collected after the dispose, before the flush is tried again.
                    Util.Gc();
                    
                    //処理ここから
                    try
                    {
                        dos.Flush();
                        break;
                    }
                    catch(System.Exception)
                    {
                        //最後まで失敗した場合
                        if(step == resParams.Length - 1)
                        {
                            //終了 - RecordStoreのtryCatchに任せる。
                            return false;
                        }
                    }
                }
            }
            finally
            {
                // The clamp keeps the reload loop inside resParams whatever the count reached.
                if(iCntMax > resParams.Length)
                {
                    iCntMax = resParams.Length;
                }
                for(int iCnt = 0;iCnt < iCntMax;iCnt++)
                {
                    java.lang.JInteger jInteger = (java.lang.JInteger)resParams[iCnt][0];//type
                    if(jInteger == resType)
                    {
                        bririlin.unity.ui.ResourceManager resource = (bririlin.unity.ui.ResourceManager)resParams[iCnt][1];//res
                        int[] rawIndex = (int[])resParams[iCnt][2];//rawIndex
                        if(resource == null)
                        {
                            continue;
                        }
                        else
                        {
                            for(int i = 0;i < rawIndex.Length;i++)
                            {
                                try
                                {
                                    // Each freed resource is reloaded from record 1 at its raw
                                    // index. Failures are ignored so one bad reload does not block
                                    // the rest.
                                    resource.LoadStart(bririlin.unity.io.RecordStore.ReadRecord(1, rawIndex[i]), 3);
                                }
                                catch(System.Exception)
                                {
                                    //何もしない
                                }
                            }
                        }
                    }
                }
            }
            
            // True is returned after a successful flush, and also when every resource was null so
            // no flush was tried.
            return true;//リトライ
        }
        
    }
}
