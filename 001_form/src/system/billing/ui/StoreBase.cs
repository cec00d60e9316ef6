/*
 * Wraps Unity IAP as the store listener. Init splits the payment-product list and registers each
 * catalogue row with a product type. The store then answers asynchronously through OnInitialized
 * or OnInitializeFailed. Purchases and Apple restores start the store action and then spin with
 * JThread.Yield until the matching callback clears a shared flag, so the calling thread blocks for
 * the whole exchange. ProcessPurchase records each receipt in receipts_, which inventory queries,
 * consumption, payment completion and the illegal-receipt list all read or change. Save and Load
 * persist both receipt lists behind a version number, while a separate restore-request integer
 * lives in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityPurchasing = UnityEngine.Purchasing;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using system.billing.util;
using bririlin.unity.system;
using TapjoyUnity;
using java.io;
using java.lang;
using bririlin.common.cfg;

namespace system.billing.ui
{
	/// <summary>
	/// ストアBaseクラス
	/// </summary>
	public abstract class StoreBase : UnityPurchasing.IStoreListener
	{
        /// <summary>
        /// 復元要求値
        /// </summary>
        public enum RestoreResult
        {
            /// <summary>
            /// 完了
            /// </summary>
            Complete = 0,
            /// <summary>
            /// 失敗
            /// </summary>
            Faild = 1
        }

        /// <summary>課金情報を保存するバージョン</summary>
        public const int VERSION = 103;

        /// <summary>購入者</summary>
        private UnityPurchasing.IStoreController storeController_;

        /// <summary>特殊購入機能</summary>
        private UnityPurchasing.IExtensionProvider storeExtensionProvider_;

        /// <summary>資金決済アイテム</summary>
        internal static string[] PAYMENT_PRODUCTS;

        /// <summary>購入処理済み</summary>
        private static bool isPurchaseProcessed_;

        /// <summary>購入情報</summary>
        private static Purchase processPurchaseResult_;

        /// <summary>購入情報</summary>
        private List<Receipt> receipts_ = new List<Receipt>();

        /// <summary>不正ID情報</summary>
        private List<Receipt> illegalReceipts_ = new List<Receipt>();

        /// <summary>Kairoｻｰﾋﾞｽ</summary>
        private static BririlinService ks_ = null;

        /// <summary>復元結果</summary>
        private RestoreResult restoreResult_;

        /// <summary>復元情報フラグ</summary>
        private bool isRestoreProcessed_;

        /// <summary>再起動復元要求キー</summary>
        private const string RESTORE_KEY = "_restore_transactions";

        /// <summary>消費型課金</summary>
        protected const int TYPE_CONSUMABLE = 0x00;

		/// <summary>非継続課金</summary>
		protected const int TYPE_NON_CONSUMABLE = 0x01;

		/// <summary>継続課金(サブスクリプション)</summary>
		protected const int TYPE_SUBSCRIPTION = 0x02;

        /// <summary>表示処理共通メソッド用変数</summary>
        private static IApplication.UIMethod en;

		/// <summary>
		/// クエリに必要な情報を取得する
		/// </summary>
		/// <returns>情報</returns>
		public abstract BillingItem[] GetItems();

        /// <summary>
        /// GetReceipts
        /// </summary>
        /// <returns>Receiptリスト</returns>
        public List<Receipt> GetReceipts()
        {
            // Returns the live field, not a copy, so a caller that edits the list changes what is
            // later searched, completed and saved.
            return receipts_;
        }

        /// <summary>
        /// Kairoﾏﾈｰｼﾞｬにて使用する初期化処理
        /// </summary>
        /// <param name="data">資金決済アイテム情報</param>
        /// <param name="paymentProduct">製品ID情報</param>
        /// <param name="subscription">サブスクリプション商品</param>
        public virtual void Init(string[][] data, string paymentProduct, params string[] subscription)
        {
            // 資金決済アイテム取得
            ks_ = BririlinService.GetInstance();
            // Reset before parsing, so an empty paymentProduct leaves no IDs from an earlier Init
            // and IsPaymentProduct then matches nothing.
            PAYMENT_PRODUCTS = new string[0];
            if (paymentProduct.Length > 0)
            {
                // 「,」で分割
                PAYMENT_PRODUCTS = paymentProduct.Split(',');
            }

            // 初期化または保持
            if (storeController_ == null)
            {
                // 初期化処理
                InitializePurchasing(data, paymentProduct, subscription);
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="data">課金アイテム情報</param>
        /// <param name="paymentProduct">資金決済アイテム情報</param>
        /// <param name="subscriptions">ｻﾌﾞｽｸﾘﾌﾟｼｮﾝ商品リスト</param>
        private void InitializePurchasing(string[][] data, string paymentProduct, string[] subscriptions)
        {
            // Returns early once OnInitialized has stored both the controller and the extension
            // provider, so the catalogue is only built while that callback has not yet arrived.
            if (IsInitialized())
            {
                return;
            }
            // A null params array, passed explicitly, is treated as no subscriptions.
            if (subscriptions == null)
            {
                subscriptions = new string[0];
            }
            List<string> _subscriptions = new List<string>();
            for (int i = 0; i < subscriptions.Length; i++)
            {
                // Each argument may hold several comma-separated IDs, which are trimmed, with
                // blanks dropped; for example {"a, b", " ,c"} becomes a, b, c.
                string[] _productIDs = subscriptions[i].Split(',');
                foreach (string _productID in _productIDs)
                {
                    string productID = _productID.Trim();
                    if (productID.Length > 0)
                    {
                        _subscriptions.Add(productID);
                    }
                }
            }
            subscriptions = _subscriptions.ToArray();

            // 公開鍵の設定
            UnityPurchasing.ConfigurationBuilder builder = UnityPurchasing.ConfigurationBuilder.Instance(UnityPurchasing.StandardPurchasingModule.Instance());
            // The Google Play public key is set on the builder before any product is added.
            builder.Configure<UnityPurchasing.IGooglePlayConfiguration>().SetPublicKey(Config.BASE64_PUBLIC_KEY);

            // 課金IDの登録
            foreach (string[] row in data)
            {
                // Column 0 is the billing ID, column 1 the flag string and column 2 the product
                // ID; column 7 is an optional '|'-separated list of platform tags. Rows with fewer
                // than three columns throw here.
                string _billing_id = row[0];
                string _item_flags = row[1];
                string _item_id = row[2];
                string _disable_endian = 7 < row.Length ? row[7] : string.Empty; // 対応端末

                // アイテムフラグの設定
                int _flags = 0;
                // A '1' at position i of the flag string sets bit i. For example, "101" gives 5:
                // bit value 1 marks a consumable, and bit value 4 excludes the row.
                for (int i = 0; i < row[1].Length; i++)
                {
                    char _flag = row[1][i];
                    if (_flag == '1')
                    {
                        _flags |= (1 << i);
                    }
                }
                // A non-empty column 7 keeps the row only if one tag fits the running type, "and"
                // with APPLI_TYPE 2 or "ios" with APPLI_TYPE 3; otherwise bit value 4 is forced
                // on. A missing or empty column 7 adds no restriction.
                if (_disable_endian != null && _disable_endian.Length > 0)
                {
                    bool _isSupport = false;
                    string[] _types = _disable_endian.Split('|');
                    foreach (string _type in _types)
                    {
                        if (_type == "and" && Config.APPLI_TYPE == 2)
                        {
                            _isSupport = true;
                        }
                        if (_type == "ios" && Config.APPLI_TYPE == 3)
                        {
                            _isSupport = true;
                        }
                    }
                    if (_isSupport == false)
                    {
                        _flags |= 4;
                    }
                }
                // 非対応端末
                if ((_flags & 4) != 0)
                {
                    // Excluded rows are never added to the builder, so the store controller has no
                    // product for them and GetProductType throws for their IDs.
                    continue;
                }

                // サブスクリプションの判定
                int productType = -1;
                // Subscriptions are matched by substring, so subscription ID "sub" also marks
                // "item_sub_01". A subscription match takes precedence over the consumable flag.
                foreach (string subscription in subscriptions)
                {
                    // サブスクリプション商品であるか
                    if (_item_id.Contains(subscription))
                    {
                        productType = TYPE_SUBSCRIPTION;
                        break;
                    }
                }
                // Without a subscription match, flag bit value 1 decides: set gives consumable,
                // clear gives non-consumable.
                if (productType == -1)
                {
                    // 消費型であるか
                    if ((_flags & 1) != 0)
                    {
                        productType = TYPE_CONSUMABLE;
                    }
                    else
                    {
                        productType = TYPE_NON_CONSUMABLE;
                    }
                }

                //エラー計測
                //非消費型商品の中に、資金決済アイテムが存在する場合
                if (CheckPaymentProduct_NonConsumable(productType, _item_id, paymentProduct))
                {
                    // Throwing here aborts the whole catalogue, so UnityPurchasing.Initialize is
                    // never called and IsInitialized stays false.
                    throw new System.Exception("非消費型の資金決済アイテムが存在します。" + _item_id);
                }

                // プラットフォーム別商品IDに変換するよ
                _item_id = BillingItem.GetPlatformProductID(_item_id);

                // シミュレートしたUnityPlatformに対し、検索するStore名を登録します。
                UnityPurchasing.IDs ids = new UnityPurchasing.IDs();
                // The converted ID is registered under both the Apple App Store and Google Play
                // store names. After the loop, Initialize hands the builder to the store with this
                // instance as the listener.
                ids.Add(_item_id, "AppleAppStore");
                ids.Add(_item_id, "GooglePlay");

                if (productType == TYPE_CONSUMABLE)
                {
                    builder.AddProduct(_item_id, UnityPurchasing.ProductType.Consumable, ids);
                }
                else if (productType == TYPE_NON_CONSUMABLE)
                {
                    builder.AddProduct(_item_id, UnityPurchasing.ProductType.NonConsumable, ids);
                }
                else if (productType == TYPE_SUBSCRIPTION)
                {
                    builder.AddProduct(_item_id, UnityPurchasing.ProductType.Subscription, ids);
                }
                else
                {
                    throw new Exception("不正な課金IDが存在します。" + _billing_id + ":" + _item_id);
                }
            }

            // 初期化時、非同期でinAppPurchaseで登録したカタログの情報を取得しに行きます
            UnityPurchasing.UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// チェック　資金決済アイテム(非消費型アイテムの場合)
        /// </summary>
        /// <param name="productType">アイテムタイプ</param>
        /// <param name="productID">アイテムID</param>
        /// <param name="paymentProduct">資金決済アイテム</param>
        /// <returns>資金決済アイテム値</returns>
        public virtual bool CheckPaymentProduct_NonConsumable(int productType, string productID, string paymentProduct)
        {
            //非消費型であるかつ、課金アイテムIDが資金決済アイテム値が含まれていれば、エラーの為
            if (productType != TYPE_CONSUMABLE && (productID.Contains(paymentProduct)))
            {
                // Consumable rows always give false; any other type gives true when productID
                // contains paymentProduct as a substring. The method is virtual, so subclasses may
                // replace the rule.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 初期化されているか
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsInitialized()
        {
            // 購入者、特殊購入機能が初期化されているか確認し、結果を返す
            return storeController_ != null && storeExtensionProvider_ != null;
        }

        /// <summary>
        /// 初期化完了している状態まで待機
        /// </summary>
        protected void WaitForInitialized()
        {
            // 初期化完了していない
            while (!IsInitialized())
            {
                // OnInitializeFailed only logs and leaves both fields null, so after a failed
                // initialization this loop keeps yielding without returning.
                JThread.Yield();
            }
        }

        /// <summary>
        /// 購入処理
        /// </summary>
        /// <param name="productId">商品ID</param>
        /// <returns>購入情報</returns>
        public Purchase LaunchPurchaseFlow(string productId)
        {
            // Cleared first so that a failed, missing or thrown purchase yields null;
            // ProcessPurchase fills it and OnPurchaseFailed clears it again.
            processPurchaseResult_ = null;
            try
            {
                if (this.IsInitialized())
                {
                    //プラットフォームからプロダクト情報を取得
                    UnityPurchasing.Product product = this.storeController_.products.WithID(productId);

                    // 商品が見つかった場合、かつ、購入対象である場合
                    if (product != null && product.availableToPurchase)
                    {
                        // The flag must be set before the store call, because ProcessPurchase (in
                        // its finally) or OnPurchaseFailed clears it to end the wait loop below.
                        // Until one of those callbacks writes Complete, the restore request stays
                        // at Faild.
                        isPurchaseProcessed_ = true;
                        SetRestoreRequest((int)RestoreResult.Faild);

                        // The purchase is started through RunOnUiThread, and this method then
                        // waits below for a store callback.
                        IApplication.GetCurrentApp().RunOnUiThread(() =>
                        {
                            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                            {
                                // On Android a payload is passed along: "C" plus 40 characters,
                                // each picked by a random byte modulo the 63-character alphabet.
                                // For example, byte 200 gives 200 % 63 = 11, which is 'b'.
                                string token = "C";
                                string tokens = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_";
                                System.Security.Cryptography.RandomNumberGenerator rngc = System.Security.Cryptography.RandomNumberGenerator.Create();
                                byte[] code = new byte[40];
                                rngc.GetBytes(code);
                                for (int i = 0; i < code.Length; i++)
                                {
                                    token += tokens.CharAt(code[i] % tokens.Length);
                                }
                                this.storeController_.InitiatePurchase(product, token);
                            }
                            else
                            {
                                this.storeController_.InitiatePurchase(product);
                            }
                        }, false);


                        // Blocks until a store callback clears isPurchaseProcessed_. The result is
                        // whatever ProcessPurchase stored, or null if it threw or the purchase
                        // failed.
                        while (isPurchaseProcessed_)
                        {
                            JThread.Yield();
                        }
                        return processPurchaseResult_;
                    }
                    else
                    {
                        // 商品が見つからない、または購入対象ではない
                        Log.Info("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    }
                }
                else
                {
                    // 初期化していない
                    Log.Info("BuyProductID FAIL. Not initialized.");
                }
            }
            catch (System.Exception e)
            {
                // 購入処理中にエラー
                Log.Info("BuyProductID: FAIL. Exception during purchase. " + e);
                // 購入は処理されていない
                isPurchaseProcessed_ = false;
            }
            // Reached when the store is not initialized, the product is missing or not
            // purchasable, or an exception was caught.
            return null;
        }

        /// <summary>
        /// 復元処理
        /// </summary>
        /// <returns>復元情報</returns>
        public RestoreResult Restore()
        {
            // 初期化が終了していない
            if (!IsInitialized())
            {
                Log.Info("RestorePurchases FAIL. Not initialized.");
                // Without initialization the result is Faild on every platform, and no restore
                // request is written.
                restoreResult_ = RestoreResult.Faild;
            }
            else
            {
                // IOSまたは、Mac
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer ||
                    UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer)
                {
                    Log.Info("RestorePurchases started ...");
                    // Set before RestoreTransactions so that the wait loop below and
                    // HasIncompletePayments both see a restore in progress; the callback clears
                    // it.
                    isRestoreProcessed_ = true;

                    // Apple拡張機能で復元
                    var _appleAppExtenson = storeExtensionProvider_.GetExtension<UnityPurchasing.IAppleExtensions>();
                    _appleAppExtenson.RestoreTransactions((result) =>
                    {
                        // The callback turns the boolean into restoreResult_, which Restore
                        // returns once the loop ends.
                        restoreResult_ = (result ? RestoreResult.Complete : RestoreResult.Faild);
                        isRestoreProcessed_ = false;
                        Log.Info("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                    });

                    while (isRestoreProcessed_)
                    {
                        JThread.Yield();
                    }
                    // After an Apple restore the request is written as Complete whatever the
                    // restore result was.
                    SetRestoreRequest((int)RestoreResult.Complete);
                }
                else
                {
                    // Other platforms make no store call and report Complete at once.
                    restoreResult_ = RestoreResult.Complete;
                }
            }
            return restoreResult_;
        }

        /// <summary>
        /// 初期化実行時、呼び出しされる
        /// </summary>
        /// <param name="controller">IStore</param>
        /// <param name="extensions">IExtension</param>
        public void OnInitialized(UnityPurchasing.IStoreController controller, UnityPurchasing.IExtensionProvider extensions)
        {
            Log.Info("[StoreBase] OnInitialized: PASS");
            // Storing both references is what makes IsInitialized true, releasing
            // WaitForInitialized and enabling purchase, restore and inventory calls.
            storeController_ = controller;
            storeExtensionProvider_ = extensions;
        }

        /// <summary>
        /// 初期化失敗実行時、呼び出しされる
        /// </summary>
        /// <param name="error">InitializationFailureReason</param>
        public void OnInitializeFailed(UnityPurchasing.InitializationFailureReason error)
        {
            // Only logs, so the controller stays null and every path that checks IsInitialized
            // keeps failing.
            Log.Info("[StoreBase] OnInitializeFailed InitializationFailureReason:" + error);
        }

        /// <summary>
        /// 購入処理完了時、呼び出しされる
        /// </summary>
        /// <param name="args">PurchaseEventArgs</param>
        /// <returns>結果</returns>
        public UnityPurchasing.PurchaseProcessingResult ProcessPurchase(UnityPurchasing.PurchaseEventArgs args)
        {
            UnityPurchasing.Product product = args.purchasedProduct;

            // 成功していたら、Restoreで復元不可にする
            SetRestoreRequest((int)RestoreResult.Complete);

            try
            {
                // The receipt wraps the purchased product; its Purchase becomes the value that the
                // waiting LaunchPurchaseFlow returns.
                Receipt _receipt = new Receipt(product, null);
                processPurchaseResult_ = _receipt.GetPurchase();
                // Tapjoy is notified here only for purchases started by LaunchPurchaseFlow in this
                // run, since the flag is still set, and only for non-ticket products. Ticket
                // products may be reported later from CompletePayment with type "medal".
                if (isPurchaseProcessed_ && !_receipt.IsTicketProduct())
                {
                    // TapJoy送信
                    SendTapJoy(_receipt, "item");
                }
                // 新規レシートであるか
                bool _isNew = true;

                // 消費型では無い場合
                if (product.definition.type != UnityPurchasing.ProductType.Consumable)
                {
                    // 要素数分
                    foreach (Receipt receipt in receipts_)
                    {
                        //IDが同じだったら
                        if (receipt.GetProductID() == _receipt.GetProductID())
                        {
                            // 複製
                            receipt.Copy(_receipt);
                            // For non-consumables and subscriptions, every stored receipt with the
                            // same product ID takes the new data, and no new entry is added.
                            _isNew = false;
                        }
                    }
                }
                for (int index = 0; index < receipts_.Count; index++)
                {
                    // A receipt that Equals one already stored is not added again; this holds for
                    // consumables too.
                    if (receipts_[index].Equals(_receipt))
                    {
                        _isNew = false;
                    }
                }
                if (_isNew)
                {
                    // 新規
                    receipts_.Add(_receipt);
                }
            }
            catch (Exception e)
            {
                processPurchaseResult_ = null;
                if (Config.DEBUG)
                {
                    UnityEngine.Debug.LogError(e.Message);
                }
                // Pending leaves the transaction unfinished in the store. The finally block still
                // releases the waiting purchase flow, which then gets null.
                return UnityPurchasing.PurchaseProcessingResult.Pending;
            }
            finally
            {
                isPurchaseProcessed_ = false;
            }
            // Complete tells the store the transaction is finished. For consumables, the receipt
            // in receipts_ is then the record that ConsumeItem and the payment methods work on.
            return UnityPurchasing.PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// TapJoy送信
        /// </summary>
        /// <param name="receipt">受領書</param>
        /// <param name="type">送信タイミング</param>
        private void SendTapJoy(Receipt receipt, string type)
        {
            Log.Info("---- send tapjoy info ----");
            Log.Info("[ send timing : " + type + " ]");

            // Runs on the UI thread, and any exception inside is only logged, so a tracking
            // failure never reaches the purchase flow.
            IApplication.GetCurrentApp().RunOnUiThread(() =>
            {
                try
                {
                    UnityPurchasing.Product _product = storeController_.products.WithID(receipt.GetProductID());
                    // Subscriptions go to TrackPurchase with the store ID, currency code and local
                    // price. They are skipped when VerificationReceipt(true) yields null.
                    if (_product.definition.type == UnityPurchasing.ProductType.Subscription)
                    {
                        // サブスクリプション
                        string _verification = receipt.VerificationReceipt(true);
                        Log.Info("[ verification : " + _verification + " ]");
                        if (_verification == null)
                        {
                            return;
                        }
                        Log.Info("[ send subscription ]");
                        Log.Info("[ productID : " + _product.definition.storeSpecificId + " ]");
                        Log.Info("[ CurrencyCode : " + _product.metadata.isoCurrencyCode + " ]");
                        Log.Info("[ Price : " + ((double)_product.metadata.localizedPrice) + " ]");
                        Tapjoy.TrackPurchase(_product.definition.storeSpecificId,
                                             _product.metadata.isoCurrencyCode,
                                             (double)_product.metadata.localizedPrice,
                                             null);
                        return;
                    }

                    // Other products go to the Google Play tracking call. Json.GetSendTapJoy
                    // returns the SKU, purchase data and signature in array positions 0, 1 and 2.
                    string[] data = Json.GetSendTapJoy(receipt.GetReceipt(), storeController_.products.all);
                    string sku = data[0];
                    string purchase = data[1];
                    string signature = data[2];

                    Log.Info("[ receipt : " + receipt.GetReceipt() + " ]");
                    Log.Info("[ sku : " + sku + " ]");
                    Log.Info("[ purchase : " + purchase + " ]");
                    Log.Info("[ signature : " + signature + " ]");

                    Tapjoy.TrackPurchaseInGooglePlayStore(sku, purchase, signature, null);
                }
                catch (Exception e)
                {
                    Log.Info(e);
                }
            }, true);
        }

        /// <summary>
        /// 購入失敗時、呼び出しされる
        /// </summary>
        /// <param name="product">Product</param>
        /// <param name="failureReason">PurchaseFailureReason</param>
        public void OnPurchaseFailed(UnityPurchasing.Product product, UnityPurchasing.PurchaseFailureReason failureReason)
        {
            // 失敗していたら、Restoreで復元不可にする
            SetRestoreRequest((int)RestoreResult.Complete);

            // 購入処理完了済み通知
            isPurchaseProcessed_ = false;
            // Clearing the flag above releases the wait in LaunchPurchaseFlow, which returns null.
            // Writing Complete as the restore request mirrors the success path.
            processPurchaseResult_ = null;
            Log.Info(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                        product.definition.storeSpecificId, failureReason));
        }

        /// <summary>
        /// クエリ
        /// </summary>
        /// <param name="querySkuDetails">課金情報</param>
        /// <param name="moreItemSkus">他課金情報1</param>
        /// <param name="checkSubscription">継続課金</param>
        /// <returns>問い合わせ結果</returns>
        public Inventory QueryInventory(bool querySkuDetails, List<string> moreItemSkus, bool checkSubscription = false)
        {
            // Only moreItemSkus is collected. A null or empty list returns an empty Inventory
            // without touching the store controller, so that case works before initialization.
            List<string> _moreItemSkus = new List<string>();
            List<string>[] checkList = new List<string>[] { moreItemSkus };
            foreach (List<string> chk in checkList)
            {
                if (chk == null)
                {
                    continue;
                }
                for (int s = 0; s < chk.Count; s++)
                {
                    _moreItemSkus.Add(chk[s]);
                }
            }
            if (_moreItemSkus.Count <= 0)
            {
                return new Inventory();
            }

            Inventory _inventory = new Inventory();
            // Walks every registered product and skips those not requested. Purchase and signature
            // start from Json.AdjustJson on the product and may be replaced from stored receipts
            // below.
            foreach (UnityPurchasing.Product _product in storeController_.products.all)
            {
                string productId = _product.definition.storeSpecificId;
                string itemType = Receipt.GetItemType(_product);
                string purchase = Json.AdjustJson(_product);
                string signature = Json.ReadJSon(purchase, "signature");
                string detailedJson = Json.GetDetailJson(_product);
                bool exist = false;

                // 指定の商品IDである
                for (int c = 0; c < _moreItemSkus.Count; c++)
                {
                    if (productId.Equals(_moreItemSkus[c]))
                    {
                        exist = true;
                        break;
                    }
                }
                if (!exist)
                {
                    continue;
                }

                // AdjustJsonがされていない & 非消費アイテムである
                if (purchase == null && _product.definition.type != UnityPurchasing.ProductType.Consumable)
                {
                    // JSON取得できませんでした。取得前にBuyProductIdされた場合に発生します。
                    // 以前に購入しており、それをRestore
                    foreach (Receipt receipt in receipts_)
                    {
                        // 消費型
                        if (receipt.GetProductType() == UnityPurchasing.ProductType.Consumable)
                        {
                            continue;
                        }
                        // 指定の商品ID
                        if (receipt.GetProductID() == productId)
                        {
                            // 商品情報
                            purchase = receipt.GetJson();
                            // 署名済情報
                            signature = Json.ReadJSon(purchase, "signature");
                            // For a non-consumable with no JSON from the product, the first stored
                            // non-consumable receipt with the same product ID supplies purchase
                            // and signature.
                            break;
                        }
                    }
                }
                // isSend decides whether a Purchase enters the inventory. SKU details are added
                // separately whenever detailed JSON exists, even for products left out.
                bool isSend = true;

                // 消費型 or Json取得できなかったアイテムは除く
                if (_product.definition.type == UnityPurchasing.ProductType.Consumable)
                {
                    // A consumable is listed only when it has a stored receipt that is not
                    // consumed and, for payment products, already has paymentComplete_ set. The
                    // first such receipt supplies the JSON. For example, a payment receipt with
                    // paymentComplete_ false is left out and remains for
                    // ProcessIncompletePayments.
                    isSend = false;
                    foreach (Receipt receipt in receipts_)
                    {
                        // 指定された商品IDでは無い
                        if (receipt.GetProductID() != productId)
                        {
                            continue;
                        }
                        // 消費済み
                        if (receipt.IsConsume())
                        {
                            continue;
                        }
                        // 資金決済アイテム & 資金決済完了していない
                        if (IsPaymentProduct(productId) && !receipt.paymentComplete_)
                        {
                            // 処理していないので復元対象
                            continue;
                        }

                        // 指定の商品ID
                        // 商品情報
                        purchase = receipt.GetJson();
                        // 署名済情報
                        signature = Json.ReadJSon(purchase, "signature");
                        isSend = true;
                        break;
                    }

                }
                else if (purchase == null)
                {
                    // A non-consumable that still has no JSON after the receipt fallback is left
                    // out.
                    isSend = false;
                }

                // サブスク所持状態
                if (checkSubscription && _product.definition.type == UnityPurchasing.ProductType.Subscription)
                {
                    // With checkSubscription, subscriptions are decided again from scratch. One is
                    // listed only if a receipt for it yields an expiry (index 1 of
                    // GetSubscriptionTime) later than ClockTime.GetTime(); a null or unparsable
                    // time keeps it out.
                    isSend = false;
                    purchase = null;
                    foreach (Receipt receipt in receipts_)
                    {
                        // 指定の商品IDではない
                        if (receipt.GetProductID() != productId)
                        {
                            continue;
                        }
                        // 商品情報
                        string _ver = receipt.VerificationReceipt(true);

                        // 契約期間取得
                        long[] _date = GetSubscriptionTime(_ver, productId);

                        if (_date != null)
                        {
                            Log.Info("ProductId:" + productId);
                            Log.Info("現在:" + GetRealTimeStr(ClockTime.GetTime()));
                            Log.Info("終了:" + GetRealTimeStr(_date[1]));
                            Log.Info(ClockTime.GetTime() < _date[1] ? "期間内" : "契約終了");
                        }


                        // 契約完了
                        if (_date != null && ClockTime.GetTime() < _date[1])
                        {
                            isSend = true;
                            purchase = receipt.GetJson();
                            // 署名済情報
                            signature = Json.ReadJSon(purchase, "signature");
                            break;
                        }
                    }
                }
                if (isSend)
                {
                    _inventory.AddPurchase(new Purchase(itemType, purchase, signature));
                }

                // Jsonがnullではない
                if (detailedJson != null)
                {
                    _inventory.AddSkuDetails(new SkuDetails(detailedJson));
                }
            } // 保有商品LOOP END

            // 商品情報を返します
            return _inventory;
        }

        /// <summary>
        /// 日付文字列取得
        /// </summary>
        /// <param name="timeMillis">日付</param>
        /// <returns>文字列</returns>
        public static string GetRealTimeStr(long timeMillis)
        {
            // The month is 0-based, hence the +1. Day, hour, minute and second are padded to two
            // digits with '0', and the year is not padded.
            java.util.JCalendar calendar = java.util.JCalendar.GetInstance();
            calendar.SetTimeZone(java.util.JTimeZone.GetDefault());
            var now = new java.util.JDate();
            now.SetTime(timeMillis);
            calendar.SetTime(now);
            return calendar.Get(1) + "年" +
                (calendar.Get(2) + 1) + "月" +
                StringUtil.FormatString("" + calendar.Get(5), 2, '0') + "日" +
                StringUtil.FormatString("" + calendar.Get(11), 2, '0') + "時" +
                StringUtil.FormatString("" + calendar.Get(12), 2, '0') + "分" +
                StringUtil.FormatString("" + calendar.Get(13), 2, '0') + "秒";
        }

        /// <summary>
        /// 消費
        /// </summary>
        /// <param name="purchase">購入情報</param>
        /// <returns>消費状態</returns>
        public bool ConsumeItem(Purchase purchase)
        {
            // Matches by exact JSON text. Returns false when no receipt matches or it is already
            // consumed, so a second call for the same purchase returns false.
            Receipt receipt = SearchReceipt(purchase.GetOriginalJson());
            // レシート情報が無い
            if (receipt == null)
            {
                return false;
            }
            // 消費している
            if (receipt.IsConsume())
            {
                return false;
            }

            // 消費処理
            receipt.Consume();
            return true;
        }

        /// <summary>
        /// レシートを検索します。
        /// </summary>
        /// <param name="json">情報</param>
        /// <returns>受領書</returns>
        public Receipt SearchReceipt(string json)
        {
            // Linear search with string equality: the first receipt whose JSON equals the argument
            // is returned, and null means none matched.
            foreach (Receipt receipt in receipts_)
            {
                if (receipt.GetJson() == json)
                {
                    return receipt;
                }
            }
            return null;
        }

        /// <summary>
        /// アイテムタイプ
        /// </summary>
        /// <param name="productID">プロダクトID</param>
        /// <returns>アイテムの種類</returns>
        public UnityPurchasing.ProductType GetProductType(string productID)
        {
            // Looks up by store-specific ID and throws for any ID not registered, including rows
            // excluded during initialization.
            foreach (UnityPurchasing.Product _product in storeController_.products.all)
            {
                if (_product.definition.storeSpecificId == productID)
                {
                    return _product.definition.type;
                }
            }
            throw new Exception("[ 存在しないproductID : " + productID + " ]");
        }

        /// <summary>
        /// 未処理の資金決済を取得する
        /// </summary>
        /// <returns>Receiptリスト情報</returns>
        public List<Receipt> GetIncompletePayments()
        {
            // Collects ticket-product receipts whose paymentComplete_ is still false, in receipts_
            // order; HasIncompletePayments applies the same two tests.
            List<Receipt> _payments = new List<Receipt>();
            foreach (Receipt _receipt in receipts_)
            {
                if (_receipt.paymentComplete_)
                {
                    continue;
                }
                if (!_receipt.IsTicketProduct())
                {
                    continue;
                }
                _payments.Add(_receipt);
            }
            return _payments;
        }

        /// <summary>
        /// パーチェスがあるか
        /// </summary>
        /// <returns>true or false</returns>
        public bool HasIncompletePayments()
        {
            // 復元状態
            if (isRestoreProcessed_)
            {
                // During an Apple restore this reports nothing pending, so
                // ProcessIncompletePayments does nothing until the restore callback clears the
                // flag.
                return false;
            }
            // 要素数分
            foreach (Receipt receipt in receipts_)
            {
                if (receipt.paymentComplete_)
                {
                    continue;
                }
                if (!receipt.IsTicketProduct())
                {
                    continue;
                }
                return true;
            }

            // 以外
            return false;
        }

        /// <summary>
        /// 決済処理
        /// </summary>
        /// <param name="purchase">購入情報</param>
        /// <returns>購入情報</returns>
        protected Purchase CompletePayment(Purchase purchase)
        {
            // 要素数分
            foreach (Receipt receipt in receipts_)
            {
                // Order IDs are compared with ==, and each matching receipt is marked complete
                // unless a zero purchase time makes the method return or throw first.
                if (receipt.GetOrderId() != purchase.GetOrderId())
                {
                    continue;
                }
                // 決済未完了
                if (!receipt.paymentComplete_)
                {
                    // Tapjoy is notified only the first time a receipt completes, because
                    // paymentComplete_ is set right after.
                    SendTapJoy(receipt, "medal");
                }
                receipt.paymentComplete_ = true;

                // サブスクリプション商品の場合、期間を指しているデータが取得できない可能性がある為、
                // 再度購入情報を再取得し直す
                if (purchase.GetPurchaseTime() == 0)
                {
                    // A purchase time of 0 calls SetTime, which returns null here, so the receipt
                    // is reset to incomplete and the exception reaches ProcessIncompletePayment.
                    Purchase _retry = SetTime(receipt);
                    if (_retry == null || _retry.GetPurchaseTime() <= 0)
                    {
                        receipt.paymentComplete_ = false; // 正しい期間が取得できるまでは、完了しない
                        throw new Exception();
                    }
                    return _retry;
                }
            }
            // Returns the argument unchanged when no receipt matches or the purchase time is
            // non-zero.
            return purchase;
        }

        /// <summary>
        /// 不正決済
        /// </summary>
        /// <param name="purchase">購入情報</param>
        protected void IllegalPayment(Purchase purchase)
        {
            // Walks backwards so that Remove does not shift entries not yet visited. Every receipt
            // with the order ID moves to illegalReceipts_, which Save persists.
            for (int i = receipts_.Count - 1; i >= 0; i--)
            {
                Receipt receipt = receipts_[i];
                if (receipt.GetOrderId() != purchase.GetOrderId())
                {
                    continue;
                }
                if (Config.DEBUG)
                {
                    Log.Info("IllegalPayment[" + receipt.GetProductID() + "][" + receipt.GetOrderId() + "]");
                }
                illegalReceipts_.Add(receipt);
                receipts_.Remove(receipt);
            }
        }

        /// <summary>
        /// 購入処理完了している
        /// </summary>
        /// <param name="purchase">購入情報</param>
        /// <returns>true or false</returns>
		public bool IsCompletePayment(Purchase purchase)
        {
            // 情報が無い
            if (purchase == null)
            {
                return false;
            }
            foreach (Receipt receipt in receipts_)
            {
                // オーダーIDが不一致
                if (receipt.GetOrderId() != purchase.GetOrderId())
                {
                    continue;
                }
                if (!receipt.IsTicketProduct())
                {
                    continue;
                }
                // The first ticket receipt with a matching order ID decides the answer; non-ticket
                // receipts are skipped and never count as complete.
                return receipt.paymentComplete_;
            }
            return false;
        }

		/// <summary>
		/// 未処理のパーチェスを完了させる
		/// </summary>
		/// <param name="item">品目</param>
		/// <param name="purchase">購入情報</param>
		public void ProcessIncompletePayment(BillingItem item, Purchase purchase)
		{
			// Items whose provision type is not a payment product return without any change or
			// save.
			if (!IsPaymentProduct(item.GetProvisionType()))
			{
				return;
			}

			BririlinBase base_ = BririlinBase.GetInstance();
			// The cast requires this store to be a BillingManager; any other subclass throws
			// InvalidCastException here, before the try.
			BillingManager manager = (BillingManager)(System.Object)this;

			try
			{
				// Reserved saving is off while the payment is recorded and is turned back on in
				// finally after an explicit Save. The illegal-purchase return and rethrown errors
				// therefore also save once.
				base_.SetReserveSaveEnable(false);

				// provision_ is cleared before the server call and stays false if that call or
				// CompletePayment fails.
				item.provision_ = false;

				try
				{
					BririlinBase _base = BririlinBase.GetInstance();
					// Records the payment with order ID, token, provision value and count 1. An
					// IllegalPurchaseException moves the receipt to the illegal list and skips
					// granting.
					_base.AddPaymentMoney(item.GetProductId(), purchase.GetOrderId(), purchase.GetToken(), item.GetProvisionValue(), 1, false);
					
					// 決済処理
					purchase = CompletePayment(purchase);
				}
				catch (bririlin.unity.system.payment.IllegalPurchaseException)
				{
					IllegalPayment(purchase);
					return;
				}
				catch (Exception e)
				{
					// 復元通信エラー
					throw e;
				}

				// Granting runs only after AddPaymentMoney and CompletePayment both succeed, and
				// the item receives the purchase that CompletePayment returned.
				base_.AccessCounter(0, "purchase");
				item.SetPurchase(purchase);
				manager.Purchase(item);
				manager.UpdateApplyTask(true);
			}
			finally
			{
				base_.Save();
				base_.SetReserveSaveEnable(true);
			}
		}

		/// <summary>
		/// 未処理の資金決済を完了させる(起動時用)
		/// </summary>
		protected void ProcessIncompletePayments()
		{
			if (!HasIncompletePayments())
			{
				return;
			}
			// Works on a separate snapshot and takes its head each pass, so IllegalPayment
			// removing entries from receipts_ does not disturb the loop. Receipts with no matching
			// item are dropped from the snapshot but stay incomplete in receipts_. An exception
			// stops the loop.
			List<Receipt> _receipts = GetIncompletePayments();
			while (_receipts.Count > 0)
			{
				// GetItems is called again for every receipt, and null entries in its array are
				// skipped.
				BillingItem[] _items = GetItems();
				Receipt _receipt = _receipts[0];
				BillingItem _item = null;
				foreach (BillingItem item in _items)
				{
					if (item != null && item.GetProductId() == _receipt.GetProductID())
					{
						_item = item;
						break;
					}
				}
				if (_item != null)
				{
					ProcessIncompletePayment(_item, _receipt.GetPurchase());
				}
				_receipts.RemoveAt(0);
			}
		}
		
		/// <summary>
		/// 日付を指定
		/// </summary>
		/// <param name="receipt">購入情報</param>
		/// <returns>期間情報</returns>
		private Purchase SetTime(Receipt receipt)
		{
			return null;
		}

		/// <summary>
		/// JSONデータを取り出す
		/// </summary>
		/// <param name="json">情報</param>
		/// <param name="orderId">オーダーID</param>
		/// <param name="key">キー</param>
		/// <returns>JSON情報</returns>
		private string GetUnityJson(string json, string orderId, string key)
		{
			// Finds the object in the receipt's "in_app" array whose transaction_id equals orderId
			// and returns its value for key; null when the array or the transaction is missing.
			List<string> _receipt_data = GetSplitReceipt(json, "in_app");
			if (_receipt_data == null)
			{
				return null;
			}
			for (int i = 0; i < _receipt_data.Count; i++)
			{
				string _temp_id = Json.ReadJSon(_receipt_data[i], "transaction_id");
				if (_temp_id != orderId)
				{
					continue;
				}
				return Json.ReadJSon(_receipt_data[i], key);
			}
			return null;
		}
		
		/// <summary>
		/// サブスクリプション有効開始日時/終了日時取得
		/// </summary>
		/// <param name="json">情報</param>
		/// <param name="productID">プロダクトID</param>
		/// <returns>サブスク情報リスト</returns>
		public static long[] GetSubscriptionTime(string json, string productID)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				// Both fields must parse as long, and a missing or non-numeric value is logged and
				// yields null. Index 0 holds the start and index 1 the expiry, which
				// QueryInventory compares with ClockTime.GetTime().
				long startTimeMillis = long.Parse(Json.ReadJSon(json, "startTimeMillis"));
				long expiryTimeMillis = long.Parse(Json.ReadJSon(json, "expiryTimeMillis"));
				return new long[] { startTimeMillis, expiryTimeMillis };
			}
			catch (Exception e)
			{
				Log.Info(e);
			}
			return null;
		}

		/// <summary>
		/// 処理済みのレシート情報を取得する
		/// </summary>
		/// <param name="json">情報</param>
		/// <param name="key">キー</param>
		/// <returns>文字情報</returns>
		private static List<string> GetSplitReceipt(string json, string key)
		{
			// A character scan rather than a JSON parser: text between the first '[' after the key
			// and the next ']' is buffered.
			if (!json.Contains(key))
			{
				return null;
			}
			int startIdx = json.IndexOf(key);
			bool isRead = false;
			string buffer = string.Empty;
			for (int i = startIdx; i < json.Length; i++)
			{
				if (json[i] == '[')
				{
					isRead = true;
					continue;
				}
				if (json[i] == ']')
				{
					break;
				}
				if (!isRead)
				{
					continue;
				}

				buffer += json[i];
			}
			List<string> list = new List<string>();
			isRead = false;
			string temp = string.Empty;
			// The buffer is split at braces, with each run between '{' and '}' becoming one entry
			// without its braces and a leading comma skipped. For example, {"a":1},{"b":2} gives
			// "a":1 and "b":2.
			for (int i = 0; i < buffer.Length; i++)
			{
				if (buffer[i] == '{')
				{
					isRead = true;
					temp = string.Empty;
					continue;
				}
				else
				{
					if (buffer[i] == '}')
					{
						isRead = false;
						list.Add(temp);
						temp = string.Empty;
						continue;
					}
					else
					{
						if (isRead)
						{
							if (temp.Length == 0 && buffer[i] == ',')
							{
								continue;
							}
							temp += buffer[i];
						}
					}
				}
			}
			return list;
		}

		#region メンテナンス
		/// <summary>
		/// 入金の状態を取得する
		/// </summary>
		public bool CheckPaymentMaintenance()
		{
			// Returns false when GetPaymentMoney succeeds. A -1 result or any exception shows an
			// error dialog, using Http's text when its error code is non-zero, and rethrows. The
			// method therefore never returns true.
			bool _isDisplay = true;

			try
			{
				BririlinBase _base = BririlinBase.GetInstance();
				// 入金状態の確認
				int result = _base.GetPaymentMoney();

				if (result == -1)
				{
					throw new Exception();
				}
				_isDisplay = false;
			}
			catch (Exception e)
			{
				// エラー用ダイアログ生成
				string message = Language.LT("通信に失敗しました");
				if (Http.GetErrorCode() != 0)
				{
					message = Http.GetErrorText();
				}
				Dialog dialog = new Dialog(2, Language.LT("ｴﾗｰ"));
				dialog.SetText(message);
				dialog.Show();
				throw e;
			}

			return _isDisplay;
		}
		#endregion

		#region 永続化
		/// <summary>
		/// セーブを行う
		/// </summary>
		/// <param name="stream">出力先</param>
		public void Save(OutputStream stream)
		{
			// The layout is version, receipt count, receipts, illegal count, then illegal
			// receipts, and Load reads them in the same order.
			StreamUtil.WriteInt(stream, VERSION);
			StreamUtil.WriteInt(stream, receipts_.Count);
			for (int i = 0; i < receipts_.Count; i++)
			{
				receipts_[i].Save(stream);
			}
            // 不正ID情報
			StreamUtil.WriteInt(stream, illegalReceipts_.Count);
			for (int i = 0; i < illegalReceipts_.Count; i++)
			{
				illegalReceipts_[i].Save(stream);
			}
		}

		/// <summary>
		/// ロード処理を行う
		/// </summary>
		/// <param name="stream">入力先</param>
		public void Load(InputStream stream)
		{
			// An empty stream leaves both lists unchanged.
			if (0 < stream.Available())
			{
				// Data at version 100 sets the restore request to Faild, but only when PlayerPrefs
				// holds none yet (-1).
				int _version = StreamUtil.ReadInt(stream);
                // version1.0.0対応
                if (_version == 100 && GetRestoreRequest() == -1)
                {
                    SetRestoreRequest((int)RestoreResult.Faild);
                }
				receipts_ = new List<Receipt>();
				int _receiptCount = StreamUtil.ReadInt(stream);
				for (int i = 0; i < _receiptCount; i++)
				{
					receipts_.Add(Receipt.Load(stream));
				}

                // Only version 101 data carries an extra restore-state int after the receipts. 1
                // maps to Faild and any other value to Complete, and it is applied only when no
                // request is stored.
                if (_version == 101)
                {
                    // Version1.0.1対応
                    int restoreState = StreamUtil.ReadInt(stream);
                    if (GetRestoreRequest() == -1)
                    {
                        SetRestoreRequest(restoreState == 1 ? (int)RestoreResult.Faild : (int)RestoreResult.Complete);
                    }
                }
                // The illegal list is read only if bytes remain; otherwise the existing
                // illegalReceipts_ is kept as it was.
                if (stream.Available() > 0)
				{
                    // 不正ID情報
                    illegalReceipts_ = new List<Receipt>();
					int _illegalReceiptCount = StreamUtil.ReadInt(stream);
					for (int i = 0; i < _illegalReceiptCount; i++)
					{
						illegalReceipts_.Add(Receipt.Load(stream));
					}
					if (Config.DEBUG)
					{
						Log.Info("--- illegalReceipts_.Count(" + illegalReceipts_.Count + ") ---");
						for (int i = 0; i < illegalReceipts_.Count; i++)
						{
							Log.Info("    illegalReceipts_[" + i + "]" + illegalReceipts_[i].GetProductID());
						}
					}
				}
			}
		}

        /// <summary>
        /// 復元要求値
        /// </summary>
        /// <returns>復元要求値</returns>
        protected static int GetRestoreRequest()
        {
            // PlayerPrefs is read through RunOnUiThread, and -1 means no request has ever been
            // stored.
            return (int)IApplication.GetCurrentApp().RunOnUiThread(() =>
            {
                return PlayerPrefs.GetInt(RESTORE_KEY, -1);
            }, true);
        }

        /// <summary>
        /// 復元要求値設定
        /// </summary>
        /// <param name="request">要求値</param>
        protected static void SetRestoreRequest(int request)
        {
            // PlayerPrefs.Save writes the value out immediately so that it survives a restart.
            IApplication.GetCurrentApp().RunOnUiThread(() =>
            {
                PlayerPrefs.SetInt(RESTORE_KEY, request);
                PlayerPrefs.Save();
            }, true);
        }
		#endregion

		/// <summary>
		/// 復元処理フロー
		/// </summary>
		/// <param name="message">メッセージ</param>
		/// <returns>復元状態</returns>
		public bool CallRestoreFlow(out string message)
		{
			// Works through BillingManager.GetInstance rather than this instance. A failed restore
			// returns false with a language-dependent message, and an exception returns false with
			// Http.GetErrorText.
			try
			{
				// 課金管理クラス
				BririlinService ks = BririlinService.GetInstance();
				// 課金SDKクラス
				BillingManager manager = BillingManager.GetInstance();

				// 復元処理
				RestoreResult _result = manager.Restore();
				if (_result != RestoreResult.Complete)
				{
					// 復元に失敗した場合
					message = Language.Japanese() ? "復元エラー" : "Error";
					return false;
				}
				// 課金情報を更新
				manager.UpdateBillingItems(false);
				// 期限が切れていたら戻す
				manager.UpdateApplyTask(false);
				message = Language.Japanese() ? "課金情報の復元が完了しました。" : "Purchase info restored.";
				return true;
			}
			catch (Exception e)
			{
				Log.Info(e);
				message = Http.GetErrorText();
				return false;
			}
		}
		
		/// <summary>
		/// 資金決済判定
		/// </summary>
		/// <param name="productId">プロダクトID</param>
		/// <returns>true or false</returns>
		internal static bool IsPaymentProduct(string productId)
		{
			if (PAYMENT_PRODUCTS == null)
			{
				return false;
			}
			for (int i = 0; i < PAYMENT_PRODUCTS.Length; i++)
			{
				// Each entry must match a whole underscore-delimited segment. For example, with
				// entry "gem", both "shop_gem_10" and "gem" match, but "gems_10" does not.
				if (Regex.IsMatch(productId, "(_|^)" + PAYMENT_PRODUCTS[i] + "(_|$)"))
				{
					return true;
				}
			}
			return false;
		}
    }
}
