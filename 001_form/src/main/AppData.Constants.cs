namespace main {
	using data;

	using java.util;

	using System;





	  /// <summary>
	  /// Holds only fixed window sizes and event codes, plus four event lists set at run time.
	  /// Every const below is copied into each caller when it is compiled, so changing a value
	  /// needs every user rebuilt, not only this file.
	  /// </summary>
	  public partial class AppData : bririlin.unity.ui.SaveRecorder {
		// ========================================
		// 定数

		//================================
		// 定数

		// インフォメーションウィンドウ1
		public const int    WINDOW1_WIDTH = 194;        // 横幅
		/// <summary>
		/// Each window has its own width and height pair in pixels. Many share 218 by 186, but they
		/// are separate constants, so resizing one dialog never changes another.
		/// </summary>
		public const int    WINDOW1_HEIGHT = 128;        // 高さ

		// インフォメーションウィンドウ2
		public const int    WINDOW2_WIDTH = 228;        // 横幅
		public const int    WINDOW2_HEIGHT = 172;        // 高さ

		// インフォメーションウィンドウ3
		public const int    WINDOW3_WIDTH = 218;        // 横幅
		public const int    WINDOW3_HEIGHT = 170;        // 高さ
    
		// ダイアログ1
		public const int    WINDOW4_WIDTH = 222;        // 横幅
		/// <summary>
		/// Dialogs here are taller than the information windows above. The heights range from 120
		/// to 252 across the table.
		/// </summary>
		public const int    WINDOW4_HEIGHT = 216;        // 高さ
		
		// ダイアログ2
		public const int    WINDOW5_WIDTH = 222;        // 横幅
		public const int    WINDOW5_HEIGHT = 186;        // 高さ
    
		// ダイアログ3
		public const int    WINDOW6_WIDTH = 230;        // 横幅
		public const int    WINDOW6_HEIGHT = 225;        // 高さ

		// ダイアログ4
		public const int    WINDOW7_WIDTH = 218;        // 横幅
		public const int    WINDOW7_HEIGHT = 186;        // 高さ

		// インフォメーションウィンドウ4
		public const int    WINDOW8_WIDTH = 218;        // 横幅
		public const int    WINDOW8_HEIGHT = 170;        // 高さ
    
		// コピー失敗ダイアログ
		public const int    WINDOW9_WIDTH = 218;        // 横幅
		public const int    WINDOW9_HEIGHT = 202;        // 高さ
    
		// コピー成功ダイアログ
		public const int    WINDOW10_WIDTH = 218;        // 横幅
		public const int    WINDOW10_HEIGHT = 192;        // 高さ
    
		// マゴロ家の引越し
		public const int    WINDOW11_WIDTH = 218;        // 横幅
		public const int    WINDOW11_HEIGHT = 204;        // 高さ
    
		// マゴロ家特選品の仕入れ
		public const int    WINDOW12_WIDTH = 218;        // 横幅
		public const int    WINDOW12_HEIGHT = 186;        // 高さ
    
		// 輸送飛行機でのチーム編成
		public const int    WINDOW13_WIDTH = 222;        // 横幅
		public const int    WINDOW13_HEIGHT = 214;        // 高さ
		
		// 星型ゴールドダイアログ
		public const int    WINDOW14_WIDTH = 231;        // 横幅
		public const int    WINDOW14_HEIGHT = 186;        // 高さ
    
		// 装備品を失いました。
		public const int	WINDOW15_WIDTH = 218;			// 横幅
		public const int	WINDOW15_HEIGHT = 186;		// 高さ
    
		// 武器屋 ダイアログ
		public const int	WINDOW16_WIDTH = 218;			// 横幅
		public const int	WINDOW16_HEIGHT = 186;		// 高さ
    
		// アイテム画面 売却ダイアログ
		public const int	WINDOW17_WIDTH = 228;			// 横幅
		public const int	WINDOW17_HEIGHT = 186;		// 高さ
    
		// 雑貨屋 ダイアログ
		public const int	WINDOW18_WIDTH = 218;			// 横幅
		public const int	WINDOW18_HEIGHT = 186;		// 高さ
    
		// 包帯製造ダイアログ
		public const int	WINDOW19_WIDTH = 218;			// 横幅
		public const int	WINDOW19_HEIGHT = 223;		// 高さ
    
		// 雑貨屋 売却ダイアログ
		public const int	WINDOW20_WIDTH = 218;			// 横幅
		public const int	WINDOW20_HEIGHT = 186;		// 高さ
    
		// 装備品の買取
		public const int	WINDOW21_WIDTH = 218;			// 横幅
		public const int	WINDOW21_HEIGHT = 186;		// 高さ
    
		// 武器弾薬の元帳
		public const int	WINDOW22_WIDTH = 222;			// 横幅
		public const int	WINDOW22_HEIGHT = 198;		// 高さ
    
		// 補給トラックの積み込み
		public const int	WINDOW23_WIDTH = 230;			// 横幅
		/// <summary>
		/// Same size as WINDOW6, 230 by 225, but kept as its own pair.
		/// </summary>
		public const int	WINDOW23_HEIGHT = 225;		// 高さ

		// 残念な知らせ
		public const int	WINDOW24_WIDTH = 208;			// 横幅
		public const int	WINDOW24_HEIGHT = 176;		// 高さ
    
		// 結果報告
		public const int	WINDOW25_WIDTH = 218;			// 横幅
		public const int	WINDOW25_HEIGHT = 186;		// 高さ
    
		// クエスト完遂報告
		public const int	WINDOW26_WIDTH = 218;			// 横幅
		public const int	WINDOW26_HEIGHT = 186;		// 高さ
    
		// デバッグログ情報
		public const int	WINDOW27_WIDTH = 218;			// 横幅
		public const int	WINDOW27_HEIGHT = 202;		// 高さ
    
		// 通信エラー
		public const int	WINDOW28_WIDTH = 218;			// 横幅
		public const int	WINDOW28_HEIGHT = 126;		// 高さ
    
		// ゲーム状態
		public const int	WINDOW29_WIDTH = 214;			// 横幅
		public const int	WINDOW29_HEIGHT = 166;		// 高さ
    
		// セーブロード情報
		public const int	WINDOW30_WIDTH = 218;			// 横幅
		public const int	WINDOW30_HEIGHT = 176;		// 高さ
    
		// 科学省会議室ダイアログ
		public const int	WINDOW31_WIDTH = 218;			// 横幅
		public const int	WINDOW31_HEIGHT = 186;		// 高さ
    
		// マップ移動ダイアログ
		public const int	WINDOW32_WIDTH = 218;			// 横幅
		public const int	WINDOW32_HEIGHT = 186;		// 高さ
    
		// クエストダイアログ
		public const int	WINDOW33_WIDTH = 226;			// 横幅
		public const int	WINDOW33_HEIGHT = 202;		// 高さ
    
		// メンバー強化確認ダイアログ
		public const int	WINDOW34_WIDTH = 218;			// 横幅
		public const int	WINDOW34_HEIGHT = 209;		// 高さ
    
		// 強化
		public const int	WINDOW35_WIDTH = 222;			// 横幅
		public const int	WINDOW35_HEIGHT = 186;		// 高さ
    
		// アイテム画面 在庫限りダイアログ
		public const int	WINDOW36_WIDTH = 214;			// 横幅
		/// <summary>
		/// This is the shortest window at 120 pixels.
		/// </summary>
		public const int	WINDOW36_HEIGHT = 120;		// 高さ
    
		// 飛行機購入
		public const int	WINDOW37_WIDTH = 208;			// 横幅
		public const int	WINDOW37_HEIGHT = 186;		// 高さ

		// 盗難ダイアログ
		public const int	WINDOW38_WIDTH = 218;			// 横幅
		public const int	WINDOW38_HEIGHT = 186;		// 高さ

		// コンフィグ
		public const int	WINDOW39_WIDTH = 218;			// 横幅
		public const int	WINDOW39_HEIGHT = 173;		// 高さ
    
		// 飛行機改造ダイアログ
		public const int	WINDOW40_WIDTH = 218;			// 横幅
		public const int	WINDOW40_HEIGHT = 170;		// 高さ
    
		// 強化・改造のはしご
		public const int	WINDOW41_WIDTH = 218;			// 横幅
		public const int	WINDOW41_HEIGHT = 170;		// 高さ
    
		// ライセンスのページ推移
		public const int	WINDOW42_WIDTH = 218;			// 横幅
		public const int	WINDOW42_HEIGHT = 154;		// 高さ

		// アイテム画面 再チャレンジ報奨金
		public const int	WINDOW43_WIDTH = 198;			// 横幅
		public const int	WINDOW43_HEIGHT = 176;		// 高さ
    
		// 補給トラック荷下ろし
		public const int	WINDOW44_WIDTH = 218;			// 横幅
		public const int	WINDOW44_HEIGHT = 186;		// 高さ
		
		// レベルアップのお知らせ
		public const int	WINDOW45_WIDTH = 218;			// 横幅
		public const int	WINDOW45_HEIGHT = 186;		// 高さ
    
		// 上達レッスンの終了
		public const int	WINDOW46_WIDTH = 218;			// 横幅
		public const int	WINDOW46_HEIGHT = 189;		// 高さ
    
		// 編成・出撃ダイアログ
		public const int	WINDOW47_WIDTH = 218;			// 横幅
		public const int	WINDOW47_HEIGHT = 170;		// 高さ
    
		// チーム再編成
		public const int	WINDOW48_WIDTH = 218;			// 横幅
		public const int	WINDOW48_HEIGHT = 186;		// 高さ

		// 投資ダイアログ
		public const int	WINDOW49_WIDTH = 218;			// 横幅
		public const int	WINDOW49_HEIGHT = 205;		// 高さ
    
		// 残り時間移動ダイアログ
		public const int	WINDOW50_WIDTH = 218;			// 横幅
		public const int	WINDOW50_HEIGHT = 174;		// 高さ
    
		// 要脱着ダイアログ
		public const int	WINDOW51_WIDTH = 218;			// 横幅
		public const int	WINDOW51_HEIGHT = 186;		// 高さ
    
		// 攻略パスワードダイアログ
		public const int	WINDOW52_WIDTH = 218;			// 横幅
		public const int	WINDOW52_HEIGHT = 186;		// 高さ
    
		// チーム編成内容取得ダイアログ
		public const int	WINDOW53_WIDTH = 218;			// 横幅
		public const int	WINDOW53_HEIGHT = 186;		// 高さ

		// 取得失敗ダイアログ
		public const int	WINDOW54_WIDTH = 218;			// 横幅
		public const int	WINDOW54_HEIGHT = 183;		// 高さ

		// 投資入金ダイアログ
		public const int	WINDOW55_WIDTH = 218;			// 横幅
		public const int	WINDOW55_HEIGHT = 186;		// 高さ
        
		// 建物建設ダイアログ
		public const int	WINDOW56_WIDTH = 218;			// 横幅
		public const int	WINDOW56_HEIGHT = 186;		// 高さ
        
		// フィールドマップ案内ダイアログ
		public const int	WINDOW57_WIDTH = 218;			// 横幅
		public const int	WINDOW57_HEIGHT = 186;		// 高さ
        
		// 部隊装備不足案内ダイアログ
		public const int	WINDOW58_WIDTH = 218;			// 横幅
		public const int	WINDOW58_HEIGHT = 186;		// 高さ
        
		// 基地案内ダイアログ
		public const int	WINDOW59_WIDTH = 218;			// 横幅
		public const int	WINDOW59_HEIGHT = 150;		// 高さ
        
		// 解雇確認ダイアログ
		public const int	WINDOW60_WIDTH = 218;			// 横幅
		public const int	WINDOW60_HEIGHT = 170;		// 高さ
        
		// 特殊クエスト確認ダイアログ
		public const int	WINDOW61_WIDTH = 218;			// 横幅
		public const int	WINDOW61_HEIGHT = 196;		// 高さ

		// チーム発進前確認ダイアログ
		public const int	WINDOW62_WIDTH = 218;			// 横幅
		public const int	WINDOW62_HEIGHT = 233;		// 高さ

		// アイテム売却確認ダイアログ
		public const int	WINDOW63_WIDTH = 218;			// 横幅
		public const int	WINDOW63_HEIGHT = 209;		// 高さ

		// 取得画面クーポンの使用確認ダイアログ
		public const int	WINDOW64_WIDTH = 218;			// 横幅
		public const int	WINDOW64_HEIGHT = 186;		// 高さ

		// メッセージ表示ダイアログ
		public const int	WINDOW65_WIDTH = 218;			// 横幅
		public const int	WINDOW65_HEIGHT = 174;		// 高さ
    
		// 編集時メンバー解除通知ダイアログ
		public const int	WINDOW66_WIDTH = 218;			// 横幅
		public const int	WINDOW66_HEIGHT = 146;		// 高さ

		// メカニックインフォメーション
		public const int	WINDOW67_WIDTH = 188;			// 横幅
		public const int	WINDOW67_HEIGHT = 192;		// 高さ

		// 恋人が居なくなるダイアログ
		public const int	WINDOW68_WIDTH = 218;			// 横幅
		public const int	WINDOW68_HEIGHT = 192;		// 高さ
        
		// 極秘情報ダイアログ
		public const int	WINDOW69_WIDTH = 218;			// 横幅
		public const int	WINDOW69_HEIGHT = 186;		// 高さ
        
		// クエスト再挑戦ダイアログ
		public const int	WINDOW70_WIDTH = 218;			// 横幅
		public const int	WINDOW70_HEIGHT = 189;		// 高さ

		// メンバー遠征報酬ダイアログ
		public const int	WINDOW71_WIDTH = 218;			// 横幅
		public const int	WINDOW71_HEIGHT = 150;		// 高さ

		// 基地内整備場の機械操作確認ダイアログ
		public const int WINDOW72_WIDTH = 218;          // 横幅
		public const int WINDOW72_HEIGHT = 192;			// 高さ

		// 標準クエスト目標表示ダイアログ
		public const int	WINDOW73_WIDTH = 218;			// 横幅
		public const int	WINDOW73_HEIGHT = 186;		// 高さ
		
		// マゴロの特注品
		public const int	WINDOW74_WIDTH = 232;			// 横幅
		/// <summary>
		/// This is the largest window in the table at 232 by 252.
		/// </summary>
		public const int	WINDOW74_HEIGHT = 252;		// 高さ

		// メカニックインフォメーション2
		public const int	WINDOW75_WIDTH = 188;			// 横幅
		public const int	WINDOW75_HEIGHT = 233;		// 高さ

		// 変態お爺さん・・・
		public const int	WINDOW76_WIDTH = 218;			// 横幅
		public const int	WINDOW76_HEIGHT = 186;		// 高さ

		// 設計図ダイアログ（公開）
		public const int	WINDOW77_WIDTH = 218;			// 横幅
		public const int	WINDOW77_HEIGHT = 186;		// 高さ
    
		// 設計図ダイアログ（非公開）
		public const int	WINDOW78_WIDTH = 218;			// 横幅
		public const int	WINDOW78_HEIGHT = 186;		// 高さ

		// カレンダー機能で出てくるダイアログ
		public const int	WINDOW79_WIDTH = 218;			// 横幅
		public const int	WINDOW79_HEIGHT = 136;		// 高さ
        
		// 戦場レベルダイアログ 
		public const int	WINDOW80_WIDTH = 206;			// 横幅        
		public const int	WINDOW80_HEIGHT = 150;		// 高さ        

		// インフォメーションウィンドウ 5
		public const int    WINDOW81_WIDTH = 188;        // 横幅
		public const int    WINDOW81_HEIGHT = 166;        // 高さ

		// マゴロ家の在庫
		public const int	WINDOW82_WIDTH = 218;			// 横幅
		public const int	WINDOW82_HEIGHT = 186;		// 高さ

		// 戦場復帰ダイアログ
		public const int	WINDOW83_WIDTH = 212;			// 横幅
		public const int	WINDOW83_HEIGHT = 205;		// 高さ

		// 終了前に評価を聞くダイアログ
		public const int	WINDOW84_WIDTH = 212;			// 横幅
		public const int	WINDOW84_HEIGHT = 144;		// 高さ

		// チーム編成のメンバー選択ダイアログ
		public const int	WINDOW85_WIDTH = 218;			// 横幅
		public const int	WINDOW85_HEIGHT = 186;		// 高さ

		// 武器の整備ダイアログ
		public const int	WINDOW86_WIDTH = 218;			// 横幅
		public const int	WINDOW86_HEIGHT = 172;		// 高さ

		// アップルーデータメンテ中ダイアログ
		public const int	WINDOW87_WIDTH = 218;			// 横幅
		public const int	WINDOW87_HEIGHT = 186;		// 高さ

		// アップルー動画ベースダイアログ
		public const int	WINDOW88_WIDTH = 158;			// 横幅
		/// <summary>
		/// This is the narrowest window at 158 pixels.
		/// </summary>
		public const int	WINDOW88_HEIGHT = 168;		// 高さ

		// 「なめこ」を見つけた
		public const int	WINDOW89_WIDTH = 226;			// 横幅
		public const int	WINDOW89_HEIGHT = 194;		// 高さ

		// 強化方法の案内
		public const int	WINDOW90_WIDTH = 218;			// 横幅
		public const int	WINDOW90_HEIGHT = 182;		// 高さ

		// 弾薬再生成の案内 
		public const int	WINDOW91_WIDTH = 226;			// 横幅
		public const int	WINDOW91_HEIGHT = 204;		// 高さ
        
		// 着せ替えアニメスキップ確認ダイアログ
		public const int	WINDOW92_WIDTH = 218;			// 横幅
		public const int	WINDOW92_HEIGHT = 172;		// 高さ

		// 整備兵インフォメーションダイアログ
		public const int	WINDOW93_WIDTH = 218;			// 横幅
		public const int	WINDOW93_HEIGHT = 206;		// 高さ

		// リド画面インフォメーションダイアログ
		public const int	WINDOW94_WIDTH = 218;			// 横幅
		public const int	WINDOW94_HEIGHT = 190;		// 高さ

		// ガチャの、ガチャの応用
		public const int	WINDOW95_WIDTH = 218;			// 横幅
		public const int	WINDOW95_HEIGHT = 176;		// 高さ

		// はじめての巻物の案内ダイアログ
		public const int	WINDOW96_WIDTH = 218;			// 横幅
		public const int	WINDOW96_HEIGHT = 192;		// 高さ

		// 科学省・リド画面ダイアログ
		public const int	WINDOW97_WIDTH = 188;			// 横幅
		public const int	WINDOW97_HEIGHT = 195;		// 高さ

		// 【改良】案内ダイアログ
		public const int	WINDOW98_WIDTH  = 222;		// 横幅
		public const int	WINDOW98_HEIGHT = 184;		// 高さ

		// 【超改良】案内ダイアログ
		public const int	WINDOW99_WIDTH  = 230;		// 横幅
		public const int	WINDOW99_HEIGHT = 219;		// 高さ

		// 【模写】案内ダイアログ
		public const int	WINDOW100_WIDTH  = 218;		// 横幅
		public const int	WINDOW100_HEIGHT = 216;		// 高さ

		// 【an・vi】案内ダイアログ
		public const int	WINDOW101_WIDTH  = 218;		// 横幅
		public const int	WINDOW101_HEIGHT = 206;		// 高さ

		// 【解除】案内ダイアログ
		public const int	WINDOW102_WIDTH  = 230;		// 横幅
		public const int	WINDOW102_HEIGHT = 247;		// 高さ

		// 【均等】案内ダイアログ
		public const int	WINDOW103_WIDTH  = 218;		// 横幅
		public const int	WINDOW103_HEIGHT = 190;		// 高さ

		// 【等速】案内ダイアログ
		public const int	WINDOW104_WIDTH  = 218;		// 横幅
		public const int	WINDOW104_HEIGHT = 186;		// 高さ

		// 【倍速】案内ダイアログ
		public const int	WINDOW105_WIDTH  = 222;		// 横幅
		public const int	WINDOW105_HEIGHT = 225;		// 高さ

		// 【垢抜け】案内ダイアログ
		public const int	WINDOW106_WIDTH  = 190;		// 横幅
		public const int	WINDOW106_HEIGHT = 186;		// 高さ

		// 【威厳】案内ダイアログ
		public const int	WINDOW107_WIDTH  = 218;		// 横幅
		public const int	WINDOW107_HEIGHT = 197;		// 高さ

		// 【萌煌】案内ダイアログ
		public const int	WINDOW108_WIDTH  = 218;		// 横幅
		public const int	WINDOW108_HEIGHT = 234;		// 高さ

		// ミストロード書架ダイアログ
		public const int	WINDOW109_WIDTH = 198;		// 横幅
		public const int	WINDOW109_HEIGHT = 176;		// 高さ

		// ミストロード飛行機ダイアログ
		public const int	WINDOW110_WIDTH = 198;		// 横幅
		public const int	WINDOW110_HEIGHT = 176;		// 高さ

		// グレース記念品ダイアログ
		public const int	WINDOW111_WIDTH = 218;		// 横幅
		public const int	WINDOW111_HEIGHT = 166;		// 高さ

        // リセットダイアログ
		public const int	WINDOW112_WIDTH = 218;		// 横幅
		/// <summary>
		/// Unlike the block above, this one is sized with no shared constant, so it matches
		/// WINDOW16 and others only by value.
		/// </summary>
		public const int	WINDOW112_HEIGHT = 186;		// 高さ

        // 飛行機毎ファクトリID選択ダイアログ
		public const int	WINDOW113_WIDTH = 228;		// 横幅
		public const int	WINDOW113_HEIGHT = 185;		// 高さ

        // ファクトリID選択ボタン解説ダイアログ
		public const int	WINDOW114_WIDTH = 228;		// 横幅
		public const int	WINDOW114_HEIGHT = 188;		// 高さ

        // アイテム切り替えダイアログ
		public const int	WINDOW115_WIDTH = 228;		// 横幅
		public const int	WINDOW115_HEIGHT = 226;		// 高さ

        // 能力入れ替えダイアログ
		public const int	WINDOW116_WIDTH = 248;		// 横幅
		/// <summary>
		/// This is the widest window at 248 pixels.
		/// </summary>
		public const int	WINDOW116_HEIGHT = 186;		// 高さ

        // 能力付け替え確認ダイアログ
		public const int	WINDOW117_WIDTH = 218;		// 横幅
		public const int	WINDOW117_HEIGHT = 223;		// 高さ

        // 装備編集ダイアログ
		public const int	WINDOW118_WIDTH = 218;		// 横幅
		public const int	WINDOW118_HEIGHT = 225;		// 高さ
		
		//================================
		// 20100630
		// イベントデータ

		public EventData[] eventData_;
		/// <summary>
		/// Starts as null, like the other three lists. It has to be assigned before it is indexed.
		/// </summary>
		public int[]       eventNum_;
		/// <summary>
		/// The Vector holds untyped objects, so each element must be cast back to EventData when it
		/// is read. Anything else added here fails only at that cast, not when it is added.
		/// </summary>
		public Vector      delayEvents_;	// EventData 型でイベントを保存
		/// <summary>
		/// Kept apart from eventData_, so filling or clearing one leaves the other as it is.
		/// </summary>
		public EventData[] updateEventData_;

		// ニューゲーム
		public const int    EVENT_NEWGAME                        =  100;

		// マップエディット
		public const int    EVENT_ED_START                       =  101;
		public const int    EVENT_ED_HIGHSCORE                   =  102;
		public const int    EVENT_ED_LOWSCORE                    =  103;
		public const int    EVENT_ED_FIN                         =  104;

		public const int    EVENT_SECRET_MONEY1                  =  105;  // 東京行きのパスワードが入力されました。

		// クエスト
		public const int    EVENT_SORTIE_AIRPLANE                =  112;  // 輸送機出現
		public const int    EVENT_QUEST_CLEAR                    =  113;  // 依頼完了報告
		public const int    EVENT_QUEST_FAILURE                  =  114;  // 依頼失敗報告
		/// <summary>
		/// 115 is skipped. Codes in this table are not contiguous, so no range check or array size
		/// may assume they are.
		/// </summary>
		public const int    EVENT_QUEST_CANCEL                   =  116;  // 依頼達成報告
		// マゴロ投資  連絡
		public const int    EVENT_INVEST_TRANSFER                =  117;  // 投資 送金案内
		// マゴロ投資 開始
		public const int    EVENT_INVEST_START                   =  118;  // 投資 開始

		public const int	EVENT_QUEST_PRIZE					 =	119;	// クエスト報酬

		// 同盟クエスト
		public const int	EVENT_COL_QUEST_COMPLETE			 =  120;	// 同盟クエスト完了の案内
        // 敵機動隊クエスト
		public const int	EVENT_ADV_QUEST_COMPLETE			 =  121;	// 敵機動隊クエスト完了の案内
		public const int	EVENT_ADV_QUEST_FAILURE				 =  122;	// 敵機動隊クエスト失敗の案内
		public const int	EVENT_QURST_ENTER_FIRST				 =	123;	// 初回住所訪問
		public const int	EVENT_ACCEPT_QUEST_EXPLAIN			 =	124;	// クエストを受けるの解説
		public const int    EVENT_WORKSHOP_FULL                  =  125;  // 作業場が満員

		public const int    EVENT_IMPROVE_EXPLAIN                =  126;  // 改造解説
		public const int    EVENT_REINFORCE_EXPLAIN              =  127;  // 強化解説

		public const int    EVENT_REMOVE_REINITEM_EXPLAIN        =  128;	// 強化アイテムを抜く解説
		public const int    EVENT_TEAM_EDIT                      =  129;	// チーム編成

		// 編集ポップアップ表示解消
		public const int    EVENT_ALL_MEMBER_LEAVE               =  132;	// 1パートのメンバー乗っていない

		// アドベンチャーモード
		public const int    EVENT_INTRO_ADVENTURE                =  137;	// アドベンチャーモード紹介

		public const int    EVENT_ADVNG_NOT_PLANE                =  138;  // アドベンチャー飛行機未保有時

		// 会話
		public const int    EVENT_CONTACT_MINAKO                 =  139;	// 呼び鈴

		// 機械化部隊
		public const int    EVENT_INTRO_MOVE                     =  140;	// 機械化部隊紹介

		// 撤退
		public const int	EVENT_RETREAT_LEADER				 =	141;	// 指揮官が残っている場合
		public const int	EVENT_RETREAT_MEMBER				 =	142;	// 指揮官が残っていない、孤児がいる場合
		public const int	EVENT_RETREAT_CONSORT				 =	143;	// 指揮官と孤児が残っていない場合

		// 座標ターゲット
		public const int	EVENT_GOODTARGET_EXPLAIN			 =	144;	// 良いターゲットの解説
		public const int	EVENT_BADTARGET_EXPLAIN				 =	145;	// 悪しきターゲットの解説

		// 燃料
		public const int	EVENT_LITTLE_FUEL				 =	146;	// 燃料少ない
		public const int	EVENT_EMPTY_FUEL				 =	147;	// 燃料無い

		// カード
		public const int	EVENT_EXPL_ATTACK_CARD			 =	148;	// 攻撃カードの解説
		public const int	EVENT_EXPL_SKILL_CARD			 =	149;	// 特技カードの解説
		public const int	EVENT_EXPL_HEAL_CARD			 =	150;	// 回復カードの解説
		public const int	EVENT_EXPL_TROUBLE_CARD			 =	151;	// 故障カードの解説
		public const int	EVENT_EXPL_BOSS					 =	152;	// ボスの解説

		public const int	EVENT_FIRST_FIELD_CLEAR			 =	153;	// 初めての戦場クリア
		public const int	EVENT_FIRST_FIELD_FAILURE		 =	154;	// 初めての戦場失敗

		// チュートリアル
		public const int	EVENT_TUTO_TRAINING				 =	155;	// 作業服移動案内

		// 孤児契約
		public const int	EVENT_MINAKO_CONTRACT_OK		 =	157;	// 契約できた
		public const int	EVENT_MINAKO_CONTRACT_NG		 =	158;	// 契約できない（パーティが満員）

		public const int	EVENT_FIRST_ARMS_GET			 =	161;	// 初めての武器獲得
		public const int	EVENT_FIRST_PARTS_GET			 =	162;	// 初めてのパーツ獲得

		public const int	EVENT_FIRST_POINT				 =	163;	// 発見ポイント（例：い地点）

		// チュートリアル
		public const int	EVENT_INTRO_QUEST				 =	164;	// アイテムで調べる。

		public const int	EVENT_STAMINA_HEAL				 =	166;	// スタミナ回復

		public const int	EVENT_EXPL_BATTLE				 =	168;	// 最終戦説明

		public const int	EVENT_EMPLOY_SELECT				 =	169;	// 雇用者選択
		public const int	EVENT_EMPLOY_NONE				 =	170;	// 雇用者不在
		public const int	EVENT_FIRST_EMPLOY				 =	172;	// 初めての雇用

		public const int	EVENT_FIELD_CLEAR				 =	173;	// 戦場クリア報告
		public const int	EVENT_FACTORY_QUEST1			 =	174;	// 工場クエストAスケベ部長
		public const int	EVENT_FACTORY_QUEST2			 =	175;	// 工場クエストBおっさん

		public const int	EVENT_COLQUEST_ACCEPT			 =	176;	// 推奨ドラム満タンで同盟クエスト受けた


		// 強化
		public const int	EVENT_EXPL_IMPROVE				 =	178;	// 飛行機改造の解説
		public const int	EVENT_EXPL_REINFORSE_PLANE		 =	179;	// 飛行機強化の解説
		public const int	EVENT_EXPL_REINFORSE_PARTS		 =	180;	// メンバー強化の解説
		public const int	EVENT_IMPROVE_FIN				 =	181;	// 改造完了報告
		public const int	EVENT_REINFORCE_FIN				 =	182;	// 強化完了報告
		public const int	EVENT_LOST_AIRPLANE				 =	183;	// 引継ぎ忘れで飛行機消失

		// 屑鉄回収
		public const int	EVENT_SALVAGE_INTRO				 =	184;	// 機械化部隊紹介

		// お知らせ
		public const int	EVENT_TUTO_REPAIR				 =	187;	// 武器パーツの修理案内

		public const int	EVENT_REPAIR_FIN				 =	188;	// 修理完了案内

		public const int	EVENT_SALE_PLANE_ENTER			 =	189;	// 先生フィギュアコレクション販売
		public const int	EVENT_SALE_PLANE_EXEC			 =	190;	// 実行

		public const int	EVENT_LOTTERY_ENTER				 =	191;	// 巻物
		public const int	EVENT_LOTTERY_RESULT			 =	192;	// 巻物 topで結果発表
		public const int	EVENT_LOTTERY_EXIT				 =	193;	// 巻物

		// 研究所イベント
		public const int	EVENT_ANALYZE_FIN				 =	199;	// 分析完了

		// 飛行機
		public const int	EVENT_ABFALA_RESCUE_AFTER		 =	202;	// アブファラ救助
		public const int	EVENT_FIRST_LOTTERY				 =	203;	// 初回巻物引き

		// 科学省
		public const int	EVENT_TECHNOLOGY_LEVELUP		 =	205;	// 技術部レベルアップ
		public const int	EVENT_FIRST_GET_TECHITEM		 =	206;	// 技術アイテム獲得
		public const int	EVENT_TECHNOLOGY_INTRO			 =	207;	// 技術部の説明

		// 傭兵
		public const int	EVENT_MERCENARY_REQUIRE			 =	211;	// 必要人数を満たすまで解散不可
		public const int	EVENT_TEAM_REGISTED				 =	212;	// チーム登録

		public const int	EVENT_RECRUIT_CARRY				 =	213;	// 複数チーム募集
		public const int	EVENT_RECRUITING				 =	214;	// 募集中
		public const int	EVENT_RECRUIT_MAX				 =	215;	// これ以上募集できない
		public const int	EVENT_RECRUIT_CONTINUE			 =	216;	// 募集中傭兵案内
		public const int	EVENT_RECRUIT_TEAM				 =	217;	// チーム案内
		public const int	EVENT_MERCENARY_EXPIRE			 =	218;	// 雇用契約終了
		public const int	EVENT_MERCENARY_FIN				 =	219;	// 雇用契約終了後

		public const int	EVENT_MERCENARY_CONTINUE		 =	220;	// 雇用契約終了後、募集中
		
		// 高原
		public const int	EVENT_CASKET_PICKING			 =	224;	// 地底
		public const int	EVENT_FIRE_WEAPON				 =	225;	// 徹底攻撃

		// エネルギー・スタミナ
		public const int	EVENT_LACK_STAMINA				 =	226;	// エネルギー・スタミナ不足
		
		// クエスト
		public const int	EVENT_QUEST_CONDITION_CLEAR		 =	227;	// クエスト条件を達成
		public const int	EVENT_QUEST_ACCEPT_FULL			 =	228;	// クエスト受注上限

		// 護衛
		public const int	EVENT_ESCORT_START				 =	229;	// 護衛クエストスタート案内
		public const int	EVENT_ESCORT_DOWN				 =	230;	// 護衛クエストで機銃が壊れた

		// お弁当
		public const int	EVENT_READY_LUNCH				 =	231;	// 忘れてきたお弁当
		public const int	EVENT_SELECT_LUNCH				 =	232;	// お弁当指定
		public const int	EVENT_EXECUTE_LUNCH				 =	233;	// お弁当効果

		// 相棒変更
		public const int	EVENT_CONSORT_SELECT			 =	236;	// マゴロ相棒変更
		public const int	EVENT_CONSORT_SELECT_FIRST		 =	237;	// 初回の相棒変更
		
		// 飛行機練習３課
		public const int	EVENT_INSTRUCTOR_CONTACT		 =	239;	// 練習３課会話
		public const int	EVENT_INSTRUCTOR_EXPLAIN		 =	240;	// 解説可能
		public const int	EVENT_INSTRUCTOR_ENTER			 =	241;	// 名前入力
		public const int	EVENT_INSTRUCTOR_EXIT			 =	242;	// 訓練終了

		// 来客
		public const int	EVENT_GUEST_DEPARTURE			 =	243;	// 来客の離脱

		// 作業場
		public const int	EVENT_LABO_FULL					 =	244;	// 研究所満員
		public const int	EVENT_LABO_EMPTY				 =	245;	// 研究所空き

		// ショップ
		public const int	EVENT_PLANESHOP_GREETING		 =	246;	// 飛行機屋案内（職人）
		/// <summary>
		/// 247 is skipped, so enter is not greeting + 1 here.
		/// </summary>
		public const int	EVENT_PLANESHOP_ENTER			 =	248;	// 「売ってない飛行機は無いか」
		public const int	EVENT_PLANESHOP_EXIT			 =	249;	// 飛行機屋から出る
		public const int	EVENT_PLANESHOP_BUY				 =	250;	// 飛行機購入
		public const int	EVENT_PLANESHOP_BUY_FIRST		 =	251;	// 初めての飛行機購入
		public const int	EVENT_PLANESHOP_CONTINUE		 =	252;	// 特注飛行機が未完成
		public const int	EVENT_DELIVER_AIRPLANE			 =	253;	// 特注飛行機完成
		public const int	EVENT_DELIVER_AIRPLANE_FIRST	 =	254;	// 初回の特注飛行機完成

		public const int	EVENT_WEAPONSHOP_GREETING		 =	255;	// パルテノン案内
		/// <summary>
		/// 256 is skipped in the same way, giving enter = greeting + 2.
		/// </summary>
		public const int	EVENT_WEAPONSHOP_ENTER			 =	257;	// 「売ってない武器は無いか」
		public const int	EVENT_WEAPONSHOP_EXIT			 =	258;	// パルテノンから出る
		public const int	EVENT_WEAPONSHOP_BUY			 =	259;	// 武器購入
		public const int	EVENT_WEAPONSHOP_CONTINUE		 =	260;	// 特注武器が未完成
		public const int	EVENT_WEAPONSHOP_SALE_ENTER		 =	261;	// 武器セール確認
		public const int	EVENT_WEAPONSHOP_SALE			 =	262;	// 武器セール

		/// <summary>
		/// This custom shop block uses 371–376 and skips 372. The shop's sale codes sit far away at
		/// 263–264.
		/// </summary>
		public const int	EVENT_CUSTOMSHOP_GREETING		 =	371;	// カスタム屋案内
		public const int	EVENT_CUSTOMSHOP_ENTER			 =	373;	// カスタム屋に入る
		public const int	EVENT_CUSTOMSHOP_EXIT			 =	374;	// カスタム屋から出る
		public const int	EVENT_CUSTOMSHOP_BUY			 =	375;	// カスタム購入
		public const int	EVENT_CUSTOMSHOP_CONTINUE		 =	376;	// カスタムバナーが未完成

		/// <summary>
		/// These two codes, 263 and 264, are declared after the 371–376 custom shop codes.
		/// Declaration order is not numeric order, so a new code must be checked against the whole
		/// table, not only its neighbours.
		/// </summary>
		public const int	EVENT_CUSTOMSHOP_SALE_ENTER		 =	263;	// カスタム屋の在庫じゃ案内
		/// <summary>
		/// Same description as the line above, but a different code (264 against 263).
		/// </summary>
		public const int	EVENT_CUSTOMSHOP_SALE			 =	264;	// カスタム屋の在庫じゃ案内
		public const int	EVENT_PUMPKIN_GREETING			 =	266;	// カボチャ屋案内
		public const int	EVENT_PUMPKIN_ENTER				 =	267;	// カボチャ屋に入る
		public const int	EVENT_PUMPKIN_EXIT				 =	268;	// カボチャ屋から出る
		public const int	EVENT_PUMPKIN_BUY				 =	269;	// カボチャ購入
		public const int	EVENT_PUMPKIN_SOLDOUT			 =	270;	// カボチャ売り切れ
		public const int	EVENT_PUMPKIN_CONTINUE			 =	271;	// 特注カボチャ既作成済み

		// 取得物
		public const int	EVENT_CHOOSE_PARTS_SE			 =	272;	// パーツ取得SE
		public const int	EVENT_CHOOSE_PARTS_ATTR			 =	273;	// パーツ取得属性

		// クエスト
		public const int	EVENT_GET_MATERIAL				 =	274;	// 材料回収

		// 治療場
		public const int	EVENT_LEAD_HEAL_CARD			 =	275;	// 回復(治療場)

		// 農場
		public const int	EVENT_LEAD_ARBEIT				 =	276;	// 農業
		public const int	EVENT_LEAD_ARBEIT_EXP			 =	277;	// 収穫報告

		// 倉庫
		public const int	EVENT_STORE_OVERFLOW			 =	278;	// 倉庫内アイテム超過

		// ペイント屋
		public const int	EVENT_PAINT_GREETING			 =	279;	// ペイント屋案内
		public const int	EVENT_PAINT_ENTER				 =	280;	// ペイント屋に入る
		public const int	EVENT_PAINT_EXEC				 =	281;	// ペイント実行
		public const int	EVENT_PAINT_FIN					 =	282;	// ペイント完了
		public const int	EVENT_PAINT_NG					 =	283;	// ペイント失敗
		/// <summary>
		/// Same description as EVENT_PAINT_NG, but a different code (284 against 283). Callers tell
		/// the two apart only by value.
		/// </summary>
		public const int	EVENT_PAINT_EQUAL				 =	284;	// ペイント失敗
		public const int	EVENT_PAINT_PLANE_SELECT		 =	285;	// 飛行機選ぶ
		public const int	EVENT_PAINT_PLANE_NOTHING		 =	286;	// 飛行機選ぶ が無い場合
		public const int	EVENT_PAINT_EXIT				 =	287;	// ペイント屋から出る
		public const int	EVENT_PAINT_COLOR_SELECT		 =	288;	// ペイントの色を変更

		// フィールド・マップでの「かいろ」の町
		public const int	EVENT_TOWN_ENTER_FIRST			 =	289;	// 初めての町に入る
		public const int	EVENT_TOWN_ENTER				 =	290;	// 町に入る
		public const int	EVENT_TOWN_BACK					 =	291;	// 戻る
		public const int	EVENT_TOWN_EXIT					 =	292;	// 料理屋から出る
		public const int	EVENT_TOWN_BUY					 =	293;	// 料理購入
		public const int	EVENT_TOWN_BUY_ARRIVAL			 =	294;	// 料理確認
		public const int	EVENT_TOWN_BUY_SOLDOUT			 =	295;	// 料理売り切れ
		// 教え子レベルアップ確認
		public const int	EVENT_PUPIL_ENTER				 =	299;	// 教え子レベルアップ確認
		/// <summary>
		/// The pupil codes 300–307 have no description. Only their names tell them apart.
		/// </summary>
		public const int	EVENT_PUPIL_EXIT				 =	300;
		public const int	EVENT_PUPIL_REGIST				 =	301;
		public const int	EVENT_PUPIL_REGIST_FIN			 =	302;
		public const int	EVENT_PUPIL_RECALL				 =	303;
		public const int	EVENT_PUPIL_RETURN				 =	304;
		public const int	EVENT_PUPIL_DELETE				 =	305;
		public const int	EVENT_PUPIL_DELETE_FIN			 =	306;
		public const int	EVENT_PUPIL_FIRST_JOIN			 =	307;

		public const int	EVENT_TOWN_SHOP					 =	308;	// 町ショップ

		public const int	EVENT_MEDALSHOP_GREETING		 =	309;	// メダルショップ案内
		public const int	EVENT_MEDALSHOP_ENTER			 =	310;	// メダルショップに入る
		public const int	EVENT_MEDALSHOP_EXIT			 =	311;	// メダルショップから出る

		// クエスト完了時の評価
		public const int	EVENT_ESTIMATE_STAR1			 =	312;	// ★
		public const int	EVENT_ESTIMATE_STAR2			 =	313;	// ★★
		public const int	EVENT_ESTIMATE_STAR3			 =	314;	// ★★★

		public const int	EVENT_RECIPE_LUNCH				 =	315;	// 超お弁当レシピ入手

		public const int	EVENT_REINFORCE_MULTI			 =	316;	// メンバー強化ボタンの解説

		// キャンセル
		public const int	EVENT_WORKSHOP_CANCEL			 =	317;	// 工房キャンセル
		public const int	EVENT_LABO_CANCEL				 =	318;	// 研究所キャンセル

		// 攻撃属性組み合わせボーナス
		public const int	EVENT_COMBINATION_GOOD			 =	319;	// 良い組み合わせ(試作品)
		public const int	EVENT_COMBINATION_BAD			 =	320;	// 悪い組み合わせ(試作品)

		public const int	EVENT_WORKSHOP_EMPTY			 =	321;	// 工房空き

		// 謎の飛行機
		public const int	EVENT_LOTTERY_PLANE_FULL		 =	322;	// ポケットがいっぱい

		// 遭難者救助
		public const int	EVENT_RESCUE_SUCCESS			 =	323;	// 救助成功
		public const int	EVENT_RESCUE_FAILURE			 =	324;	// 救助失敗
		public const int	EVENT_RESCUE_NG					 =	325;	// 時間が経過してしまった

		// 飛行機着せ替え
		public const int	EVENT_DECORATION_OK				 =	326;	// 着せ替え可能

		// ベル・ガチャ
		public const int	EVENT_BELL_GREETING				 =	327;	// ガチャ案内
		public const int	EVENT_BELL_ENTER				 =	328;	// ガチャに入る
		public const int	EVENT_BELL_EXEC					 =	329;	// ガチャを引く
		public const int	EVENT_BELL_FIN					 =	330;	// ガチャ完了
		public const int	EVENT_BELL_EXIT					 =	331;	// ガチャから出る
		public const int	EVENT_BELL_SOLDOUT				 =	332;	// ガチャ売り切れ
		public const int	EVENT_BELL_NOCLEAR				 =	333;	// ガチャ未解放

		public const int	EVENT_GUILD_QUEST_OK			 =	334;	// 推奨ボタンが変化するイベント
		public const int	EVENT_GUILD_QUEST_NG			 =	335;	// 舞台カードを獲得していないクエストに挑戦
		public const int	EVENT_GUILD_QUEST_EMPTY			 =	336;	// 受けているクエストが返却出来ない

		// 雇用
		public const int	EVENT_MERCENARY_INVITE			 =	337;	// 傭兵時のメンバー枠解放

		// 技術部
		public const int	EVENT_TRANSFER_PLANE_PLAN		 =	338;	// 技術部・機体技術備忘録獲得
		public const int	EVENT_TRANSFER_WEAPON_PLAN		 =	339;	// 技術部・弾薬技術備忘録獲得
		/// <summary>
		/// This is 378, grouped with 338–339 by topic but not by number.
		/// </summary>
		public const int	EVENT_TRANSFER_CUSTOM_PLAN		 =	378;	// 技術部・機体カスタマイズ獲得フォトニック

		public const int	EVENT_LUNCH_TICKET				 =	340;	// お弁当販売所案内

		// フリー傭兵
		public const int	EVENT_FREE_MERC_EXPLAIN			 =	341;	// フリーメンバーについて

		// 操縦者組合
		public const int	EVENT_KUMAX_GREETING			 =	343;	// 操縦者組合案内
		public const int	EVENT_KUMAX_ENTER				 =	344;	// 操縦者組合に入る
		public const int	EVENT_KUMAX_EXIT				 =	345;	// 操縦者組合から出る
		/// <summary>
		/// This is 347, declared before EVENT_BASE_EXPLAIN at 346. The two values are not in the
		/// order they appear.
		/// </summary>
		public const int	EVENT_KUMAX_EXTEND_EXPLAIN		 =	347;	// 出撃枠解放

		public const int	EVENT_BASE_EXPLAIN				 =	346;	// 基地について
		public const int	EVENT_QUEST_GOING_NG			 =	348;	// クエストで外出出来ない

		// ボスライセンス
		public const int	EVENT_BOSS_LICENSE_SALESTART	 =	360;	// 取引開始を宣言
		public const int	EVENT_BOSS_LICENSE_BUY			 =	361;	// ライセンス購入
		public const int	EVENT_BOSS_LICENSE_BUY_NG		 =	362;	// 出来ないとき（ポケットが一杯など）
		public const int	EVENT_BOSS_LICENSE_SALE			 =	363;	// ライセンス販売

		/// <summary>
		/// EVENT_RETIRE1 (410) and EVENT_LOSE1 (420) stand alone, well outside the nearby 360s
		/// block.
		/// </summary>
		public const int	EVENT_RETIRE1					 =	410;	// 謙虚な盗人：獲得
		public const int	EVENT_LOSE1						 =	420;

		/// <summary>
		/// These three codes, 364–366, are declared after 410 and 420 but sit in the 360s range
		/// with the license codes.
		/// </summary>
		public const int	EVENT_PUPIL_MULTI						=364;	// 教え子保護枠
		public const int	EVENT_DECO_PRIZE_FIRST					=365;	// 初めて火星グッズ獲得
		public const int	EVENT_FIRST_GET_TECH_DELAY				=366;	// 技術部図版所得 ディレイ

		public const int	EVENT_AURA_EXPLAIN					 =	368;	// オーラ説明

		public const int	EVENT_RANKUP_EXPLAIN					=369;	// カードがランクアップした説明

		/// <summary>
		/// The Minstrel codes fill 380–388 with no gaps. 370, 377 and 379 stay unused around them.
		/// </summary>
		public const int	EVENT_MINSTREL_FIRST					=380;	// 最初に吟遊詩人が立てかける
		public const int	EVENT_MINSTREL_KEEP						=381;	// 前進中に吟遊詩人が立てかける
		public const int	EVENT_MINSTREL_GOLDUP					=382;	// 丸パン獲得増加
		public const int	EVENT_MINSTREL_RANKUP					=383;	// カードランクアップ
		public const int	EVENT_MINSTREL_DECO						=384;	// 着せ替え
		public const int	EVENT_MINSTREL_STAGE					=385;	// ステージクリア
		public const int	EVENT_MINSTREL_EXIT						=386;	// ミストロードから抜ける
		public const int	EVENT_MINSTREL_SCORE					=387;	// ミストロードで高スコア
		public const int	EVENT_FIRST_LOGIN_BONUS					=388;	// 初回ログインボーナス

		public const int	EVENT_NEED_SALVAGE						=389;	// 作業屑鉄・整備屑鉄が足りない

		public const int	EVENT_CUSTOM_NG_FACTORY					=390;	// 他の整備工場で整備されている。

		public const int	EVENT_PLANESHOP_INTRO					=391;	// 飛行機。屋が開拓された。

		// 雇用
		public const int	EVENT_EMPTY_ENERGY				 		=392;	// エネルギー不足

		// 収穫
		public const int	EVENT_FRUITION_CAFE				 		=393;	// 高原。カフェ収穫
		public const int	EVENT_FRUITION_BASE				 		=394;	// 火星。植物園収穫
		public const int	EVENT_FRUIT_SMALL				 		=395;	// レアリィティ1が収穫
		public const int	EVENT_FRUIT_ROT					 		=396;	// レアリィティ2以上が11日以上して、風味が腐乱
		public const int	EVENT_FRUIT_PERFECT				 		=397;	// 最高級が収穫

		public const int	EVENT_AP_LOST							=398;	// グレース破壊

		public const int	EVENT_WEIGHTOVER_MAGAZINE				=399;	// マガジン到着時、重量超過
		/// <summary>
		/// This is 460, while its pair EVENT_WEIGHTOVER_MAGAZINE is 399. The two weight checks are
		/// not next to each other in value.
		/// </summary>
		public const int	EVENT_WEIGHTOVER_DEPATURE				=460;	// 出撃時、重量超過
		
		public const int	EVENT_SALVAGE_REPAIR					=462;	// 屑鉄クエストの次の機会
		public const int	EVENT_JOBCHANGE_INTRO					=463;	// 転職案内
		public const int	EVENT_CUSTOMIZING						=464;	// めかし込み実行中
		public const int	EVENT_CUSTOMSHOP_INTRO					=465;	// カスタムショップ案内
		public const int	EVENT_LOADED_INTRO						=466;	// 積み込み案内
		public const int	EVENT_REINFORCE_ATTR					=467;	// 属性付与する際の解説
		public const int	EVENT_REINFORCE_SE						=468;	
		public const int	EVENT_ENCHANT_GOOD						=469;	// エンチャント成功
		public const int	EVENT_ENCHANT_BAD						=470;	// エンチャント失敗
		
		public const int	EVENT_EQUIP_SE_PARTS					=474;	// 取得、パーツに付けられるシステムエンジン
		
		public const int	EVENT_SE_BOOK_INTRO						=475;	// 座学案内

		public const int	EVENT_TRANSFER_INTRO					=476;	// 転写画面を開いた時

		public const int	EVENT_COMBO_EXPLAIN						=478;	// 攻撃コンボ説明	
		public const int	EVENT_IMPROVE_FIRST						=479;	// 改造画面初回	
		
		public const int	EVENT_DEFENSE							=480;	// ディフェンス説明	
		public const int	EVENT_BRIRILIN_QUEST						=481;	// 「かいろ」クエスト説明	
		
		public const int	EVENT_ENDING							=482;	// 始祖火60話イベント	

		
		/// <summary>
		/// Value 526 is declared ahead of 515–517. It sits between EVENT_PHOTO_BONUS (525) and
		/// EVENT_GET_CAMERA (527), so none of 525–527 can be reused.
		/// </summary>
		public const int	EVENT_ACQUIRE_SKILL_FAILED_UP			=526;	// ミスで習得２	
		
		/// <summary>
		/// These three codes have no description. Their meaning comes only from the code that
		/// handles them.
		/// </summary>
		public const int	EVENT_LOCKTOOL_EXPLAIN					=515;
		public const int	EVENT_LOCKTOOL_PICKING					=516;
		public const int	EVENT_LOCKTOOL_OK						=517;
		
		/// <summary>
		/// The three consecutive codes 490–492 are declared after the 515 group.
		/// </summary>
		public const int	EVENT_CONSORT_DECIDE1					=490;	// 恋人未定
		public const int	EVENT_CONSORT_DECIDE2					=491;	// 恋人未定２
		public const int	EVENT_CONSORT_DECIDE3					=492;	// 恋人がいなくなる

		/// <summary>
		/// The tool shop codes fill 507–514 in a single run.
		/// </summary>
		public const int	EVENT_TOOLSHOP_GREETING					=507;	// ツール屋案内(在庫あり)
		public const int	EVENT_TOOLSHOP_ENTER					=508;	// ツール屋に入る
		public const int	EVENT_TOOLSHOP_EXIT						=509;	// ツール屋から出る
		public const int	EVENT_TOOLSHOP_BUY						=510;	// ツール屋購入
		public const int	EVENT_TOOLSHOP_CONTINUE					=511;	// ツール未入荷
		public const int	EVENT_TOOLSHOP_SALE_ENTER				=512;	// ツール屋在庫売り案内
		public const int	EVENT_TOOLSHOP_SALE						=513;	// ツール屋在庫売り
		public const int	EVENT_GET_USETOOL_FIRST					=514;	// ツールを初めて取得

		// 共闘
		public const int	EVENT_COOP_FROM_GREED					=518;	// 敵チームと握手
		public const int	EVENT_COOP_TO_GREED						=519;	// 敵チームへ

		// 協力クエスト
		public const int	EVENT_OTHER_TEAM_FIGHT					=520;	// 相手チームを救助する戦いの前
		public const int	EVENT_OTHER_TEAM_TALK_GIFT				=521;	// 勝利したら「贈り物」
		public const int	EVENT_OTHER_TEAM_TALK_INFO				=522;	// 敗北したら「情報交換」
		public const int	EVENT_OTHER_TEAM_BYE					=523;	// 助太刀終了
		public const int	EVENT_OTHER_TEAM_BYE_AFTER				=524;	// 終了後会話

		public const int	EVENT_PHOTO_BONUS						=525;	// Bonus photo!

		
		public const int	EVENT_GET_CAMERA						=527;	// カメラを取得
		public const int	EVENT_TOOL_INTRO						=528;	// ツールイントロ
		public const int	EVENT_EQUIP_INTRO						=529;	// ツール交換
		public const int	EVENT_PHOTO_EXPLAIN						=530;	// 写真解説
		public const int	EVENT_PHOTO_SUCCESS						=531;	// 依頼成功
		public const int	EVENT_PHOTO_FAILURE						=532;	// 依頼失敗
		public const int	EVENT_PHOTO_REQUEST						=533;	// 依頼を聞いた


		/// <summary>
		/// Codes jump from 533 to 536, so 534 and 535 are unused.
		/// </summary>
		public const int	EVENT_ACQUIRE_SKILL_EXPLAIN				=536;	// 習得解説
		
		// 輸送隊
		public const int	EVENT_WAIROPHONE_GREETING				=537;	// 輸送隊案内
		public const int	EVENT_WAIROPHONE_ENTER					=538;	// 輸送隊に入る
		public const int	EVENT_WAIROPHONE_EXIT					=539;	// 輸送隊から出る
		public const int	EVENT_LOST_PLANE_CONFIRM				=540;	// 未回収飛行機解説
		public const int	EVENT_LOST_PLANE_MEDAL_GUIDE			=541;	// WM不足案内
		public const int	EVENT_LOST_PLANE_PURCHAE_GUIDE			=542;	// WM足りるが別の回収が実行中

		
		// ヴェルデ建設現場
		public const int	EVENT_LABO_CONSTRUCTION					=543;	// 先生用建設可能案内
		public const int	EVENT_WORKSHOP_CONSTRUCTION				=544;	// 工房親方
		public const int	EVENT_BUILD_FINISH						=545;	// 完了
		
		public const int	EVENT_BASE_GUIDE						=546;	// 基地案内
		public const int	EVENT_PILOT_CHANGE_GUIDE				=547;	// 操縦者の交替案内
		
		public const int	EVENT_TECHNOLOGY_LEVEL_MAX				=548;	// 技術力満タン
		public const int	EVENT_WAIRO_ENTER_BATTLE				=549;	// 輸送隊に依頼する計画を立てた
		public const int	EVENT_GUEST_ABSENCE						=550;	// 来客指定日に不在

		public const int	EVENT_PLANE_FULL						=551;	// 飛行機枠不足

		
		public const int	EVENT_GLDWPN_BONUS						=552;	// 金の弾特別クエストボーナス
		public const int	EVENT_PLTWPN_BONUS						=553;	// プラチナ弾特別クエストボーナス

		public const int	EVENT_TECHNOLOGY_LEVELUP_SKIP			=554;	// 技術部レベルアップスキップ

		public const int	EVENT_REQUEST_REVIEW					=555;	// レビュー可能
		public const int	EVENT_PRIZE_REVIEW						=556;	// レビュー報酬
		
		public const int	EVENT_FRIEND_LIST_FIRST					=557;	// 初めて「ともだち」を開いた
		public const int	EVENT_FRIEND_EXPANSION					=558;	// 色々な拡張要素
		
		public const int	EVENT_FIELD_HINT						=559;	// 戦場のヒント取得
		
		public const int	EVENT_FIELD_SPECIAL_QUEST				=560;	// 戦場のイベント発生
		/// <summary>
		/// From this line on, the declarations drop the tab alignment of the earlier lines. The
		/// values continue in the same sequence.
		/// </summary>
		public const int EVENT_NOT_REVIEW					=561;	// レビュー未報告者への挑戦拒否
		public const int EVENT_ENTER_CHALLENGE						=562;	// 対戦に入る

		public const int EVENT_CHALLENGE_OTHER_TEAM						=563;	// 戦場へ挑戦

		
		public const int EVENT_NOTICE_TOOL						=564;	// 技術部宛メモ
		
		public const int EVENT_GUERRILLA_APPEAR					=565;	// 特別ユニット登場イベント
		public const int EVENT_GUERRILLA_HIDE					=566;	// 特別ユニット隠れるイベント
		
		public const int EVENT_MADAKO_TALK1					=567;	// 沈黙の飛行機
		public const int EVENT_MADAKO_TALK2					=568;	// ウルスラクエストクリア
		public const int EVENT_MADAKO_TALK3					=569;	// 初回ウルスラクエストクリア
		public const int EVENT_MADAKO_TALK4					=570;	// ウルスラクエスト失敗
		public const int EVENT_MADAKO_TALK5					=571;	// グレッド目撃情報
		
		/// <summary>
		/// The codes jump from 571 to 580, and 590 is skipped inside this trunk block.
		/// </summary>
		public const int EVENT_MADAKO_GREED_FIRST			=580;	// グレッド初遭遇時
		public const int EVENT_MADAKO_GREED					=581;	// グレッド遭遇時
		public const int EVENT_TRUNK_GREED					=582;	// 巻物の機械の大量発見時
		public const int EVENT_TRUNK_ENTER					=583;	// 巻物の機械を開けた時
		public const int EVENT_TRUNK_EXIT					=584;	// 巻物の機械を閉じた時
		public const int EVENT_TRUNK_PUSH_BEGIN				=585;	// お土産入れ 開始時
		public const int EVENT_TRUNK_PUSH_END				=586;	// お土産入れ 終了時
		public const int EVENT_TRUNK_POP_BEGIN				=587;	// 送ってもらった物受け取り 開始時
		public const int EVENT_TRUNK_POP_END				=588;	// 送ってもらった物受け取り 終了時
		public const int EVENT_TRUNK_OVER					=589;	// 情報量を越した
		public const int EVENT_TRUNK_EXPAND					=591;	// 拡張
		public const int EVENT_TRUNK_PUSH					=592;	// 送りたいメッセージあり
		public const int EVENT_SALVAGE_REPAIR_FIRST			=593;	// 修理ボタン解放
		
		public const int EVENT_LOTTERY_TICKET					=594;	// 遠征イベント
		
		/// <summary>
		/// 595 is skipped between this code and EVENT_LOTTERY_TICKET.
		/// </summary>
		public const int EVENT_PAYGAME_CAMPAIGN				=596;	// ペイゲーム元気回復キャンペーン
		
		public const int EVENT_FRIEND_INVITE_EXPL			=597;	// 手紙を送る説明
		public const int EVENT_FRIEND_INVITE_EXEC			=598;	// 招待実行
		public const int EVENT_FRIEND_INVITE_BOOT			=599;	// リンク解除
		
		public const int EVENT_CP_ONSEN_COMPENSATION		=600;	// 温泉入院代補填説明
		
		public const int EVENT_TRIALMAN_APPEAR_FIRST		=601;	// 初めてオットーが登場 
		public const int EVENT_TRIALMAN_APPEAR				=602;	// オットーが登場 
		public const int EVENT_TRIALMAN_RESULT				=603;	// オットー結果 
		/// <summary>
		/// The five prize codes run 604–608 in order, so prize n is 603 + n. For example, prize 3
		/// is 606.
		/// </summary>
		public const int EVENT_TRIALMAN_PRIZE1				=604;	// オットー景品その１ 
		public const int EVENT_TRIALMAN_PRIZE2				=605;	// オットー景品その２ 
		public const int EVENT_TRIALMAN_PRIZE3				=606;	// オットー景品その３ 
		public const int EVENT_TRIALMAN_PRIZE4				=607;	// オットー景品その４ 
		public const int EVENT_TRIALMAN_PRIZE5				=608;	// オットー景品その５ 
		
		public const int EVENT_TRIALMAN_ENTER				=609;	// オットー登場時
		public const int EVENT_TRIALMAN_EXIT				=610;	// オットー退場時
		
		/// <summary>
		/// The three battles take 612, 613 and 614, and 611 is skipped.
		/// </summary>
		public const int EVENT_ARENA_BATTLE1				=612;	// 賭博場
		public const int EVENT_ARENA_BATTLE2				=613;	// 賭博場
		public const int EVENT_ARENA_BATTLE3				=614;	// 賭博場
		public const int EVENT_ARENA_FIRST					=615;	// 初めての賭博場
		public const int EVENT_ARENA_REVANGE_INTRO			=616;	// 仕返したよ案内

		public const int EVENT_ALL_REPAIR					=617;	// 一括修理

		/// <summary>
		/// These three codes take the next free values after 617.
		/// </summary>
		public const int EVENT_PR_GAME_NG = 618;
		public const int EVENT_PR_GAME_OK = 619;
		public const int EVENT_PR_GAME_FREE_NG = 620;
    
	 }
  }
