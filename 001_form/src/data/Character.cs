/*
 * Holds one pilot's fixed definition, read from a tab-separated record, together with their live
 * progress: job, level, statuses, skills, equipment, energy and aura. Load fills the definition,
 * and NewGame derives starting values from it. Serialize and Deserialize store only the fields
 * that the character's type and state need, and DeserializeFinal later turns the saved plane index
 * back into an object. Every instance shares one static AppData reference, which supplies the
 * skill, job, item and plane tables and the save values. SerializeUpload/DeserializeUpload and
 * ToChallengeInfo/FromChallengeInfo are separate, smaller formats for moving a character between
 * games as a network character.
 */
using game;
using System;
using bririlin.unity.util;
using bririlin.unity.graph;
using java.lang;
using java.util;
using java.io;
using main;

namespace data{
public class Character : BaseData{
	
	/// <summary>
	/// Shared by every instance and assigned the first time a Character is constructed. Init reads
	/// skillData_ and jobData_ through it, so it must be set before Init runs.
	/// </summary>
	private static AppData apdat_;
	
	/// <summary>
	/// Written into every upload record. DeserializeUpload throws when the value it reads back
	/// differs.
	/// </summary>
	public static int UPLOAD_CODE=3;
	
	/// <summary>
	/// type_ decides which fields Serialize writes. Special characters save only two small fields,
	/// network characters save data only while they are members, and PC and pupil characters add
	/// names, failed-skill counters and, for pupils, their rating counters.
	/// </summary>
	public const int TYPE_SPECIAL=0;
	public const int TYPE_NPC_PILOT=1;
	public const int TYPE_NETWORK=2;
	public const int TYPE_PC=3;
	public const int TYPE_PUPIL=4;
	
	/// <summary>
	/// Load sets this to NPC pilot, special (when FLAG_SPECIAL is set) or PC (id 8 only).
	/// DeserializeUpload forces it to network.
	/// </summary>
	public int type_;
	
	public string name_;			//'名前
	public string omit_;			//'愛称
	public int gender_;			//'性別      0:男  1:女
	public int head_;			//'顔ﾃﾞｰﾀ
	public int[] body_;			//'体格ﾃﾞｰﾀ [0]=体格(短足））  [1]=武器描画
	public int talk_;			//'会話顔     
	public int headHeight_;			//'帽子描画
	public byte[] motions_;			//'ﾓｰｼｮﾝ
	public int motionActType_;
	public int groupBits_;			//'衛星ﾋﾞｯﾄ
	public int[][] residentTalkScript_;			//'日常ｽｸﾘﾌﾟﾄ
	
	public int firstJob_;			//'初期職
	public short[][] firstSkill_;			//'初期重点スキル  [0]=スキル番号　[1]=スキルレベル
	public int firstLevel_;			//'初期レベル
	/// <summary>
	/// Entries of 1000 or more are group codes, not values. NewGame rolls them into real values and
	/// writes the results back here, so a later NewGame keeps the rolled numbers.
	/// </summary>
	public short[] firstStatus_;			//'初期ｽﾃｲﾀｽ
	public int planeModel_;			//'機体
	public string planeName_;			//'機体名
	public int planeColor_;			//'機体色
	public int[] planeParts_;			//'ﾊﾟｰﾂ
	public int timing_;			//'登場ｲﾍﾞﾝﾄ
	public int[][] termsScript_;			//'条件ｽｸﾘﾌﾟﾄ
	public int[][] execsScript_;			//'発生ｽｸﾘﾌﾟﾄ
	public string employComment_;			//'入隊時の説明文
	public int[][] employScript_;			//'入隊時のｲﾍﾞﾝﾄ
	public string layoffComment_;			//'解雇の説明文
	public int[][] layoffScript_;			//'解雇のｲﾍﾞﾝﾄ
	public int execTalkChara_;			//'発動時に表示するキャラ
	public string[] execTalkText_;			//'発動時に表示するメッセージ
	public string explain_;			//'自己紹介
	
	
	/// <summary>
	/// These ids index status_, trainingStatus_, powerupStatus_, powerupGauge_ and firstStatus_,
	/// which are all STATUS_END long.
	/// </summary>
	public const int STATUS_TOUGH=0;
	public const int STATUS_IQ=1;
	public const int STATUS_SPEED=2;
	public const int STATUS_AIM=3;
	public const int STATUS_REACT=4;
	public const int STATUS_LUCK=5;
	public const int STATUS_ATK_TEC=6;
	public const int STATUS_DEF_TEC=7;
	public const int STATUS_END=8;
	public static readonly string[] STATUSNAME={"タフ","ＩＱ","早さ","狙い","反応","幸運","攻撃ﾃｸ","防御ﾃｸ"};
	public static readonly int[] STATUSICONS={10,14,11,12,13,15,12,10};
	public static readonly string[] STATUSEXPLAIN={"タフなほど生存確率が上がる","ｽｷﾙの習得や効果、状態異常に","行動する順番に影響する","よく狙って命中率アップ","機敏な反応で攻撃を回避","ﾄﾞﾛｯﾌﾟ率やｸﾘﾃｨｶﾙに影響する","攻撃に関する戦闘技術","防御に関する戦闘技術"};
	/// <summary>
	/// Each row is read by GetPowerupCost as {base, divisor, step}. With {1,10,1} and a count of 25
	/// the cost is 1+25/10*1=3.
	/// </summary>
	public static readonly int[][] STATUSCOST={ new int[]{1,10,1},  new int[]{1,10,1},   new int[]{1,10,1},    new int[]{1,10,1},   new int[]{1,10,1},    new int[]{1,10,1},    new int[]{1,10,1},   new int[]{1,10,1}};
	/// <summary>
	/// LevelUp raises only these six statuses. The two technique statuses in SUB_STATUS get derived
	/// bonuses inside GetStatus.
	/// </summary>
	public static readonly int[] MAIN_STATUS={STATUS_TOUGH,STATUS_IQ,STATUS_SPEED,STATUS_AIM,STATUS_REACT,STATUS_LUCK};
	public static readonly int[] SUB_STATUS={STATUS_ATK_TEC,STATUS_DEF_TEC};

	public const int MOTION_SIT=0;
	public const int MOTION_DRINK=1;
	public const int MOTION_SIT_ACT=2;
	public const int MOTION_WALK=3;
	
	public const int STATUS_CHALLENGE_MAX=200;
	public const int STATUSPOINT_DEV_MAX=99;
	
	/// <summary>
	/// Bit flags, tested by Check against flag_, which is the last column Load reads.
	/// </summary>
	public const int FLAG_INIT_FIND=1;
	public const int FLAG_SPECIAL=2;
	public const int FLAG_MERCENARY_LOCK=4;
	public const int FLAG_EMPHASIS=8;
	public const int FLAG_MERCENARY_RECRUIT=16;	
	
	public const int STATE_UNFOUND=0;
	public const int STATE_FOUND=1;
	public const int STATE_MEMBER=2;
	public const int STATE_REMOVE=3;
	/// <summary>
	/// In the team.
	/// </summary>
	public const int STATE_EXIST=STATE_MEMBER;
	/// <summary>
	/// Changed through ChangeState everywhere except the deserialize paths, which assign it
	/// directly.
	/// </summary>
	public int state_;
	
	public bool new_;

	public short[] status_;
	public int energy_;
	
	public int job_;
	public int level_;
	public int teamRank_=-1;
	public int drink_=-1;
	public Airplane plane_;
	/// <summary>
	/// Plane index read by Deserialize and resolved into plane_ by DeserializeFinal; -1 means no
	/// plane.
	/// </summary>
	private int deserialize_plane_=-1;
	
	public long exp_;
	/// <summary>
	/// Indexed by skill id and sized to the skill table in Init. skillLevelMax_ is the cap:
	/// UpdateSkillLevelMax only ever raises it, and ChangeJob adjusts it per job.
	/// </summary>
	public sbyte[] skillLevel_;
	public sbyte[] skillLevelMax_;
	public sbyte[] failedAcquireSkill_;
	public sbyte failedAcquireBonus_;
	/// <summary>
	/// -1 marks an empty slot. Non-PC characters use only the first GetEquipSkillMax() slots (two);
	/// the rest stay -1.
	/// </summary>
	public short[] equipSkill_;
	/// <summary>
	/// Indexed by job id. 0 means the job was never held; ChangeJob raises it to at least 1, and
	/// GetNextJobs reads it for prerequisites.
	/// </summary>
	public short[] jobRank_;
	
	public int lastPlaneId_;
	public bool isRoomAppearance_;
	
	public int sortieCount_;
	
	public int contractContinue_;
	
	public short[] trainingStatus_;
	public short[] powerupStatus_;
	public short[] powerupGauge_;
	
	public string belongTeam_;
	public long belongTeamId_;
	public int belongNumber_;
	public int belongCharaId_;
	public int bodyEmblem_;
	public int wingEmblem_;
	/// <summary>
	/// Start, in milliseconds, of the heal interval now in progress. UpdateEnergy advances it only
	/// by whole intervals.
	/// </summary>
	public long energyHealTime_;
	public int pupilNumber_;
	public int unGuestCount_;
		
	public const int EQUIPSKILL_MAX=4;
	
	/// <summary>
	/// The same constant also serves as the index into save_.ints whose value Deserialize compares
	/// with 4, 5 and 6 to decide which fields a stream holds. SerializeUpload writes that value
	/// first.
	/// </summary>
	public const int NAMECHARAS=12;	//'名前と愛称の文字数
	
	public const int EQUIP_ARMS=0;
	public const int EQUIP_HEAD=1;
	public const int EQUIP_BODY=2;
	public const int EQUIP_ACS=3;
	public const int EQUIP_END=4;
	
	/// <summary>
	/// Maps equip slots 0..3 to the itemDataTable_ categories that NewGame draws NPC equipment
	/// from.
	/// </summary>
	public static readonly int[] EQUIP_TO_CATEGORY=new int[]{16,17,18,19};
	
	public const int GENDER_MALE=0;
	public const int GENDER_FEMALE=1;
	public const int GENDER_END=2;
	
	public static readonly string[] GENDERNAMES={"男性","女性"};
	public static readonly string[] GENDERNAMES_OMIT={"男","女"};
	
	public game.room.HangarFloor room_;
	
	public Item[] equips_=new Item[EQUIP_END];

	public bool mercenaryLock_;

	public int mercenaryExpireWait_;
	
	public static readonly int[][] PC_HEADS={
new int[]{0,2,4,6,9,10,13,14,17,18,21,22,25,26,27,29,30,33,34,37,46,48,50,52,54,56,58,60,61,64,66,68,70,72,74,76,78,80,82,84,86,88,90,92},
new int[]{1,3,5,7,8,11,12,15,16,19,20,23,24,28,31,32,35,36,45,47,49,51,53,55,57,59,62,63,65,67,69,71,73,75,77,79,81,83,85,87,89,91,93} };
	
	public const int AURA_BLUE     =0;
	public const int AURA_BLUE2    =1;
	public const int AURA_RED      =2;
	public const int AURA_RED2     =3;
	public const int AURA_SILVER   =4;
	public const int AURA_SILVER2  =5;
	public const int AURA_GOLD     =6;
	public const int AURA_GOLD2    =7;
	public const int AURA_RAINBOW  =8;
	public const int AURA_RAINBOW2 =9;
	public const int AURA_END      =10;
	public static readonly int[][] AURAPARAM={
		new int[]{ 240, 140,  400, 20},	//	青1
		new int[]{ 250, 150,  500, 22},	//	青2
		new int[]{ 260, 160,  600, 25},	//	赤1
		new int[]{ 270, 170,  700, 27},	//	赤2
		new int[]{ 280, 180,  800, 30},	//	銀1
		new int[]{ 290, 180,  900, 32},	//	銀2
		new int[]{ 300, 190, 1000, 35},	//	金1
		new int[]{ 320, 200, 1200, 37},	//	金2
		new int[]{ 380, 240, 1800, 40},	//	虹1
		new int[]{ 400, 250, 2000, 42}	//	虹2
	};
	
	/// <summary>
	/// Used by Load when a record has an empty layoff comment, picked by id_ modulo 16. For
	/// example, id 21 gets entry 5.
	/// </summary>
	private static readonly string[] LAYOFF_COMMENTS={
		"今年いっぱいは居させて下さい…"	//	0
		,"このチームを愛しています…"	//	1
		,"他の人の方がいいんじゃない"	//	2
		,"とにかくやめて下さい…"	//	3
		,"しょんぼり…"	//	4
		,"両親になんて言えばいいのか"	//	5
		,"次はどこで働こうかな!?"	//	6
		,"いやいや、まじ堪忍して下さい"	//	7
		,"次に良い記事が書けそうな予感"	//	8
		,"え、まさか…冗談ですよね…"	//	9
		,"そう判断されたのなら仕方ない…"	//	10
		,"ステキな思い出をありがとう"	//	11
		,"今後も必死に働きますので…"	//	12
		,"明日から急速に伸びる気がします"	//	13
		,"良い仲間に恵まれたと思ったのに"	//	14
		,"ハハハ…私を解雇できるかな？"	//	15
	};

	/// <summary>
	/// UseAura moves the held auraLevel_ into these two fields and clears it. -1 means no aura is
	/// in use.
	/// </summary>
	public int useAuraType_;
	public int useAuraLevel_;
	
	public int useAuraFrame_;

	/// <summary>
	/// -1 means no aura is held. PutAura raises the level at once only when this is not -1 or when
	/// delay is false.
	/// </summary>
	public int auraLevel_;
	
	/// <summary>
	/// A pending level that UpdateAura applies once delayAuraWait_ counts down to zero. -1 means
	/// nothing is pending.
	/// </summary>
	public int delayAuraLevel_;
	public int delayAuraWait_;

	public const int AURAP_TRAINING_UP=0;
	public const int AURAP_TRAINING_MAX=1;
	public const int AURAP_ARBEIT=2;
	public const int AURAP_POWERUP=3;

	
	public const int USEAURA_TRAINING=0;
	public const int USEAURA_POWERUP=1;
	public const int USEAURA_BATTLE=2;
	public const int USEAURA_END=3;

	public const int MERCENARY_SORTIE_MAX=16;
	public int mercenarySortieMax_;
	
	public const int GIFTMEDAL_MAX=50;
	public int giftMedal_;
	
	public int helperCount_;
	
	public int mercenaryCount_;
	
	/// <summary>
	/// Three counters that GetEstimateRating weights 1, 2 and 3. Only pupils serialize them.
	/// </summary>
	public int[] estimation_=new int[3];
	
	public const int AURASPEED_MOVE=2;
	public const int AURASPEED_TURN=2;
	
	/// <summary>
	/// Init needs apdat_ for its table sizes, so apdat_ is assigned first. The zero-filled
	/// firstStatus_ lets NewGame run even when no record was loaded.
	/// </summary>
	public Character(int id){
		if(apdat_==null){ apdat_=AppData.GetInstance();}
		
		Init();
		
		id_ = id;
		
		name_=omit_=string.Empty;
		body_=new int[1];
		talk_ = -1;
		firstStatus_ = new short[STATUS_END];
		timing_=-1;
		
		status_ = new short[STATUS_END];
		
		trainingStatus_ = new short[STATUS_END];
		powerupStatus_ = new short[STATUS_END];
		powerupGauge_ = new short[STATUS_END];
		
		level_ = 1;
		
		planeModel_=-1;
	}
	
	/// <summary>
	/// Load overwrites the definition fields and status_ after the defaults are in place.
	/// </summary>
	public Character(int id,string src) : this(id){
		Load(src);
	}
	
	/// <summary>
	/// Resets all runtime state to its defaults. The skill and job-rank arrays are created only
	/// when the AppData tables exist, so those tables must be loaded before any skill or job method
	/// is used.
	/// </summary>
	private void Init(){
		status_ = new short[STATUS_END];
		
		trainingStatus_ = new short[STATUS_END];
		powerupStatus_ = new short[STATUS_END];
		powerupGauge_ = new short[STATUS_END];
		
		room_ = null;
		
		if(apdat_.skillData_!=null){
			skillLevel_=new sbyte[apdat_.skillData_.Length] ;	//	'スキルレベル==習得ポイント
			skillLevelMax_=new sbyte[apdat_.skillData_.Length] ;	//	'スキルレベル上限
			failedAcquireSkill_=new sbyte[apdat_.skillData_.Length] ;	//	'アップダウンを失敗した回数
		}
		equipSkill_=new short[EQUIPSKILL_MAX];
		// Filling with -1 lets Util.Search for -1 find free slots.
		Util.ArrayInit(equipSkill_,(short)-1);
		if(apdat_.jobData_!=null){
			jobRank_=new short[apdat_.jobData_.Length] ;
		}
		lastPlaneId_=-1;

		equips_=new Item[EQUIP_END];
		belongTeam_=null;
		belongTeamId_=-1;
		belongNumber_=-1;
		belongCharaId_=-1;
		bodyEmblem_=-1;
		wingEmblem_=-1;
		pupilNumber_=-1;
		sortieCount_=0;
		auraLevel_=-1;
		
		useAuraType_=-1;
		useAuraLevel_=-1;
		delayAuraLevel_=-1;
		delayAuraWait_=0;
		useAuraFrame_=0;
		giftMedal_=0;
		helperCount_=0;
		mercenaryCount_=0;
		
		Util.ArrayInit(estimation_,0);
	}
	
	//
	// ニューゲーム
	//
	public override void NewGame(){
		
		// Init runs first so that a repeated NewGame starts from clean arrays and the rolls below
		// are not added on top of old values.
		Init();
		
		if(firstStatus_!=null){
			Util.Randomize(id_);
			for(int i=0;i<firstStatus_.Length;i++){
				// Values below 1000 are literal starting values and stay as they are.
				int group=firstStatus_[i];
				if(group<1000){
					continue;
				}
				group-=1000;
				//40 70 100 140 180
				int slope=100;
				if(group==0){slope=40;}	//	'ﾀﾌ
				else if(group==1){slope=70;}	//	'頭
				else if(group==2){slope=100;}	//	'早さ
				else if(group==3){slope=140;}	//	'狙い
				else if(group==4){slope=180;}	//	'反射
				// Spreads the slope by -10 plus Util.Random(21) around the group's base slope.
				slope+=-10+Util.Random(21);
				int val=25+(firstLevel_-1)*6;

				// Worked case: firstLevel_ 11 gives val 85. For group 3 with slope 140:
				// 85*140/100=119, plus (3-2)*5, is 124. For group 0 with slope 40: 34-10=24. The
				// result never drops below 1.
				val=AppData.ClampMin(val*slope/100+(group-2)*5,1);

				// Very small results are rerolled to 1 plus Util.Random(5) instead of staying at
				// the clamped minimum.
				if(val<=5){
					val=1+Util.Random(5);
				}
				firstStatus_[i]=(short)val;
			}
			Util.Randomize(JSystem.CurrentTimeMillis());

			 // Copies after rolling, so status_ starts equal to the rolled firstStatus_.
			 JSystem.Arraycopy( firstStatus_ , 0 ,  status_ , 0 , STATUS_END );
		}

		job_=firstJob_;
		level_=firstLevel_;
		if(level_<1){
			level_=1;
		}
		exp_=0;
		
		unGuestCount_=0;
		
		//	'身分のある職業は、間にある職業を上げておく (99時点)
		if(firstJob_!=-1 && type_==TYPE_NPC_PILOT && apdat_.jobData_[firstJob_].grade_>=2){
			JobData jd=apdat_.jobData_[firstJob_];
			int[] jobIds=new int[jd.grade_];
			jobIds[jd.grade_-1]=jd.id_;
			for(int j=jobIds.Length-1;j >=0;j--){
				if(jobIds[j]==-1){
					break;
				}
				jd=apdat_.jobData_[jobIds[j]];
				if(jd.termJobType_==1){
					for(int s=0;s<jd.termJobs_.Length;s++){
						JobData tjd=apdat_.jobData_[jd.termJobs_[s]];
						jobIds[tjd.grade_-1]=tjd.id_;
					}
				}else if(jd.termJobType_==0){
					if(jd.termJobs_.Length==0){continue;}
					JobData tjd=apdat_.jobData_[jd.termJobs_[Util.Random(jd.termJobs_.Length)]];
					jobIds[tjd.grade_-1]=tjd.id_;
				}
			}
			// Applied from the lowest grade up without the status bonus. Because firstJob_ sits in
			// the last index, the final ChangeJob leaves job_ on firstJob_, with the ranks and
			// skills of the lower jobs already in place.
			for(int i=0;i<jobIds.Length;i++){
				if(jobIds[i]!=-1){
					ChangeJob(jobIds[i],false);
				}
			}
		}
		
		Util.ArrayInit(trainingStatus_,(short)0);
		
		Util.ArrayInit(powerupStatus_,(short)0);
		Util.ArrayInit(powerupGauge_,(short)0);
		
		// A character with no job gets one of job ids 0 to 2 from Util.Random(3).
		if(job_==-1)job_=Util.Random(3);
//		'職の初期ﾗﾝｸ
		if(jobRank_[job_]==0){
			jobRank_[job_]=(short)level_;
		}
		
		ChangeState(STATE_UNFOUND);
		
		if(Check(FLAG_INIT_FIND)){
			ChangeState(STATE_FOUND);
		}
		
		mercenaryLock_=false;
		if(Check(FLAG_MERCENARY_LOCK)){
			mercenaryLock_=true;
		}
		
		// Each row gives a skill id and a level. Type 1 skills also take the first free equip slot
		// across the whole array.
		if(firstSkill_!=null){
			for(int i=0;i<firstSkill_.Length ;i++ ){
				int skillId=firstSkill_[i][0];
				int skillLevel=firstSkill_[i][1];
				skillLevel_[skillId]=(sbyte)skillLevel;
				SkillData sd=apdat_.skillData_[skillId];
				if(sd.GetSkillType()==1){	//	'入れる場合はここ
					int slot=Util.Search(equipSkill_,(short)-1,0,-1);
					if(slot!=-1){
						equipSkill_[slot]=(short)sd.id_;
					}
				}
			}
		}
		
		// NPC pilots get 5 skill points per level above their first level; firstLevel_ 11 gives
		// 50. Each step picks a random skill below its cap and pays the cost of its next level. A
		// skill leaves the pool when it is unaffordable or capped, so the loop ends when the
		// points or the pool run out.
		if(type_==TYPE_NPC_PILOT){
			
			UpdateSkillLevelMax();
			
			Util.Randomize(id_);
			
			int pointMax=firstLevel_-1;
			int point=pointMax*5;
			Vector cs = new Vector();
		
			for(int i=0;i<skillLevelMax_.Length ;i++ ){
				if(skillLevel_[i]<skillLevelMax_[i]){
					cs.AddElement(apdat_.skillData_[i]);
				}
			}
			
			while(cs.Size()>0 && point>0){
				SkillData skill=(SkillData)cs.ElementAt(Util.Random(cs.Size()));
				int n=skill.GetAcquirePoint(skillLevel_[skill.id_]+1);
				if(point<n){
					cs.RemoveElement(skill);
				}else{
					skillLevel_[skill.id_]++;
					point-=n;
					
					if(skillLevel_[skill.id_]>=skillLevelMax_[skill.id_]){
						cs.RemoveElement(skill);
					}
				}
			}
			
			// Fills empty equip slots with random learnt type 1 skills. When a pick is already
			// equipped, i-- retries the same slot, and since es shrinks on every pick the loop
			// always ends.
			Vector es = new Vector();
			for(int skillId=0;skillId<skillLevel_.Length;skillId++){
				if(skillLevel_[skillId]<=0){continue ; }
				if(apdat_.skillData_[skillId].GetSkillType()!=1){continue;}
				es.AddElement( apdat_.skillData_[skillId] );
			}
		
			int slotMax=GetEquipSkillMax();
		
			for(int i=0;i<slotMax && es.Size()>0;i++ ){
				if(equipSkill_[i]!=-1){continue;}
				SkillData skill=(SkillData)es.ElementAt( Util.Random(es.Size()) );
				es.RemoveElement(skill);
				bool different=false;
				for(int j=0;j<slotMax;j++){
					if(equipSkill_[j]==skill.id_){
						different=true;
					}
				}
				if(different){
					i--;
					continue;
				}
				equipSkill_[i]=(short)skill.id_;
			}
		
			SortSkill();
			
			// Gives slots 0 to 2 an item near a level tier. Level 40 gives tier 1+360/80=5, base 4
			// and next 6, so items with value 4 or 5 qualify. If none qualify, the highest-valued
			// item not above base is used.
			for(int i=0;i<3;i++){
				
				//	'状態別の最大－３~＋１を基本
				int tier=1+9*level_/80;
				int base_=AppData.Clamp(tier-1,1,AURA_END);
				int next=base_+2;
				
				int category=EQUIP_TO_CATEGORY[i];
				
				int maxIndex=-1;
				
				Vector cs3 = new Vector();
				{
					if(base_<1){
						cs3.AddElement(-1);
					}
					for(int j=0;j<apdat_.itemDataTable_[category].Length ;j++ ){
						ItemData item=apdat_.itemDataTable_[category][j];
						if(base_<=item.value_ && item.value_<next){
							cs3.AddElement(item.id_);
						}
						if(maxIndex==-1 || (apdat_.itemData_[maxIndex].value_<item.value_ && item.value_<=base_) ){
							maxIndex=item.id_;
						}
					}
					
					if(cs3.Size()==0 && maxIndex!=-1){
						cs3.AddElement(maxIndex);
					}
					
					if(cs3.Size()>0){
						int itemId=(int)cs3.ElementAt( Util.Random(cs3.Size()) );
						
						if(itemId!=-1){
							equips_[i]=apdat_.GetItem(itemId,0);
						}
					}
					
				}
				
			}
			
			// Reseeds from the clock so later randomness does not repeat for this character.
			Util.Randomize(JSystem.CurrentTimeMillis());
		}
		
		Util.ArrayInit(failedAcquireSkill_,(sbyte)0);
		failedAcquireBonus_=0;
		
		// New characters start with full energy.
		energy_=GetEnergyMax();
		
		isRoomAppearance_=false;
		
	}
	
	//
	// ｽｷﾙのｿｰﾄ
	//
	public void SortSkill(){
		// Builds sort keys: an empty slot gets 10000 and goes last. Non-sing skills get 3, field
		// sing skills 2, other sing skills 0 with armsSelect_ and 1 without. Each key is the group
		// times 1000 plus the id, so a non-sing skill with id 12 becomes 3012.
		int slotMax=GetEquipSkillMax() ;
		int[] sort=new int[slotMax];
		for(int i=0;i<slotMax ;i++ ){
			if(equipSkill_[i]==-1){
				sort[i]=10000;
			}else{
				SkillData s=apdat_.skillData_[equipSkill_[i]];
				if(!s.IsSing()){
					sort[i]=3;
				}else if(!s.IsField()){
					if(s.armsSelect_){
						sort[i]=0;
					}else{
						sort[i]=1;
					}
				}else{
					sort[i]=2;
				}
				sort[i]=sort[i]*1000+s.id_;
			}
		}
		
		// A bubble sort swaps the keys and equipSkill_ together, and it reorders only the first
		// slotMax slots.
		for(int j=0;j<slotMax-1;j++){
			for(int i=slotMax-1 ;i> j;i-- ){
				if(sort[i - 1]>sort[i] ){
					Util.ArrayChange(sort,i-1,i);
					Util.ArrayChange(equipSkill_,i-1,i);
				}
			}
		}
	}

	//
	// 文字列から
	//
	public void Load(string src){
		
		// Columns are read in a fixed order, so the data file and this sequence must match. A
		// record with too few columns throws on the array index.
		int i2=0;

		string[] buff=StringUtil.Split(src,"\t");
		
		name_=buff[i2++];
		omit_=buff[i2++];
		gender_=JInteger.ParseInt(buff[i2++]);
		head_=JInteger.ParseInt(buff[i2++]);
		body_=Util.GetIntArray(buff[i2++]);
		talk_=JInteger.ParseInt(buff[i2++]);
		headHeight_=JInteger.ParseInt(buff[i2++]);
		motions_=Util.GetByteArray(buff[i2++]);
		motionActType_=JInteger.ParseInt(buff[i2++]);
		groupBits_=JInteger.ParseInt(buff[i2++]);
		residentTalkScript_=EventData.ReadScript( buff[i2++] );
		firstJob_=JInteger.ParseInt(buff[i2++]);
		firstSkill_=Util.GetShort2Array(buff[i2++]);
		firstLevel_=JInteger.ParseInt(buff[i2++]);
		firstStatus_=Util.GetShortArray(buff[i2++]);
		planeModel_=JInteger.ParseInt(buff[i2++]);
		planeName_=AppData.RegistString(buff[i2++]);
		planeColor_=JInteger.ParseInt(buff[i2++]);
		planeParts_=Util.GetIntArray(buff[i2++]);
		timing_=JInteger.ParseInt(buff[i2++]);
		termsScript_=EventData.ReadScript(buff[i2++]);
		execsScript_=EventData.ReadScript(buff[i2++]);
		employComment_=AppData.RegistString(buff[i2++]);
		employScript_=EventData.ReadScript(buff[i2++]);
		layoffComment_=AppData.RegistString(buff[i2++]);
		layoffScript_=EventData.ReadScript(buff[i2++]);
		execTalkChara_=JInteger.ParseInt( buff[i2++] );
		execTalkText_=StringUtil.Split(buff[i2++],"|");
		explain_=AppData.RegistString(buff[i2++]);
		flag_=JInteger.ParseInt(buff[i2++]);
		
		// status_ gets a plain copy that can still hold group codes of 1000 or more until NewGame
		// rolls them.
		status_=Util.ArrayCopy(firstStatus_);
		
		// When the second body entry is -1, the weapon drawing takes its value from the first.
		if(1<body_.Length && body_[1]==-1){
			//	武器
			body_[1]=body_[0];
		}
		// When there is talk text, this makes sure execsScript_ holds a row whose first value is
		// 40. If none exists, it adds a one-element row at the front.
		if(execTalkText_.Length>0){
			bool find=false;
			for(int i=0;i<execsScript_.Length;i++){
				if(execsScript_[i][0]==40){
					find=true;	//	マーク表示あり
				}
			}
			if(!find){
				int[][] buff2=new int[execsScript_.Length+1][];
				buff2[0]=new int[1]{40};
				JSystem.Arraycopy(execsScript_,0,buff2,1,execsScript_.Length) ;
				execsScript_=buff2;
			}			
			for(int i=0;i<execTalkText_.Length;i++){
				execTalkText_[i]=AppData.RegistString( execTalkText_[i] );
			}
		}
		// Empty talk text and empty resident scripts become null, so callers test for null and not
		// for length.
		if(execTalkText_.Length==0){
			execTalkText_=null;
		}
		if(residentTalkScript_.Length==0){
			residentTalkScript_=null;
		}
		if(StringEx.Length(layoffComment_)==0){
			layoffComment_=LAYOFF_COMMENTS[id_%LAYOFF_COMMENTS.Length];
		}
		
		type_=TYPE_NPC_PILOT;
		if(Check(FLAG_SPECIAL)){
			type_=TYPE_SPECIAL;
		}else if(id_==8){
			type_=TYPE_PC;
		}
		
	}

	// 状態
	public void ChangeState(int state){
		// Marking a character found sets new_, and for NPC and special characters it writes 1 into
		// sysSave_.bins[0] at the character's id. Becoming a member clears the mercenary lock and
		// the plane reference.
		state_=state;
		if(state==STATE_FOUND){
			new_=true;
		}
		
		if(state_==STATE_FOUND){
			if(type_==TYPE_NPC_PILOT || type_==TYPE_SPECIAL){
				apdat_.sysSave_.bins[0][id_]=1;
			}
		}
		
		if(state==STATE_MEMBER){
			mercenaryLock_=false;
		}
		if(state==STATE_MEMBER || state_==STATE_MEMBER){
			plane_=null;
		}
	}
	
	public override void Serialize(OutputStream os){
		
		// Type and state come first because they decide everything that follows. Deserialize must
		// read the fields in exactly this order; a network non-member, for example, writes only
		// these two bytes.
		StreamUtil.WriteByte(os,(sbyte)type_);
		StreamUtil.WriteByte(os,(sbyte)state_);
		
		//	'退職済なら以降はﾃﾞｰﾀ不要
		if(state_==STATE_REMOVE){
			return;
		}
		
		if(type_==TYPE_SPECIAL){
			StreamUtil.WriteBoolean(os,isRoomAppearance_);
			StreamUtil.WriteByte(os,(sbyte)unGuestCount_);
		}else{
			if(type_==TYPE_NETWORK && state_!=STATE_MEMBER){
				//	'未加入不要
				return;
			}
			
			StreamUtil.WriteBoolean(os,mercenaryLock_);
		
			if(type_==TYPE_NETWORK || type_==TYPE_PC || type_==TYPE_PUPIL){
				StreamUtil.WriteString(os,name_);
				StreamUtil.WriteString(os,omit_);
				StreamUtil.WriteInt(os,gender_);
				StreamUtil.WriteInt(os,head_);
			}
			
			if(type_==TYPE_PC || type_==TYPE_PUPIL){
				StreamUtil.WriteArray(os,failedAcquireSkill_ ,4);
				StreamUtil.WriteByte(os,failedAcquireBonus_);
			}
			
			if(type_==TYPE_PUPIL){
				StreamUtil.WriteInt(os,pupilNumber_);
				for(int i=0;i<estimation_.Length;i++){
					StreamUtil.WriteInt(os,estimation_[i]);
				}
				StreamUtil.WriteInt(os,giftMedal_);
				
				StreamUtil.WriteInt(os,helperCount_);
				StreamUtil.WriteInt(os,mercenaryCount_);
			}
			
			StreamUtil.WriteInt(os,job_);
			for(int i=0;i<jobRank_.Length;i++){
				StreamUtil.WriteShort(os,jobRank_[i]);
			}
			StreamUtil.WriteInt(os,level_);
			StreamUtil.WriteLong(os,exp_);
			
			
			for(int i=0;i<status_.Length;i++){
				StreamUtil.WriteInt(os,status_[i]);
				StreamUtil.WriteInt(os,trainingStatus_[i]);
				if(type_==TYPE_PC){
					StreamUtil.WriteInt(os,powerupStatus_[i]);
					StreamUtil.WriteInt(os,powerupGauge_[i]);
				}
			}
			
			StreamUtil.WriteInt(os,energy_);
			StreamUtil.WriteLong(os,energyHealTime_);
			
			// The plane is stored as its position in airplanes_ rather than as an object.
			int planeIndex=apdat_.airplanes_.IndexOf(plane_);
			StreamUtil.WriteInt(os,planeIndex);
			
			for(int i=0;i<equips_.Length;i++){
				// An empty slot writes -1 only. A filled slot also writes a quality byte, so the
				// reader must check for -1 before reading that byte.
				if(equips_[i]==null){
					StreamUtil.WriteShort(os,(short)-1);
				}else{
					StreamUtil.WriteShort(os,(short)equips_[i].GetItemId());
					StreamUtil.WriteByte(os,(sbyte)equips_[i].GetQuality());
				}
			}
			// Only skills with a nonzero level or cap are written, as a short id and two bytes.
			// The count is a single byte, which the reader reads back unsigned.
			Vector is_object = new Vector();
			for(int i=0;i<skillLevel_.Length;i++){
				
				if(skillLevel_[i]>0 || skillLevelMax_[i]>0){
					is_object.AddElement( new int[]{i,skillLevel_[i],skillLevelMax_[i]} );
				}
				
			}
			StreamUtil.WriteByte(os,(sbyte)is_object.Size());
			for(int i=0;i<is_object.Size();i++){
				int[] buff=(int[])is_object.ElementAt(i);
				StreamUtil.WriteShort(os,(short)buff[0]);
				StreamUtil.WriteByte(os,(sbyte)buff[1]);
				StreamUtil.WriteByte(os,(sbyte)buff[2]);
			}
			
			for(int i=0;i<equipSkill_.Length ;i++ ){
				StreamUtil.WriteShort(os,equipSkill_[i]);
			}
			
			// Room coordinates (-1,-1 when there is no room), the last plane id and the mercenary
			// contract exist only for members.
			if(state_==STATE_MEMBER){
				if(room_==null){
					StreamUtil.WriteByte(os,(sbyte)-1);
					StreamUtil.WriteByte(os,(sbyte)-1);
				}else{
					StreamUtil.WriteByte(os,(sbyte)room_.xi_);
					StreamUtil.WriteByte(os,(sbyte)room_.yi_);
				}
				
				StreamUtil.WriteInt(os,lastPlaneId_);
				
				if(IsMercenary()){
					StreamUtil.WriteInt(os,contractContinue_);
					StreamUtil.WriteInt(os,mercenarySortieMax_);
				}
			}
			
			if(type_==TYPE_NETWORK){
				bool hasTeam=(belongTeam_!=null);
				StreamUtil.WriteBoolean(os,hasTeam);
				if(hasTeam ){
					StreamUtil.WriteString(os,belongTeam_);
					StreamUtil.WriteLong(os,belongTeamId_);
					StreamUtil.WriteInt(os,belongNumber_);
					StreamUtil.WriteInt(os,belongCharaId_);
				}
				
				StreamUtil.WriteInt(os,bodyEmblem_);
				StreamUtil.WriteInt(os,wingEmblem_);				

			}
			
			if(state_==STATE_MEMBER && IsMercenary()){
				StreamUtil.WriteByte(os,(sbyte)sortieCount_);
			}
			
			// Aura fields are stored as bytes, which holds the range -1..9, and the frame counter
			// as a short.
			if(state_==STATE_MEMBER){
				StreamUtil.WriteByte(os,(sbyte)auraLevel_);
				StreamUtil.WriteByte(os,(sbyte)useAuraType_);
				StreamUtil.WriteByte(os,(sbyte)useAuraLevel_);
				StreamUtil.WriteByte(os,(sbyte)delayAuraLevel_);
				StreamUtil.WriteByte(os,(sbyte)delayAuraWait_);
				StreamUtil.WriteShort(os,(short)useAuraFrame_);
			}

		}
	}
	
	public override void Deserialize(InputStream stream){
		
		// Non-network characters are rebuilt by NewGame from their loaded definition and then
		// overwritten with saved values. Network characters skip NewGame because every field they
		// need is in the stream.
		Init();

		type_=StreamUtil.ReadByte(stream);
		if(type_!=TYPE_NETWORK){
			NewGame();
		}
		// The state is assigned directly, not through ChangeState, so new_ and the found record in
		// sysSave_ are left untouched.
		state_=StreamUtil.ReadByte(stream);
		if(state_==STATE_REMOVE){
			return;
		}
		
		if(type_==TYPE_SPECIAL){
			isRoomAppearance_=StreamUtil.ReadBoolean(stream);
			unGuestCount_=StreamUtil.ReadByte(stream);
		}else{
			if(type_==TYPE_NETWORK && state_!=STATE_MEMBER){
				//	'加入していなかったら読み込まない
				return;
			}
			
			mercenaryLock_=StreamUtil.ReadBoolean(stream);
		
			if(type_==TYPE_NETWORK || type_==TYPE_PC || type_==TYPE_PUPIL){
				name_=StreamUtil.ReadString(stream);
				omit_=StreamUtil.ReadString(stream);
				gender_=StreamUtil.ReadInt(stream);
				head_=StreamUtil.ReadInt(stream);
			}
			
			if(type_==TYPE_PC || type_==TYPE_PUPIL){
				failedAcquireSkill_=StreamUtil.ReadArray<sbyte[]>(stream,4 );
				failedAcquireBonus_=StreamUtil.ReadByte(stream);
			}

			if(type_==TYPE_PUPIL){
				pupilNumber_=StreamUtil.ReadInt(stream);
				// In older saves pupils lack these fields: below version 4 there are no estimation
				// values or gift medals, and below 5 there are no helper or mercenary counts.
				if((int)apdat_.save_.ints[NAMECHARAS]>=4){
					for(int i=0;i<estimation_.Length;i++){
						estimation_[i]=StreamUtil.ReadInt(stream);
					}
					giftMedal_=StreamUtil.ReadInt(stream);
					if((int)apdat_.save_.ints[NAMECHARAS]>=5){
						helperCount_=StreamUtil.ReadInt(stream);
						mercenaryCount_=StreamUtil.ReadInt(stream);
					}
				}
			}

			job_=StreamUtil.ReadInt(stream);
			for(int i=0;i<jobRank_.Length;i++){
				jobRank_[i]=StreamUtil.ReadShort(stream);
			}
			level_=StreamUtil.ReadInt(stream);
			exp_=StreamUtil.ReadLong(stream);
			
			for(int i=0;i<status_.Length;i++){
				status_[i]=(short)StreamUtil.ReadInt(stream);
				trainingStatus_[i]=(short)StreamUtil.ReadInt(stream);
				if(type_==TYPE_PC){
					powerupStatus_[i]=(short)StreamUtil.ReadInt(stream);
					powerupGauge_[i]=(short)StreamUtil.ReadInt(stream);
				}
			}
			
			energy_=StreamUtil.ReadInt(stream);
			energyHealTime_=StreamUtil.ReadLong(stream);
			
			// Kept as an index. DeserializeFinal turns it into plane_.
			deserialize_plane_=StreamUtil.ReadInt(stream);
			for(int i=0;i<equips_.Length;i++){
				equips_[i]=null;
				int itemId=StreamUtil.ReadShort(stream);
				if(itemId!=-1){
					equips_[i]=new Item( apdat_.itemData_[ itemId],StreamUtil.ReadByte(stream));
				}
			}
			int num=StreamUtil.ReadUnsignedByte(stream);
			for(int i=0;i<num;i++){
				int id=StreamUtil.ReadShort(stream);
				skillLevel_[id]=StreamUtil.ReadByte(stream);
				skillLevelMax_[id]=StreamUtil.ReadByte(stream);
			}
			
			for(int i=0;i<equipSkill_.Length ;i++ ){
				equipSkill_[i]=StreamUtil.ReadShort(stream);
			}
			
			if(state_==STATE_MEMBER){
				
				int roomX=StreamUtil.ReadByte(stream);
				int roomY=StreamUtil.ReadByte(stream);
				
				// -1 means no room. Otherwise hangar floors are looked up as [y][x].
				if(roomX==-1){
					room_=null;
				}else{
					room_=apdat_.hangar_.floors_[roomY][roomX];
				}
				
				lastPlaneId_=StreamUtil.ReadInt(stream);
				
				if(IsMercenary()){
					contractContinue_=StreamUtil.ReadInt(stream);
					mercenarySortieMax_=StreamUtil.ReadInt(stream);
					
					// Saves below version 6 get 8 added to the stored sortie maximum.
					if((int)apdat_.save_.ints[NAMECHARAS]<6){
						//	'旧ﾊﾞｰｼﾞｮﾝ
						mercenarySortieMax_+=8;
					}
				}
			}
			
			if(type_==TYPE_NETWORK){
				bool hasTeam=StreamUtil.ReadBoolean(stream);
				if(hasTeam){
					belongTeam_=StreamUtil.ReadString(stream);
					
					belongTeamId_=StreamUtil.ReadLong(stream);
					belongNumber_=StreamUtil.ReadInt(stream);
					belongCharaId_=StreamUtil.ReadInt(stream);
					
				}
				
				bodyEmblem_=StreamUtil.ReadInt(stream);
				wingEmblem_=StreamUtil.ReadInt(stream);				
			}
			
			if(state_==STATE_MEMBER && IsMercenary()){
				sortieCount_=StreamUtil.ReadByte(stream);
			}
			
			if(state_==STATE_MEMBER){
				auraLevel_=StreamUtil.ReadByte(stream);
				useAuraType_=StreamUtil.ReadByte(stream);
				useAuraLevel_=StreamUtil.ReadByte(stream);
				delayAuraLevel_=StreamUtil.ReadByte(stream);
				delayAuraWait_=StreamUtil.ReadByte(stream);
				useAuraFrame_=StreamUtil.ReadShort(stream);
			}

		}
	}
	
	/// <summary>
	/// A fixed layout that does not depend on type. It includes powerup values but no gauges, and
	/// equipment as plain int ids without quality. It ends with save_.ints 51 and 52, which
	/// DeserializeUpload reads as the body and wing emblems.
	/// </summary>
	public void SerializeUpload(OutputStream os){
		
		StreamUtil.WriteInt(os,(int)apdat_.save_.ints[NAMECHARAS]);
		StreamUtil.WriteInt(os,UPLOAD_CODE);
		

		StreamUtil.WriteString(os,name_);
		StreamUtil.WriteString(os,omit_);
		
		StreamUtil.WriteInt(os,gender_);
		StreamUtil.WriteInt(os,head_);
		StreamUtil.WriteInt(os,job_);
		for(int i=0;i<jobRank_.Length;i++){
			StreamUtil.WriteShort(os,jobRank_[i]);
		}
		StreamUtil.WriteInt(os,level_);
		StreamUtil.WriteLong(os,exp_);

		for(int i=0;i<status_.Length;i++){
			StreamUtil.WriteInt(os,status_[i]);
			StreamUtil.WriteInt(os,trainingStatus_[i]);
			StreamUtil.WriteInt(os,powerupStatus_[i]);
		}
		
		StreamUtil.WriteInt(os,energy_);
		
		Vector iV = new Vector();
		for(int i=0;i<skillLevel_.Length;i++){
			
			if(skillLevel_[i]>0 || skillLevelMax_[i]>0){
				iV.AddElement( new int[]{i,skillLevel_[i],skillLevelMax_[i]} );
			}
			
		}
		StreamUtil.WriteByte(os,(sbyte)iV.Size());
		for(int i=0;i<iV.Size();i++){
			int[] buff=(int[])iV.ElementAt(i);
			StreamUtil.WriteShort(os,(short)buff[0]);
			StreamUtil.WriteByte(os,(sbyte)buff[1]);
			StreamUtil.WriteByte(os,(sbyte)buff[2]);
		}
		
		for(int i=0;i<equipSkill_.Length ;i++ ){
			StreamUtil.WriteShort(os,equipSkill_[i]);
		}

		for(int i=0;i<equips_.Length;i++){
			StreamUtil.WriteInt(os,equips_[i]==null ? (int)-1 : (int)equips_[i].GetItemId() );
		}
		
		StreamUtil.WriteInt(os,(int)apdat_.save_.ints[51]);
		StreamUtil.WriteInt(os,(int)apdat_.save_.ints[52]);
		
	}
	
	public void DeserializeUpload(InputStream stream,ArenaTeam team=null){
		
		// NewGame runs first so that fields not in the stream get defaults. The type and state are
		// then forced without ChangeState.
		NewGame();
		
		type_=TYPE_NETWORK;
		state_=STATE_FOUND;

		int savedVer=StreamUtil.ReadInt(stream);
		int uploadCode=StreamUtil.ReadInt(stream);
		if(uploadCode!=UPLOAD_CODE){
			throw new System.Exception("ｷｬﾗｸﾀのﾃﾞｰﾀｺｰﾄﾞが不正:"+savedVer + "," +uploadCode);
		}

		name_=StreamUtil.ReadString(stream);
		omit_=StreamUtil.ReadString(stream);
		
		gender_=StreamUtil.ReadInt(stream);
		head_=StreamUtil.ReadInt(stream);
		job_=StreamUtil.ReadInt(stream);
		// Throws when the job id is outside the table or refers to an empty entry.
		if(job_<0 || apdat_.jobData_.Length<=job_ || apdat_.jobData_[job_]==null){
			throw new System.Exception("ｷｬﾗｸﾀの職業が不正:"+job_);
		}
		for(int i=0;i<jobRank_.Length;i++){
			jobRank_[i]=StreamUtil.ReadShort(stream);
		}
		level_=StreamUtil.ReadInt(stream);
		exp_=StreamUtil.ReadLong(stream);

		for(int i=0;i<status_.Length;i++){
			status_[i]=(short)StreamUtil.ReadInt(stream);
			trainingStatus_[i]=(short)StreamUtil.ReadInt(stream);
			powerupStatus_[i]=(short)StreamUtil.ReadInt(stream);
		}

		energy_=StreamUtil.ReadInt(stream);
		
		int size=StreamUtil.ReadUnsignedByte(stream);
		for(int i=0;i<size;i++){
			int id=StreamUtil.ReadShort(stream);
			sbyte skillLevel=StreamUtil.ReadByte(stream);
			sbyte skillLevelMax=StreamUtil.ReadByte(stream);
			// Entries with out-of-range ids are still read, so the stream stays aligned, but they
			// are dropped.
			if(0<=id && id<skillLevel_.Length && id<skillLevelMax_.Length){
				skillLevel_[id]=skillLevel;
				skillLevelMax_[id]=skillLevelMax;
			}
		}
		
		for(int i=0;i<equipSkill_.Length ;i++ ){
			short skillId=StreamUtil.ReadShort(stream);
			// Ids below -1 or past either table become -1; -1 itself is kept as an empty slot.
			if(skillId<-1 || skillLevel_.Length<=skillId || apdat_.skillData_.Length<=skillId){
				skillId=(short)-1;
			}
			equipSkill_[i]=skillId;
		}
		
		for(int i=0;i<equips_.Length;i++){
			int id=StreamUtil.ReadInt(stream);
			// Negative or out-of-range item ids leave the slot empty; valid ids get a fresh item
			// with quality 0.
			if(id<0 || apdat_.itemData_.Length<=id){
				equips_[i]=null;
			}else{
				equips_[i]=apdat_.GetItem(id,0);
			}
		}
		
		bodyEmblem_=StreamUtil.ReadInt(stream);
		wingEmblem_=StreamUtil.ReadInt(stream);
		
		// The team name and id come from the caller and are not in the stream.
		if(team!=null){
			belongTeam_=team.teamName_;
			belongTeamId_=team.friendId_;
		}
		
		lastPlaneId_=-1;
		
	}
	
	public void DeserializeFinal(){
		// Must run after every character is deserialized and airplanes_ is filled, since it looks
		// the saved index up in that list.
		plane_= deserialize_plane_==-1 ? null : (Airplane)apdat_.airplanes_.ElementAt( deserialize_plane_ );
	}
	
	public override int GetTiming(){
		return timing_;
	}
	/// <summary>
	/// When termsScript_ passes, Find marks the character found and runs execsScript_ at once.
	/// </summary>
	public override bool CheckTerm(){
		bool result=apdat_.CheckTermScript( termsScript_);
		if(result){
			Find();
		}
		return result;
	}

	public override bool CheckNotFind(){
		return state_==STATE_UNFOUND ;
	}

	public void Find(){
		ChangeState(STATE_FOUND);
		apdat_.ExecuteScript(execsScript_,true,null,null,0);
	}
	
	//
	//  描画用
	//  傭兵は体格、武器が
	//  違う可能性があるため
	//
	
	public int GetBody(int index){
		
		// For slot 0, body values below 40 are replaced by the job's body for this gender when the
		// job defines one; values of 40 and above are kept. Example: body 5, job bodies {12,13},
		// gender 1 gives 13.
		if(index==-1){return -1;}
		
		if(index==0 && gender_!=-1 && body_[index]<40 ) {
			JobData jd=GetJob();
			if( jd.body_[ gender_ ]!=-1){
				return jd.body_[ gender_ ] ;
			}
		}
		
		return body_[index];
	}
	
	public int GetHeadOffset(){
		// An explicit head height wins. Otherwise bodies 0 to 39 give 0 when even and 1 when odd,
		// and any other body falls back to headHeight_, which is 0 here.
		if(headHeight_!=0){
			return headHeight_;
		}
		int body=GetBody(0);
		if(0<=body && body<40){
			if(body%2==0){
				return 0;
			}else{
				return 1;
			}
		}
		return headHeight_;
	}

	public int GetStatus(int status){
		// Special characters use their raw status and get no training, powerup, derived or
		// equipment bonuses.
		if(Check(FLAG_SPECIAL)){
			return status_[status];
		}
	
		int value=status_[status] + trainingStatus_[status] + powerupStatus_[status];
	
		if(status==STATUS_ATK_TEC || status==STATUS_DEF_TEC){
			int bonus=0;
			if(status==STATUS_ATK_TEC){
				// Attack technique gains (aim/2 + speed/2)/2, halved above 80 and again above 160.
				// Aim 200 and speed 200 give 100, which becomes 80+10=90.
				bonus=GetStatus(STATUS_AIM)/2 + GetStatus(STATUS_SPEED)/2;
				
				bonus/=2;
				if(bonus>80){
					bonus=80+(bonus-80) /2;
				}
				if(bonus>160){
					bonus=160+(bonus-160) /2;
					
				}
	
			}else if(status==STATUS_DEF_TEC){
				// Defence technique gains (tough + react/4)/2. Tough 100 and react 80 give
				// (100+20)/2=60.
				bonus=GetStatus(STATUS_TOUGH)+ GetStatus(STATUS_REACT) /4;
				bonus/=2;
			}
			value+=bonus;
		}
		
		// Equipment rows hold a status, a mode and an amount. Mode 0 adds a flat amount; mode 1
		// percentages are summed over all items and applied once, after the flat amounts.
		int percent=0;
		for(int i=0;i<equips_.Length ;i++ ){
			Item item=equips_[i];
			if(item==null){continue;}
			{
				ItemData id=item.GetData();
				for(int j=0;j<id.equipStatus_.Length ;j++ ){
					if(id.equipStatus_[j][0] != status ){continue ;}
					if(id.equipStatus_[j][1]==0){
						value+=id.equipStatus_[j][2];
					}else if(id.equipStatus_[j][1]==1){
						percent+=id.equipStatus_[j][2];
					}
				}
			}
		}
		// A nonzero percentage always moves the value by at least 1. Value 50 with +10% gives 55,
		// and value 5 with +10% gives 6 rather than 5.
		if(percent>0){
			value+=AppData.ClampMin((value*percent)/100,1);
		}
		if(percent<0){
			value+=AppData.ClampMax((value*percent)/100,-1);
		}
	
		return AppData.ClampMin(value,0);
	}
	
	public long GetNextExp(){
		// Returns -1 at the level cap. Past the end of the table the need grows linearly by the
		// last difference: a table ending 900,1000 gives 1100 for the first level beyond it.
		if(level_>=GetLevelMax()){
			return -1;
		}
		int i=level_-1;
		if(i<AppData.nextExpTable_.Length){
			return AppData.nextExpTable_[i];
		}
	
		int diff=AppData.nextExpTable_[AppData.nextExpTable_.Length-1] - AppData.nextExpTable_[AppData.nextExpTable_.Length-2];
		long result=AppData.nextExpTable_[AppData.nextExpTable_.Length-1]+(i-AppData.nextExpTable_.Length+1)*diff;
	
		return result;
	}

	public JobData GetJob(){
		return apdat_.jobData_[job_];
	}
	
	public void UpdateSkillLevelMax(){
		
		// Only raises caps, never lowers them. Sources are the job's learnSkills_ (-1 means the
		// skill's own maximum), the firstSkill_ levels, and each skill's common open level for the
		// job's grade. Entries of 1000 or more are left to ChangeJob.
		JobData jd=GetJob();
		
		for(int i=0;i<jd.learnSkills_.Length ;i++ ){
			int skillId=jd.learnSkills_[i][0];
			int level=jd.learnSkills_[i][1];
			if(level==-1){
				level=apdat_.skillData_[skillId].GetLevelMax();
			}
			if(level<1000 && skillLevelMax_[skillId] < level){
				skillLevelMax_[skillId]=(sbyte)level;
			}
		}
		
		if(firstSkill_!=null){
			for(int i=0;i<firstSkill_.Length ;i++ ){
				int skillId=firstSkill_[i][0];
				int level=firstSkill_[i][1];
				if(skillLevelMax_[skillId] < level){
					skillLevelMax_[skillId]=(sbyte)level;
				}
			}
		}
		
		for(int i=0;i<apdat_.skillData_.Length ;i++ ){
			SkillData sd=apdat_.skillData_[i];
			if(sd==null){continue;}
			int level=sd.commonOpenLevel_[jd.grade_];
			if(level!=-1 && skillLevelMax_[i] < level){
				skillLevelMax_[i]=(sbyte)level;
			}
		}
		
	}
	
	//
	// ｽｷﾙﾘｽﾄ
	// ｰ未所得でも表示
	//
	public int[][] GetSkillTable(){
		
		// Keys start at each skill's sorted position, and new skills get 10000 taken off. The
		// bubble sort then brings new skills first while keeping the order within each group.
		SkillData[] sd_Buffer=new SkillData[apdat_.sortedSkillData_.Length] ;
		int[] order=new int[sd_Buffer.Length];
		for(int i=0;i<apdat_.sortedSkillData_.Length ;i++ ){
			sd_Buffer[i]=apdat_.sortedSkillData_[i];
			order[i]=i;
			
			if(sd_Buffer[i]!=null && sd_Buffer[i].new_){
				order[i]-=10000;
			}
			
		}
		
		for(int i=0;i<order.Length-1 ;i++ ){
			for(int j=order.Length-1;j>i;j--){
				if( order[j-1]>order[j] ){
					Util.ArrayChange(sd_Buffer,j-1,j );
					Util.ArrayChange(order,j-1,j);
				}
			}
		}
		
		Vector no = new Vector();
		Vector se = new Vector();
		// Only skills with a cap above 0 are listed. Type 1 skills go to row 1 and all others to
		// row 0.
		for(int i=0;i<sd_Buffer.Length ;i++ ){
			SkillData skill=sd_Buffer[i];
			if(skill==null){continue;}
			
			if( skillLevelMax_[skill.id_]<=0){
				continue;
			}
			
			if(skill.GetSkillType()==1){
				se.AddElement( new JInteger(skill.id_));
			}else{
				no.AddElement( new JInteger(skill.id_));
			}
		}
		int[][] buffer=new int[2][];
		buffer[1]=Util.IntegerVectorToIntAry(se);
		buffer[0]=Util.IntegerVectorToIntAry(no);
		return buffer;
		
	}

	//
	// 装
	//
	
	public bool CheckEquipSkill(int skillId){
		if(skillId==-1){
			return false;
		}
		// Searches only the slots this type can use, so a skill stored beyond them counts as not
		// equipped.
		int result=Util.Search(equipSkill_,(short)skillId,0,GetEquipSkillMax() );
		if(result==-1){
			return false;
		}
		return true;
	}

	public void ChangeJob(int job){
		ChangeJob(job,true);
	}
	
	public void ChangeJob(int job,bool bonus){
		
		// The old job's native skill is set to 0 for both level and cap, so it does not follow the
		// character into the new job.
		if(job_ !=-1){
			JobData jd=apdat_.jobData_[job_];
			if(jd.nativeSkill_!=-1){
				skillLevel_[jd.nativeSkill_]=
				skillLevelMax_[jd.nativeSkill_]=0;
			}
		}
		
		job_=job;
		if(jobRank_[job_]==0){
			jobRank_[job_]=(short)1;
		}
		
		JobData jd2=GetJob();
		
		// The job's status bonus is added with a floor of 1 per status. NewGame's prerequisite
		// chain passes false, so intermediate jobs add nothing.
		if(bonus){
			for(int i=0;i<jd2.status_.Length;i++){
				status_[i]=(short)AppData.ClampMin(status_[i]+jd2.status_[i],1);
			}
		}
		
		UpdateSkillLevelMax();
		
		// Entries of 1000 or more add to the cap each time the job is entered: 1003 adds 3, and
		// entering the job again adds 3 more.
		int[][] learnSkills=apdat_.jobData_[job_].learnSkills_;
		for(int i=0;i<learnSkills.Length ;i++ ){
			int skillId=learnSkills[i][0];
			int level=learnSkills[i][1];
			if(level>=1000){
				skillLevelMax_[skillId]+=(sbyte)(level-1000);
			}
		}
		

		// The job's own skills get at least level 1 and cap 1. Type 1 skills take the first free
		// usable slot when they are not already equipped.
		for(int i=0;i<jd2.skill_.Length;i++){

			int skillId=jd2.skill_[i];

			if(skillLevel_[skillId]<1){
				skillLevel_[skillId]=1;
			}
			if(skillLevelMax_[skillId]<1){
				skillLevelMax_[skillId]=1;
			}
			if(apdat_.skillData_[skillId].GetSkillType()==1){
				int pos=Util.Search(equipSkill_,(short)skillId ,0,GetEquipSkillMax()) ;
				if(pos==-1){
					pos=Util.Search(equipSkill_,(short)-1 ,0,GetEquipSkillMax()) ;
					if(pos!=-1){
						equipSkill_[pos]=(short)skillId;
					}
				}				
			}
		}
		
		if(job_!=-1){
			JobData jd3=apdat_.jobData_[job_];
			if(jd3.nativeSkill_!=-1){
				SkillData sd=apdat_.skillData_[jd3.nativeSkill_];
				// The native skill's level and cap are both set to nativeSkillLevel_, or to the
				// skill's maximum when that is -1.
				skillLevel_[sd.id_]=skillLevelMax_[sd.id_]=(sbyte)((int)((jd3.nativeSkillLevel_!=-1 ? jd3.nativeSkillLevel_ : sd.GetLevelMax())) );
			}
		}
		
	}
	
	//
	// 昇進
	//
	
	public int GetNextJobLevel(){
		
		JobData jd=GetJob();
		if(jd==null){
			return -1;
		}
		
		// Mercenaries never get promoted, and the top grade returns -1 as well.
		if(IsMercenary()){
			return -1;
		}
		
		if(jd.grade_+1 < JobData.JOBGRADE_LEVEL.Length ){
			return JobData.JOBGRADE_LEVEL[jd.grade_+1];
		}
		return -1;
	}
	
	public bool CheckJobChange(){
		
		int next=GetNextJobLevel();
		
		if(next==-1){
			return false;
		}
		
		if(level_<next){
			return false;
		}
		
		return true;
	}
	
	public Airplane MakeDefaultAirplane(bool boostPayload){
		return MakeDefaultAirplane(planeModel_,boostPayload);
	}
	
	public Airplane MakeDefaultAirplane(int planeModel ,bool boostPayload){
		
		// A model of -1 means no plane. planeColor_ -1 uses the model's default colour.
		if(planeModel==-1){return null;}
	
		AirplaneData ad=apdat_.airplaneData_[planeModel];
		int planeColor=planeColor_;
		if(planeColor==-1){planeColor=ad.color_ ;}
		
		Airplane plane = new Airplane();
		plane.Init(ad, planeColor);
		
		if(boostPayload){
			plane.bonusSpeck_[8]=100000;
		}
	
		// Each listed part replaces the part of the same category in its type row; otherwise it
		// takes the first null slot.
		if(planeParts_.Length>0){
			for(int i=0;i<planeParts_.Length ;i++ ){
				
				int partsId=planeParts_[i];
				
				PartsData pd=apdat_.partsData_[partsId];
				int partsType=pd.GetTypeA() ;
				
				int w_2=-1;
				for(int j=0;j<plane.parts_[partsType].Length ;j++ ){
					if(plane.parts_[partsType][j]==null){continue;}
					Parts wp=plane.parts_[partsType][j];
					if(wp.GetCategoryId()==pd.category_){ 
						w_2=j;
						break;
					}
				}
				if(w_2==-1){
					w_2=Util.Search(plane.parts_[partsType],null,0,-1);
				}
				
				plane.parts_[partsType][w_2]=new Parts();
				plane.parts_[partsType][w_2].Init( pd);
			}
		}
		plane.AdjustAllMagazines();
		
		// After magazines are adjusted, every part in row 1 gets its use maximum from its own
		// speck_[10].
		for( int i=0;i<plane.parts_[1].Length ;i++ ){
			Parts p=plane.parts_[1] [i];
			if(p==null){continue;}
			p.SetUseMax( p.GetData().speck_[10] );
		}
		
		return plane;
	}
	
	public int GetEnergyMax(){
		
		// 26 plus one per level above 1, with levels past 61 counting half, and capped at 99.
		// Level 81 gives 26+60+10=96.
		int result=26;
	
		int subBonus=level_-1;
		if(subBonus>60){
			subBonus=60+(subBonus-60)/2;
		}
	
		return AppData.ClampMax(result+subBonus,99);
	}
	
	public long GetEnergyHealTime(){
		// One energy point every 8 minutes, which is 480000 ms.
		int milliMinutes=8;
		return milliMinutes*60*1000;
	}
	
	public void LevelUp(){
		JobData jd=GetJob();
		if(level_>=GetLevelMax()){
			return;
		}
		level_++;
		// Per main status, the job's levelupStatus_ gives nothing for 0, Util.Random(3) for -1,
		// and otherwise the value plus Util.Random(3).
		for(int i=0;i<MAIN_STATUS.Length ;i++ ){
			int sid=MAIN_STATUS[i];
			int lu=jd.levelupStatus_[sid];
			if(lu==0){continue;}
			int up=0;
			if(lu==-1){
				up += Util.Random(3);
			}else{
				up += lu + Util.Random(3);
			}
			status_[sid]+=(short)up;
		}
	}
	
	public int GetExp(int exp,int level,int num){
		//	'人数
		int ratio=100;
		if(num==2){
			ratio=80;
		}
		if(num>=3){
			ratio=60;
		}
	
		int ratio2=100;
		if(level!=-1){
			int lv1=level_;
			int lv2=level;
			ratio2=Graph.Easing(100,25,AURA_END,lv1-lv2,0);
		}
	
		// The multiplication is done in long so a large exp value does not overflow before the
		// divisions.
		exp=(int)((long)((long)((long)exp*(long)ratio)*ratio2/100)/100);
	
		return exp;
	}
	
	public int[] GetNextJobs(){
		Vector vb = new Vector();
		int next=GetJob().grade_+1;
		// Jobs are offered only once the level reaches the next grade's level. Type 0 needs any
		// prerequisite with rank 1 or more, type 1 needs every prerequisite held, and other types
		// need nothing.
		if(next<JobData.JOBGRADE_LEVEL.Length && JobData.JOBGRADE_LEVEL[next]<=level_){
			for(int i=0;i<apdat_.jobData_.Length ;i++ ){
				JobData jd=apdat_.jobData_[i];
				if(jd==null){continue;}
				if(jd.grade_ !=next){continue;}
				bool ok=true;
				if(jd.termJobType_==0){
					ok=false;
					for(int j=0;j<jd.termJobs_.Length ;j++ ){
						int tj=jd.termJobs_[j];
						if(jobRank_[tj]>=1){
							ok=true;
						}
					}
				}else if(jd.termJobType_==1){
					for(int j=0;j<jd.termJobs_.Length ;j++ ){
						int tj=jd.termJobs_[j];
						if(jobRank_[tj]== 0){
							ok=false;
						}
					}
				}
				if(ok){
					vb.AddElement(new JInteger(i));
				}
			}
		}
		return Util.IntegerVectorToIntAry(vb);
	}
	
	public string GetBelongTeamName(){
		string belongTeam=null;
		// Network characters and non-member PCs show their stored team; members show the player's
		// team. Anything else, or a null result, gets the localised "unaffiliated" label.
		if(type_==TYPE_NETWORK ||	(type_==TYPE_PC && state_!=STATE_MEMBER)){
			belongTeam=apdat_.RemoveDoubleWappenPhotoGraph(belongTeam_);
		}else if(state_==STATE_MEMBER){
			belongTeam=apdat_.GetTeamName(null);
		}
		if(belongTeam==null){
			belongTeam=bririlin.unity.util.Language.LT("無所属",string.Empty);
		}
		return belongTeam;
	}
	
	public string GetBelongTeamId(){
		return GetBelongTeamId(false);
	}
	
	/// <summary>
	/// Members use the friend id from the service, parsed to a long. A result of -1 returns null
	/// instead of a number.
	/// </summary>
	public string GetBelongTeamId(bool comma){
		
		long belongTeamId=-1;
		if(type_==TYPE_NETWORK ||	(type_==TYPE_PC && state_!=STATE_MEMBER)){
			belongTeamId=belongTeamId_;
		}else if(state_==STATE_MEMBER){
			string fid=system.KairoService.GetInstance().GetFriendId();
			if(fid!=null && StringEx.Length(fid)> 0){
				belongTeamId=JLong.ParseLong(fid);
			}
		}
		
		if(belongTeamId==-1){
			return null;
		}else{
			if(comma){
				return AppData.CommaSeparate(belongTeamId);
			}else{
				return JString.ValueOf(belongTeamId);
			}
		}
	}

	/// <summary>
	/// GetEmblem returns this one shared array and overwrites it on every call, so callers must
	/// copy it before the next call.
	/// </summary>
	private static int[] getEmblem_result=new int[2];
	public int[] GetEmblem(){
		int[] result=getEmblem_result;
		Util.ArrayInit(result,-1);
		for(int i=0;i<result.Length;i++){
			int e=-1;
			if(type_==TYPE_NETWORK){
				e=(i==0 ? bodyEmblem_ : wingEmblem_);
			}else if(state_==STATE_MEMBER){
				// Members show the player's emblems from save_.ints 51 and 52; everyone else shows
				// their own fields.
				e=(int)apdat_.save_.ints[i==0 ? 51 : 52];
			}else{
				e=(i==0 ? bodyEmblem_ : wingEmblem_);
			}
			if(e==-1){continue;}
			result[i]=e;
		}
		return result;
	}
	
	
	public int GetMercenaryCost(){
		
		int lv=level_-1;
		// The cost is 1000 plus (level-1)² times 75, rounded down to a multiple of 50. Level 12
		// gives 1000+9075=10075, which becomes 10050.
		long cost=1000+lv*lv*75;
		
		cost=cost/50*50;
		int result=(int)AppData.ClampMax(cost,2147483600);
		return result;
	}
	
	public bool IsMercenary(){
		if(type_==TYPE_PC || type_==TYPE_PUPIL){
			return false;
		}
		return true;
	}
	
	public int GetSortieMax(){
		return mercenarySortieMax_;
	}
	
	public int GetSortieRemain(){

		// Non-members report the full MERCENARY_SORTIE_MAX of 16.
		if(state_==STATE_MEMBER){
			return GetSortieMax() - sortieCount_;
		}
		
		return MERCENARY_SORTIE_MAX;
	}
	
	//
	// 傭兵か弟子（リーダー）の判定
	//
	public string GetTypeName(){
		string name=string.Empty;
		if(type_==TYPE_PC){
			name=bririlin.unity.util.Language.LT("ﾘｰﾀﾞｰ",string.Empty);
		}else if(type_==TYPE_PUPIL){
			name=bririlin.unity.util.Language.LT("弟子",string.Empty);
		}else{
			name=bririlin.unity.util.Language.LT("傭兵",string.Empty);
		}
		return name;
	}
	
	public Airplane CreateEscortPlane(Quest quest){
		int planeModel=154;
		
		Airplane plane = new Airplane();
		plane.Init(apdat_.airplaneData_[planeModel]);
		
		// Copies all 22 specks of the plane, then replaces some with values from the quest level.
		// It also sets this character's luck.
		int[] spek=new int[22];
		for(int i=0;i<spek.Length ;i++ ){
			spek[i]=plane.GetSpeck(i);
		}
		
		int level=quest.level_;
	
		spek[0]=CreatureData.GetStatusValueFromRank(0,9,level);
		spek[1]=30;
		spek[4]=CreatureData.GetStatusValueFromRank(3,9,level)  * 150 / 100;
		spek[5]=CreatureData.GetStatusValueFromRank(2,9,level) * 200 / 100;
		status_[STATUS_LUCK]=(short)CreatureData.GetStatusValueFromRank(4,5,level);
	
		// spek[0] is then changed by a level-based percentage: an offset of 20 adds a fifth.
		int offsetF=Graph.Easing(0,150,50,level,-80);
		spek[0]=spek[0]+spek[0]*offsetF/100;

		plane.overloadSpeck_=spek;
		plane.durability_=plane.GetDurabilityMax(false);
		
		return plane;
	}

	public void SetEscort(Quest quest){
		// Takes the name, nickname and talk face from the quest's client character so the escort
		// looks like that client.
		Character c=apdat_.characters_[quest.client_];
		name_=c.name_;
		omit_=c.omit_;
		talk_=c.talk_;

		plane_ = CreateEscortPlane(quest);
	}

	//	'ﾊﾟﾜｰｱｯﾌﾟの値段
	public int GetPowerupCost(int statusId){
		return GetPowerupCost(statusId,powerupStatus_[statusId]+1);
	}
	
	public int GetPowerupCost(int statusId,int count){
		int[] info=STATUSCOST[statusId];
		// Integer division makes the cost rise in steps. Count 9 costs 1, count 10 costs 2, with
		// the default rows.
		return info[0]+count/info[1] * info[2];
	}

	//
	// オーラ
	//
	
	//
	// 使用
	//
	public void UseAura(int type){
		// Using the aura takes the held level, clears it to -1 and restarts the frame counter.
		useAuraType_=type;
		useAuraLevel_=auraLevel_;
		auraLevel_=-1;
		useAuraFrame_=0;
	}
	
	public void PutAura(bool bonus=false,bool delay=true){
		
		int buff=0;
		
		// The chance is counted in hundredths. The first type 5 floor adds 50 and each further
		// floor 25, and a bonus adds 50.
		int floor5=apdat_.hangar_.GetFloorNum(5,true);
		for(int f=0;f<floor5;f++){
			int add2=25;
			if(f==0){
				add2=50;
			}else if(f==1){
				add2=25;
			}
			
			buff+=add2;
		}
		
		if(bonus){
			buff+=50;
		}
		
		for(int skillId=0;skillId<skillLevel_.Length ;skillId++ ){
			if(skillLevel_[skillId]<=0){continue;}
			if(apdat_.skillData_[skillId]== null ){continue;}
			SkillData skill=(SkillData)apdat_.skillData_[skillId];
			// Passive skills and equipped non-sing skills add their potence 61 values: a flat
			// amount first, then a percentage of the running total.
			if(skill.GetSkillType()==0 ||(!skill.IsSing() && CheckEquipSkill(skill.id_)  ) ){
				
				int[] potence=SkillData.GetPotentValue(null,skill.enchantPotence_,61,1,skill,(int)skillLevel_[skillId],-1,null );
				if(potence==null){
					continue;
				}
				buff+=potence[0];
				buff+=buff*potence[1]/100;
			}
		}

		// A one-time extra 50 once any such floor exists, recorded in save_.ints[70] so it is
		// never given again.
		if((int)apdat_.save_.ints[70]==0 && floor5>0){
			buff+=50;
			
			apdat_.save_.ints[70]=1;
		}
		
		// The whole hundreds set the level, and the remainder is the percent chance of one more
		// level. 175 gives level 1 with a 75% chance of 2, capped at 9.
		int level=buff/100;
		if(Util.Random(100)<buff%100){
			level++;
		}
		level=AppData.ClampMax(level,9);
		
		PutAura(level,bonus,delay);
		
	}
	public void PutAura(int level,bool bonus){
		PutAura(level,bonus,true);
	}
	public void PutAura(int level,bool bonus,bool delay){
		

		game.room.RoomObject ro=null;
		
		// The balloon needs the character's room object, which is looked up only while the game
		// form is current.
		form.FormManager fm=form.FormManager.GetInstance();
		if(fm.GetCurrentForm()==apdat_.frmGame_){
			ro=apdat_.frmGame_.GetRoomObject(0 ,this );
		}
		
		// With an aura already held, or with delay false, the level rises at once by at least one,
		// or to the given level if that is higher, capped at 9. Held 3 with level 2 gives 4.
		if(auraLevel_!=-1 || !delay){
			
			int bef=auraLevel_;
			
			auraLevel_=AppData.ClampMax(auraLevel_+1,9);
			if(auraLevel_<level){
				auraLevel_=level;
			}
			
			// The balloon appears only when the level actually changed.
			if(bef!=auraLevel_){
				if(ro!=null){
					if(bonus){
						ro.SetFukidashi(0,AppData.FUKIDASHI_YATTA);
					}else{
						ro.SetFukidashi(0,AppData.FUKIDASHI_HUSTLE);
					}
				}
			}
			
			// Event 368 runs only the first time, and any exception it throws is ignored.
			if( !apdat_.CheckAlreadyEvent(368) ){
				try{
					apdat_.ExecEvent(368,name_ + "\t" + omit_ );
				}catch(System.Exception){ }
			}
			
			apdat_.PlaySe( 33 );
			
		}else{
			// With no aura held and delay on, the level waits 40 plus Util.Random(40) UpdateAura
			// calls. It is not scheduled while an aura is in use.
			if(useAuraType_==-1){
				delayAuraLevel_ = level;
				delayAuraWait_ = 40 + Util.Random(40);
			}
		}
	}
	
	public void AddAura(int add){

		game.room.RoomObject ro=null;
		
		form.FormManager fm=form.FormManager.GetInstance();
		if(fm.GetCurrentForm()==apdat_.frmGame_){
			ro=apdat_.frmGame_.GetRoomObject(0 ,this );
		}
		
		// The gain is clamped so the level cannot pass 9. With auraLevel_ at -1 up to 10 is
		// allowed, and the total is still capped at 9.
		add = AppData.ClampMax(add,9-auraLevel_);
		
		if(add <= 0){ return ;}
		
		auraLevel_=AppData.ClampMax(auraLevel_+add,9);
		if(ro!=null){
			ro.SetFukidashi(0,AppData.FUKIDASHI_HUSTLE);
		}
		apdat_.PlaySe( 33 );
		
	}
	
	public void UpdateAura(){
		if(delayAuraLevel_!=-1){
			
			// Counts down once per call. When it reaches zero the pending level replaces
			// auraLevel_ outright and gets the same balloon, event and sound as PutAura.
			if((--delayAuraWait_)<=0){
				auraLevel_=delayAuraLevel_;
				delayAuraLevel_=-1;
				delayAuraWait_=0;

				game.room.RoomObject ro=null;
				
				form.FormManager fm=form.FormManager.GetInstance();
				if(fm.GetCurrentForm()==apdat_.frmGame_){
					ro=apdat_.frmGame_.GetRoomObject(0 ,this );
				}
				if(ro!=null){
					ro.SetFukidashi(0,AppData.FUKIDASHI_HUSTLE);
				}

				if( !apdat_.CheckAlreadyEvent(368) ){
					try{
						apdat_.ExecEvent(368,name_ + "\t" + omit_ );
					}catch(System.Exception){ }
				}
				
				apdat_.PlaySe( 33 );

			}
		}
	}
	
	//
	// 体力回復
	//
	public void UpdateEnergy(){
		long now=AppData.GetTimeMillis();
		// A heal time in the future, after the clock moves back, is reset to now.
		if(energyHealTime_>now){
			energyHealTime_=now;
		}
	
		if(energy_<GetEnergyMax()){
			long diff=now- energyHealTime_;
			// One point per whole interval, limited to the missing amount. Energy 50 of 60 after
			// 20 minutes gains 2, and the time moves forward by 16 minutes, so the remaining 4
			// minutes carry over.
			int currentTime=(int)AppData.ClampMax(diff/GetEnergyHealTime(),GetEnergyMax()-energy_);
			if(currentTime>0){
				energy_+=currentTime;
			}
			energyHealTime_+=(diff/GetEnergyHealTime()*GetEnergyHealTime());
		}
		// While full, the heal time stays pinned to now so idle time is not banked.
		if(energy_>=GetEnergyMax()){
			energyHealTime_=now;
		}
	}
	
	
	//
	// ヘルパー
	//
	
	//'ヘルパー支援
	public int GetHelperRank(){
		int buff=0;
		for(int i=0;i<apdat_.technologyData_.Length ;i++ ){
			if(apdat_.technologyData_[i]!=null){
				buff=apdat_.technologyData_[i].level_;
			}
		}
		// Adds twice the level of the last non-null technologyData_ entry to the character level.
		// Level 30 with 5 gives 40.
		int buff2=level_+buff*2;
		return buff2;
	}

	public int GetLevelMax(){
		// The cap comes from save_.ints[157] and never drops below 99.
		return AppData.ClampMin((int)apdat_.save_.ints[157],99);
	}
	
	public int GetEquipSkillMax(){
		if(type_==TYPE_PC){
			return EQUIPSKILL_MAX;
		}else{
			return 2;
		}
	}
		
	public SkillData GetEquipSkill(int index){
		if(equipSkill_[index] == -1){return null;}
		return (SkillData)apdat_.skillData_[ equipSkill_[index] ];
	}
	
	public void Equip(Item item,int index=-1){
		if(item!=null){
			// A non-null item's own equip id replaces the index. A null item with an index clears
			// that slot.
			index=item.GetData().GetEquipId();
		}
		if(equips_[index]==item){return;}
		
		// The old item goes back to stock and the new item leaves it. Equipping the item already
		// in the slot changes nothing.
		if(equips_[index]!=null){
			equips_[index].AddStock(1);
		}
		if(item!=null){
			item.SubStock(1);
		}
		
		equips_[index]=item;
	}
	
	
	public int EquipTestStatus(int statusId,Item item,int index=-1){
		if(item!=null){
			index=item.GetData().GetEquipId();
		}
		// The item is swapped in only long enough to read the status, then the old one is
		// restored, so nothing changes on the character.
		int save=GetStatus(statusId);
		Item save2=equips_[index];
		equips_[index]=item;
		int result=GetStatus(statusId)-save;
		equips_[index]=save2;
		return result;
	}
	
	/// <summary>
	/// EquipTest returns this shared array, and every call overwrites it.
	/// </summary>
	static int[] EquipTest_result=new int[STATUS_END];
	public int[] EquipTest(Item item,int index=-1){
		if(item!=null){
			index=item.GetData().GetEquipId();
		}

		int[] result=EquipTest_result;
		for(int i=0;i<STATUS_END ;i++ ){
			result[i]=GetStatus(i);
		}
		Item save2=equips_[index];
		equips_[index]=item;
		for(int i=0;i<STATUS_END ;i++ ){
			result[i]=GetStatus(i)-result[i];
		}
		equips_[index]=save2;
		
		return result;
	}
	
	public int[] GetAcquireSkillRatio(int skillId,int medal=0){
		SkillData sd=apdat_.skillData_[skillId];
		// mn is the IQ needed for the next level of the skill.
		int mn=sd.GetAcquireIq( skillLevel_[skillId]+1 );
		
		int iq=GetStatus(STATUS_IQ);
		
		// IQ below 50 has its distance to 50 halved: 30 becomes 40.
		if(iq<GIFTMEDAL_MAX){
			iq=GIFTMEDAL_MAX+(iq-GIFTMEDAL_MAX)/2;
		}
		
		int cureBonus=0;
		for(int i=0;i<medal;i++){
			cureBonus+=Graph.Easing(5,2,5,i,0);
		}
		int cureBonus2=0;
		for(int i=0;i<medal;i++){
			cureBonus2+=Graph.Easing(5,1,5,i,0);
		}
		
		// Earlier failures on this skill add to both the flat and the percentage IQ bonus, as
		// medals do.
		if(failedAcquireSkill_[skillId]>0){
			cureBonus+=Graph.Easing(AURA_END,20,3,failedAcquireSkill_[skillId]-1,0);
			cureBonus2+=Graph.Easing(5,AURA_END,3,failedAcquireSkill_[skillId]-1,0);
		}
		
		iq+=cureBonus+ iq*cureBonus2/100;
		
		int mnMin=mn*80/100-AURA_END;
		int mnMax=mn*120/100+AURA_END;
		
		// The chance is IQ's position between mn*80/100-10 and mn*120/100+10. For mn 100 the range
		// is 70 to 130, so IQ 100 gives 50. Below 10 the shortfall is halved.
		int percent=(iq-mnMin)*100/(mnMax-mnMin);
		if(percent<AURA_END){
			percent=AURA_END+(percent-AURA_END)/2;
		}
		
		// Above 80 plus 5 per medal the excess is halved twice, with the threshold raised by 10
		// between passes. With no medals, 100 becomes 90.
		int maxValue=80+medal*5;
		for(int i=0;i<2 ;i++ ){
			if(percent>maxValue){
				percent=maxValue+(percent-maxValue)/2;
			}
			maxValue+=AURA_END;
		}
		
		// The second value rounds 95 or more up to 100. Both values are then kept within 0..100.
		int percent2=percent;
		
		if(percent2>=95){
			percent2=100;
		}
		
		percent=AppData.Clamp(percent,0,100);
		percent2=AppData.Clamp(percent2,0,100);

		return new int[]{percent , percent2 };
	}
	
	public int GetSpiritAuraRatio(){
		int result=0;
		
		// The player's characters sum auraRatio_ over every owned wappen. Others sum the wappens
		// whose photo code appears in their team name, and that sum is halved while they hold an
		// aura.
		if(type_==TYPE_PC || type_==TYPE_PUPIL){
			for(int i=0;i<apdat_.wappenData_.Length ;i++ ){
				if(apdat_.wappenData_[i]!=null && apdat_.wappenData_[i].HasGet() ){
					result+=apdat_.wappenData_[i].auraRatio_;
				}
			}
		}else if(belongTeam_ != null) {
			try{
				string tn=GetBelongTeamName();
				for(int i=0;i<apdat_.wappenData_.Length ;i++ ){
					if(apdat_.wappenData_[i]!=null &&  tn.Contains( apdat_.wappenData_[i].GetPhotoGraphCode()) ){
						result+=apdat_.wappenData_[i].auraRatio_;
					}
				}
			}catch(System.Exception){ }
			
			if(auraLevel_!= -1) {
				result/=2;
			}
		}		
		return result;

	
	}	

	//
	//  面接での評価
	//
	public int GetEstimateRating(){
		
		if(estimation_==null){return 0;}
		
		int value=0;
		int count=0;
		for(int i=0;i<estimation_.Length;i++){
			value+=(i+1)*estimation_[i];
			count+=estimation_[i];
		}
		
		if(count<=0){return 0;}
		
		// Counters are weighted 1 to 3, and each average point is worth 100. Counts {1,0,1} give
		// 4*300/6=200; with no counts the rating is 0.
		int result=AppData.Clamp(value*300/(3*count),0,300);
		
		return result;
		
	}
	
	/// <summary>
	/// Builds a comma-separated line: name, gender, head, job, level, skills, equipment. Skill
	/// slots are "id@level", or "-1" when empty, joined by "&amp;", and equipment ids are joined
	/// the same way.
	/// </summary>
	public string ToChallengeInfo(){
		string skillInfo=string.Empty;
		for(int i=0;i<GetEquipSkillMax();i++ ){
			if(i!=0){
				skillInfo+="&";
			}
			skillInfo+=equipSkill_[i];
			if(equipSkill_[i]!=-1){
				skillInfo+="@"+(int)skillLevel_[(int)equipSkill_[i] ];
			}
		}
		
		string equipInfo=string.Empty;
		for(int i=0;i<equips_.Length ;i++ ){
			if(i!=0){
				equipInfo+="&";
			}
			int iid=-1;
			if(equips_[i]!=null ){
				iid=equips_[i].GetData().id_;
			}
			equipInfo+=iid;
		}
		
		return name_+","+gender_+","+head_+","+job_+","+level_+","+skillInfo+","+equipInfo;
	}
	
	public void FromChallengeInfo(string src){
		// Reads the layout ToChallengeInfo writes. The nickname is not part of it and is left
		// unchanged.
		string[] info=src.Split(',');
		
		name_=info[0];
		gender_=int.Parse(info[1]);
		head_=int.Parse(info[2]);
		job_=int.Parse(info[3]);
		level_=int.Parse(info[4]);
		
		if(5<info.Length){
			
			string[] buffer=info[5].Split(new char[]{'&'},System.StringSplitOptions.RemoveEmptyEntries);
			for(int i=0;i<buffer.Length ;i++ ){
				
				string[] buffer2=buffer[i].Split(new char[]{'@'},System.StringSplitOptions.RemoveEmptyEntries);
				
				int skill=int.Parse( buffer2[0] );
				// Empty skill slots still hold "-1", so the position i keeps matching the slot
				// number.
				if(skill==-1){continue;}
				int level=int.Parse( buffer2[1] );
				// The level and the cap are both set to the sent level.
				skillLevel_[skill]=(sbyte)level;
				skillLevelMax_[skill]=(sbyte)level;
				equipSkill_[i]=(short)skill;
			}
		}
		if(6<info.Length){
			string[] equipBuffer=info[6 ].Split(new char[]{'&'},System.StringSplitOptions.RemoveEmptyEntries);
			for(int i=0;i<equipBuffer.Length ;i++ ){
				equipBuffer[i]=equipBuffer[i].Trim();
				if(equipBuffer[i].Length<=0){ continue;}
				int iid=int.Parse( equipBuffer[i] );
				// Out-of-range item ids leave the slot unchanged. Valid ids get a new item with
				// quality 0.
				if(iid<0 ||	apdat_.itemData_.Length<=iid){
					continue;
				}
				equips_[i]= apdat_.GetItem( iid ,0);
			}
		}
		
	}
}
}
