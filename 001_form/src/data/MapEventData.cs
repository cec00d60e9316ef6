using System;

using java.lang;

using bririlin.unity.util;

using main;
using game;

namespace data {
	#if CHK_01
	public class MapEventData : BaseData {

		public static AppData apdat_;

		public const int TYPE_CHARA = 0;
		public const int TYPE_CASKET = 1;
		public const int TYPE_BATTLE = 2;
		public const int TYPE_EVENT = 3;
		public const int TYPE_CHECKPOINT = 4;
		public int type_;

		public int bell_;
		public int chara_;
		public int dice_;
		public string caption_;

		public int bossLevelOffset_;
		public int enemyLevelOffset_;
		public int enemiesNum_;
		public int[][] enemy_;
		public int enemyLeader_;

		public int item_;
		public int itemNum_;

		public int[][] execsScript_;
		public int[][] achieveTermScript_;
		public int[][] successScript_;
		public int[][] failureScript_;

		//バトルモードで使う
		public int[][] battleScript_;
		public int[][] winScript_;
		public int[][] loseScript_;

		public const int FLAG_FORCE_FIND = 0x1;
		public const int FLAG_FORCE_SUCCESS = 0x2;
		public const int FLAG_LUXURIOUS = 0x4;
		public const int FLAG_FORCE_STOP = 0x8;
		public const int FLAG_CHALLENGE = 0x10;

		public const int STATE_UNFOUND = 0;
		public const int STATE_FOUND = 1;
		public const int STATE_FINISH = 2;
		public const int STATE_INIT = STATE_UNFOUND;

		public int state_;

		public bool new_;
		public bool chalEmpty_;


		public MapEventData() {
			type_ = -1;
			bell_ = 0;
			chara_ = -1;
			dice_ = -1;
			caption_ = null;

			bossLevelOffset_ = -1;
			enemyLevelOffset_ = -1;
			enemiesNum_ = -1;
			enemyLeader_ = -1;
			enemy_ = new int[0][];

			item_ = -1;
			itemNum_ = -1;
			chalEmpty_ = false;
		}

		public MapEventData(string src) {
			if (apdat_ == null)
				apdat_ = AppData.GetInstance();

			Load(src);
		}



		public void Load(string src) {
			int i = 0;
			string[] csv = StringUtil.Split(src, "\t");

			id_ = JInteger.ParseInt(csv[i++]);
			type_ = JInteger.ParseInt(csv[i++]);

			bell_ = JInteger.ParseInt(csv[i++]);
			chara_ = JInteger.ParseInt(csv[i++]);
			dice_ = JInteger.ParseInt(csv[i++]);
			caption_ = csv[i++];

			bossLevelOffset_ = JInteger.ParseInt(csv[i++]);
			enemyLevelOffset_ = JInteger.ParseInt(csv[i++]);
			enemiesNum_ = JInteger.ParseInt(csv[i++]);
			enemy_ = Util.GetInt2Array(csv[i++]);
			enemyLeader_ = JInteger.ParseInt(csv[i++]);

			item_ = JInteger.ParseInt(csv[i++]);
			itemNum_ = JInteger.ParseInt(csv[i++]);

			execsScript_ = EventData.ReadScript(csv[i++]);
			achieveTermScript_ = EventData.ReadScript(csv[i++]);
			successScript_ = EventData.ReadScript(csv[i++]);
			failureScript_ = EventData.ReadScript(csv[i++]);

			battleScript_ = EventData.ReadScript(csv[i++]);
			winScript_ = EventData.ReadScript(csv[i++]);
			loseScript_ = EventData.ReadScript(csv[i++]);

			flag_ = JInteger.ParseInt(csv[i++]);
		}

		#region  挑戦数制限（オリジナル機能）

		public void LoadChallenge(java.io.InputStream stream) {
			id_ = StreamUtil.ReadInt(stream);
			flag_ = StreamUtil.ReadInt(stream);
			chalEmpty_ = StreamUtil.ReadBoolean(stream);

			if (chalEmpty_) {
				return;
			}

			type_ = StreamUtil.ReadInt(stream);

			bell_ = StreamUtil.ReadInt(stream);
			chara_ = StreamUtil.ReadInt(stream);
			dice_ = StreamUtil.ReadInt(stream);
			caption_ = StreamUtil.ReadString(stream);

			bossLevelOffset_ = StreamUtil.ReadInt(stream);
			enemyLevelOffset_ = StreamUtil.ReadInt(stream);
			enemiesNum_ = StreamUtil.ReadInt(stream);
			enemy_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			enemyLeader_ = StreamUtil.ReadInt(stream);

			item_ = StreamUtil.ReadInt(stream);
			itemNum_ = StreamUtil.ReadInt(stream);

			execsScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			achieveTermScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			successScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			failureScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			battleScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			winScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			loseScript_ = StreamUtil.ReadArray<int[][]>(stream, 4);

			if (type_ == TYPE_CHECKPOINT && item_ != -1) {
				DataPack dp = apdat_.UnpackElements(item_);

				if (dp.type_ == 10 || dp.type_ == 1) {
					ItemData itemdata = dp.GetItemData(true);

					if (itemdata.id_ == 20) {
						item_ = apdat_.PackElements(new DataPack(apdat_.GetItem(69, 0)));
						itemNum_ = 1;
					}
				}
			}
		}

		public void SaveChallenge(java.io.OutputStream stream) {
			StreamUtil.WriteInt(stream, id_);
			StreamUtil.WriteInt(stream, flag_);
			StreamUtil.WriteBoolean(stream, chalEmpty_);

			if (chalEmpty_) {
				return;
			}

			StreamUtil.WriteInt(stream, type_);

			StreamUtil.WriteInt(stream, bell_);
			StreamUtil.WriteInt(stream, chara_);
			StreamUtil.WriteInt(stream, dice_);
			StreamUtil.WriteString(stream, caption_);

			StreamUtil.WriteInt(stream, bossLevelOffset_);
			StreamUtil.WriteInt(stream, enemyLevelOffset_);
			StreamUtil.WriteInt(stream, enemiesNum_);
			StreamUtil.WriteArray(stream, enemy_, 4);
			StreamUtil.WriteInt(stream, enemyLeader_);

			StreamUtil.WriteInt(stream, item_);
			StreamUtil.WriteInt(stream, itemNum_);

			StreamUtil.WriteArray(stream, execsScript_, 4);
			StreamUtil.WriteArray(stream, achieveTermScript_, 4);
			StreamUtil.WriteArray(stream, successScript_, 4);
			StreamUtil.WriteArray(stream, failureScript_, 4);
			StreamUtil.WriteArray(stream, battleScript_, 4);
			StreamUtil.WriteArray(stream, winScript_, 4);
			StreamUtil.WriteArray(stream, loseScript_, 4);
		}

		#endregion


		public void ChangeState(int state) {
			// 配列を更新
			if (state_ == STATE_UNFOUND && state == STATE_FOUND)
				this.new_ = true;
			
			// 変更
			this.state_ = state;
		}



		public override void NewGame() {
			state_ = STATE_UNFOUND;
			new_ = false;
		}

		public override void Deserialize(java.io.InputStream stream) {
			if (chalEmpty_) {
				return;
			}

			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
		}

		public override void Serialize(java.io.OutputStream os) {
			if (chalEmpty_) {
				return;
			}

			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
		}

            /// <summary>
            /// 事件头
            /// </summary>
            /// <returns></returns>
		public string GetCaption() {
			string characterName = string.Empty;

			if (type_ == 0) {
				characterName = apdat_.characters_[chara_].name_;
			}

			return StringUtil.Replace(GetCaption(type_), characterName);
		}

		public static string GetCaption(int type) {
			string caption = "<0>からの挑戦";

			if (type == TYPE_CASKET) {
				caption = "宝箱のロック解除に挑戦";
			}

			return Language.LT(caption,string.Empty);
		}

		public bool IsBattle() {
			if (type_ == TYPE_BATTLE) {
				return true;
			}

			if (type_ == TYPE_CHECKPOINT && enemy_.Length > 0) {
				return true;
			}

			return false;
		}





	}
	#endif
}
