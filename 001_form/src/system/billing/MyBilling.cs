/*
 * Extends BillingManager with this app's product table and what each purchase does. The
 * constructor stores the app, form manager and app data in static fields that the later methods
 * use. ExecuteApplyTask routes a task to a talk form, a notice form, Provisioning or Cancel.
 * Provisioning applies the "ad" or medal effect and then always calls the base version, and Cancel
 * for "ad" undoes the touch value that Provisioning set.
 */
using System;

using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.form;
using java.lang;

using global::system.billing.ui;
using global::form;
using main;

namespace system.billing
{
	public class MyBilling : BillingManager
	{
		internal static IApplication app_;
		internal static FormManager fm_;
		internal static AppData apdat_;

		public static int SHOP_OWNER = 9;

		public const int ITEM_AD_OFF = 0;
		public const int ITEM_GOLD_WAPPEN = 20;
		public const int ITEM_PLATINUM_WAPPEN = 21;
		public const int MEDAL_MAX = -1;

		public static MyBilling GetInstance()
		{
			// The instance lives in BillingManager.instance_, and Init runs only when that
			// instance is first created.
			if (BillingManager.instance_ == null)
			{
				BillingManager.instance_ = new MyBilling();
				((MyBilling)BillingManager.instance_).Init();
			}
			return (MyBilling)BillingManager.instance_;
		}

		public const string MEDAL_PRODUCT = "medal";

		private MyBilling()
		{
			app_ = IApplication.GetCurrentApp();
			fm_ = (FormManager)app_.GetFormManager();
			apdat_ = AppData.GetInstance();

			BillingManager.BASE64_PUBLIC_KEY = new SecureString("YOUR_BASE64_PUBLIC_KEY");
		}

		private string[][] GetBillingTable()
		{
			// Labels go through Language.LT for every language code except "en-US"; the two wappen
			// rows always do.
			bool j = Language.GetLanguageCode() != "en-US";	
			return new string[][] {

				//各商品
				new string[] { "00", "0010", "ad_off_case0", j ? Language.LT("広告OFF", "\0") : "Remove ads", "\0", "0", "\0" },
				new string[] { "10", "1100", "medal_24_case0", j ? Language.LT("青空ﾒﾀﾞﾙ|枚|枚ｾｯﾄ", "\0") : "Medal||Medal", "\0", "0", "\0" },
				new string[] { "11", "1100", "medal_70_case0", j ? Language.LT("青空ﾒﾀﾞﾙ|枚|枚ｾｯﾄ", "\0") : "Medal||Medal", "\0", "0", "\0" },
				new string[] { "12", "1100", "medal_180_case0", j ? Language.LT("青空ﾒﾀﾞﾙ|枚|枚ｾｯﾄ", "\0") : "Medal||Medal", "\0", "0", "\0" },
				new string[] { "13", "1100", "medal_400_case0", j ? Language.LT("青空ﾒﾀﾞﾙ|枚|枚ｾｯﾄ", "\0") : "Medal||Medal", "\0", "0", "\0" },
				new string[] { "14", "1100", "medal_650_case0", j ? Language.LT("青空ﾒﾀﾞﾙ|枚|枚ｾｯﾄ", "\0") : "Medal||Medal", "\0", "0", "\0" },
				new string[] { "20", "0100", "gldwpn_on_case0_00", Language.LT("ｺﾞｰﾙﾄﾞ･ﾜｯﾍﾟﾝ", "\0"), "\0", "1", "\0" },
				new string[] { "21", "0100", "pltwpn_on_case0_00", Language.LT("ﾌﾟﾗﾁﾅ･ﾜｯﾍﾟﾝ", "\0"), "\0", "1", "\0" },
			};
		}
  
		public void Init()
		{
			// The third argument is an array holding one comma-joined string.
			Init(
			GetBillingTable(),
			MEDAL_PRODUCT,
			new string[] { "ad,gldwpn,pltwpn" }
			);
		}

		public override bool ExecuteApplyTask(ApplyTask task)
		{
			// This check has to come before IsGiftScript, so a gift with talk text shows its talk
			// form first; every path returns true.
			if (task.IsGift() && task.talkText_ != null)
			{
				fm_.Push(SubForm.MakeTalkForm(task.talkCharaId_, SecureString.ToString(task.talkText_), "\0"));
				Provisioning(task);
				return true;
			}
			if (task.IsGiftScript())
			{
				Provisioning(task);
				return true;
			}
			else if (task.type_ == 0)
			{
				// With notice_ set, the task is attached to the pushed SubForm instead of being
				// provisioned here.
				if (task.notice_)
				{
					SubForm subform = new SubForm(174);
					subform.applyTask_ = task;
					fm_.Push(subform);
				}
				else
				{
					Provisioning(task);
				}
			}
			else if (task.type_ == 1)
			{
				Cancel(task);
			}
			return true;
		}

		public override void Provisioning(ApplyTask task)
		{
			string provisionType = SecureString.ToString(task.provisionType_);
			int provisionValueI = task.provisionValueI_.Get();

			if (task.IsGiftScript())
			{
				// The first character of the gift string is dropped before it is stored in
				// compensations_.
				apdat_.compensations_.Add(task.gift_.Get().Substring(1));
				apdat_.Push(new SubForm(202));
			}
			else if (provisionType.Equals("ad"))
			{
				// 有広告モードを消す！
				FormBase form = fm_.GetTopForm();
				// Provisioning stores -1 here, while Cancel stores an orientation value under the
				// same key.
				form.SetTouchValue(0x000b0000, -1);
				try
				{
					// A failed save is ignored, so the base provisioning still runs.
					apdat_.SaveSystem();
				}
				catch (System.Exception) { }

				// 購入したら広告が消えるよと表示する
				if (task.notice_)
				{
					// The event form and the three talk forms are pushed onto form one after
					// another, in this order.
					fm_.Push(form, SubForm.MakeEvent("0&" + KairoText.LT("画面が広くなって<br>さらに<co=60,100,200>横回転</co>も<br>可能になりました!"), "\0"));
					// 購入完了しました
					fm_.Push(form, SubForm.MakeTalkForm(0, KairoText.LT("無事に広告表示が解除されたようですね！"), "\0"));
					fm_.Push(form, SubForm.MakeTalkForm(0, KairoText.LT("さらに、画面の回転に対応しました!!ﾒﾆｭｰ｢ｼｽﾃﾑ｣-｢設定変更｣から横回転のON/OFFが切り替えられます。"), "\0"));
					fm_.Push(form, SubForm.MakeTalkForm(0, KairoText.LT("画面も変わって新しい気分で<br>経営を進めていきましょう!"), "\0"));
				}
			}
			else if (provisionType.Equals(MEDAL_PRODUCT))
			{
				// The medal count comes from provisionValueI_, and task.item_ goes to AddMedal
				// with it.
				apdat_.AddMedal(provisionValueI, task.item_);
			}

			// Runs after every branch, including provision types not handled above.
			base.Provisioning(task);
		}

		public override void Cancel(ApplyTask task)
		{
			string provisionType = SecureString.ToString(task.provisionType_);
			int provisionValueI = task.provisionValueI_.Get();

			if (provisionType.Equals("ad"))
			{
				// 広告を消すのをやめる
				int o = app_.GetOrientation();
				// A landscape window moves the orientation one step round modulo 4; for example, o
				// = 3 becomes 0.
				if (app_.GetWidth() > app_.GetHeight())
				{
					// 端末※アプリは横だけどアプリケーションは縦固定
					o = (o + 1) % 4;
				}
				FormBase form = fm_.GetTopForm();
				form.SetTouchValue(0x000b0000, o);
				try
				{
					apdat_.SaveSystem();
				}
				catch (System.Exception) { }
			}

			base.Cancel(task);
		}

		/**
		 * ゲームプレイ中かどうか
		 */
		public override bool CheckPlayingGame()
		{
			if (base.CheckPlayingGame())
			{
				return true;
			}			
			// Only the form at index 0 is checked; if it is alive with an id other than 0 or 1,
			// the game counts as in play.
			FormBase gameForm = fm_.GetForm(0);
			if (gameForm != null && gameForm.IsAlive())
			{
				int id = gameForm.GetId();
				if (id != 0 && id != 1)
				{
					return true;
				}
			}
			return false;
		}
	}
}
