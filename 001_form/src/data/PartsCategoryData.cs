using System;
using java.lang;

using bririlin.unity.util;

using main;

namespace data {
	#if CHK_01
	public class PartsCategoryData : BaseData {
		public static AppData apdat_;
		
		public string name_;
		public string longName_;
		public int icon_;

        /// <summary>
        /// 所属する部品装着指定スロットのID。
        /// 最大最小HPを増やせるスロットは0番スロットのみ。#data.MaterialSlotData
        /// </summary>
		public int materialSlot_;
		public int equipMax_;
		public int magazine_;
		public int[] specks_;
		public int reinforceGroup_;

		public const int FLAG_ARMS = 0x0001;
		public const int FLAG_LEVEL = 0x0002;


		/// <summary>
		/// 部品種類ID。#data.PartsData
		/// </summary>
		public const int ID_ENGINE      =  0;
		public const int ID_FCS         =  1;
		public const int ID_FLIGHT_CS   =  2;
		public const int ID_ARMOR       =  3;
		public const int ID_WING        =  4;
		public const int ID_NOZZLE      =  5;
		public const int ID_PROPELLER   =  6;
		public const int ID_COCKPIT     =  7;
		public const int ID_RADAR       =  8;
		public const int ID_DECOY       =  9;
		public const int ID_TANK        = 10;
		public const int ID_OPTION      = 11;

		public const int ID_GUN         = 20;
		public const int ID_CANNON      = 21;
		public const int ID_MISSILE     = 22;
		public const int ID_BOMB        = 23;
		public const int ID_ROCKET      = 24;


		public PartsCategoryData() {
		}

		public PartsCategoryData(string src) {
			if (apdat_ == null)
				apdat_ = AppData.GetInstance();

			Load(src);
		}

		public void Load(string src) {
			int i = 0;
			string[] csv = StringUtil.Split(src, "\t");

			id_ = JInteger.ParseInt(csv[i++]);
			name_ = csv[i++];
			longName_ = csv[i++];
			icon_ = JInteger.ParseInt(csv[i++]);
			materialSlot_ = JInteger.ParseInt(csv[i++]);
			equipMax_ = JInteger.ParseInt(csv[i++]);
			magazine_ = JInteger.ParseInt(csv[i++]);
			specks_ = Util.GetIntArray(csv[i++]);
			reinforceGroup_ = JInteger.ParseInt(csv[i++]);
			flag_ = JInteger.ParseInt(csv[i++]);
		}

        /// <summary>
        /// アイコンの枠を取得します。
        /// </summary>
        /// <returns>武器なら1、それ以外は2</returns>
		public int GetIconBg() {
			if (Check(FLAG_ARMS)) {
				return 1;
			}

			return 2;
		}

        /// <summary>
        /// 『武器のときは1』を取得
        /// </summary>
        /// <returns>武器なら1</returns>
		public int GetTypeA() {
			if (Check(FLAG_ARMS)) {
				return 1;
			}

			return 0;
		}
	}
	#endif
}
