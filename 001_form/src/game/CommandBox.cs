/*
 * Runs the command box used in both the field and battle scenes: a command list, a row of cards
 * held in the shared app data, a message area and a target table, switched by a mode value. Each
 * frame a caller runs Update, which first advances the script queue and then, when keys are
 * allowed and the box is active and visible, reads keys and may return a chosen command and card
 * index. Draw paints the current mode and refills two buffers, deferred icons and touch areas,
 * which DrawDelay and AddTouch then consume, so those two must follow Draw in the same frame. Card
 * animations, card insertion and removal, and messages are queued as script steps by the AddScript
 * methods and played by ExecuteScript, which removes each step when it finishes. The box is one
 * shared instance from GetInstance, and Init must run before use so the scene, card slots and
 * command table are set.
 */
namespace game {
using System;
using java.lang;
using java.util;
using surface;
using bririlin.unity.graph;
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.surface;
using data;
using main;
using form;
using field;

//------------------------------------------------
//★CommandBox.cs start★
//・コマンドボックス
//    ■継承なし

public class CommandBox {

    /// <summary>
    /// Indexed by the COMMAND_ values, so the entry order must match them: Draw prints
    /// COMMANDTEXT[table[i]] for each command in the current table.
    /// </summary>
    private static readonly string[] COMMANDTEXT = {"いどう","チーム",
        "退却","スキル","情報","離脱","戦闘","待機","道具"};

    //定数
                                                             
    //シーン
    public const int SCENE_FIELD  = 0;
    /// <summary>
    /// The scene decides which three commands SetMode puts in the table, whether a card pick always
    /// means a move, and whether changing the selected card recomputes a field route.
    /// </summary>
    public const int SCENE_BATTLE = 1;

    /// <summary>
    /// Set only by Init in the code here.
    /// </summary>
    public int scene_;
                                                             
    //モード
    public const int MODE_NONE       = 0;
    /// <summary>
    /// Key handles input only in the command, card, skill card, target and message modes; in
    /// MODE_SHOWCARD, Draw still paints the card row, but no navigation happens.
    /// </summary>
    public const int MODE_SHOWCARD   = 1;
    public const int MODE_COMMAND    = 2;
    public const int MODE_CARD       = 3;
    public const int MODE_MESSAGE    = 4;
    public const int MODE_TARGET     = 5;
    public const int MODE_CARD_SKILL = 6;
    public const int MODE_PARALLEL   = 7;	// commands while the battle runs on
    public const int MODE_PHOTO_SULF = 8;	// the photo shutter
    // The battle's names for what Update gives back in info[0]: a card chosen for the unit, a
    // cancel, the special action; and the command mode it returns to.
    public const int INFO1_FORM = COMMAND_BATTLE;
    public const int INFO1_CANCEL = COMMAND_IDLE;
    public const int INFO1_SPECIAL = COMMAND_SKILL;
    /// <summary>
    /// Same value as MODE_COMMAND, so SetMode treats both alike and rebuilds the command table for
    /// either.
    /// </summary>
    public const int MODE_COMMAND_FRONT = MODE_COMMAND;

    /// <summary>
    /// Changed by SetMode, which also resets frame_ and targetFrame_; writing mode_ directly would
    /// skip that reset and the per-mode setup.
    /// </summary>
    public int mode_;
    
    //カードの初期間隔
    public const int CARD_STEP = 34;
                                                             
    //フレーム
    public int frame_;
    //描画フレーム
    public int drawFrame_;

    //スクリプト処理
    
    //ウエイト
    public const int SCR_WAIT = 0;
    //モードの変更
    public const int SCR_MODE = 1;
    //選択できる状態にする
    public const int SCR_ACTIVE = 2;
    //カードを表示する
    public const int SCR_VISIBLE = 3;
    //カードの移動
    public const int SCR_CARD_MOVE = 4;
    //カードのオープン
    public const int SCR_CARD_OPEN = 5;
    //カードの挿入
    public const int SCR_CARD_INSERT = 6;
    //カードの消失
    public const int SCR_CARD_REMOVE = 7;
    //カードの消滅
    public const int SCR_CARD_USE = 8;
    //メッセージ
    public const int SCR_MESSAGE = 9;
    //メッセージ全消去
    public const int SCR_CLRMSG = 10;
    //メッセージプッシュ
    public const int SCR_MSGPUSH = 11;
    //メッセージウェイト
    public const int SCR_MSGWAIT = 12;
    //カードの全リセット
    public const int SCR_CARD_RESET = 13;
    //カードの追加
    public const int SCR_CARD_MAKE = 14;
    //カードの書き換え
    public const int SCR_CARD_REPAINT = 15;
    //カードを選択
    public const int SCR_CARD_SELECT = 16;

    //スクリプト挿入位置
    private int insertScriptIndex_;

    //パラレル スクリプトモード
    private bool parallelScriptMode_;
    
    //コマンドの種類
    public const int COMMAND_MOVE   = 0;
    /// <summary>
    /// These values fill the commandTable_ rows, index COMMANDTEXT and come back in element 0 of
    /// Update's result.
    /// </summary>
    public const int COMMAND_TEAM   = 1;
    public const int COMMAND_ESCAPE = 2;
    public const int COMMAND_SKILL  = 3;
    public const int COMMAND_INFO   = 4;
    public const int COMMAND_LEAVE  = 5;
    public const int COMMAND_BATTLE = 6;
    public const int COMMAND_IDLE   = 7;
    public const int COMMAND_ITEM   = 8;

    //キー
    private const int KEY_LEFT   = 65536;
    /// <summary>
    /// Each key value is a single bit, from 1&lt;&lt;16 for KEY_LEFT up to 1&lt;&lt;20 for
    /// KEY_SELECT, and is passed to the canvas key checks and to KeyClick.
    /// </summary>
    private const int KEY_UP     = 131072;
    private const int KEY_RIGHT  = 262144;
    private const int KEY_DOWN   = 524288;
    private const int KEY_SELECT = 1048576;

    //タッチの種類
    private const int TOUCH_CARD   = 30;
    /// <summary>
    /// Component ids that OnTouchEvent routes to OnTouchCard and OnTouchTarget.
    /// </summary>
    private const int TOUCH_TARGET = 31;

    //タッチの値
    private const int TOUCHBASE_COMMAND = 131072;
    /// <summary>
    /// The bases sit in the upper 16 bits (0x20000, 0x110000, 0xF0000) and the lower 16 bits carry
    /// an index, so TOUCHTYPE_MASK (0xFFFF0000) recovers the kind: TOUCHBASE_CARD|2 is 0x110002,
    /// and masking it gives 0x110000 back.
    /// </summary>
    private const int TOUCHBASE_CARD    = 1114112;
    private const int TOUCHBASE_TARGET  = 983040;
    private const long TOUCHTYPE_MASK   = 4294901760L;

    //遅延描画の種類
    private const int DRAW_ICON_ITEM     = 0;
    /// <summary>
    /// Tags for delayRenderBuffer_ entries; DrawDelay reads the remaining elements of each entry in
    /// a fixed layout per tag, so Draw and DrawDelay must agree on that layout.
    /// </summary>
    private const int DRAW_ICON_SKILL    = 1;
    private const int DRAW_ICON_PARTS    = 2;
    private const int DRAW_ICON_MAGAZINE = 3;

    //選択中のカードのインデックス
    public int cardSelect_;
    //ターゲットテーブル
    public BattleTarget[][] targetTable_;
    //スキル選択時のスキルを持つユニット
    public FieldUnit skillUnit_;
    //スキル選択時のスキルカード
    public Card skillCard_;
    //スキル選択時のスキル
    public SkillData skill_;
    //アイテム選択時のアイテム
    public ItemData item_;

    //情報
    
    //コマンド
    public Vector commandTable_ = new Vector();
    //コマンドの選択位置
    public int[] commandSelect_ = new int[10];
    //ターゲットの選択位置
    public int[] targetSelect_ = new int[2];
    
    //全体の有効/無効
    private bool active_;
    //全体の表示/非表示
    private bool visible_;
    
    //スクリプト
    private Vector scripts_ = new Vector();
    
    //メッセージ行数上限
    public const int MSGLINE_MAX = 3;
    //メッセージ
    private Vector messageLines_ = new Vector();
    
    //ターゲットカーソルのフレーム
    public int targetFrame_;
    //ターゲットを決定
    public bool targetDecide_;
    
    //メッセージのフレーム
    public int messageFrame_;

    //遅延描画
    public System.Collections.Generic.List<object[]> delayRenderBuffer_
        = new System.Collections.Generic.List<object[]>();
    //タッチバッファ
    private System.Collections.Generic.List<object[]> touchBuffer_
        = new System.Collections.Generic.List<object[]>();
    
    //アプリデータ
    private static AppData apdat_;
    //キャンバス
    private static Canvas canvas_;
    
    /// <summary>
    /// The single shared instance; OnTouchCard also reaches it through GetInstance.
    /// </summary>
    private static CommandBox instance_;

    /// <summary>
    /// Private, so instances come only from GetInstance; it fills the static AppData and Canvas
    /// caches once, and every other member reads them through apdat_ and canvas_.
    /// </summary>
    private CommandBox() {
        
        //アプリデータ
        if(apdat_ == null){
            apdat_ = AppData.GetInstance();
        }

        //キャンバス
        if(canvas_ == null) {
            canvas_ = Canvas.GetInstance();
        }
    }
                                                             
    //---------------------------
    //■外部メソッド
  
    public static CommandBox GetInstance() {
        
        // Created on the first call; later calls return the same object, so its state carries
        // across scenes until Init resets it.
        if(instance_ == null) {
            instance_ = new CommandBox();
        }
        return instance_;
    }
                                                             
    //---------------------------
    //■初期化処理
    public void Init(int scene){                                     
                                                             
        //シーン
        scene_ = scene;
 
        //全カードを移動先にセット
        for(int i=0;i<apdat_.cards_.Size();i++) {
            // Init first records the scene, then snaps every card to its slot (index times
            // CARD_STEP, so the third card sits at x 68), fully open and shown, with no animation.
            // The scene must be set before SetMode(MODE_COMMAND) below, because that call builds
            // the command table for scene_. Queued scripts and messages are then dropped.
            Card c = (Card)apdat_.cards_.ElementAt(i);
            // GetCardPosition returns a shared array, so both values are copied at once, before
            // any other call can overwrite it.
            int[] pos = GetCardPosition(c);
            c.x_    = pos[0];
            c.y_    = pos[1];
            // 100 is fully open on the same 0 to 100 scale that SCR_CARD_OPEN and SCR_CARD_REPAINT
            // animate.
            c.open_ = 100;
            c.visible_ = true;
        }
        
        //モード
        SetMode(MODE_COMMAND);
        
        //スクリプト クリア
        ClearScript();
        
        //メッセージ クリア
        ClearMessage();
                                                                 
        //全体の有効/無効
        active_ = true;
               
        //全体の表示/非表示
        visible_ = true;                                     
    }                                                       
                                                             
    //---------------------------
    //■更新処理
    //  ※毎フレーム呼び出すこと
    //  ◇param   key
    //     キー入力を処理できるか
    //  ◇return
    //    int[]       選択されたコマンド
    //      [0]       選択されたコマンド
    //      [1]       選択されたカードのインデックス
    //                  ※カード選択時のみ
    //    null        なし
    public int[] Update(bool key){      
        //全体が無効 or 全体が非表示
        if(!active_ || !visible_) {
            //キーは処理できない
            key = false;
        }
        
        // Scripts advance every frame even when the box is inactive or hidden; only key reading is
        // blocked. _update returns null on each of its paths, so a result can come only from Key.
        int[] r = _update();
        if(r == null && key){
            r = Key();
        }
        
        return r;
    }
    
    /// <summary>
    /// Counts frames for the target cursor and for message timing, each only in its own mode, then
    /// runs one pass of the script queue.
    /// </summary>
    private int[] _update() {
        
        if(mode_ == MODE_TARGET) {
            targetFrame_++;
        }
        
        if(mode_ == MODE_MESSAGE) {
            messageFrame_++;
        }
                                                 
        if(scripts_.Size() > 0) {
            // One call may run several steps, because a step that finishes at once is removed and
            // the next one becomes the head within the same pass.
            ExecuteScript(); 
            return null;
        }

        return null;
    }
        
    /// <summary>
    /// Reads keys for the current mode. It returns {command} for a command that needs no card, or
    /// {command, card index} for a card choice; every other path returns null. Navigation happens
    /// only with an empty script queue, but the message-mode check at the end runs even with
    /// scripts pending, which is how a pressed or held select key ends or shortens a queued message
    /// step.
    /// </summary>
    private int[] Key(){

        if(scripts_.Size() == 0) {
            
            // Event 151 runs at most once here: in a card mode, when any card of type 3 is in the
            // hand and the event is not yet marked done. Exceptions from the event are swallowed
            // so that input handling goes on.
            if(!apdat_.CheckAlreadyEvent(151)) {
                if(mode_ == MODE_CARD || mode_ == MODE_CARD_SKILL) {
                    for(int i = 0; i < apdat_.cards_.Size(); i++) {
                        Card card = (Card)apdat_.cards_.ElementAt(i);
                        if(card.type_ == 3) {
                            //カードの説明
                            try {
                                apdat_.ExecEvent(151);
                            } catch(System.Exception) {
                            }
                            // One matching card is enough, so the scan stops.
                            break;
                        }
                    }
                }
            }
            
            //コマンドモード
            if(mode_ == MODE_COMMAND) {
                
                // Commands are read from the last level of commandTable_, with its cursor in
                // commandSelect_ at the same index; SetMode only ever adds one level, so step is 0
                // after it.
                int step = commandTable_.Size()-1;
                int[] table = (int[])commandTable_.ElementAt(step);

                //上
                if(canvas_.CheckKeyRepeat(KEY_UP)){
                                        
                    commandSelect_[step]--; 
                    // Wraps the cursor: with three commands, moving up from 0 gives -1, and
                    // (-1+3)%3 is 2, the last entry.
                    commandSelect_[step]
                            = (commandSelect_[step]+table.Length)%table.Length;
                }
                
                //下
                if(canvas_.CheckKeyRepeat(KEY_DOWN)){
                                            
                    commandSelect_[step]++; 
                    commandSelect_[step]
                            = (commandSelect_[step]+table.Length)%table.Length;
                }
              
                //決定
                if(canvas_.CheckKeyPulse(KEY_SELECT)) {
             
                    int cmd = table [ commandSelect_[step] ];
                    
                    //いどう
                    if(cmd == COMMAND_MOVE && !apdat_.CheckAlreadyEvent(140)) {
                        //使い方
                        try {
                            // Runs event 140 the first time the move command is chosen; exceptions
                            // are ignored so the choice still goes through.
                            apdat_.ExecEvent(140);
                        } catch(System.Exception) {
                        }
                    }
                    
                    //戦闘
                    if(cmd == COMMAND_BATTLE && !apdat_.CheckAlreadyEvent(478) &&
                            (int)apdat_.save_.ints[32] >= 3) {
                        // Event 478 runs once, only for the battle command, and only while save
                        // value 32 is at least 3.
                        try {
                            apdat_.ExecEvent(478);
                        } catch(System.Exception) {
                        }
                    }

                    //いどう or 戦闘はカード選択へ
                    if(cmd == COMMAND_MOVE || cmd == COMMAND_BATTLE) {
                        // Move and battle need a card, so they switch to card mode (which selects
                        // card 0) and return nothing yet; any other command is returned at once as
                        // a one-element result.
                        SetMode(MODE_CARD);
                    } else {
                        return new int[]{cmd};
                    }
                        
                //右
                } else if(canvas_.CheckKeyPulse(KEY_RIGHT)) {
                                                                                   
                    // Right enters card mode on the first card.
                    SetMode(MODE_CARD);
                    
                //左
                } else if(canvas_.CheckKeyPulse(KEY_LEFT)) {
                    
                    SetMode(MODE_CARD);
                    // SetMode has just selected card 0, so this moves the selection to the last
                    // card when card mode is entered from the left.
                    SetCardSelect(apdat_.cards_.Size()-1);
                }

            //カードモード
            } else if(mode_ == MODE_CARD){

                //カード選択
                int nextCard = cardSelect_;
                
                //左
                if(canvas_.CheckKeyRepeat(KEY_LEFT)){
                    
                    nextCard--; 
                    // Wraps across the hand: with five cards, right from index 4 gives 5, and
                    // (5+5)%5 is 0.
                    nextCard
                        = (nextCard+apdat_.cards_.Size())%apdat_.cards_.Size();
                
                //右
                } else if(canvas_.CheckKeyRepeat(KEY_RIGHT)){
                    
                    nextCard++; 
                    nextCard
                        = (nextCard+apdat_.cards_.Size())%apdat_.cards_.Size();
                }
                
                //カード変更アリ
                if(nextCard != cardSelect_) {
                    // SetCardSelect is called only on a real change, since in the field scene it
                    // recomputes the movement route.
                    SetCardSelect(nextCard);
                }
                
                //決定
                if(canvas_.CheckKeyPulse(KEY_SELECT) && cardSelect_ != -1) {
                    
                    Card card = (Card)apdat_.cards_.ElementAt(cardSelect_);
        
                    // The command comes from the command cursor, which kept its place when card
                    // mode was entered.
                    int step = commandTable_.Size()-1;
                    int[] table = (int[])commandTable_.ElementAt(step);
                    int cmd = table [ commandSelect_[step] ];
                    
                    //地上
                    if(scene_ == SCENE_FIELD) {
                        // In the field scene a card always means a move, whichever command row is
                        // selected.
                        cmd = COMMAND_MOVE;
                    }

                    apdat_.PlaySe(46);
                    
                    // Element 1 is an index into apdat_.cards_ and is valid only until cards are
                    // added or removed.
                    return new int[]{cmd, cardSelect_};
                
                //戻る
                } else if(apdat_.IsPushSoftLabel(3)) {
                    
                    // Soft label 3 is the back key that GetSoftLabel shows in card mode; init
                    // false keeps the command table and its cursor as they were.
                    SetMode(MODE_COMMAND,false);
                }

            //スキル カードモード
            } else if(mode_ == MODE_CARD_SKILL){

                //カード選択
                int nextCard = cardSelect_;
                
                //左
                if(canvas_.CheckKeyRepeat(KEY_LEFT)){
                    
                    nextCard--; 
                    nextCard
                        = (nextCard+apdat_.cards_.Size())%apdat_.cards_.Size();
                
                //右
                } else if(canvas_.CheckKeyRepeat(KEY_RIGHT)){
                    
                    nextCard++; 
                    nextCard
                        = (nextCard+apdat_.cards_.Size())%apdat_.cards_.Size();
                }
                
                //カード変更アリ
                if(nextCard != cardSelect_) {
                    // Skill card mode only moves the selection here; Key returns nothing for it.
                    SetCardSelect(nextCard);
                }
                
            //ターゲットモード
            } else if(mode_ == MODE_TARGET) {
                
                // Once a target is decided, the cursor stops moving.
                if(!targetDecide_) {
                  
                    // sx is the column count of row 0 and sy the row count; the wrapping below
                    // takes every row to have sx cells.
                    int sx = targetTable_[0].Length;
                    int sy = targetTable_.Length;
                    int prx = targetSelect_[0];
                    // The type of group_ in cell [0][0] picks the style: type 1 moves freely in
                    // four directions over cells that hold units, and any other type steps through
                    // enabled cells in reading order.
                    int pry = targetSelect_[1];
                              
                    //ターゲットの種類
                    bool changeLine = targetTable_[0][0].
                                                    group_.type_ == 1;
                    
                    //単一の選択
                    if(changeLine) {
                        
                        int dx = 0;
                        int dy = 0;
                        
                        //上
                        if(canvas_.CheckKeyRepeat(KEY_UP)){
                            
                            dy = -1;
                        
                        //下
                        } else if(canvas_.CheckKeyRepeat(KEY_DOWN)){
        
                            dy = 1;
                        
                        //左
                        } else if(canvas_.CheckKeyRepeat(KEY_LEFT)){
                        
                            dx = -1;
                        
                        //右
                        } else if(canvas_.CheckKeyRepeat(KEY_RIGHT)){
                            
                            dx = 1;
                        }
                        
                        // A move wraps at the edges. If the cell it reaches is empty, it tries one
                        // cell over on the other axis (the next column for a vertical move, the
                        // next row for a horizontal one), then one more step in the move
                        // direction. With 3 columns and 2 rows, moving down from (0,0) tries
                        // (0,1), then (1,1), then (1,0). The cursor moves only if the final cell
                        // has units.
                        if(dx != 0 || dy != 0) {
                            int nx = targetSelect_[0]; 
                            int ny = targetSelect_[1]; 
                            nx = (nx+dx+sx)%sx;
                            ny = (ny+dy+sy)%sy;
                            if(targetTable_[ny][nx].units_.Size()==0) {
                                if(dx == 0) {
                                    nx = (nx+1+sx)%sx;
                                } else {
                                    ny = (ny+1+sy)%sy;
                                }
                                if(targetTable_[ny][nx].units_.Size()==0) {
                                    nx = (nx+dx+sx)%sx;
                                    ny = (ny+dy+sy)%sy;
                                }
                            }
                            if(targetTable_[ny][nx].units_.Size() > 0) {
                                targetSelect_[0] = nx;
                                targetSelect_[1] = ny;
                            }
                        }
                    
                    //順番に選択
                    } else {
                        
                        bool keyLeft = 
                            canvas_.CheckKeyRepeat(KEY_LEFT);
                        bool keyRight 
                            = canvas_.CheckKeyRepeat(KEY_RIGHT);
                            
                        //左
                        if(keyLeft) {
                            
                            // Steps left, going up a row when leaving column 0, and stops at the
                            // first enabled cell or when it is back where it started, so it ends
                            // after at most one full cycle. With 3 columns, left from (0,1) lowers
                            // the row to 0 and wraps the column to 2, giving (2,0); from row 0 the
                            // row wraps to the last one.
                            while(true) {
                            
                                if(targetSelect_[0] == 0) {
                                    //上の行へ
                                    targetSelect_[1] 
                                        = (targetSelect_[1]-1+sy)%sy;
                                }
                                
                                targetSelect_[0]--;
                                targetSelect_[0] 
                                        = (targetSelect_[0]+sx)%sx;
                                    
                                if(targetTable_[targetSelect_[1]]
                                        [targetSelect_[0]].enable_
                                    || (prx == targetSelect_[0]
                                        && pry == targetSelect_[1])) {
                                    break;
                                }
                            }
                        
                        //右
                        } else if(keyRight) {
                            
                            // Mirror of the left case: leaving the last column moves down a row,
                            // wrapping from the bottom row to the top.
                            while(true) {
                                
                                if(targetSelect_[0] == sx-1) {
                                    //下の行へ
                                    targetSelect_[1] 
                                        = (targetSelect_[1]+1+sy)%sy;
                                }

                                targetSelect_[0]++;
                                targetSelect_[0] 
                                        = (targetSelect_[0]+sx)%sx;
                                
                                if(targetTable_[targetSelect_[1]]
                                        [targetSelect_[0]].enable_
                                    || (prx == targetSelect_[0]
                                        && pry == targetSelect_[1])) {
                                    break;
                                }
                            }
                        }
                    }
                    
                    // Restarts the cursor animation whenever the selection moved.
                    if(targetSelect_[0] != prx || targetSelect_[1] != pry) {
                        targetFrame_ = 0;
                    }
                }
            }
        }

        if(mode_ == MODE_MESSAGE) {

            // Only the head of the queue is checked, and its int array is changed in place, so
            // ExecuteScript sees the change on its next pass.
            int[] script = GetFirstScript();
            if(script != null) {
            
                //プッシュ
                if(script[0] == SCR_MSGPUSH
                        && canvas_.CheckKeyPulse(KEY_SELECT)) {
                    // Setting the flag to 0 lets the push step clear the lines and finish on the
                    // next ExecuteScript pass.
                    script[2] = 0;
                }

                //ウェイト
                if(script[0] == SCR_MSGWAIT
                        && canvas_.CheckKeyState(KEY_SELECT)) {
                    // Each held frame lowers the wait threshold by 5 while messageFrame_ gains 1,
                    // so a 30-frame wait held from its start, with no other messages queued, ends
                    // on the sixth frame.
                    script[2]-=5;
                }
            }
        }
        
        return null;
    }

    //---------------------------
    //■ソフトラベル取得
    //  ◇return
    //    int[]
    //      [0]  左
    //      [1]  右
    private static int[] getSoftLabel_result = new int[2];
    /// <summary>
    /// Returns the soft key labels, starting from the caller's values: a queued script blanks both,
    /// card mode sets the right one to 3 (the back key Key checks), and an inactive or hidden box
    /// blanks only the left one. The result is a shared static array, so the caller must copy it
    /// before calling again.
    /// </summary>
    public int[] GetSoftLabel(int left, int right){      

        //全体が有効 and 全体が表示
        if(active_ && visible_) {
            //スクリプト
            if(scripts_.Size() > 0) {
                left = right = 0;
            } else {
                //カードモード
                if(mode_ == MODE_CARD) {
                    //戻る
                    right = 3;
                }
            }
                            
        //無効 or 非表示
        } else {
            left = 0;
        }
        getSoftLabel_result[0] = left;
        getSoftLabel_result[1] = right;
        return getSoftLabel_result;
    }

    //---------------------------
    //■描画
    public void Draw(Graphics g, int x, int y){                      
        // Uses the stored active flag; the four-argument form lets a caller draw the box as
        // inactive without changing active_.
        Draw(g,x,y,active_);
    }

    //---------------------------
    //■描画
    public void Draw(Graphics g, int x, int y, bool active){
        
        //タッチバッファ
        touchBuffer_.Clear();
        
        // Both buffers are cleared before the visibility check, so a hidden box leaves no stale
        // touch areas or icons for AddTouch and DrawDelay.
        delayRenderBuffer_.Clear();

        //非表示
        if(!visible_) {
            return;
        }
        
        // The top form decides below whether the box is drawn as active; the local active only
        // affects drawing and touch areas, not active_.
        FormBase frm = FormManager.GetInstance().GetTopForm();

        //フォーム別有効無効の指定
        if(scene_ == SCENE_BATTLE && !apdat_.IsTopForm(apdat_.frmBattle_)) {
            // In battle the box is drawn inactive whenever the battle form is not on top, and in
            // the field scene whenever the field form is not on top.
            active = false;
        }
        if(scene_ == SCENE_FIELD && !apdat_.IsTopForm(apdat_.frmField_)) {
            active = false;
        }

        //サブフォーム
        if(frm.GetId() == 6) {
            
            // Form id 6 is cast to SubForm; its type 54 makes the box active again in target mode,
            // and its type 120 does so in the card modes.
            SubForm frmSub = (SubForm)frm;
            
            //マップコマンドか
            if(frmSub.type_ == 54) {
                if(mode_ == MODE_TARGET) {
                    active = true;
                }
            }
            
            //マップスキル
            if(frmSub.type_ == 120) {
                if(mode_ == MODE_CARD || mode_ == MODE_CARD_SKILL) {
                    active = true;
                }
            }
        }
        
        //描画のフレーム数
        drawFrame_++;

        FieldUnit unit = null;
        if(scene_ == SCENE_BATTLE) {
            // The battle's active unit supplies the pilot shown in card mode, the skill and parts
            // icons, and the turn prompt; it stays null in the field scene.
            unit = apdat_.frmBattle_.activeUnit_;
        }
        
        //Width,Height
        int sx = 240;
        // The box is 240 by 60 pixels.
        int sy = 60;
        
        //枠のY
        int frameY = y;
        
        //マップスキルモード
        if(mode_ == MODE_CARD_SKILL) {
            int reduce = 17;
            // Skill card mode grows the frame 17 pixels upward, making room for the description
            // line drawn at GetLineOffset(-1).
            sy += reduce;
            frameY  -= reduce;
        }
        
        //枠
        apdat_.resField_.DrawSeb(g,0,frameY,48,0);
        // The frame is built from three pieces of sprite set 48: a top at frameY, a bottom 4
        // pixels above the lower edge, and a middle stretched to sx by sy-8 between them.
        apdat_.resField_.DrawSeb(g,0,frameY+sy-4,48,1);
        int[] wndObj 
            = apdat_.resField_.seb[48].GetSprite(2,0);
        g.DrawScaledImage(apdat_.resField_.img[ wndObj[1] ],
                wndObj[6],frameY+4+wndObj[7],sx,sy-8,
                wndObj[2],wndObj[3],wndObj[4],wndObj[5]);

        //左端X,右端X
        int cx = x+19;
        // cx is the left edge for text and cy the right limit that target names are spread up to.
        int cy = x+sx-10;
        
        //有効
        bool effect = active && scripts_.Size() == 0;
                
        //ローカライズ無効
        Font.PushLocalizeSetting(false);

        //コマンド
        if(mode_==MODE_COMMAND || mode_==MODE_CARD || mode_==MODE_CARD_SKILL){

            //選択中のカーソル                                                
            int cursX = int.MaxValue;
            // cursX and cursY stay at int.MaxValue unless a row is selected, and that value means
            // no cursor is drawn. Highlighting and touch areas below also need effect, which is
            // active with an empty script queue.
            int cursY = int.MaxValue;
            int commandSelect
                = commandSelect_[commandTable_.Size()-1];

            // In the card modes the first command row is the one shown, so the selection index is
            // forced to 0 for drawing.
            if(mode_==MODE_CARD || mode_==MODE_CARD_SKILL) {
                commandSelect = 0;
            }
                
            //戦闘シーン:カードで攻撃
            if(scene_ == SCENE_BATTLE
                    && (mode_==MODE_CARD || mode_==MODE_CARD_SKILL)) {
                    
                //X,Y
                int dx1 = cx+18;
                // dy1 is the first text line, 8 pixels below y.
                int dy1 = y+GetLineOffset(0);
                
                if(unit != null) {
                    
                    data.Character pilot = unit.fighter_.pilot_;
                    // Pilot figure and short name for the unit whose card is being chosen, drawn
                    // only when a unit exists.
                    apdat_.DrawHuman(g,cx,dy1+47-37,
                            1,2,
                            pilot,
                            0,0,
                            -1);
                    g.SetColor(60,100,200);
                    g.DrawText(pilot.omit_,cx+13,dy1,32,0);
                    
                    //Y
                    int dy3 = y + GetLineOffset(2) - 2;
                    
                    //カードデータ
                    dx1 -= 2;
                    // dy3 is the third text line minus 2; the card data label and the three log
                    // slots sit on it.
                    apdat_.resBattle_.DrawSebAnchor(g,dx1,
                            dy3-7,20,
                                0,2);
                    if(cardSelect_ != -1) {
                        Card card = (Card)apdat_.cards_.ElementAt(cardSelect_);
                        //コンボ情報
                        int[] cmb = apdat_.GetCardComboLevel(
                                card.type_,card.value_);

                        //ログ
                        int[][] log = apdat_.GetCardLog();
                        // The three log slots run right to left, 17 pixels apart: i 0 at cx+28, i
                        // 1 at cx+11 and i 2 at cx-6. A slot gets the combo background when its
                        // index is below either combo level from GetCardComboLevel, and gets a
                        // mini card when its log entry's first value is not -1.
                        for(int i=0;i<3;i++) {
                            int dx4 = cx+42-2-12-17*i;
                            int dy4 = dy3-3;
                            //コンボ背景
                            if(i < cmb[0] || i < cmb[1]) {
                                apdat_.resBattle_.DrawSeb(g,
                                    dx4-2,dy4-5,
                                    21,
                                    0);
                                apdat_.resBattle_.DrawSebAnchor(g,
                                    dx4+6,dy4-6,
                                    19,
                                        0,
                                    66);                                        
                            }
                            //カードを表示
                            if(log[i][0] != -1) {
                                apdat_.DrawCardMini(g,dx4,dy4,
                                        log[i][0],log[i][1]);
                            }
                        }
                    }
                }
           
            //他
            } else {
                
                // The other modes list every command of the last table level, one per 17-pixel
                // line.
                int[] table
                    = (int[])commandTable_.LastElement();
                
                for(int i=0;i<table.Length;i++){

                    //X,Y
                    int dx1 = cx;
                    int dy1 = y + GetLineOffset(i);
                       
                    //黒
                    g.SetColor(0,0,0);
                    
                    //無効
                    if(!active) {
                        // Grey marks an inactive box; the selection colours below override it.
                        g.SetColor(128,128,128);
                    }

                    //選択中
                    if(mode_==MODE_COMMAND
                            && commandSelect==i && effect) {
                        
                        //選択背景色
                        g.SetColor(AppData.COLOR_COMMAND_BG);
                        // The selected row gets a 38 by 14 highlight, and the cursor is placed 10
                        // pixels to its left.
                        g.FillRect(dx1-1,dy1-1,38,14);
                        
                        //選択文字色
                        g.SetColor(AppData.COLOR_COMMAND_TEXT);
                        cursX = dx1 - 10;
                        cursY = dy1 + 6;
                    }

                    //有効
                    if(mode_ == MODE_COMMAND && effect) {

                        //タッチエリア
                        touchBuffer_.Add(new object[]{3,
                                dx1-1,dy1-1,38,
                                14,
                                TOUCHBASE_COMMAND|i});

                    }
                    
                    // In the card modes only the selected row is drawn, in blue, and no touch area
                    // was added for it, since those are recorded only in command mode.
                    if(mode_==MODE_CARD || mode_==MODE_CARD_SKILL) {
                        //非選択
                        if(commandSelect!=i)continue;
                        g.SetColor(60,100,200);
                    }
                    
                    //コマンド
                    g.DrawString(
                        COMMANDTEXT[table[i]],dx1,dy1); 
                }

                //地上シーン:カードで移動
                if(scene_ == SCENE_FIELD) {
                    if(mode_==MODE_CARD || mode_==MODE_CARD_SKILL) {

                        //使用数
                        if(cardSelect_ != -1) {
                            Card card = (Card)apdat_.cards_.ElementAt(cardSelect_);
                            // The field move count is the card value, scaled by the skill's
                            // movementPer_ percent unless that is -1: value 4 at 150 gives 6, and
                            // value 3 at 50 gives 1 after integer division.
                            int val = card.value_;

                            //スキルによる補正
                            if(mode_==MODE_CARD_SKILL 
                                    && skill_.movementPer_ != -1) {
                                val = val * skill_.movementPer_ / 100;
                            }
            
                            int dx1 = cx + 18;

                            g.SetColor(0,0,0);
                            g.DrawString(Language.LT("{0,s}マス",val),dx1,y+GetLineOffset(2),2);
                        }
                    }
                }
            }

            //カーソル表示
            if(cursX != int.MaxValue) {
                //カーソル
                apdat_.resCom_.DrawSeb(g,
                        cursX,
                        cursY,
                        2,
                        drawFrame_ 
                            % apdat_.resCom_.seb[2]
                                .GetMaxFrame());
            }
        }

        //ローカライズ 有効に戻す
        Font.PopLocalizeSetting();
        
        //カード説明
        if(mode_ == MODE_CARD_SKILL) {
            
            //X,Y
            int dx = x;
            // The description line sits one line above the first, inside the 17 pixels added to
            // the frame.
            int dy = y + GetLineOffset(-1) - 2;
        

            //内容
            g.SetRenderMode(1,128,128);
            // Half-transparent black band behind the description.
            g.SetColor(0,0,0);
            g.FillRect(dx+3,dy-3,sx-(3*2),17+1);
            g.SetRenderMode();
            
            int dx2 = dx + 4;
            int spLv = 1;
            if(skillUnit_ != null) {
                // The skill level comes from the skill owner's pilot, looked up by skill id; with
                // no owner it stays 1.
                spLv = skillUnit_.fighter_.pilot_.skillLevel_[skill_.id_];
            }
            
            //アイテム
            if(item_ != null) {
                // Icons are queued rather than drawn, so that DrawDelay paints them later in a
                // separate pass.
                delayRenderBuffer_.Add(new object[]{DRAW_ICON_ITEM,
                        dx2,dy-1,item_,true});
            //スキル
            } else {
                delayRenderBuffer_.Add(new object[]{DRAW_ICON_SKILL,
                        dx2,dy-1,skill_,spLv,true});
            }
            
            dx2 += 18;

            // The text comes from skill_ even when an item icon is shown, so skill_ must be set
            // whenever this mode is drawn; an empty comment falls back to a default prompt.
            String comment = skill_.comment_;
            if(StringEx.Length(comment) == 0) {
                comment = Language.LT("どのカードを<co=255,255,0><0></co>しますか？", "");
            }

            //フォント色
            //白
            g.SetColor(255,255,255);
            
            // MyFormBase.LT fills the text's placeholder with the skill name.
            g.DrawString(MyFormBase.LT(comment,skill_.name_),dx2,dy);
        }

        //カード
        if(mode_==MODE_SHOWCARD || mode_==MODE_COMMAND || mode_==MODE_CARD
                    || mode_==MODE_CARD_SKILL) {
            
            //戦闘シーン
            if(scene_ == SCENE_BATTLE) {
                //カード使用時:
                //パーツ or スキルをアイコンで表示
                if(mode_==MODE_CARD
                        && apdat_.IsTopForm(apdat_.frmBattle_)
                        && scripts_.Size() == 0
                        && effect        
                        && cardSelect_ != -1) {
                    
                    // Icons for the selected card appear only while the battle form is on top, no
                    // script runs, the box is effectively active and a card is selected.
                    Card card = (Card)apdat_.cards_.ElementAt(cardSelect_);
                    
                    int dx1 = x + 66 + card.x_;
                    int dy1 = y + 6 - 60 + 56;
                    
                    // The banner's bounding box keeps its right edge inside the 240-pixel width:
                    // if dx1+16 plus the box offset and width passes 240, dx1 is pulled back so
                    // the banner ends at 240.
                    short[] bnd = apdat_.resBattle_.seb[9]
                                        .GetBoundingRect(card.type_);

                    if(dx1 + 16+bnd[0]+bnd[2] > 240) {
                        dx1 = 
                                    240 - (16+bnd[0]+bnd[2]);
                    }
                    
                    //バナー
                    apdat_.resBattle_.DrawSeb(g,
                        dx1+16,dy1-10, 9,card.type_);
                        
                    //スキル情報
                    data.Character pilot = unit.fighter_.pilot_;
                    
                    //パーツ(筋力) or スキル(防御)
                    if(card.type_ == 0 || card.type_ == 1) {
                        
                        // Icon slots are 17 pixels apart.
                        int ICON_LEN = 17;
                        
                        int slotNum = 0;
                        // Counts the occupied slots first (parts for type 0, equipped skills for
                        // type 1) so that the row can be centred.
                        for(int i = 0; i < 3; i++) {
                            if(card.type_ == 0) {
                                if(unit.fighter_.airplane_
                                        .parts_[1][i] != null) {
                                            slotNum++;
                                }
                            } else if(card.type_ == 1) {
                                if(pilot.equipSkill_[i] != -1) {
                                    slotNum++;
                                }
                            }
                        }
                        
                        //中央揃え
                        int pdx = dx1+16-7
                                    -(slotNum-1)*ICON_LEN/2;
                        // pdx starts half the row's width left of the banner centre: with three
                        // slots, (3-1)*17/2 is 17, so the icons start at dx1-8 and sit 17 apart.
                        int pdy = dy1-31;
                        
                        for(int i=0;i<3;i++) {
                            
                            if(card.type_ == 0) {
                            
                                Parts parts = unit.fighter_.airplane_
                                        .parts_[1][i];
                                        
                                // Empty slots are skipped before pdx advances, which matches the
                                // count used for centring.
                                if(parts == null) continue; 
                                
                                //パーツ
                                delayRenderBuffer_.Add(
                                            new object[]{
                                                DRAW_ICON_PARTS,
                                                pdx-1,pdy-1,
                                                parts,true,
                                                parts != null 
                                                 && parts.useNum_ > 0});
                                            
                                
                            } else if(card.type_ == 1) {
                            
                                if(pilot.equipSkill_[i] == -1) continue;
                                
                                SkillData skill 
                                    = apdat_.skillData_[
                                        (int)pilot.equipSkill_[i]];
                                        
                                int spLv = (int)pilot.skillLevel_[
                                        (int)pilot.equipSkill_[i]];
                            
                                //スキル
                                bool enable = !(skill == null);
                                
                                // A skill icon is drawn disabled when the skill data is missing or
                                // when the fighter reports the skill unusable for this card.
                                if(unit != null
                                        && !unit.fighter_.CheckUsableSkill(
                                            skill,
                                            scene_==SCENE_FIELD,
                                            card,null)) {
                                    enable = false;
                                }
                                
                                delayRenderBuffer_.Add(
                                        new object[]{
                                            DRAW_ICON_SKILL,
                                            pdx,pdy,skill,spLv,enable});

                            }
                            
                            pdx += ICON_LEN;
                        }
                    }
                
                }
            }
            
            //X,Y
            int dx = x + 66;
            // Cards are laid out from x+66, each shifted by its own x_.
            int dy = y + 6;
            
            for(int i=0;i<apdat_.cards_.Size();i++){

                Card card = (Card)apdat_.cards_.ElementAt(i);
                
                int drawX = dx;
                int drawY = dy;

                //カードを使用するモードの場合
                //選択中のカードのみ上部へ突き抜けるように
                if((mode_==MODE_CARD || mode_==MODE_CARD_SKILL)
                        && cardSelect_ == i && scripts_.Size() == 0) {
                    // The selected card is raised only with an empty queue, so it doesn't jump
                    // while scripts animate the row.
                    drawY -= 4;
                
                //カードを選択
                } else if(mode_==MODE_CARD_SKILL && skillCard_ == card) {
                    // The card a skill was applied to stays raised in skill card mode even when it
                    // is not under the cursor.
                    drawY -= 4;
                }
                
                //戦闘シーン:
                //コンボ対象の枠
                if(scene_ == SCENE_BATTLE
                        && mode_==MODE_CARD) {

                    //コンボ情報
                    int[] cmb = apdat_.GetCardComboLevel(card.type_,card.value_);

                    //コンボ
                    if(cmb[0] > 0 && card.visible_) {
                        // The green rectangle is 1 pixel wider than the card on each side and is
                        // filled before the card, so it shows as a border on cards whose first
                        // combo level is above 0.
                        int dx1 = drawX + card.x_;
                        int dy1 = drawY + card.y_;
                        g.SetColor(0,255,0);
                        g.FillRect(dx1-1,dy1-1,35,50+2);
                    }
                }
                
                //カード描画
                card.Draw(g,drawX,drawY,unit);
                
                // The top form is checked for each card; touch areas are added only while the
                // battle form, the field form or subform type 120 is on top.
                FormBase frm2 = FormManager.GetInstance().GetTopForm();
                SubForm frmSub = null;
                if(frm2.GetId() == 6) {
                    frmSub = (SubForm)frm2;
                }

                //戦闘シーン or 地上シーン and タッチ情報
                if(mode_==MODE_CARD
                        || mode_==MODE_COMMAND
                        || mode_==MODE_CARD_SKILL) {
                    // Each card's area is 33 by 50 at its drawn position, with the card index as
                    // its value and the draw origin as option args, which OnTouchCard uses to
                    // place its effect.
                    if(apdat_.IsTopForm(apdat_.frmBattle_)
                            || apdat_.IsTopForm(apdat_.frmField_)
                            || (frmSub != null
                                && frmSub.type_
                                    == 120)) {

                        //スクリプトモードでない
                        if(scripts_.Size() == 0 && effect) {

                            //タッチエリア
                            touchBuffer_.Add(new object[]{
                                    TOUCH_CARD,
                                    drawX+card.x_,drawY+card.y_,
                                    33,
                                    50,
                                    i,bririlin.unity.surface.TouchOption.Create().Arg(new int[]{drawX,drawY})});

                        }
                    }
                }
                
                //戦闘シーン:
                //コンボによるレベルアップ表示
                if(scene_ == SCENE_BATTLE
                        && mode_==MODE_CARD) {

                    //コンボ情報
                    int[] cmb = apdat_.GetCardComboLevel(card.type_,card.value_);

                    //コンボ
                    if(cmb[1] > 0 && card.visible_) {
                        int dx1 = drawX + card.x_;
                        int dy1 = drawY + card.y_;
                        // The flash alpha eases from 0 to 64 over a 20-frame cycle of drawFrame_
                        // and starts again every 20 frames.
                        int alpha 
                            = Util.Easing2(0,64,20,drawFrame_%20,0);
                        g.SetRenderMode(1,alpha,255);
                        g.SetColor(255,255,0);
                        g.FillRect(dx1+0,dy1+0,34-1,50+0);
                        g.SetRenderMode();
                        
                        //レベルアップ表示
                        apdat_.resBattle_.DrawSebAnchor(g,
                                dx1+16,dy1+25+3,
                                18,
                                    drawFrame_/2
                                        %apdat_.resBattle_.seb[18]
                                            .GetMaxFrame(),
                                34);
                    }
                }
                
                //選択中のカード
                if(mode_ == MODE_CARD_SKILL
                    && skillCard_ == card) {

                    //背景
                    g.SetRenderMode(
                        1,
                        128,128);
                    // Darkens the card a skill was applied to.
                    g.SetColor(0,0,0);
                    g.FillRect(drawX+card.x_,drawY+card.y_,
                            34-1,50+0);
                    g.SetRenderMode();
                }
                
                //カードの下の矢印
                if(mode_==MODE_CARD || mode_ == MODE_CARD_SKILL) {
                    // The arrow under the selected card shows only when the box is effectively
                    // active and no script runs.
                    if(cardSelect_==i && effect
                            && scripts_.Size() == 0) {
                        apdat_.resCom_.DrawSeb(g,
                            drawX+card.x_+17,
                            drawY+4,
                            61,
                            drawFrame_
                                    % apdat_.resCom_
                                        .seb[
                                            61
                                                ].GetMaxFrame());
                        
                    }
                }
            }
            
            //戦闘シーン:
            //カードのレベルアップ量
            if(scene_ == SCENE_BATTLE
                    && mode_==MODE_CARD
                    && effect
                    && scripts_.Size() == 0
                    && cardSelect_ != -1) {

                //コンボ情報
                Card card = (Card)apdat_.cards_.ElementAt(cardSelect_);
                int[] cmb = apdat_.GetCardComboLevel(
                        card.type_,card.value_);

                //コンボ
                if(cmb[1] > 0) {

                    //X,Y
                    int dx1 = x + 66 + card.x_;
                    int dy1 = y + 6 + 50 - 11;
                    
                    //筋力,防御のみ
                    if(card.type_ == 0
                            || card.type_ == 1) {
                        
                        // For type 0 and type 1 cards the ratio is drawn as digits from sprite 17:
                        // the hundreds digit, frame 10, the tens digit, and a ones digit only when
                        // it isn't 0. A ratio of 150 draws 1, frame 10 and 5 in a 45-pixel box;
                        // 125 also draws the 5 and widens the box to 53.
                        int ratio
                            = apdat_.GetCardComboDamageRatio(cmb[1]);

                        //X
                        int width = 45;
                        if(ratio % 10 > 0) {
                            width += 8;
                        }
                        
                        // The box is centred on the card and clamped so that its right edge stays
                        // at or left of 239.
                        dx1 = AppData.ClampMax(
                                dx1+16
                                - width/2,
                                239
                                        - width);
                                                       
                        apdat_.resBattle_.DrawSeb(g,dx1,dy1, 22,0);
                        dx1 += 25;
                        dy1++;
                        
                        apdat_.resBattle_.DrawSeb(g,dx1,dy1, 17,ratio/100);
                        dx1 += 5;
                    
                        apdat_.resBattle_.DrawSeb(g,dx1,dy1, 17,10);
                        dx1 += 6;
                        
                        apdat_.resBattle_.DrawSeb(g,dx1,dy1, 17,ratio%100/10);
                        
                        if(ratio % 10 > 0) {
                            dx1 += 8;
                            apdat_.resBattle_.DrawSeb(g,dx1,dy1, 17,ratio%10);
                        }
                        
                    //その他
                    } else {
                        // Other card types show a single sprite instead of a ratio.
                        apdat_.resBattle_.DrawSebAnchor(g,
                            dx1+16,dy1, 23,0,2);
                    }
                }
            }
        }

        //戦闘シーン:
        //ターン表示
        if(scene_ == SCENE_BATTLE
                && mode_==MODE_COMMAND
                && unit != null
                && scripts_.Size() == 0 && effect) {
                                                              
            //X,Width
            int dx = cx+45;
            // The prompt band runs from cx+45 to x 238.
            int w = 238-dx;
            
            int dy1 = y + 30;

            //内容
            g.SetRenderMode(1,128,128);
            g.SetColor(0,0,0);
            g.FillRect(dx,dy1,w,18);
            g.SetRenderMode();
            
            // The band shows the active unit's pilot figure and a prompt built around the pilot's
            // name.
            data.Character pilot = unit.fighter_.pilot_;
                                                            
            //駒
            apdat_.DrawHuman(g,dx+4+8,dy1+3+14,
                    1,2,
                    pilot,0,0,
                    -1);
            
            //フォント色
            g.SetColor(255,255,255);
            
            //"□□はどうする？"
            g.DrawText(Language.LT("<0>はどうする？",pilot.name_),dx+4+20,dy1+3,(236-(dx+4+20)),0);
        

        }
        
        //メッセージ
        if(mode_== MODE_MESSAGE) {

            //行数分描画
            for(int i=0;i<messageLines_.Size();i++) {

                // Lines sit 8, 25 and 42 pixels below y for indices 0, 1 and 2, so padding lines
                // with empty text keep their slot even though they are skipped.
                int dy1 = y + GetLineOffset(i);
                object[] msg = (object[])messageLines_.ElementAt(i);

                int type = ((JInteger)msg[0]).IntValue();
                String s = (String)msg[1];
                if(s == null || StringEx.Length(s) == 0) continue;
                
                //配置
                int align = 2;
                // Alignment comes from the message type bits: bit 1 gives 1, bit 4 gives 4 and
                // wins over bit 1, and neither gives 2.
                if((type & 1) != 0) {
                    align = 1;
                }
                if((type & 4) != 0) {
                    align = 4;
                }
                
                //黒
                g.SetColor(0,0,0);
                
                // Text is wrapped to the box width minus 8 pixels on each side.
                TextLayout.Draw(g,s,x+8,dy1,240-(8+8),12,
                    Graphics.GetColorOfRGB(0,0,0),0,align);
            }
            
            //プッシュ表示
            if(GetFirstScriptId() == SCR_MSGPUSH && active) {
                // The push marker animates by the push step's own frame counter, cmd[1].
                int[] script = GetFirstScript();
                apdat_.resCom_.DrawSeb(g,x+240-10,y+sy-8,
                        42,
                        script[1]
                            % apdat_.resCom_.seb[42].GetMaxFrame());
            }
            
            // A one-element entry, which AddTouch passes to GameView as a value alone, with no
            // area.
            touchBuffer_.Add(new object[]{2});
        }

        //ターゲット
        if(mode_==MODE_TARGET) {

            //カーソル                                                
            int cursX = int.MaxValue;
            int cursY = int.MaxValue;

            //ターゲット情報
            int dy1 = y+GetLineOffset(0)-2;
            
            //背景
            g.SetRenderMode(1,128,128);
            g.SetColor(0,0,0);
            g.FillRect(x+3,dy1-3,240-(3*2),17+1);
            g.SetRenderMode();
            
            // Falls back to the first cell when no cell is selected or the selected cell is null.
            BattleTarget target = GetSelectTarget();
            if(target == null) target = targetTable_[0][0];

            // The source fighter's pilot supplies the skill level for the skill line.
            Fighter fgt = target.from_.fighter_;
            
            //アイテム
            if(target.item_ != null) {
                    
                delayRenderBuffer_.Add(
                    new object[]{DRAW_ICON_ITEM,
                        x+4,dy1-1,target.item_,true});
                
                //フォント色
                //白
                g.SetColor(255,255,255);
                
                //名前
                g.DrawString(target.item_.name_,x+4+20,dy1);
            
            //スキル
            } else if(target.skill_ != null) {
                    
                int spLv = 1;
                if(fgt.pilot_ != null) {
                    spLv = fgt.pilot_.skillLevel_[target.skill_.id_];
                }
                
                delayRenderBuffer_.Add(
                    new object[]{DRAW_ICON_SKILL,
                        x+4,dy1-1,target.skill_,spLv,true});
                
                //フォント色
                //白
                g.SetColor(255,255,255);
                
                //名前
                g.DrawString(target.skill_.name_,x+4+20,dy1);
                
                //スキルレベル表示
                apdat_.resCom_.DrawSeb(g,
                        x+240/2-12-20,dy1+3,
                        10,0);
                // The level sprite and the skill level sit just left of the box centre.
                apdat_.DrawSkillLevel(g,x+240/2-12,dy1+1,target.skill_,spLv,1);
            }
            
            //パーツ
            if(target.parts_ != null) {
                
                //X
                int dx1 = x+4;
                // With a skill on the line, the parts name is not drawn and the parts info starts
                // right of centre; with no skill, the magazine icon and the name start at the
                // left.
                if(target.skill_!= null) {
                    dx1 = x+240/2+20;
                }

                //名前
                if(target.skill_ == null) {
                    delayRenderBuffer_.Add(
                        new object[]{DRAW_ICON_MAGAZINE,
                            dx1,dy1-2,
                            target.parts_});
                    
                    //アイコン分を推し進める
                    dx1 += 25;
                                
                    g.SetColor(255,255,255);
                    g.DrawString(target.parts_.GetName(),dx1,dy1);
                }

                //残弾表示
                dx1 = x+240-70;
                
                //スキルがない場合
                //アイコン分を推し進める
                int dx2 = dx1+12-2;
                if(target.skill_ == null) {
                    dx2 += 10;
                }

                g.SetColor(255,255,255);
                g.DrawString(Language.LT("残弾",""),dx2,dy1,4);
                apdat_.resBattle_.DrawSeb(g,dx1+26,dy1-2,12);
                //アイコン
                if(target.skill_!= null) {
                    delayRenderBuffer_.Add(
                        new object[]{DRAW_ICON_PARTS,
                            dx1+12,dy1-2,
                            target.parts_,true,true});
                }

                dx1 += 31;
                
                //使用数
                int spNum = target.GetUseNum();
                // Number image 22 is used while the count from GetUseNum is within the parts'
                // useNum_, and image 32 otherwise; the second call draws that count after a ":" in
                // image 32.
                apdat_.DrawNumImage(g,
                        (spNum <= target.parts_.useNum_
                                ?22
                                :32),
                        target.parts_.useNum_,
                        dx1,dy1+2,
                        0,0);
                
                dx1 += 12;
                              
                //"/"
                apdat_.DrawNumImage(g, 32,
                        ":",spNum,"",
                        dx1,dy1+2,
                        0,0);

            }
            
            //罫線
            g.SetColor(231,170,139);
            // A one-pixel rule under the target line.
            g.FillRect(x+3,dy1+14,240-3*2,1);
           
            BattleTarget tg = targetTable_[0][0];
            // When the first cell's group has type 0 and the skill, if any, has a target value
            // other than 0, only a prompt is shown, and only until a target is decided; otherwise
            // the whole table is listed.
            if(tg.group_ != null && tg.group_.type_ == 0
                    && (target.skill_ == null || target.skill_.target_ != 0)) {
                
                //Y
                dy1 = y + GetLineOffset(1);
                        
                //フォント色
                g.SetColor(30,30,30);
                //"誰に使いますか？"
                if(!targetDecide_){
                    g.DrawString(Language.LT("誰に使いますか？",""),cx,dy1);
                }
                
            } else {
                
                //範囲選択
                for(int i=0;i<targetTable_.Length;i++) {
                    
                    for(int j=0;j<targetTable_[i].Length;j++) {

                        //ターゲット
                        tg = targetTable_[i][j];
                        
                        //配置X
                        int[] space 
                            = apdat_.GetEvenlyDivisionArea(
                                    cx,cy,10,
                                    j,targetTable_[i].Length); 
                                                             
                        //Y
                        dy1 = y + GetLineOffset(1+i);
                    
                        //フォント色
                        //黒
                        int col = AppData.COLOR_FONT_BLACK;

                        //選択中
                        if(targetSelect_[0] == j && targetSelect_[1] == i) {
                            
                            //選択背景色
                            g.SetColor(AppData.COLOR_SELECT_BG);
                            g.FillRect(space[0]-1,dy1-1,space[1]-(space[0])+2,14);
                        
                            //選択文字色
                            col = AppData.COLOR_SELECT_TEXT;

                            //カーソルX,Y
                            cursX = space[0] - 10;
                            // The cursor goes 10 pixels left of the selected cell, centred on its
                            // line.
                            cursY = dy1 + 6;
                        }
                        
                        //タッチエリア
                        touchBuffer_.Add(new object[]{3,
                                space[0]-1,dy1-1,
                                space[1]-space[0]+2,
                                14,
                                TOUCHBASE_TARGET|
                                        (ushort)BitUtil.Join((sbyte)j,(sbyte)i),
                                bririlin.unity.surface.TouchOption.Create(16)});

                        // The touch area above is added for every cell, null or not, with
                        // TOUCHBASE_TARGET plus the column and row packed by BitUtil.Join, which
                        // SetTouchValue unpacks again; null cells draw no text.
                        if(tg != null) {
                            
                            //範囲内にｎｇ
                            int fontCol = col;
                            // NG cells are shown in red, disabled ones in grey, and all others in
                            // the row colour.
                            if(tg.IsNg()) {
                                fontCol  
                                        = Graphics.GetColorOfRGB(255,0,0);
                            //無効
                            } else if(!tg.IsEnable()) {
                                fontCol  
                                        = Graphics.GetColorOfRGB(128,128,128);
                            }
                            
                            //文字表示
                            g.SetColor(fontCol);
                            
                            //単体のターゲット
                            if(tg.units_.Size() == 1 
                                    && tg.mainTarget_ != null
                                    && tg.mainTarget_.fighter_.creature_ != null
                                    && tg.mainTarget_.GetNameLong().Equals(tg.name_)) {
                                //アイコン
                                int attr = tg.mainTarget_.fighter_.GetAttribute();
                                // A cell naming exactly one creature, whose long name equals the
                                // cell name, gets an icon chosen by the creature's attribute, and
                                // the name moves 16 pixels right.
                                apdat_.resCom_.DrawSeb(g,
                                            space[0]-1,
                                            dy1-1,
                                            17,
                                            attr);
                                g.SetColor(fontCol);
                                g.DrawString(tg.name_,space[0]+16,dy1);
                            } else {
                                g.SetColor(fontCol);
                                g.DrawString(tg.name_,space[0],dy1);
                            }
                        }
                    }
                }
            }
            
            //カーソル描画
            if(cursX != int.MaxValue && !targetDecide_) {
                // The cursor is hidden once a target is decided.
                apdat_.resCom_.DrawSeb(g,
                    cursX,cursY,
                    2,
                    drawFrame_
                            % apdat_.resCom_.seb[2].GetMaxFrame());
            }
        }
    }
    
    /// <summary>
    /// Paints the icons queued by the last Draw, casting each entry by its tag; entries must keep
    /// the layouts Draw builds, for example {DRAW_ICON_SKILL, x, y, skill, level, enabled}.
    /// </summary>
    public void DrawDelay(Graphics g) {
        
        for(int i = 0; i < delayRenderBuffer_.Count; i++) {
            
            object[] p = (object[])delayRenderBuffer_[i];
            int type = (int)p[0];

            //アイテム
            if(type == DRAW_ICON_ITEM) {
                apdat_.DrawIcon(g,(int)p[1],(int)p[2],
                    (ItemData) p[3],
                    (bool) p[4]);
            }

            //スキル
            if(type == DRAW_ICON_SKILL) {
                apdat_.DrawIcon(g,(int)p[1],(int)p[2],
                    (SkillData) p[3],
                    (int)   p[4],
                    (bool) p[5]);
            }

            //パーツ
            if(type == DRAW_ICON_PARTS) {
                apdat_.DrawIcon(g,(int)p[1],(int)p[2],
                    (Parts) p[3],
                    (bool) p[4],
                    (bool) p[5],
                    true,true,(Airplane)null);
            }

            //ターゲット残弾表示
            if(type == DRAW_ICON_MAGAZINE) {
                apdat_.DrawIconMagazine(g,(int)p[1],(int)p[2],
                    (Parts) p[3],
                    true,true,true,
                    null);
            }
        }
    }
    
    /// <summary>
    /// Registers the touch areas from the last Draw with GameView, adding x and y to each stored
    /// position; one-element entries carry only a value, six-element ones an area and a value, and
    /// longer ones also a TouchOption.
    /// </summary>
    public void AddTouch(Graphics g, int x, int y){
        for(int i = 0; i < touchBuffer_.Count; i++) {
            
            object[] p = (object[])touchBuffer_[i];
            if(p.Length == 1) {
                GameView.AddTouch((int)p[0]);
            } else if(p.Length < 7) {
                GameView.AddTouch(g,(int)p[0],(int)p[1]+x,
                    (int)p[2]+y,(int)p[3],(int)p[4],(int)p[5]);
            } else {
                GameView.AddTouch(g,(int)p[0],(int)p[1]+x,
                    (int)p[2]+y,(int)p[3],(int)p[4],(int)p[5],
                    (TouchOption)p[6]);
            }
        }
    }
    
    //指定カードの置く場所を取得する
    public int[] GetCardPosition(Card card) {

        //カードの位置
        return GetCardPosition(apdat_.cards_.IndexOf(card));
    }

    private static int[] getCardPosition_result = new int[2];
    /// <summary>
    /// The slot is the index times CARD_STEP, with y always 0: index 2 gives x 68. An index of -1,
    /// which the Card overload gets for a card not in the hand, maps to slot 5 (x 170), where
    /// SCR_CARD_INSERT places new cards. The result is a shared static array that each call
    /// overwrites.
    /// </summary>
    public int[] GetCardPosition(int index) {
        
        //カードを追加
        if(index == -1) {
            index = 5;
        }
        
        //X,Y
        int[] r = getCardPosition_result;
        r[0] = index*CARD_STEP;
        r[1] = 0;
        return r;
    }
    
    //---------------------------
    //■モード変更
    public void SetMode(int mode) {
        // Mode changes default to full setup.
        SetMode(mode,true);
    }
    
    /// <summary>
    /// Always resets the frame counters; with init it also sets up the new mode, and init false
    /// returns to a mode with its old table and cursor.
    /// </summary>
    public void SetMode(int mode, bool init) {
        
        // mode_ is assigned first because SetCardSelect below reads it for the skill movement
        // adjustment.
        mode_     = mode;
        frame_    = 0;
        targetFrame_  = 0;
        
        if(init) {
            //---------------------------
            //★基本操作の初期化
            
            //コマンド選択の場合
            if(mode_ == MODE_COMMAND) {
                
                //コマンドテーブル初期化
                commandTable_.RemoveAllElements();
                
                // The table gets one level of three commands for the scene, and the cursor goes to
                // its first entry.
                if(scene_ == SCENE_FIELD) {
                    //地上シーンでのコマンド
                    commandTable_.AddElement(
                        new int[]{COMMAND_MOVE,COMMAND_SKILL, COMMAND_ITEM});
                } else {
                    //戦闘シーンでのコマンド
                    commandTable_.AddElement(
                        new int[]{COMMAND_BATTLE,COMMAND_IDLE, COMMAND_ITEM});
                }
                
                commandSelect_[0] = 0;
            }
            
            //カードの場合
            if(mode_ == MODE_CARD || mode_ == MODE_CARD_SKILL) {
                //カード初期化
                SetCardSelect(0);
            }
            
            //メッセージモード
            if(mode_ == MODE_MESSAGE) {
                // A fresh line list, so lines from before the switch are gone; messageFrame_ is
                // left as it was.
                messageLines_ = new Vector();
            }
            
            //ターゲットモード
            if(mode_ == MODE_TARGET) {
                targetDecide_ = false;
            }
        }
    }

    //＊スクリプト処理＊
    public bool IsEmptyScript() {
        
        // True when no step is queued.
        return scripts_.Size() == 0;
    }
    
    //・スクリプト処理
    public void ExecuteScript() {
        
        // Walks the queue from the head and advances each step by one frame. A finished step is
        // removed and the index stays put, so the step after it runs in the same call; an
        // unfinished step moves the index on. A step that is not parallel runs alone, and a run of
        // parallel steps at the head runs together.
        int i = 0;
        while(i < scripts_.Size()){
            
            // Steps added while this one runs go right after it, in the order added, rather than
            // at the end; the finally block resets this to -1 so that later additions append.
            insertScriptIndex_ = i+1;
            // Each step clears parallel mode, so steps added from inside a running step are never
            // parallel, and a SetParallelScriptMode(true) made before this call ends here.
            parallelScriptMode_ = false;
            
            bool next = false;
            
            try {

                object[] script = (object[])scripts_.ElementAt(i);
                int[] cmd = (int[])script[0];
                object[] arg = (object[])script[1];

                //パラレルでないスクリプトの後は実行しない
                if(i == 1 && ((object[])scripts_.ElementAt(i-1)).Length == 2) {
                    // If the head is not parallel (two elements), nothing after it runs this
                    // frame.
                    break;
                }

                //パラレル状態が異なれば実行しない
                if(i > 0 && 
                        ((object[])scripts_.ElementAt(i-1)).Length != script.Length) {
                    // A step runs only when its parallel state matches the step before it, so a
                    // parallel run ends at the first plain step.
                    break;
                }
                
                //cmd:0:コマンド
                //cmd:1:フレーム数
                //cmd:2～:引数
                int address    = cmd[0];
                // frame is the count before this pass: 0 on the first one.
                int frame      = cmd[1];
                cmd[1]++;
                
                //秒数ウェイト用
                if(address == SCR_WAIT) {
                    // Finishes when frame reaches the wait: a wait of 3 runs on passes 0 to 3 and
                    // is removed on the fourth, and a wait of 0 ends at once.
                    if(frame >= cmd[2]) {
                        next = true;
                    }
                }
                
                //変更する状態
                else if(address == SCR_MODE) {
                    
                    //cmd[2]:モード
                    //cmd[3]:初期化有無
                    SetMode(cmd[2],cmd[3]==1);
                    
                    // Mode, active and visible steps finish at once, so the next step runs in the
                    // same frame.
                    next = true;
                }
                
                //有効/無効
                else if(address == SCR_ACTIVE) {
                    
                    //cmd[2]:有効/無効
                    SetActive(cmd[2]==1);
                    
                    next = true;
                }
                
                //表示/非表示
                else if(address == SCR_VISIBLE) {
                    
                    //cmd[2]:表示/非表示
                    SetVisible(cmd[2]==1);

                    next = true;
                }
                
                //カードの移動
                else if(address == SCR_CARD_MOVE) {
                    
                    //cmd[2]:x        移動先X
                    //cmd[3]:ratio    速度比率(75%なら75)
                    
                    Card card = (Card)arg[0];
                    int distance = cmd[2] - card.x_;
                    // Speed is 10 pixels per frame at ratio 100 and 20 at ratio 200; the last move
                    // is cut to the remaining distance, so 34 pixels go as 10, 10, 10 and 4.
                    int speed    = 10*cmd[3] / 100;
                    
                    int move = 0;
                    if(distance > 0) {
                        move =  AppData.ClampMax(speed,distance);
                    }
                    if(distance < 0) {
                        move =  AppData.ClampMin(-speed,distance);
                    }
                    card.x_ += move;
                                        
                    if(card.x_ == cmd[2]) {
                        next = true;
                    }
                }
                
                //カードの開閉
                else if(address == SCR_CARD_OPEN) {
                    
                    //cmd[2]:openRatio   開閉比率(全開:100 全閉:0)
                    //cmd[3]:wait        開始までのフレーム
                    
                    Card card = (Card)arg[0];
                    // Waits cmd[3] frames, ends at once if the card is already at the target, and
                    // otherwise eases over 6 frames through half open (50); any target other than
                    // 100 closes the card to 0.
                    if(frame >= cmd[3]) {
                        //目標と現在が同じ
                        if(card.open_ == cmd[2]) {
                            next = true;
                            
                        //目標と現在が異なる時
                        } else {
                            
                            int openFrame = frame - cmd[3];
                            int openTime   = 6;
                            
                            //全開へ
                            if(cmd[2] == 100) {
                                if(openFrame < openTime/2) {
                                    //半開まで
                                    card.open_
                                        = bririlin.unity.graph.Graph.Easing(0,50,openTime/2,openFrame,-80);
                                } else {
                                    //半開から全開
                                    card.open_ 
                                        = bririlin.unity.graph.Graph.Easing(50,100,openTime/2,
                                        openFrame-openTime/2,80);
                                }

                            //全閉へ
                            } else {
                                if(openFrame < openTime/2) {
                                    //半開まで
                                    card.open_
                                        = bririlin.unity.graph.Graph.Easing(100,50,openTime/2,openFrame,-80);

                                } else {
                                    //半開から全閉
                                    card.open_
                                        = bririlin.unity.graph.Graph.Easing(50,0,openTime/2,
                                        openFrame-openTime/2,80);
                                }
                            }
                            
                            // Finishes when openFrame reaches 6.
                            if(openFrame >= openTime) {
                                next = true;
                            }
                        }
                    }
                }
                
                //カード追加
                else if(address == SCR_CARD_INSERT) {
                    
                    //cmd[2]:type    追加するカードの種類
                    //cmd[3]:value   追加するカードの値
                    //cmd[4]:highspeed 高速移動
                    
                    //新しいカードを生成
                    Card card = new Card(cmd[2],cmd[3]);
                    // New cards start at slot 5 (x 170) and are appended, then slide to their own
                    // slot: with four cards in hand, the new one is index 4 and moves to 136.
                    card.x_ = CARD_STEP*5;
                    apdat_.cards_.AddElement(card);
                    
                    int[] p = GetCardPosition(card);
                    
                    // The move is inserted right after this step, at double speed when highspeed
                    // is set.
                    AddScriptCardMove(card,p[0],cmd[4] == 1?200:100);

                    next = true;
                }
                
                //カードの消滅
                else if(address == SCR_CARD_REMOVE) {

                    //cmd[2]:skip            点滅スキップ
                    //arg[0]:cards           消すカード
                    
                    Card[] removeCards = (Card[])arg[0];
                    
                    //点滅中
                    if(frame < 12 && cmd[2] == 0) {
                        // For 12 frames, unless skip is set, the cards only get their blink frame;
                        // they are removed on the first pass with frame 12, or at once with skip.
                        for(int k=0;k<removeCards.Length;k++) {
                            removeCards[k].removeFrame_ = frame;
                        }
                    } else {
                    
                        //カード削除
                        for(int k=0;k<removeCards.Length;k++) {
                            apdat_.cards_.RemoveElement(removeCards[k]);
                        }
                        
                        //カードシフト
                        for(int k=0;k<apdat_.cards_.Size();k++) {
                            // Each card whose slot changed after the removal gets a scripted slide
                            // to it.
                            Card card = (Card)apdat_.cards_.ElementAt(k);
                            int[] p = GetCardPosition(card);
                            if(p[0] != card.x_) {
                                AddScriptCardMove(card,p[0]);
                            }
                        }

                        next = true;
                    }
                }
                
                //カードの使用
                else if(address == SCR_CARD_USE) {

                    //cmd[2]:skip    点滅スキップ
                    //arg[0]:card    使用したカード
                    
                    Card card = (Card)arg[0];

                    // Does nothing when the card has already left the hand. Otherwise it sets save
                    // value 110, logs the card, and queues right after this step a return to
                    // command mode, the card's removal and a new card; MakeCard reads value 110
                    // and then clears it.
                    if(apdat_.cards_.Contains(card)) {
                        
                        apdat_.save_.ints[110] = (SecureInt)1;
                        //カードログに追加
                        apdat_.AddCardLog(card.type_,card.value_);
                        
                        AddScriptMode(MODE_COMMAND);
                        AddScriptCardRemove(card,cmd[2]==1);

                        AddScriptCardMake();
                    }
                    
                    next = true;
                }
                
                //カードの全リセット
                else if(address == SCR_CARD_RESET) {

                    //cmd[2]:skip     点滅スキップ
                    
                    Card[] removeCards 
                        = new Card[apdat_.cards_.Size()];
                    // The hand is copied first, so the removal step holds the cards present now,
                    // not those added later.
                    for(int k=0;k<removeCards.Length;k++) {
                        removeCards[k]
                            = (Card)apdat_.cards_.ElementAt(k);
                    }
                    
                    // Input is switched off while the hand is removed and five new cards are made
                    // at high speed, then switched back on; all these steps go right after this
                    // one in that order.
                    AddScriptActive(false);
                    
                    AddScriptCardRemove(removeCards,cmd[2]==1);

                    for(int k=0;k<5;k++) {
                        AddScriptCardMake(true);
                    }
                    
                    AddScriptActive(true);

                    next = true;
                }
                
                //カードを選択
                else if(address == SCR_CARD_SELECT) {
                    
                    SetCardSelect(cmd[2]);
                    
                    next = true;
                }
                
                //カードを生成
                else if(address == SCR_CARD_MAKE) {
                    // MakeCard picks the type and value now, and the insert step queued after this
                    // one adds the card.
                    int[] temp = CommandBox.MakeCard();
                    AddScriptCardInsert(temp[0],temp[1],cmd[2] == 1);
                    next = true;
                }

                //カードの書き換え
                else if(address == SCR_CARD_REPAINT) {

                    Card card = (Card)arg[0];
                    
                    // Timeline by frame: from 0 to 6 the card closes; at frame 6 its type changes;
                    // up to frame 20 it alternates between its stored y and one pixel above, and
                    // stays at the stored y until 26; from 26 it reopens, and the step ends at
                    // frame 37.
                    int wait = frame;
                    int openTime = 6;
                    
                    //全開→全閉
                    if(0 <= wait && wait <= openTime) {
                        if(wait < openTime/2) {
                            //全開から半開
                            card.open_ 
                                = bririlin.unity.graph.Graph.Easing(100,50,openTime/2,wait,-80);
                            
                        } else {
                            //半開から全閉
                            card.open_ 
                                = bririlin.unity.graph.Graph.Easing(50, 0,openTime/2,wait-openTime/2,80);
                        }
                    }
                    wait -= openTime;
                    
                    //待機
                    if(0 <= wait && wait <= 20){
                        if(wait == 0) {
                            card.type_ = cmd[2];
                        }
                        // cmd[4] is the y captured when the step was queued, so each pass starts
                        // again from it.
                        card.y_ = cmd[4];
                        //持ち上がるアニメーション
                        if(wait < 16 && wait % 2 == 0) {
                            card.y_--;
                        }
                    }
                    wait -= 20;
                    
                    //全閉→全開
                    if(0 <= wait) {
                        if(wait < openTime/2) {
                            //全閉から半開
                            card.open_ 
                                = bririlin.unity.graph.Graph.Easing(0,50, openTime/2,wait, -80);
                            
                        } else {
                            //半開から全開
                            card.open_ 
                                = bririlin.unity.graph.Graph.Easing(50,100, openTime/2,wait-openTime/2, 80);
                        }
                        if(wait >= (openTime+5)) {
                            next = true;
                        }
                    }
                }
                
                //メッセージ
                else if(address == SCR_MESSAGE) {
                    
                    // Entering message mode through SetMode replaces the line list, so lines from
                    // earlier don't carry over.
                    if(mode_ != MODE_MESSAGE) {
                        SetMode(MODE_MESSAGE);
                    }
                            
                    //行数制限調整
                    if(messageLines_.Size() >= MSGLINE_MAX) {
                        // Keeps at most MSGLINE_MAX lines: a fourth line drops the oldest.
                        messageLines_.RemoveElementAt(0);
                    }
                    
                    //メッセージ
                    //type
                    int v = cmd[2];
                    
                    //改行追加されない
                    if((v & 16) != 0) {
                        // Bit 16 replaces all lines with this one, bit 32 puts it alone on the
                        // middle of three lines, and bit 64 puts it on the third line.
                        messageLines_.RemoveAllElements();
                        messageLines_.AddElement(
                            new object[]{new JInteger(v),(String)arg[0]});
                    
                    //上下中央
                    } else if((v & 32) != 0) {
                        messageLines_.RemoveAllElements();
                        messageLines_.AddElement(
                            new object[]{new JInteger(0),
                                String.Empty});
                        messageLines_.AddElement(
                            new object[]{new JInteger(v+0),(String)arg[0]});
                        messageLines_.AddElement(
                            new object[]{new JInteger(0),
                                String.Empty});
                                
                    //下
                    } else if((v & 64) != 0) {
                        messageLines_.RemoveAllElements();
                        messageLines_.AddElement(
                            new object[]{new JInteger(0),
                                String.Empty});
                        messageLines_.AddElement(
                            new object[]{new JInteger(0),
                                String.Empty});
                        messageLines_.AddElement(
                            new object[]{new JInteger(v+0),(String)arg[0]});

                    //普通
                    } else {

                        //メッセージが複数あるのに、フレームがまだ0(skip用)
                        //改行前に少し見せるためにフレーム数を持続させる
                        if(messageLines_.Size() > 0 && messageFrame_ == 0) {
                            // A line added while the previous one is still at frame 0 lowers
                            // messageFrame_ to -15, so the next wait needs 15 more frames.
                            messageFrame_ -= 15;
                        }
                        
                        //メッセージを追加
                        //type,String
                        messageLines_.AddElement(
                            new object[]{new JInteger(v+0),(String)arg[0]});
                    }    
                
                    //書き換えの際はフレームを戻さなくていい
                    if(messageFrame_ > 0) {
                        // A positive frame count restarts at 0 for the new line, while a negative
                        // value from above is kept.
                        messageFrame_ = 0;
                    }
                    
                    next = true;
                }
                
                //全消去
                else if(address == SCR_CLRMSG) {
                    ClearMessage();
                    next = true;
                }

                //プッシュ表示
                else if(address == SCR_MSGPUSH) {
                    
                    //押されたらメッセージを消す
                    if(cmd[2] == 0) {
                        // Ends only after Key has set cmd[2] to 0 on a select press; the lines are
                        // then cleared.
                        messageLines_.RemoveAllElements();
                        next = true;
                    }
                }

                //ウェイト
                else if(address == SCR_MSGWAIT) {

                    //次がメッセージプッシュならメッセージ表示終了
                    if((i+1) < scripts_.Size()) {
                        // When a push follows, the wait ends at once and the push waits for input
                        // instead.
                        int[] s 
                            = (int[])((object[])scripts_.ElementAt(i+1))[0];
                        if(s[0] == SCR_MSGPUSH) {
                            next = true;
                        }
                    }

                    //メッセージが連続してる時
                    if(!next) {
                        
                        //メッセージ数
                        int count = 0;
                        // With two or more message steps still queued, the wait is cut to at most
                        // 5 more frames: a 30-frame wait raises messageFrame_ to 25.
                        for(int k=i+1;k<scripts_.Size();k++) {
                            int[] s 
                                = (int[])((object[])scripts_.ElementAt(k))[0];
                            if(s[0] == SCR_MESSAGE) {
                                count++;
                            }
                        }
                        
                        if(count >= 2) {
                            if(messageFrame_ < cmd[2]-5) {
                                messageFrame_ = cmd[2]-5;
                            }
                        }
                    }
                
                    //ウェイト
                    if(!next && messageFrame_ >= cmd[2]) {
                        next = true;
                    }
                    
                    //メッセージなし
                    if(messageLines_.Size() == 0) {
                        // With no lines left, there is nothing to wait for.
                        next = true;
                    }
                }
            } finally {
                // Reset even when a step throws, so that additions made outside ExecuteScript
                // still append.
                insertScriptIndex_ = -1;
            }
            
            if(next){
                scripts_.RemoveElementAt(i);
            }else{
                i++;
            }
        }
    }

    
    //---------------------------
    //■全体の有効無効
    //  ※画面遷移時は無効にしておく
    //  ※無効にしても描画は停止しない
    public void SetActive(bool active){
        // Inactive blocks key reading in Update and blanks the left soft label; scripts keep
        // running.
        active_ = active;
    }

    //---------------------------
    //■全体の有効無効の取得
    public bool IsActive(){
        return active_;
    }
    
    //---------------------------
    //■全体の表示非表示
    public void SetVisible(bool visible){
        // Hidden also blocks key reading, and Draw then paints nothing and records no touch areas.
        visible_ = visible;
    }

    //---------------------------
    //■全体の表示非表示の取得
    public bool IsVisible(){
        return visible_;
    }
    
    public void AddScriptWait(int wait)
    {
        // The wait counts ExecuteScript passes, one per Update.
        AddScript(new int[]{SCR_WAIT, 0, wait}, null);
    }
    
    public void AddScriptMode(int mode) {
        AddScriptMode(mode,true);
    }
    
    public void AddScriptMode(int mode, bool init) {
        // init is stored as 1 or 0 in cmd[3].
        AddScript(new int[]{SCR_MODE, 0, mode, init ? 1 : 0}, null);
    }

    public void AddScriptCardMove(Card card, int x) {
        AddScriptCardMove(card,x,100);
    }
    
    /// <summary>
    /// speedRatio is a percent of 10 pixels per frame.
    /// </summary>
    public void AddScriptCardMove(Card card, int x, int speedRatio) {
        AddScript(
            new int[]{SCR_CARD_MOVE, 0, x, speedRatio},
                new object[]{card});
    }

    public void AddScriptCardOpen(Card card, int openRatio) {
        AddScriptCardOpen(card,openRatio,0);
    }
                                                    
    public void AddScriptCardOpen(Card card, int openRatio, int wait) {
        AddScript(
            new int[]{SCR_CARD_OPEN, 0, openRatio, wait},
                new object[]{card});
    }
    
    public void AddScriptCardMake(){
        AddScriptCardMake(false);
    }
    
    public void AddScriptCardMake(bool highspeed){
        AddScript(
            new int[]{SCR_CARD_MAKE, 0, highspeed?1:0},
                null);
    }
    
    public void AddScriptCardRepaint(
                                int cardType, Card card){
        // Captures the card's current x and y; the step resets y from the captured value on each
        // pass.
        AddScript(
            new int[]{SCR_CARD_REPAINT, 0, cardType,card.x_,card.y_},
                new object[]{card});
    }
    
    public void AddScriptCardInsert(int type, int value) {
        AddScriptCardInsert(type,value,false);
    }
    
    public void AddScriptCardInsert(int type, int value, bool highspeed){
        AddScript(
            new int[]{SCR_CARD_INSERT, 0, type, value, highspeed?1:0},
                null);
    }

    public void AddScriptCardRemove(Card card) {
        // This overload skips the blink.
        AddScriptCardRemove(card, true);
    }
    
    public void AddScriptCardRemove(Card card, bool skip) {
        // The single card is wrapped in an array, so the removal step handles one card or many the
        // same way.
        AddScript(new int[]{SCR_CARD_REMOVE, 0 , skip?1:0},
            new object[]{new Card[]{card}});
    }
    
    public void AddScriptCardRemove(Card[] cards, bool skip) {
        AddScript(new int[]{SCR_CARD_REMOVE, 0 , skip?1:0},
            new object[]{cards});
    }
    
    public void AddScriptCardUse(Card card) {
        // This overload blinks before removal.
        AddScriptCardUse(card, false);
    }
    
    public void AddScriptCardUse(Card card, bool skip) {
        AddScript(new int[]{SCR_CARD_USE, 0, skip?1:0},
            new object[]{card});
    }
    
    public void AddScriptCardReset() {
        // This overload blinks before removal.
        AddScriptCardReset(false);
    }
    
    public void AddScriptCardReset(bool skip) {
        AddScript(new int[]{SCR_CARD_RESET, 0 , skip?1:0},
            null);
    }
    
    public void AddScriptCardSelect(int select) {
        AddScript(new int[]{SCR_CARD_SELECT, 0, select},
            null);
    }
    
    public void AddScriptActive(bool active) {
        AddScript(new int[]{SCR_ACTIVE, 0, active?1:0},
            null);
    }

    public void AddScriptVisible(bool visible) {
        AddScript(new int[]{SCR_VISIBLE, 0, visible?1:0},
            null);
    }
    
    public void AddScriptMessage(String text) {
        AddScriptMessage(text,0);
    }
    
    public void AddScriptMessage(String text, int anchor) {
        // anchor holds the type bits that SCR_MESSAGE and Draw interpret: 16, 32 and 64 for
        // placement, and 1 and 4 for alignment.
        AddScript(new int[]{SCR_MESSAGE, 0, anchor},
            new object[]{text});
    }
    
    public void AddScriptClearMessage() {
        AddScript(new int[]{SCR_CLRMSG,0},null);
    }
    
    public void AddScriptMessagePush() {
        // Starts with cmd[2] at 1; Key sets it to 0 on a select press.
        AddScript(
            new int[]{SCR_MSGPUSH,0,1},null);
    }
    
    public void AddScriptMessageWait() {
        // Defaults to 30 frames.
        AddScriptMessageWait(30);
    }
    
    public void AddScriptMessageWait(int wait) {
        AddScript(
            new int[]{SCR_MSGWAIT,0,wait},null);
    }

    public void ClearScript(){
        // Drops queued steps without running them, so cards caught mid-animation stay where they
        // are.
        scripts_.RemoveAllElements();
    }
    
    /// <summary>
    /// Parallel entries carry a third element that only marks them, since ExecuteScript compares
    /// entry lengths. While a step runs, the entry goes in at insertScriptIndex_ and the index
    /// moves on, keeping several additions in order.
    /// </summary>
    private void AddScript(int[] script, object[] arg){

        object[] data = null;
        if(parallelScriptMode_) {
            data = new object[]{script, arg,new object()};
        } else {
            data = new object[]{script, arg};
        }

        if(insertScriptIndex_ == -1) {
            scripts_.AddElement(data);
        } else {
            scripts_.InsertElementAt(data,insertScriptIndex_);
            insertScriptIndex_++;
        }
    }
    
    //先頭のスクリプト
    public int[] GetFirstScript() {
                                           
        // Returns only the head's int array, or null for an empty queue.
        if(scripts_.Size() == 0) {
            return null;
        }
        
        object[] script = (object[])scripts_.FirstElement();
        return (int[])script[0];
    }
                                                             
    //先頭のスクリプトのID
    public int GetFirstScriptId() {
        // -1 when the queue is empty.
        int[] script = GetFirstScript();
        
        if(script == null) {
            return -1;
        } else {
            return script[0];
        }
    }

    //次に追加するスクリプトをパラレルにする
    public void SetParallelScriptMode(bool enable) {
        // Applies to AddScript calls until the next ExecuteScript step clears it.
        parallelScriptMode_ = enable;
    }
    
    //---------------------------
    //■ターゲット設定
    
    public void SetTargetTable(BattleTarget[][] table){
        
        // Cell [0][0] and its group must be non-null. Group type 1 searches column by column from
        // the left, and other types row by row from the top, for the first cell holding units; if
        // none is found, the cursor stays at (0,0).
        bool changeLine  
                = table[0][0].group_.type_ == 1;
        
        int xi = 0;
        int yi = 0;
        bool found = false;
        
        //左右選択のカーソル初期化
        if(changeLine) {
            
            //左の列から検索
            for(int j=0;j<table[0].Length && !found;j++) {
                for(int i=0;i<table.Length && !found;i++) {
                    if(table[i][j] != null) {
                        if(table[i][j].units_.Size() > 0) {
                            xi = j;
                            yi = i;
                            found = true;
                        }
                    }
                }
            }
        //上下選択のカーソル初期化: 上の行から順にターゲットが存在するか確認
        } else {
            
            //上から検索
            for(int i=0;i<table.Length && !found;i++) {
                for(int j=0;j<table[0].Length && !found;j++) {
                    if(table[i][j] != null) {
                        if(table[i][j].units_.Size() > 0) {
                            xi = j;
                            yi = i;
                            found = true;
                        }
                    }
                }
            }
        }
        
        SetTargetTable(table,xi,yi);
    }
    
    public void SetTargetTable(BattleTarget[][] table, int xi, int yi) {
        
        // The table is kept by reference and indexed [row][column], with the cursor stored as
        // {column, row}.
        targetTable_    = table;
        targetSelect_[0] = xi;
        targetSelect_[1] = yi;
    }
    
    //--------------------------
    //■ターゲット選択中のユニットを返す
    //    なければnull
    public BattleTarget GetSelectTarget() {
        
        //ターゲットモードじゃない
        if(mode_ != MODE_TARGET) {
            return null;
        }
        // May be null when the selected cell is null.
        return targetTable_[targetSelect_[1]][targetSelect_[0]];
    }
    
    //-------------------------------
    //GetLineOffset
    
    public int GetLineOffset(int line) {
        return 8 + line * 17;
    }

    public void ClearMessage() {
        // Also resets messageFrame_, which SetMode does not.
        messageLines_.RemoveAllElements();
        messageFrame_ = 0;        
    }

    //カード使用
    public void CardUse(Card card, bool moveSkip) {
        
        // Unlike SCR_CARD_USE, this removes the card at once; the remaining cards jump to their
        // slots when moveSkip is set, or slide there by script otherwise. Only one replacement is
        // queued, and only when the hand holds fewer than five cards.
        apdat_.save_.ints[110] = (SecureInt)1;
        //カードログに追加
        apdat_.AddCardLog(card.type_,card.value_);
        
        apdat_.cards_.RemoveElement(card);

        //カードシフト
        for(int i=0;i<apdat_.cards_.Size();i++) {
            card = (Card)apdat_.cards_.ElementAt(i);
            int[] p = GetCardPosition(card);
            if(p[0] != card.x_) {
                if(moveSkip) {
                    card.x_ = p[0];
                } else {
                    AddScriptCardMove(card,p[0]);
                }
            }
        }

        //カード５枚になるまで追加
        if(apdat_.cards_.Size() < 5) {
            // The type and value are chosen now, not when the insert step runs.
            int[] temp = CommandBox.MakeCard();
            AddScriptCardInsert(temp[0],temp[1]);
        }
    }
    
    
    //---------------------------
    //■カード生成
    //  ※種類が偏らないように
    //  ◇return
    //    新しいカードのtypeとvalue
    public static int[] MakeCard() {
        
        // Picks the next card's type and value, with weights that fall as a type fills the hand,
        // and updates save values 104 and 110.
        AppData apdat = AppData.GetInstance();
        int[] t = new int[4];
        
        //現在ある各種数を数える
        for(int i=0;i<apdat.cards_.Size();i++) {
            Card c = (Card)apdat.cards_.ElementAt(i);
            // The type is used as an index, so cards are expected to have types 0 to 3.
            t[c.type_]++;
        }
        
        //大きい値を出すモード
        bool dropMode = false;
        // dropMode needs save value 110 at 1 and save value 73 at 3.
        if((int)apdat.save_.ints[110] == 1
                && (int)apdat.save_.ints[73] == 3) {
            dropMode = true;
        }
        
        //新しいカードを用意
        int[] result     = new int[2];
        
        //各種類の確率
        int[] v          = new int[4];
        
        //base,restart番目,max番目
        int[][] rates   = {
            new int[]{100, 1, 4},              //100% 筋力
            new int[]{100, 1, 4},              //100% 防御
            new int[]{100, 0, 3},              //100% 送る
            new int[]{100, 0, 2}               //100% 回復
        };
        
        // Each type starts at weight 100 and eases toward 0 through Graph.Easing once its count
        // passes restart, over max-restart steps: for type 0, two cards is step 1 of 3.
        for(int i=0;i<rates.Length;i++) {
            v[i] = rates[i][0];
            
            int restart = rates[i][1];
            int max     = rates[i][2];
            
            //現在枚数がrestartより多い
            if(restart < t[i]) {
                v[i] = bririlin.unity.graph.Graph.Easing(v[i],0,(max-restart),t[i]-restart, 0);
            }
        }
        
        //生成数が少ないうちは回復を出さない
        if((int)apdat.save_.ints[104] < 10) {
            // Type 3 is held back until save value 104, which each call raises below, reaches 10.
            v[3] = 0;
        }
        
        //カード使用後
        if((int)apdat.save_.ints[110] == 1) {
            //送る
            if((int)apdat.save_.ints[73] == 2) {
                // After a card use, save value 73 at 2 excludes type 2 and at 3 excludes type 3.
                v[2] = 0;
            }
            //回復
            if((int)apdat.save_.ints[73] == 3) {
                v[3] = 0;
            }
        }

        //筋力が無くなったら筋力100にする                    
        if(t[0] <= 0) {                                          
            // With no type 0 card in the hand, only type 0 can be picked.
            Util.ArrayInit(v,0);                                             
            v[0] = 100;                                      
        }                                                                        
        
        int type = Util.RandomChoice(v);
        result[0] = type;
        
        //値の確定
        if(dropMode) {
            result[1] = 4 + Util.Random(2);
        } else {
            result[1] = Util.Random(5) + 1;
        }
        
        //ボーナス
        try {
            // The bonus applies only with a field and a group. It adds to the value in hundredths,
            // and the part past a whole value is a percent chance of one more: value 3 with bonus
            // 40 is 340, which becomes 4 when 40 beats Util.Random(100) and stays 3 otherwise. The
            // result is clamped to 1..5, and any exception leaves the value as it was picked.
            if(apdat.field_ != null && apdat.field_.myGroup_ != null) {
                int cardNum 
                        = result[1]*100 + apdat.field_.myGroup_.GetCardValueBonus();
                if(cardNum%100 > Util.Random(100)) {
                    cardNum += 100;
                }
                result[1] = AppData.Clamp(cardNum/100,1,5);
            }
        } catch(System.Exception) {}

        //カード生成数を増加                                                         
        apdat.save_.ints[104]++;
        
        //カード使用はリセット
        apdat.save_.ints[110] = (SecureInt)0;

        return result;
    }

    //---------------------------
    //OnTouchEvent
    //  ◇param
    //    タッチイベント
    //  ◇return
    //    true : 以降の判定をしてよい
    public bool OnTouchEvent(TouchEvent e) {
        // Returns false once a card or target component has handled the event, so the caller stops
        // further checks.
        if(e.component.id == TOUCH_CARD) {
            OnTouchCard(e.type,e.component.value,e);
            return false;
        }
        if(e.component.id == TOUCH_TARGET) {
            OnTouchTarget(e.type,e.component.value,e);
            return false;
        }
        return true;
    }
    
    public void OnTouchCard(int type,int v,TouchEvent e) {
        
        TouchComponent com = e.component;
        
        GameView view = GameView.GetInstance();
        switch(type) {
         //over
         case 2:
            // Hover records the card's touch value with GameView.
            view.Set(TOUCHBASE_CARD|v,com);
            break;
         
         //press
         case 0:
            //何もしない
            break;
         
         //drag
         case 5:
            //何もしない
            break;
         
         //click
         case 1:
            
            Card c = (Card)apdat_.cards_.ElementAt(v);
            
            //fieldUnit
            FieldUnit unit = null;
            if(scene_ == SCENE_BATTLE) {
                unit = apdat_.frmBattle_.activeUnit_;
            }
            
            //値が指定していれば
            if(com.option != null
                    && com.option.args != null) {
                //決定タッチエフェクト
                TouchEffect t = view.AddEffect(
                                                   4,
                                                   (int)com.option.args[0],
                                                   (int)com.option.args[1],
                                                   -1,null);

                //arg データ
                t.arg_ = new Object[]{c,unit};
            }

            //決定ボタン
            CommandBox b = CommandBox.GetInstance();
            // The first command level's cursor goes back to its first entry, and a simulated
            // select key then makes Key treat the tap as a card choice on the next Update.
            if(b.commandSelect_ != null) {
                b.commandSelect_[0] = 0;
            }

            canvas_.KeyClick(KEY_SELECT);
            
            break;
        }
    }

    public void OnTouchTarget(int type,int v,TouchEvent e) {
        
        GameView view = GameView.GetInstance();
        switch(type) {
         //over
         case 2:
         //click
         case 1:
         
            // Hover and click both record the packed value; click also simulates select so that
            // Key confirms it.
            view.Set(v,e.component);
         
            //決定
            if(type == 1) {
                canvas_.KeyClick(KEY_SELECT);
            }
            
            break;
        }
        
        //相手の情報
        if(type == 0) {
            // A press unpacks the column and row from the value Draw built, and opens an info
            // effect with that target and its range.
            sbyte[] points = BitUtil.Split(BitUtil.Split(v)[1]);
            BattleTarget target
                = this.targetTable_[(int)(points[1])][(int)(points[0])];
            
            TouchEffect t = view.AddEffect(
                                                5,
                                                0,0,
                                                -1,null);

            t.arg_ = new Object[]{target,apdat_.GetTargetRange(target,true)};
        }
    }
    
    public int GetTouchValue(int type, int index) {
        
        // Keeps only the upper 16 bits, the kind; an unknown kind gives int.MinValue.
        type = (int)(type & TOUCHTYPE_MASK);
        
        switch(type) {
         case TOUCHBASE_COMMAND:
            return commandSelect_[commandTable_.Size()-1];
         case TOUCHBASE_CARD:
            return cardSelect_;
         case TOUCHBASE_TARGET:
            return BitUtil.Join(
                        (sbyte)targetSelect_[0],
                        (sbyte)targetSelect_[1]);
        }
        return int.MinValue;
    }
    
    public bool SetTouchValue(int type, int value) {

        type = (int)(type & TOUCHTYPE_MASK);
        
        switch(type) {
         case TOUCHBASE_COMMAND:

            // A command touch leaves card mode with full setup before placing the cursor.
            if(mode_ == MODE_CARD) {
                SetMode(MODE_COMMAND);
            }
            
            commandSelect_[commandTable_.Size()-1]
                = value;
            break;
         
         case TOUCHBASE_CARD:
         
            // A card touch from command mode enters card mode, then selects the touched card.
            if(mode_ == MODE_COMMAND) {
                SetMode(MODE_CARD);
            }

            SetCardSelect(value);
            break;
         
         case TOUCHBASE_TARGET:
            // The low 16 bits are split into column and row, matching how Draw packed them.
            targetSelect_[0]
                = BitUtil.Split((short)(value))[0];
            targetSelect_[1]
                = BitUtil.Split((short)(value))[1];
            break;
         
         default:
            // false for kinds this box does not own.
            return false;
        }
        return true;
    }
    
    private void SetCardSelect(int index) {
        // -1 means no card is selected. In the field scene a real selection reroutes by the card
        // value, which needs skill_ to be set in skill card mode.
        cardSelect_ = index;

        if(scene_ != SCENE_FIELD) return;
        if(index == -1) return;
        
        int val = ((Card)apdat_.cards_.ElementAt(index)).value_;
        
        //スキルによる補正
        if(mode_==MODE_CARD_SKILL 
                && skill_.movementPer_ != -1) {
            // Same scaling as the move count that Draw shows.
            val = val * skill_.movementPer_ / 100;
        }
        
        //経路の探索
        apdat_.frmField_.MakeRoute(val);
    }

}
}
