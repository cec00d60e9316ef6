using System;
using UnityEngine;

using bririlin.unity.util;

using main;

namespace data{
	#if CHK_01
	public class JobData : BaseData
	{
		public static AppData apdat_;


		// 基本情報
		public string name_;				///<転職名
		public int icon_;					///<転職アイコン
		public int grade_;					///<転職ランク
		public int termJobType_;			///<-1:なし,0:転職ORリスト,1:転職ANDリスト
		public int[]     termJobs_;			///<-1:なし,0〜:転職ORリスト    -1以外なら、「0.転職成功,1.これらの転職」
		public int[] body_;					///<身体情報
		public int[] status_;				///<基本ステータス
		public int[] levelupStatus_;		///<レベルUPしたときに上がるステータス
		public int[][] learnSkills_;		///<スキル習得 0=レベル 1=スキルID
											///<スキル
		public int cost_;					///<コスト
		public int[] skill_;				///<スキル習得 0にスキルID
		public int nativeSkill_;			///<固有スキル
		public int nativeSkillLevel_;		///<固有スキルに必要な転職ランク
		public int[]  mercenaryType_;		///<-1:ALL,0:ファイター全般,1:サポーター全般,2:特殊・その他
		public int timing_;					///<転職チェックタイミング
		public int[][] termsScript_;			///<転職条件をクリアしたときのイベント
		public int[][] findsScript_;			///<転職を見つけたときのイベント
		public string explain_;				///<説明文

		///フラグ：初期状態で見つかっている
		public const int FLAG_INIT_FIND = 0x0001;

		// 進行情報
		public const int STATE_UNFOUND = 0;
		public const int STATE_FOUND   = 1;

		public int state_;					///<見つかっているかどうか
			
		public bool new_;					//////<データロード時から見つかったかどうか


		///傭兵リスト

		public const int MERCENARYTYPE_ALL      = -1;
		public const int MERCENARYTYPE_FIGHTER  = 0;
		public const int MERCENARYTYPE_SUPPORTER= 1;
		public const int MERCENARYTYPE_SPECIAL  = 2;

		///転職条件リスト用定数
		public const int TERMJOBTYPE_OR			= 0;
		public const int TERMJOBTYPE_AND		= 1;

		
//--- コンストラクタ --------------------------------------------------------------------------------------

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public JobData()
		{
			;
		}


		/// <summary>
		/// コンストラクタ
		/// ただし、datサイズ１の空情報。
		/// </summary>
		/// <param name='src'>
		/// ソース
		/// </param>
		public JobData(int no,string src)
		{
			if (apdat_ == null)
				apdat_ = AppData.GetInstance ();

			// ID
			id_ = no;


			// datサイズ１の空情報。
			Load (src);
		}


//--- 解析  ------------------------------------------------------------------------------------------------

		/// <summary>
		/// 解析
		/// </summary>
		/// <param name='src'>
		/// Source.
		/// </param>
		public void Load(string src)
		{
			int i=0;
			string[] csv = StringUtil.Split (src, "\t");

			name_		= csv [i++];
			icon_		= java.lang.JInteger.ParseInt( csv[i++] );
			grade_		= java.lang.JInteger.ParseInt( csv[i++] );
			termJobType_	= java.lang.JInteger.ParseInt( csv[i++] );
			termJobs_	= Util.GetIntArray( csv [i++] );

            body_			= Util.GetIntArray( csv [i++] );
			status_		= Util.GetIntArray( csv [i++] );
			levelupStatus_	= Util.GetIntArray( csv [i++] );
			learnSkills_	= Util.GetInt2Array( csv [i++] );
			cost_		= java.lang.JInteger.ParseInt( csv[i++] );
			skill_		= Util.GetIntArray( csv [i++] );
			nativeSkill_		= java.lang.JInteger.ParseInt( csv[i++] );
			nativeSkillLevel_	= java.lang.JInteger.ParseInt( csv[i++] );
			mercenaryType_	= Util.GetIntArray( csv [i++] );
			timing_		= java.lang.JInteger.ParseInt( csv[i++] );
			termsScript_	= EventData.ReadScript( csv[i++] );
			findsScript_	= EventData.ReadScript( csv[i++] );
			explain_	= csv [i++];

			flag_ = java.lang.JInteger.ParseInt( csv[i++] );

		}

		/// <summary>
		/// 状態を変更します
		/// </summary>
		/// <param name="state"></param>
		public void ChangeState(int state)
		{
			// 配列を更新
			if (state_ == STATE_UNFOUND && state == STATE_FOUND)
				this.new_ = true;
			
			// 変更
			this.state_ = state;
		}



		public override void NewGame ()
		{
			state_ = STATE_UNFOUND;
			new_ = false;

			ChangeState( STATE_UNFOUND );
			if (Check( FLAG_INIT_FIND ))
				ChangeState( STATE_FOUND );
		}

		public override void Deserialize (java.io.InputStream stream)
		{
			state_ = StreamUtil.ReadByte( stream );
			new_ = StreamUtil.ReadBoolean( stream );
		}

		public override void Serialize (java.io.OutputStream os)
		{
			StreamUtil.WriteByte       ( os, (sbyte)state_ );
			StreamUtil.WriteBoolean    ( os, new_ );
		}

		public override int GetTiming ()
		{
			return timing_;
		}

		public override bool CheckTerm ()
		{
			// スクリプトを判定
			bool clear = apdat_.CheckTermScript (termsScript_);
			
			// OKの場合見つける
			if (clear)
				Find();

			return clear;
		}

		public override bool CheckNotFind ()
		{
			return ( state_ == STATE_UNFOUND );
		}

		/// <summary>
		/// 転職探し済みにして、スクリプトを実行
		/// </summary>
		public void Find()
		{
			Find (true);
		}
		public void Find(bool popup)
		{
			// 状態を変更
			ChangeState (STATE_FOUND );

			// スクリプトを実行
			apdat_.ExecuteScript (findsScript_, popup, name_, null, 0);
		}



		/// <summary>
		/// 一覧に表示する「○○。○○歳、○○を○になっていると、○になれます」を取得します
		/// </summary>
		/// <returns>
		/// The job change text.
		/// </returns>
		public string GetJobChangeTermText()
		{
			if (termJobType_ == -1)
			{
				return "";
			}
			return "";
		}

		/// <summary>
		/// 傭兵のタイプを取得。#data.JobData.MERCENARYTYPE_
		/// </summary>
		/// <returns>
		/// The mercenary type.
		/// </returns>
		public int GetMercenaryType()
		{
			for(int i=0; i<mercenaryType_.Length; i++)
			{
				if (mercenaryType_[i] > 0)
					return (int)i;
			}

			return MERCENARYTYPE_ALL;
		}

		/// <summary>
		/// 転職ランクのレベル下限。
		/// 1：老人、2：熟練者、3：名人、4：超名人
		/// </summary>
		public static readonly int[] JOBGRADE_LEVEL = new int[]{ 0, 1, 10, 30, 60 };
	}
	#endif
}
