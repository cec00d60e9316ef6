/*
 * Runs a queue of scripted field commands one step at a time. Each entry in script_ pairs an int
 * array (command id, progress counter, then arguments) with an object array of extra arguments.
 * Only the head entry is examined: its counter is advanced, and it either finishes (it is removed
 * and the next entry runs in the same call) or stays in place and resumes on the next call.
 * Commands move the unit and camera, drive command-box messages, change map chips and fighters,
 * and queue follow-up commands through the AddScript helpers. Some hand control to an event, a
 * result or the battle form, which ends processing for the call.
 */
using System;
using bririlin.unity.form;
using bririlin.unity.graphics;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;
using data;
using game;
using game.field;
using main;
using java.lang;

namespace form{
	public partial class FieldForm:MyFormBase{
		/// <summary>
		/// Drains as many finished commands as possible per call; the first unfinished command ends
		/// the call, so time-based commands advance by one step per call.
		/// </summary>
		public void ExecFieldScript(){
			while(script_.Size()>0){
				// insertScriptIndex_ is 1 while a command runs and is always restored to -1 in the
				// finally block, even when a step exits by continue, break or an exception.
				insertScriptIndex_=1;
				try{
					// The head entry is not removed here; each branch removes it explicitly once
					// it is done, so an unfinished command keeps its arrays and progress for the
					// next call.
					object[] sd=(object[])script_.FirstElement();
					int[]    info=(int[])sd[0];
					object[] para=(object[])sd[1];
					int cmdId   =info[0];
					// p is the progress before the increment, so the first step of every command
					// sees p == 0, and later steps see 1, 2 and so on.
					int p    =info[1];	//進捗
					info[1]++;
					if(cmdId==SCR_MOVE){		//移動
						// info layout for this command: [2],[3] target position, [4],[5] start
						// position (filled on the first step), [6] number of eased steps or -1 for
						// fixed-speed steps, [7] passed to SetUnitPosition as a flag.
						bool dir=info[7]==1;		//変則的な移動処理なし(味方限定)
						// The start position is captured only on the first step, because later
						// steps move unitX_/unitY_ themselves.
						if(p==0){
							info[4]=unitX_;	info[5]=unitY_;
							int[] c=game.field.Field.GetCellLocation(info[2],info[3]);
							// The target is nudged only when the target cell's eventId_ is 1, the
							// move is fixed-speed, and this is the last move in a row (the next
							// entry's id is not 0). Example: with the unit above the target, a
							// target of (40,80) becomes (44,72).
							if(field_.mapchips_[c[1]][c[0]].eventId_==1 && info[6]==-1){	//宝箱回避シミュレーション
								if(script_.Size()==1 || ((int[])((object[])script_.ElementAt(1))[0])[0]!=0){	//最後のみ
									if(unitY_<info[3]){
										info[2]+=4;
										info[3]+=-8;
									}
								}
							}
						}
						// Fixed-speed mode compares the start cell with the target cell once per
						// step to choose a direction, then moves by a constant amount.
						if(info[6]==-1){	//分割なし
							bool last2=false;
							// last2 is true when the next queued entry also has command id 0;
							// arrival then ends the call instead of continuing into it.
							if(1<script_.Size()){
								int[] info2=(int[])((object[])script_.ElementAt(1))[0];
								if(info2[0]==0){
									last2=true;
								}
							}
							int[] c1=game.field.Field.GetCellLocation(info[4],info[5]);
							int c1x=c1[0];	int c1y=c1[1];
							int[] c2=game.field.Field.GetCellLocation(info[2],info[3]);
							int c2x=c2[0];	int c2y=c2[1];
							int	dx=0;	int dy=0;
							// Same cell column: the unit steps diagonally, (-1,2) when moving down
							// and (1,-2) when moving up. Otherwise it steps horizontally by 2.
							// After doubling below, each step is (-2,4), (2,-4) or (±4,0).
							if(c1x==c2x){
								if(c1y<c2y){	dx=-1;	dy=2;	}
								if(c1y>c2y){	dx=1;	dy=-2;	}
							}else{
								if(c1x<c2x){	dx=2;	}
								if(c1x>c2x){	dx=-2;	}
							}
							dx*=2;	dy*=2;
							// unitDir_ becomes 0 for rightward movement and 1 for purely leftward
							// movement. A diagonal step only ever sets 0.
							if(dy==0){
								if(dx>0){	unitDir_=0;	}
								else if(dx<0){	unitDir_=1;	}
							}else{
								if(dx>0){	unitDir_=0;	}
							}
							int x1=info[2]-unitX_;	int y1=info[3]-unitY_;	//相対座標
							SetUnitPosition(unitX_+dx,unitY_+dy,dir);
							int x2=info[2]-unitX_;		int y2=info[3]-unitY_;
							// Arrival is detected when the distance to the target along the moving
							// axis changes sign or reaches zero. Example: target x 100, unit at
							// 98, step +4: x1 = 2, x2 = -2, product -4 ≤ 0, so the unit has
							// arrived.
							if((dy==0 && x1*x2<=0) || (dy!=0 && y1*y2<=0)){	//目的地に到達
								// Challenge-mode event 563 fires once, on the first arrival while
								// other teams exist.
								if(field_.data_.IsChallenge() &&
									!apdat_.CheckAlreadyEvent(563) &&
									otherTeams_!=null && otherTeams_.Count>0){
									apdat_.ExecEvent(563);
								}
								script_.RemoveElementAt(0);
								if(!last2){
									continue;
								}
							}
						}else{	//分割あり
							// Eased mode interpolates from the captured start to the target over
							// info[6] steps using p+1, so the first step already moves and step
							// info[6]-1 reaches the end.
							int x   =Graph.Easing(info[4],info[2],info[6],p+1);
							int y   =Graph.Easing(info[5],info[3],info[6],p+1);
							int dx  =x-unitX_;
							int dy  =y-unitY_;
							if(dy==0){
								if(dx>0){	unitDir_=0;	}
								else if(dx<0){	unitDir_=1;	}
							}
							SetUnitPosition(unitX_+dx,unitY_+dy,dir);
							// The final step snaps the unit exactly onto the target so easing
							// rounding cannot leave it short.
							if(p>=info[6]-1){	//目的地に到達
								SetUnitPosition(info[2],info[3],dir);
								script_.RemoveElementAt(0);
								continue;
							}
						}
					}else	if(cmdId==SCR_WAIT){	//ウエイト
						// info[2] is the number of calls spent waiting. Example: info[2] = 3
						// blocks for calls with p = 0, 1, 2, and on p = 3 the wait is removed and
						// the next command runs in the same call. info[2] = 0 finishes
						// immediately.
						if(p>=info[2]){
							script_.RemoveElementAt(0);
							continue;
						}
					}else	if(cmdId==SCR_EVENT){	//マップチップ開始処理
						int[] c=game.field.Field.GetCellLocation(unitX_,unitY_);
						game.field.FieldChip mc=field_.mapchips_[c[1]][c[0]];
							// The entry is removed before the checks, so a chip with nothing to
							// run simply lets the queue continue.
							script_.RemoveElementAt(0);
							int evId=mc.GetEventId();
							if(evId==-1 || evId==3){
								continue;
							}else
							if(evId>=100 && apdat_.mapEventData_[evId-100].state_==2){
							//レアエネミーがすでに出現済み
								continue;
							}else
							if(evId==8 && mc.fieldDropItem_.opt_[4]==0){
							//拾ったマップチップ
								continue;
							}
							// The remaining queue is parked in eventBackupScript_ and replaced
							// with an empty one, so nothing else runs until the event flow
							// restores or refills script_.
							eventBackupScript_=script_;
							script_=new java.util.Vector();
							eventChip_=mc;
							eventMode_=0;
							ChangeState(5);
							break;
					}else	if(cmdId==SCR_MESSAGE){	//シナリオスクリプト
						cmdBox_.AddScriptMessage((string)para[0],info[2]);
						script_.RemoveElementAt(0);
						continue;
					}else	if(cmdId==SCR_CLRMSG){	//メッセージ消去
						cmdBox_.AddScriptClearMessage();
						script_.RemoveElementAt(0);
						continue;
					}else	if(cmdId==SCR_MSGPUSH){	//メッセージ表示完了
						// The push is queued only once, on the first step; later steps only poll
						// until the command box has consumed its script.
						if(p==0){
							cmdBox_.AddScriptMessagePush();
						}
						if(cmdBox_.IsEmptyScript()){
							script_.RemoveElementAt(0);
							continue;
						}
					}else	if(cmdId==SCR_MSGWAIT){	//メッセージ表示完了(明示)
						// When the next command has id 7, this wait is dropped without queuing
						// anything, so the following command does the waiting instead.
						if(1<script_.Size()){			//次がメッセージ表示完了なら省略
							int[] info2=(int[])((object[])script_.ElementAt(1))[0];
							if(info2[0]==7){
								script_.RemoveElementAt(0);
								continue;
							}
						}
						if(p==0){
							// info[2] == -1 selects the overload without an argument; any other
							// value is passed on as the wait length.
							if(info[2]==-1){
								cmdBox_.AddScriptMessageWait();
							}else{
								cmdBox_.AddScriptMessageWait(info[2]);
							}
						}
						if(cmdBox_.IsEmptyScript()){
							script_.RemoveElementAt(0);
							continue;
						}
					}else	if(cmdId==SCR_DAMAGE){	 //出撃直前イベント
						game.Fighter fighter=(game.Fighter)para[0];
						script_.RemoveElementAt(0);
						continue;
					}else	if(cmdId==SCR_REPAIR){		//ダメージ
						game.Fighter fighter=(game.Fighter)para[0];
						script_.RemoveElementAt(0);
						continue;
					}else	if(cmdId==SCR_EFFECT){	//情報入手
						apdat_.objects_.AddElement((int[])para[0]);
						script_.RemoveElementAt(0);
						continue;
					}else	if(cmdId==SCR_SE){		//SE
						apdat_.PlaySe(info[2]);
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_GOAL){	//リザルト
						ChangeResult(0);
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_LANDING){	//コマンドの強制進行
						cmdBox_.AddScriptMode(2);
						cmdBox_.AddScriptVisible(true);
						if(card_!=null){
							cmdBox_.AddScriptCardUse(card_);
						}
						ChangeState(1);
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_CAMERA){	//カメラ設定
						// The camera target is recomputed every step from info[2],[3], offset by a
						// quarter of VIEW_W horizontally and 20 upward.
						int[] c=GetCameraPosition(info[2]+VIEW_W/4,info[3]-20);
						if(p==0){
							info[4]=camX_;
							info[5]=camY_;
							int X  =c[0]-camX_;
							int Y  =c[1]-camY_;
							// Duration in steps is distance*100/info[7]/20, at least 2, so info[7]
							// acts as a speed and must not be 0. Example: distance 300 and info[7]
							// 100 give 300*100/100/20 = 15 steps.
							info[6]=AppData.ClampMin((int)FastMath.Sqrt((float)(X*X+Y*Y))*100/info[7]/20,2);
						}
						camX_=bririlin.unity.graph.Graph.Easing(info[4],c[0],info[6],p+1,80);
						camY_=bririlin.unity.graph.Graph.Easing(info[5],c[1],info[6],p+1,80);
						if(p+1>=info[6]){	//目的地に到達
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_ALTITUDE){		//高度
						// Height changes by exactly 1 per call toward info[2]; if it already
						// matches, the command ends on its first call.
						if(info[2]<unitH_){	unitH_--;	}
						if(info[2]>unitH_){	unitH_++;	}
						if(info[2]==unitH_){
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_EVENTMODE){		//イベントモード変更
						ChangeEventMode(info[2]);
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_EVENTSURPRISE){	//アイテム入手間隔
						// On the first step, the chip under the unit is recorded in eventChip_ and
						// sound 8 plays; the command then waits until p reaches info[2].
						if(p==0){
							int[] c=game.field.Field.GetCellLocation(unitX_,unitY_);
							game.field.FieldChip mc=field_.mapchips_[c[1]][c[0]];
							eventChip_=mc;
							apdat_.PlaySe(8);
						}
						if(p>=info[2]){
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_NOTICE){	//アイテム表示
						if(p==0){
							SetNoticeMessage((string)para[0],info[2]==1,(game.DataPack)para[1],info[3]);
						}else{
							// After the first step, the notice command only waits; it ends on the
							// first call where noticeText_ is null again.
							if(noticeText_==null){
								script_.RemoveElementAt(0);
								continue;
							}
						}
					}else if(cmdId==SCR_GETITEM){	//アイテム表示
						game.DataPack di=(game.DataPack)para[0];
						int qua=info[2];
						// Nothing happens for the first 10 steps (p 0 to 9); the notice is built
						// at p == 10, and later steps wait for it to close.
						int offset=p-10;
						if(0<=offset){
							if(offset==0){
								string text=String.Empty;
								// Items of type 10 in category 5 are shown as a currency amount;
								// otherwise the text is the name plus nothing, a count text, or
								// the raw quantity, depending on the quantity and the type.
								if(di.type_==10 && di.GetItem().GetCategoryId()==5){	//通貨
									text=LT("『金 <0>』を入手",YEN(qua));
								}else{
									text=LT("『<0>』を",di.GetName());
									if(qua<=1){
										text+=LT("入手 ").Trim();
									}else if(di.type_==10){
										text+=LT(" <0>入手",di.GetItem().GetNumText(qua));
									}else{
										text+=LT("<0>",(long)qua);
									}
								}
								SetNoticeMessage(text,false,di,6,qua);
							}else{
								// Stock is added only after the notice has closed: type 10 adds
								// qua to the item stock, type 0 adds the parts; other types add
								// nothing.
								if(noticeText_==null){
									if(di.type_==10){
										di.GetItem().AddStock(qua);
									}else if(di.type_==0){
										apdat_.AddStockParts(di.GetParts());
									}
									script_.RemoveElementAt(0);
									continue;
								}
							}
						}
					}else if(cmdId==SCR_BATTLE){	//戦闘
						// The current field is drawn into a fresh off-screen image before
						// switching forms; exceptions from Draw are swallowed so the switch still
						// happens.
						apdat_.imgOffScreen_=Image.CreateImage(view_.GetGameWidth(),view_.GetGameHeight(),Image.FORMAT_RGBA,Image.FILTER_NONE);
						Offscreen.Render(apdat_.imgOffScreen_,new Offscreen.RenderMethod(
							(Graphics g,Offscreen offscreen)=>{
							try{
								Draw(g);
							}catch(Exception ex){
							}
							return true;
						}));
						battleChip_=(game.field.FieldChip )para[0];
						FieldGroup other=(FieldGroup)para[1];
						// The opposing group is chosen in order: the battle chip's group if a chip
						// was given, else para[1], else a newly made enemy group. The choice is
						// written back into para[1].
						if(battleChip_!=null){
							other=battleChip_.group_;
						}
						if(other==null){
							other=field_.MakeEnemyGroup();
						}
						para[1]=other;
						script_.RemoveElementAt(0);
						encountUp_=true;
						apdat_.frmBattle_.groups_=new FieldGroup[]{myGroup_,other};
						// The card passes to the battle form and card_ is cleared here, so it is
						// handed over only once.
						apdat_.frmBattle_.card_=card_;
						card_=null;
						// The entry is already removed and the loop ends with break, so the rest
						// of the queue waits until this form runs again.
						formMan_.ChangeCurrentForm(apdat_.frmBattle_,false);
						break;
					}else if(cmdId==SCR_ERASE_EVENT){	//グループを消去
						game.field.FieldChip mc=field_.GetMapChipFromPosition(unitX_,unitY_);
						// Only chips whose event flag 2 is set lose their event and group; the
						// entry is removed either way.
						if(mc.CheckEventFlag(2)){
							mc.overwritable_=false;	mc.eventId_=-1;	mc.group_=null;
						}
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_MAPEVENT_STATE){	//現在位置のマップイベント子変更
						game.field.FieldChip mc=field_.GetMapChipFromPosition(unitX_,unitY_);
						// Event ids of 100 and above index mapEventData_ at id-100. For a
						// dropped-item chip (id 8), state 2 clears opt_[4], which SCR_EVENT then
						// treats as already picked up.
						if(mc.eventId_>=100){
							apdat_.mapEventData_[mc.eventId_-100].ChangeState(info[2]);
						}else if(info[2]==2 && mc.eventId_==8){	//拾ったアイテム
							mc.fieldDropItem_.opt_[4]=0;
						}
						mc.group_=null;	//グループを解除
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_COMMAND_BOX){	//コマンドボックスの状態を変更
						// Each of info[2], info[3] and info[4] set to -1 leaves that command-box
						// property unchanged; info[5] == 1 is the flag passed with SetMode.
						if(info[2]!=-1){
							cmdBox_.SetMode(info[2],info[5]==1);
						}
						if(info[3]!=-1){
							cmdBox_.SetActive(info[3]==1);
						}
						if(info[4]!=-1){
							cmdBox_.SetVisible(info[4]==1);
						}
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_RANDOMEVENT_UNIT){
						game.field.FieldUnit unit    =(game.field.FieldUnit)para[0];
						game.Fighter  fighter =unit.fighter_;
						game.StatusBox statusBox=unit.GetStatusBox();
						// info[3] indexes randomEventData_ and info[4] is a percentage or amount
						// whose meaning depends on the event; amount is reused below as the
						// displayed value and as the success test.
						int amount=info[4];
						data.RandomEventData red=apdat_.randomEventData_[info[3]];
						string message=null;
						if(red.id_==11){	//APコロナ
							if(0<amount){
								// Recovery is a percentage of status limit [1], at least 1.
								// Example: limit 250 and amount 10 give 25; limit 5 and amount 10
								// give 0, raised to 1. A non-positive amount does nothing and
								// shows no message.
								amount=AppData.ClampMin(fighter.GetStatusLimit(0)[1]*amount/100,1);
								fighter.AddStatus(0,amount);
								message=LT("<co=0,112,192><0></co>のAPが回復!! <co=0,112,192>+<1></co>");
							}
						}else	if(red.id_==12){	//FPコロナ
							if(0<amount){
								amount=AppData.ClampMin(fighter.GetStatusLimit(1)[1]*amount/100,1);
								fighter.AddStatus(1,amount);
								message=LT("<co=0,112,192><0></co>のFPが回復!! <co=0,112,192>+<1></co>");
							}
						}else	if(red.Check(16)){	//対 地球防衛費 決戦
							// Damage starts as a percentage of status limit 0 and is then adjusted
							// by GetAccidentDamage for the event's attribute; the result is added
							// to accumulatedDamage_ even when it is 0.
							amount=fighter.GetStatusLimit(0)[1]*amount/100;
							amount=fighter.GetAccidentDamage(red.attribute_,amount);
							if(0<amount){
								fighter.SubStatus(0,amount);
								message=LT("<co=0,112,192><0></co>にﾀﾞﾒｰｼﾞ!! <co=255,0,0><1></co>");
							}else{
								message=LT("<co=0,112,192><0></co>はﾀﾞﾒｰｼﾞを受けなかった");
							}
							fighter.unit_.accumulatedDamage_+=amount;
						}else	if(red.enchant_!=-1){	//スキル付加
							// A successful enchant queues the skill addition rather than applying
							// it now, and sets amount to 1 so the success path below runs.
							if(fighter.CheckEnchantPossible(red.enchant_,null)){
								AddScriptAddEnchant(null,fighter,red.enchant_,1,null);
								message=LT("<co=0,112,192><0></co>に<0><co=0,112,192><1></co>が発生"
									,fighter.GetNameP()+"\t"+apdat_.skillData_[red.enchant_].name_);
								amount=1;
							}else{
								amount=0;
							}
						}
						// On success, the status box plays the event's effect, and a non-empty
						// comments_[1] replaces the message. On failure, any message already set,
						// including the no-damage text, becomes the generic no-effect text.
						if(0<amount){
							statusBox.Effect(red.statusBoxType_,red,red.statusBoxEffect_);
							if(0<StringEx.Length(red.comments_[1])){
								message=red.comments_[1];
							}
						}else	if(message!=null){
							message=LT("<co=0,112,192><0></co>には効果が無かった");
						}
						if(message!=null){
							// Replace fills the <0> and <1> placeholders from the tab-separated
							// name and amount.
							AddScriptMessage(Replace(message,fighter.GetNameP()+"\t"+amount));
							AddScriptMessageWait(5);
						}
						// A fighter whose durability reached 0 from this event gets a queued state
						// change to 3, which also queues the crash message.
						if(red.Check(16) && fighter.GetDurability()<=0){	//対 地球防衛費 決戦
							AddScriptFighterState(fighter,3);
						}
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_FIGHTER_STATE){	//戦闘機の状態を変更(撃墜)
						game.Fighter fighter    =(game.Fighter)para[0];
						fighter.ChangeState(info[2]);
						// Only state 3 queues the crash message and a wait.
						if(info[2]==3){
							string message=Replace(LT("<co=0,112,192><0></co>は<co=255,0,0>墜落</co>した…"),fighter.GetNameP());
							AddScriptMessage(message);
							AddScriptMessageWait();
						}
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_SCREEN_EFFECT){	//画面全体エフェクト
						screenEffectType_=info[2];
						screenEffectFrame_=0;
						// The command ends at once when info[3] is 0 or the effect type is -1;
						// otherwise it stays at the head of the queue.
						if(info[3]==0 || screenEffectType_==-1){
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_ADD_ENCHANT){	//付加スキル
						game.Fighter source  =(game.Fighter)para[0];
						game.Fighter fighter =(game.Fighter)para[1];
						data.ItemData    item=(data.ItemData  )para[2];
						fighter.AddEnchant(source,info[2],info[3],-1,item);
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_DEL_ENCHANT){	//付加スキル
						game.Fighter fighter    =(game.Fighter)para[0];
						data.ItemData item=(data.ItemData  )para[1];
						apdat_.DelEnchant(fighter,info[2]);
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_OPEN_MAPCHIP){	//マップ開閉
						game.field.FieldChip[] mc=(game.field.FieldChip[])para[0];
						// An empty chip array means wait until no cell has blind_ between 1 and
						// 99; the command blocks the queue until then.
						if(mc.Length==0){	//全マップ開の場合確認
							bool close=true;
							for(int i=0;i<field_.cellList_.Length;i++){
								if(0<field_.cellList_[i].blind_ && field_.cellList_[i].blind_<100){
									close=false;
								}
							}
							if(close){
								script_.RemoveElementAt(0);
								continue;
							}
						}else{
							// Chips are opened only on the first step. With info[2] == 0 the
							// command ends immediately; otherwise it waits until every listed
							// chip's blind_ is 0.
							if(p==0){
								for(int i=0;i<mc.Length;i++){
									mc[i].Open();
								}
							}
							bool b=info[2]==0;
							if(!b){
								b=true;
								for(int i=0;i<mc.Length;i++){
									if(mc[i].blind_!=0){	b=false;	}
								}
							}
							if(b){
								script_.RemoveElementAt(0);
								continue;
							}
						}
					}else if(cmdId==SCR_ENCOUNT_GAUGE_UP){	//エンカウントゲージを上げる
						encountGauge_+=info[2];
						// A maximum of -1 disables the gauge; otherwise reaching the maximum
						// queues a forced enemy raid.
						if(GetEncountGaugeMax()!=-1 && GetEncountGaugeMax()<=encountGauge_){	//出現条件を満たした時点で出現予約
							AddScriptRaidEnemy();
						}
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_RAID_ENEMY){	//強制敵増援出現
						// The enemy group is created once and kept in para[0], so later steps and
						// the queued battle use the same group.
						if(para[0]==null){
							para[0]=field_.MakeEnemyGroup();
						}
						if(p==0){
							int[] cellPos=game.field.Field.GetCellLocation(unitX_,unitY_);
							int cellX =cellPos[0];
							int cellY =cellPos[1];
							int fitDir=-1;
							// The first of the four DIRECT1 neighbours that is a cell or a way
							// gives the approach direction. At least one such neighbour must
							// exist, since fitDir -1 would index outside advance.
							for(int i=0;i<4;i++){
								int dir=i%4;
								game.field.FieldChip mc=field_.GetMapChip(cellX+AppData.DIRECT1[dir][0],cellY+AppData.DIRECT1[dir][1]);
								if(mc!=null){
									if(mc.IsCell() || mc.IsWay()){
										fitDir=dir;
										break;
									}
								}
							}
							int[] cellCenter=game.field.Field.GetCellCenter(cellX,cellY);
							int[][] advance=new int[][]{
								new int[]{  1, -2},
								new int[]{  2,  0},
								new int[]{ -1,  2},
								new int[]{ -2,  0}
							};
							int[] say=advance[fitDir];
							// The enemy's position pair starts ten advance steps from the cell
							// centre, the second pair is one step out, and info[6] is 1 only for
							// directions 0 and 1.
							info[2]=cellCenter[0]+say[0]*10;
							info[3]=cellCenter[1]+say[1]*10;
							info[4]=cellCenter[0]+say[0];
							info[5]=cellCenter[1]+say[1];
							if(fitDir==0 || fitDir==1){
								info[6]=1;
							}else{
								info[6]=0;
							}
						}
						// After 20 steps, an encounter notice and a battle with the prepared group
						// are queued, and the raid entry is removed.
						if(20<=p){
							AddScriptNotice(NOTICE_ENCOUNT1,true,32);
							AddScriptBattle(null,(game.field.FieldGroup)para[0]);
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_ENCHANT){				//付加スキル効果
						for(int i=0;i<myGroup_.units_.Length;i++){
							game.field.FieldUnit unit=myGroup_.units_[i];
							// Only units present in the front take part.
							if(unit==null || !unit.IsExistFront()){	continue;	}
							game.Fighter fighter=unit.fighter_;
							for(int j=0;j<fighter.enchants_.Size();j++){
								game.Fighter.Enchant enchant=(game.Fighter.Enchant)fighter.enchants_.ElementAt(j);
								int level=enchant.level_;
								if(enchant.turn_!=-1){
									// An enchant with turn_ -1 never expires. Otherwise it counts
									// down, and on reaching 0 it is deleted before its skill runs.
									// Example: turn_ 1 becomes 0 and the enchant is removed
									// without applying this time. j-- keeps the index on the
									// element that shifted into this slot.
									if((--enchant.turn_)<=0){
										apdat_.DelEnchant(fighter,enchant);
										j--;
										continue;
									}
								}
								if(enchant.skillId_!=-1){
									StatusBox statusBox=unit.GetStatusBox();
									data.SkillData  skill =enchant.GetSkill();
									data.ItemData      item =enchant.GetItem();
									int[][] re=fighter.ExecuteSkill(enchant.from_!=null?enchant.from_.unit_:null,enchant.iq_,skill,level,enchant.useAuraLevel_,true,item);
									if(re!=null){
										// Each result row is [event type, value]. Types 12 and 45
										// always shake the status box. Types 0, 1, 10 and 11 show
										// an effect by the value's sign, with default box types 0
										// or 3 for negative values and 1 for positive values; type
										// 0 with a negative value also shakes.
										for(int r=0;r<re.Length;r++){
											int evType=re[r][0];
											if(evType==12 || evType==45){
												apdat_.PlaySe(skill.enchantSeApply_);
												statusBox.Effect(skill.enchantStatusBoxApply_!=-1?skill.enchantStatusBoxApply_:0,null,skill.enchantEffectApply_);
												statusBox.Shock();
											}else if(evType==10 || evType==11 || evType==0 || evType==1){
												if((evType==0) && re[r][1]<0){
													apdat_.PlaySe(skill.enchantSeApply_);
													statusBox.Effect(skill.enchantStatusBoxApply_!=-1?skill.enchantStatusBoxApply_:0,null,skill.enchantEffectApply_);
													statusBox.Shock();
												}else if(re[r][1]<0){
													apdat_.PlaySe(skill.enchantSeApply_);
													statusBox.Effect(skill.enchantStatusBoxApply_!=-1?skill.enchantStatusBoxApply_:3,null,skill.enchantEffectApply_);
												}else if(0<re[r][1]){
													apdat_.PlaySe(skill.enchantSeApply_);
													statusBox.Effect(skill.enchantStatusBoxApply_!=-1?skill.enchantStatusBoxApply_:1,null,skill.enchantEffectApply_);
												}
											}
										}
										if(fighter.GetDurability()<=0){	//撃墜されていたら
											AddScriptFighterState(fighter,3);
										}
									}
								}
							}
							// AutoHeal runs for every front fighter, including fighters with no
							// enchants.
							fighter.AutoHeal();
						}
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_CONSUME_FUEL_MOVE){			//燃料を消費
						for(int i=0;i<myGroup_.units_.Length;i++){
							game.field.FieldUnit unit=myGroup_.units_[i];
							if(unit==null || !unit.IsExistFront()){	continue;	}
							game.Fighter fighter=unit.fighter_;
							// Move fuel is subtracted from every front unit; the low-status and
							// empty-status events below fire once each and skip the pilot with id_
							// 1.
							fighter.SubFuel(fighter.GetFuelConsumeMove());
							if(fighter.airplane_!=null && fighter.pilot_.id_!=1){
								try{
									// Event 146 fires while status 1 is above 0 but below 30% of
									// its limit. Example: limit 200 gives the range 1 to 59.
									if(	!apdat_.CheckAlreadyEvent(146) &&
										0<fighter.GetStatus(1) && fighter.GetStatus(1)<fighter.GetStatusLimit(1)[1]*30/100){
										apdat_.ExecEvent(146,fighter.GetNameP());
									}
									if(	!apdat_.CheckAlreadyEvent(147) && 	fighter.status_[1]<=0){
										apdat_.ExecEvent(147,fighter.GetNameP());
									}
								}catch(Exception e){
								}
							}
						}
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_PICK_ITEM){	//スキャン＝アイテムを拾う
						game.field.FieldChip mc=field_.GetMapChipFromPosition(unitX_,unitY_);
						// The sparkle effect appears on step 1, two units below the cell centre,
						// with a draw order derived from y. The pickup happens on step 3, and the
						// command ends then even if the chip has no item.
						if(p==1){
							int[] cc=game.field.Field.GetCellCenter(mc.xi_,mc.yi_);
							int nx=cc[0];	int ny=cc[1]+2;
							apdat_.AddEffectKirakira(null,null,nx,ny,4,ny*200+10);
						}
						if(p==3){
							if(mc.fieldDropItem_!=null){
								game.DataPack t=mc.fieldDropItem_;
								// The item is removed from the stage's drop list and from the
								// chip, so it can be picked up only once; the count text is added
								// only for quantities above 1.
								field_.stage_.fieldDropItems_.RemoveElement(t);
								game.Item b=t.GetItem();
								b.AddStock(t.opt_[0]);
								AddScriptWait(5);
								string ms=LT("『<0>』を",b.GetName());
								if(1<t.opt_[0]){
									ms+=b.GetNumText(t.opt_[0]);
								}
								AddScriptNotice(LT("",ms),false,t,6);
								mc.fieldDropItem_=null;
							}
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_ADV_EVENT){				//アドベンチャーパート開始
						if(p==0 && field_.quest_!=null){
							try{
								Quest quest=field_.quest_;
								// Save slot 6 gets the quest data's character when it is not -1,
								// otherwise the quest's client. Script errors are swallowed and
								// the command still ends on the next call.
								apdat_.save_.ints[6]=(quest.data_.chara_!=-1?quest.data_.chara_:quest.client_);
								apdat_.ExecuteScript(quest.data_.advEventScript_,false,quest.GetScriptArgument(),null,0);
							}catch(Exception e){
							}
						}
						if(1<=p){
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_STATE){				//ゲームステータスの状態を変更
						ChangeState(info[2]);
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_ADD_AURAGAUGE){
						// info[2] is in hundredths. Example: 50 adds 0.5.
						apdat_.AddAuraGauge(info[2]/100f);
						script_.RemoveElementAt(0);
						continue;
					}else if(cmdId==SCR_BIND_EVENT){
						if(p==0){
							// The event runs once on the first step with slot 6 set from info[3];
							// the command is removed on the second call whether or not the event
							// threw.
							apdat_.save_.ints[6]=info[3];
							try{
								apdat_.ExecEvent(info[2],(string)para[0]);
							}catch(Exception e){
							}
						}else{
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_CHIP_SCRIPT){
						if(p==0){
							try{
								game.field.FieldChip mc=(game.field.FieldChip)para[0];
								mc.ExecuteScript((int[][])para[1]);
							}catch(Exception e){
							}
						}else{
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_WAIT_CMDBOX){
						// Blocks until the command box has no queued script left, that is, until
						// GetFirstScriptId returns -1.
						if(cmdBox_.GetFirstScriptId()==-1){
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_PASSAGE_TURN){
						if(p==0){
							// The turn passes once, on the first step. Failure queues the wait for
							// the command box, a wait and result 4; success queues the enchant
							// processing. The entry itself then holds for 11 calls in total.
							bool re=field_.PassageTurn();
							if(!re){
								AddScriptWaitCommandBox();
								AddScriptWait(10);
								AddScriptChangeResult(4);
							}else{
								AddScriptEnchant();
							}
						}else if(10<=p){
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_CHANGE_RESULT){
						// Unlike SCR_GOAL, the entry is removed before ChangeResult, so the queue
						// no longer holds it while the result changes.
						script_.RemoveElementAt(0);
						ChangeResult(info[2]);
						continue;
					}else if(cmdId==SCR_RESCUE){	//救助成功へ
						game.Quest quest=(game.Quest)para[0];
						apdat_.save_.ints[75]=quest.id_;
						script_.RemoveElementAt(0);
						ChangeResult(5);
						continue;
					}else if(cmdId==SCR_CELL_JUMP){	//マスジャンプ
						if(p==0){
							int X  =info[2]-unitX_;
							int Y  =info[3]-unitY_;
							info[4]=unitX_;
							info[5]=unitY_;
							// Same timing as the camera command but at least 4 steps; info[7] must
							// not be 0.
							info[6]=AppData.ClampMin((int)FastMath.Sqrt((float)(X*X+Y*Y))*100/info[7]/20,4);
						}
						unitX_=bririlin.unity.graph.Graph.Easing(info[4],info[2],info[6],p+1,80);
						unitY_=bririlin.unity.graph.Graph.Easing(info[5],info[3],info[6],p+1,80);
						SetUnitPosition(unitX_,unitY_,false);
						if(p+1>=info[6]){	//目的地に到達
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_CHECKPOINT){	//チェックポイント
						data.MapEventData me=(data.MapEventData)para[0];
						if(p==0){
							info[2]=unitH_;
						}
						// The first 10 steps ease the height from its captured value up to 5; this
						// uses p rather than p+1, so step 0 starts exactly at the captured height.
						if(p<10){
							unitH_=bririlin.unity.graph.Graph.Easing(info[2], 5, 10, p, 40);
						}
						if(p==15){
							apdat_.save_.ints[131]=me.id_;
							me.ChangeState(2);
							AddScriptNotice(LT("ﾁｪｯｸﾎﾟｲﾝﾄを起動した！"),false,null);
							// At step 15 the same entry, with its counter already at 16, is
							// appended to the end of the queue and removed from the front.
							// Anything queued meanwhile, such as the notice, runs first; the
							// checkpoint then resumes, eases back down from step 20 and ends at
							// step 30.
							script_.Add(script_.FirstElement());
							script_.RemoveElementAt(0);
							continue;
						}
						if(p>=20){
							unitH_=bririlin.unity.graph.Graph.Easing(5, info[2], 10, p-20, 40);
						}
						if(p>=30){
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_CONTACT){	//検問前通信
						game.field.OtherTeam ot=null;
						if(p==0){
							// The first step looks for another team in state 0 or 1 on the unit's
							// cell; otherTeams_ must be non-null here. With no match, the command
							// ends at once.
							int[] cp=game.field.Field.GetCellLocation(unitX_,unitY_);
							int cpx =cp[0];
							int cpy =cp[1];
							for(int i=0;i<otherTeams_.Count;i++){
								game.field.OtherTeam o=otherTeams_[i];
								if(o.state_!=0 && o.state_!=1){	continue;	}
								cp=game.field.Field.GetCellLocation(o.unitX_,o.unitY_);
								if(cpx==cp[0] && cpy==cp[1]){
									ot=o;
									break;
								}
							}
							if(ot==null){
								script_.RemoveElementAt(0);
								continue;
							}
							// The found team is stored into the entry itself, because para is
							// re-read from the entry on every later call.
							sd[1]=para=new object[]{ot};
							apdat_.PlaySe(8);
							apdat_.challengeContact_=ot;
						}
						ot=(game.field.OtherTeam)para[0];
						// Timing uses the team's contactFrame_ rather than p: the dialog opens at
						// frame 20, and at frame 30 the counter resets and the command ends.
						ot.contactFrame_++;
						if(ot.contactFrame_==20){
							dialog_=new SubForm(167);
							dialog_.object_=ot;
							Push(dialog_);
						}
						if(ot.contactFrame_>=30){
							ot.contactFrame_=0;
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_CONTACT_MAP){	//検問後通信
						if(p==0){
							apdat_.ExecEvent(522);
						}
						if(p==1){
							// Each pair is [x, y] and indexes mapchips_ as [y][x].
							// challengeContact_ must already be set, as SCR_CONTACT does, for the
							// finish at step 20.
							int[][] xys=(int[][])para[0];
							for(int i=0;i<xys.Length;i++){
								field_.mapchips_[xys[i][1]][xys[i][0]].Open();
							}
							apdat_.PlaySe(22);
						}
						if(p>=20){
							apdat_.ExecEvent(524);
							apdat_.challengeContact_.ChangeState(2);
							script_.RemoveElementAt(0);
							continue;
						}
					}else if(cmdId==SCR_CONTACT_GIFT){	//検問後通信
						if(p==0){
							apdat_.ExecEvent(521);
						}
						if(p==1){
							// On step 1, a gift dialog opens with a random item for the stage,
							// showing the contacted team's pilot; the command ends on step 2.
							SubForm form=new SubForm(126);
							game.DataPack gift=apdat_.MakeRandomItem(
								-12,1,
								field_.stage_.GetAttribute(),false,field_.stage_);
							form.data_=gift;
							form.chara_=apdat_.challengeContact_.unit_.fighter_.pilot_;
							form.arg1_=1;
							Push(form);
						}
						if(p>=2){
							apdat_.ExecEvent(524);
							apdat_.challengeContact_.ChangeState(2);
							script_.RemoveElementAt(0);
							continue;
						}
					}
					// Any command that did not finish or continue reaches here, and processing
					// stops until the next call.
					break;
				}finally{
					insertScriptIndex_=-1;
				}
			}
		}
	}
}
