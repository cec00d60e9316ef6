using System;

using bririlin.unity.util;

using main;

namespace data{
	#if CHK_01
	public class LotData : BaseData
	{
		public static AppData apdat_;

		public string   name_;			///<名前
		public int      type_;			///<景品
		public int      rare_;			///<レア度
		private int      medal_;		///<必要トークン	
		public string[] explain_;		///<説明	
		public int      totalCount_;	///<トータル回数
		public int      pointCount_;	///<ポイント回数
        public bool free_;			///<交換済み>

		///景品
		public const int TYPE_ITEM		= 0;
		public const int TYPE_AIRPLANE  = 1;

		///景品
		public const int ID_ITEM		= 0;
		public const int ID_PLANE		= 1;
		public const int ID_PARTS		= 2;
		public const int ID_PLANE_DX	= 3;

		public const int FLAG_ONE_FREE = 0x0001;

		//--- コンストラクタ --------------------------------------------------------------------------------------

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LotData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name='src'>ソース</param>
		public LotData(string src)
		{
			// システム
			if (apdat_ == null)
				apdat_ = AppData.GetInstance ();

			Load( src );
		}

		/// <summary>
		/// ロード
		/// </summary>
		/// <param name='src'>ソース</param>
		public void Load(string src)
		{
			int i=0;
			string[] csv = StringUtil.Split (src, "\t");
			id_             = java.lang.JInteger.ParseInt( csv[i++] );
			name_			= csv [i++];
			type_			= java.lang.JInteger.ParseInt( csv [i++] );
			rare_			= java.lang.JInteger.ParseInt( csv [i++] );
			medal_			= java.lang.JInteger.ParseInt( csv [i++] );
			explain_		= csv [i++].Split( new string[]{"<br>"}, StringSplitOptions.RemoveEmptyEntries  );
			flag_			= java.lang.JInteger.ParseInt( csv[i++] );
			for(int j=0; j<explain_.Length; j++)
				explain_[j] = explain_[j].Trim();
		}

		/// <summary>
		/// 必要なトークンを取得
		/// </summary>
		/// <returns>The medal cost.</returns>
		public int GetMedalCost()
		{
			return medal_;
		}

		/// <summary>
		/// 必要quaを取得する
		/// </summary>
		/// <returns>The point cost.</returns>
		public int GetPointCost()
		{
			// アイテム
			if (id_ == ID_ITEM)
			{
				return 4 + pointCount_ / 3;
			}

			// 飛行機
			if (id_ == ID_PLANE)
			{
				return 8 + pointCount_ * 3;
			}

			return -1;
		}

		/// <summary>
		/// MAX何度交換できるか
		/// </summary>
		/// <returns>The max count.</returns>
		public int GetMaxCount()
		{
			if (type_==TYPE_AIRPLANE)
				return 3;
			else
				return 5;
        }



		public override void NewGame ()
		{
			totalCount_ = 0;
			pointCount_ = 0;
			free_ = Check( FLAG_ONE_FREE );
		}

		public override void Deserialize (java.io.InputStream stream)
		{
			totalCount_ = StreamUtil.ReadInt(stream);
			pointCount_ = StreamUtil.ReadInt(stream);
			if( apdat_.save_.ints[ 12 ] >= 3 ){
    			free_ = StreamUtil.ReadBoolean( stream );
			}
		}

		public override void Serialize (java.io.OutputStream os)
		{
			
			StreamUtil.WriteInt    ( os, totalCount_ );
			StreamUtil.WriteInt    ( os, pointCount_ );
			StreamUtil.WriteBoolean( os, free_ );
		}
		/// <summary>
		/// チケットアイテムを取得。
		/// </summary>
		/// <returns>The ticket.</returns>
		public ItemData GetTicket()
		{
			if ( id_ == ID_PARTS ) return apdat_.itemData_[ 130 ];
			if ( id_ == ID_PLANE_DX ) return apdat_.itemData_[ 131 ];
			return null;
		}
	}
	#endif
}
