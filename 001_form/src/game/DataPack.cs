/*
 * Wraps one game object of several kinds, such as parts, items, planes, characters, definition
 * records, an integer or a hangar floor, together with an int type code that says how to cast it,
 * plus optional int and long arrays. Serialize writes the type byte, the two option arrays and
 * then either a reference or a full instance. A reference is a table index, an id or a location
 * inside a plane. Deserialize reads that back. Full instances are rebuilt at once, while
 * references are queued in the static dataPackList_. The caller must run BeginDeserialize, then
 * the Deserialize calls, then EndDeserialize, which resolves each queued reference against
 * AppData. DelayEvent writes and reads a pending event script with the same stream helpers.
 */
using kairo ;
using bririlin.unity.util;
using java.lang;
using java.io;
using java.util;
using main;
using data;
using game;
using game.room;
using system.billing.ui;

namespace game {

	// 通信でやり取りする式。アイテムや機体、データなどの通信を行いやすいがごとくオブジェクトにまとめ、さらに通信フォーマットに適した型に変換をかける役目も持ち合わせる。
	public class DataPack  {

		// TYPE タイプ
		public const int TYPE_NONE = -1; // なし
		public const int TYPE_PARTS = 0; // パーツ
		public const int TYPE_ITEM_DATA = 1;   // アイテムデータ
		public const int TYPE_PLANE = 2; // 機体
		public const int TYPE_CHARA = 3; // キャラクター
		public const int TYPE_PARTS_DATA = 4; // パーツデータ
		public const int TYPE_PLANE_DATA = 5; // 機体データ
		public const int TYPE_SKILL_DATA = 6; //　スキルデータ
		public const int TYPE_INTEGER = 7; // Java整数型 ─ JInteger
		public const int TYPE_FLOOR = 8; // 格納庫の配置情報
		public const int TYPE_TECHNOLOGY = 9; // テクノロジーデータ
		public const int TYPE_ITEM = 10;   // 通信で持っていくアイテム
		public const int TYPE_FLOOR_DATA = 11; // 配置できる部品のデータ
		public const int TYPE_BILLING_ITEM = 12; // ビリング系アイテム
		/// <summary>
		/// Shares the value 7 with TYPE_INTEGER, so an amount of money is stored, sent and read
		/// back as a plain JInteger, and no type test can tell the two apart.
		/// </summary>
		public const int TYPE_GET_MONEY = TYPE_INTEGER; // 戦闘で得たお金
		/// <summary>
		/// Kinds of shop goods.
		/// </summary>
		public static class TYPE {
			/// <summary>
			/// ITEM reuses TYPE_ITEM (10), while EGG takes 13, which follows the last TYPE_
			/// constant (12); no method shown here sets or tests EGG.
			/// </summary>
			public const int ITEM = TYPE_ITEM;
			public const int EGG = 13;	// 卵
		}

		/// <summary>
		/// Serialize never writes this tag, so it is lost when a pack is sent.
		/// </summary>
		public string tag_;     // タグ名。ただのメタ情報。

		// data_には以下の型が入る
		public int type_; 	  // タイプ。 TYPE_ 定数郡
		/// <summary>
		/// Every getter casts this according to type_, so the two must always be set together; the
		/// Init overloads do that in a single step.
		/// </summary>
		public object data_; 	  // 上記オブジェクト参照。

		//オプション integer配列
		public int[] opt_ ;

		//オプションLong
		public long[] optL_;

		// デシリアライズ用一時変数。Deserializeで使用。
		public int deserialize_;
		/// <summary>
		/// Used only for the -10 "inside a plane" reference, in the order list selector (0
		/// airplanes_, 1 salvageAirplanes_, 2 trunkAirplanes_), plane index, parts row, parts
		/// column.
		/// </summary>
		private int[] deserializeParam_;

		// コンストラクタ
		public DataPack ()  {
			// Starts empty with TYPE_NONE; the option arrays stay null until SetOption or
			// SetOptionLong is called.
			Init();
		}

		// コンストラクタ。オブジェクトの複製
		// @param data	複製元
		public DataPack ( DataPack data ) {
			Init( data );
		}

		// コンストラクタ
		// @param parts	パーツ
		public DataPack ( Parts parts ) {
			Init( parts );
		}

		// コンストラクタ
		// @param item	アイテムデータ
		public DataPack ( ItemData item ) {
			Init( item );
		}
		// コンストラクタ
		// @param item	アイテム
		public DataPack ( Item item ) {
			Init( item );
		}

		// コンストラクタ
		// @param plane	機体
		public DataPack ( Airplane plane ) {
			Init( plane );
		}

		// コンストラクタ
		// @param chara	キャラクター
		public DataPack ( Character chara ) {
			Init( chara );
		}

		// コンストラクタ
		// @param parts	パーツデータ
		public DataPack ( PartsData parts ) {
			Init( parts );
		}

		// コンストラクタ
		// @param plane	機体データ
		public DataPack ( AirplaneData plane )  {
			Init( plane );
		}

		// コンストラクタ
		// @param skill	スキルデータ
		public DataPack ( SkillData skill )  {
			Init( skill );
		}

		// コンストラクタ
		// @param value	整数値
		public DataPack ( int value ) {
			Init( value );
		}

		// コンストラクタ
		// @param floor	格納庫の配置情報
		public DataPack ( game.room.HangarFloor floor ) {
			Init( floor );
		}

		// コンストラクター
		// @param tech	テクノロジーデータ
		public DataPack ( TechnologyData tech ) {
			Init( tech );
		}

		// コンストラクタ
		// @param floor 配置できる部品のデータ
		public DataPack ( FloorData floor ) {
			Init( floor );
		}

		// コンストラクタ
		// @param item	ビリング系アイテム
		public DataPack ( BillingItem item ) {
			Init( item );
		}

		//初期化
		public void Init () {
			type_ = TYPE_NONE;	// タイプ
			data_ = null;	// データ
		}

		//初期化
		// @param data	初期化に使う値
		public void Init ( DataPack data ) {
			// data_ is assigned, not rebuilt, so both packs refer to the same object, and Equals
			// will report them equal.
			type_ = data.type_;	// タイプ
			data_ = data.data_;	// データ
			// If the source has no options, this pack keeps whatever opt_ and optL_ it already
			// had, which matters when Init(DataPack) is called on a pack that is being reused.
			if ( data.opt_ != null ) {
				opt_ = Util.ArrayCopy(data.opt_);
			}
			if ( data.optL_ != null ) {
				optL_ = Util.ArrayCopy(data.optL_);
			}
		}

		//初期化
		// @param parts	初期化に使うパーツ
		public void Init ( Parts parts ) {
			// Like every typed Init, this sets only type_ and data_, so options set earlier on a
			// reused pack stay attached.
			type_ = TYPE_PARTS;
			data_ = parts;
		}

		//　パーツの取得
		//現在保持しているデータをパーツにキャストして返す。
		//　パーツでない場合はnullを返す。
		//
		//返却値
		//	パーツ	パーツ。パーツでない場合はnull
		public Parts GetParts () {
			// Returns null on a type mismatch instead of throwing, so callers must check for null.
			return type_ == TYPE_PARTS? (Parts)data_ : null;
		}

		//初期化
		// @param item	アイテム
		public void Init ( ItemData item ) {
			type_ = TYPE_ITEM_DATA;
			data_ = item;
		}

		//アイテムデータの取得
		//現在保持しているデータをアイテムデータにキャストして返す。
		//　アイテムデータでない場合はnullを返す。
		//
		//返却値
		//	アイテムデータ	アイテムデータ。アイテムデータでない場合はnull
		//
		public ItemData GetItemData () {
			return GetItemData(false);
		}

		//アイテムデータの取得
		//現在保持しているデータをアイテムデータにキャストして返す。
		//　アイテムデータでない場合はnullを返す。
		//
		//引数
		//	flex	trueならアイテムからもアイテムデータを取得する
		//
		//返却値
		//	アイテムデータ	アイテムデータ。アイテムデータでない場合はnull
		//
		public ItemData GetItemData ( bool flex ) {
			if ( type_ == TYPE_ITEM_DATA ) {
				return (ItemData)data_;
			}
			// With flex, a pack holding an Item also answers with that item's definition through
			// Item.GetData; a null Item gives null rather than throwing.
			if ( type_ == TYPE_ITEM && flex && data_ != null ) {
				return ( (Item)data_).GetData();
			}
			return null;
		}


		//通信用初期化
		// @param item	アイテム
		public void Init ( Item item ) {
			type_ = TYPE_ITEM;
			data_ = item;
		}

		//アイテムの取得
		//現在保持しているデータをアイテムにキャストして返す。
		//　アイテムでない場合はnullを返す。
		//
		//返却値	アイテム
		//	
		public Item GetItem () {
			return type_ == TYPE_ITEM ? (Item)data_ : null;
		}

		//初期化
		// @param plane	機体
		public void Init ( Airplane plane ) {
			type_ = TYPE_PLANE;
			data_ = plane;
		}

		//機体の取得
		//現在保持しているデータを機体にキャストして返す。
		//　機体でない場合はnullを返す。
		//返却値	
		//	機体	機体。機体でない場合はnull
		//
		public Airplane GetPlane () {
			return type_ == TYPE_PLANE? (Airplane)data_ : null;
		}

		//初期化
		// @param chara	キャラクター
		public void Init ( Character chara ) {
			type_ = TYPE_CHARA;
			data_ = chara;
		}

		//キャラクターの取得
		//現在保持しているデータをキャラクターにキャストして返す。
		//　キャラクターでない場合はnullを返す。
		//
		//返却値
		//	キャラクター	キャラクター。キャラクターでない場合はnull
		//
		public Character GetChara () {
			return type_ == TYPE_CHARA ? (Character)data_ : null;
		}

		//初期化
		// @param parts	パーツ
		public void Init ( PartsData parts ) {
			type_ = TYPE_PARTS_DATA;
			data_ = parts;
		}

		//パーツデータの取得
		//現在保持しているデータをパーツデータにキャストして返す。
		//　パーツデータでない場合はnullを返す。
		//
		//返却値
		//	パーツデータ	パーツデータ。パーツデータでない場合はnull
		//
		public PartsData GetPartsData () {
			return GetPartsData(false);
		}

		//パーツデータの取得
		//現在保持しているデータをパーツデータにキャストして返す。
		//　パーツデータでない場合はnullを返す。
		//引数
		//	flex	trueならパーツからもパーツデータを取得する
		//
		//返却値
		//	パーツデータ	パーツデータ。パーツデータでない場合はnull
		//
		public PartsData GetPartsData ( bool flex ) {
			if ( type_ == TYPE_PARTS_DATA ) {
				return (PartsData)data_;
			}
			if ( type_ == TYPE_PARTS && flex && data_ != null ) {
				// Same fallback as GetItemData(bool): a pack holding a Parts yields its PartsData
				// only when flex is true.
				return ( (Parts)data_).GetData();
			}
			return null;
		}

		//初期化
		// @param plane	機体
		public void Init ( AirplaneData plane ) {
			type_ = TYPE_PLANE_DATA;
			data_ = plane;
		}

		//機体データの取得
		//現在保持しているデータを機体データにキャストして返す。
		//　機体データでない場合はnullを返す。
		//
		//返却値
		//	機体データ	機体データ。機体データでない場合はnull
		//
		public AirplaneData GetPlaneData () {
			return GetPlaneData(false);
		}

		//機体データの取得

		// @param flex
		//	trueなら機体からも機体データを取得する。
		// @return
		//	機体データ
		public AirplaneData GetPlaneData ( bool flex ) {
			if ( type_ == TYPE_PLANE_DATA ) {
				return (AirplaneData)data_;
			}
			if ( type_ == TYPE_PLANE && flex && data_ != null ) {
				// With flex, a TYPE_PLANE pack yields its AirplaneData through Airplane.GetData.
				return ((Airplane)data_).GetData();
			}
			return null;
		}

		//初期化
		// @param skill	スキルデータ
		public void Init ( SkillData skill ) {
			type_ = TYPE_SKILL_DATA;
			data_ = skill;
		}

		//スキルデータの取得
		//現在保持しているデータをスキルデータにキャストして返す。
		//　スキルデータでない場合はnullを返す。
		//
		//返却値
		//	スキルデータ	スキルデータ。スキルデータでない場合はnull
		//
		public SkillData GetSkillData () {
			return type_ == TYPE_SKILL_DATA ? (SkillData)data_ : null;
		}

		//初期化
		// @param value	整数値
		public void Init ( int value ) {
			type_ = TYPE_INTEGER;
			// The int is boxed into a JInteger, so GetInteger returns a new object and not a
			// shared one.
			data_ = new JInteger(value);
		}

		//整数値オブジェクトの取得
		//現在保持しているデータを整数値オブジェクトにキャストして返す。
		//　整数値オブジェクトでない場合はnullを返す。
		//
		//返却値
		//	Integer	整数値オブジェクト。整数値オブジェクトでない場合はnull
		//
		public JInteger GetInteger () {
			return type_ == TYPE_INTEGER ? (JInteger)data_ : null;
		}

		//初期化
		// @param floor	格納庫の配置情報
		public void Init ( HangarFloor floor ) {
			type_ = TYPE_FLOOR;
			data_ = floor;
		}

		//格納庫の配置情報の取得
		//現在保持しているデータを格納庫の配置情報にキャストして返す。
		//　格納庫の配置情報でない場合はnullを返す。
		//
		//返却値
		//	HangarFloor	格納庫の配置情報。格納庫の配置情報でない場合はnull
		//
		public HangarFloor GetFloor () {
			return type_ == TYPE_FLOOR ? (HangarFloor)data_ : null;
		}

		//初期化
		// @param tech	テクノロジーデータ
		public void Init ( TechnologyData tech ) {
			type_ = TYPE_TECHNOLOGY;
			data_ = tech;
		}

		//テクノロジーデータの取得
		//現在保持しているデータをテクノロジーデータにキャストして返す。
		//　テクノロジーデータでない場合はnullを返す。
		//
		//返却値
		//	TechnologyData	テクノロジーデータ。テクノロジーデータでない場合はnull
		//
		public TechnologyData GetTechnology () {
			return type_ == TYPE_TECHNOLOGY ? (TechnologyData)data_ : null;
		}

		//初期化
		// @param floor	床情報（格納庫に配置できるような施設系の部品情報）
		public void Init ( FloorData floor ) {
			type_ = TYPE_FLOOR_DATA;
			data_ = floor;
		}

		//配置できる部品を取ってくる。
		//現在保持しているデータを、配置できる部品にキャストして返す。
		//配置できる部品でない場合はnullを返す。
		//
		//返却値
		//	FloorData	配置できる部品。配置できる部品でない場合はnull
		// @param flex	この引数をtrueにすると、TYPE_FLOORでもその床のFloorDataを返す。
		public FloorData GetFloorData ( bool flex = false ) {
			if ( type_ == TYPE_FLOOR_DATA ) {
				return (FloorData)data_;
			}
			if ( type_ == TYPE_FLOOR && flex && data_ != null ) {
				// With flex, a placed HangarFloor yields the FloorData it was built from; without
				// flex, a TYPE_FLOOR pack returns null here.
				return ( (game.room.HangarFloor)data_).GetData();
			}
			return null;
		}

		//初期化
		// @param item	ビリング系アイテム
		public void Init ( BillingItem item ) {
			type_ = TYPE_BILLING_ITEM;
			data_ = item;
		}

		//ビリング系アイテム取得
		//現在保持しているデータをビリング系アイテムにキャストして返す。
		//ビリング系アイテムを持っていない場合はnullを返す。
		public BillingItem GetBillingItem () {
			return type_ == TYPE_BILLING_ITEM ? (BillingItem)data_ : null;
		}

		//追加オプションの設置
		//
		//引数
		//	int	追加オプション
		//
		//返却値
		//	DataPack
		public DataPack SetOption ( int v ) {
			// Replaces any earlier options and returns this, so calls chain, for example new
			// DataPack(item).SetOption(3) gives opt_ = {3}.
			opt_ = new int[]{v};
			return this;
		}

		//追加オプションの設置
		//
		//引数
		//	int	追加オプション1
		//	int	追加オプション2
		//
		//返却値
		//	DataPack
		public DataPack SetOption ( int v1, int v2 ) {
			opt_ = new int[]{v1,v2};
			return this;
		}

		//追加オプションの設置
		//
		//引数
		//	int[]	追加オプション
		//
		//返却値
		//	DataPack
		public DataPack SetOption ( int[] opt ) {
			// The caller's array is stored as it is, so changes made to it later show up in this
			// pack and in what Serialize writes.
			opt_ = opt;
			return this;
		}

		//追加Longオプションの設置
		//
		//引数
		//	long	追加オプション
		//
		public DataPack SetOptionLong ( long v ) {
			optL_ = new long[]{v};
			return this;
		}

		//追加Longオプションの設置

		// @param long v1	追加オプション1

		// @param long v2	追加オプション2

		public DataPack SetOptionLong ( long v1, long v2 ) {
			optL_ = new long[]{v1,v2};
			return this;
		}

		//追加Longオプションの設置

		// @param long[] opt	追加オプション

		public DataPack SetOptionLong ( long[] opt ) {
			// Like SetOption(int[]), this keeps the caller's array reference.
			optL_ = opt;
			return this;
		}

		//シリアライズ
		// @param os	出力ストリーム
		// @exception java.io.IOException
		public void  Serialize ( OutputStream os ) {
			// Wire layout: type byte; for an empty pack nothing more; otherwise an option count
			// byte (-1 for null) followed by that many ints, a long count byte (-1 for null)
			// followed by longs, and then an int payload whose meaning depends on type_.
			AppData appData = AppData.GetInstance();

			// タイプ
			StreamUtil.WriteByte(os, (sbyte)type_);
			if ( type_ == -1 ) {//入力なしならreturn
				return;
			}

			// オプション
			if ( opt_ == null ) {
				// The -1 count lets Deserialize tell a null array from an empty one, for which 0
				// is written.
				StreamUtil.WriteByte(os, unchecked((sbyte)-1));
			} else {
				StreamUtil.WriteByte(os, (sbyte)opt_.Length);
				for ( int i = 0; i < opt_.Length; i++ ) {
					StreamUtil.WriteInt(os, opt_[i]);
				}
			}
			// オプションL
			if ( optL_ == null ) {
				StreamUtil.WriteByte(os, unchecked((sbyte)-1));
			} else {
				StreamUtil.WriteByte(os, (sbyte)optL_.Length);
				for ( int i = 0; i < optL_.Length; i++ ) {
					StreamUtil.WriteLong(os, optL_[i]);
				}
			}

			// データ
			if ( data_ == null ) {
				// -99 marks null data; Deserialize stops at this marker for every type except
				// TYPE_INTEGER.
				StreamUtil.WriteInt(os, -99);
				// NULLは処理終了
				return;
			}

			// パーツ
			if ( type_ == TYPE_PARTS ) {
				// Parts still held in AppData's loose parts list are sent only by their index in
				// that list.
				int index = appData.parts_.IndexOf(data_);
				if ( index != -1 ) {// データ存在
					StreamUtil.WriteInt(os, index);
				} else {// データ非存在
					// 検索して該当の場所があれば出力する
					// 機体内部を検索する
					for ( int j = 0; j < 3; j++ ) {
						Vector vec = null;
						if ( j == 0 ) {
							vec =  appData.airplanes_;
						} else if ( j == 1 ) {
							vec =  appData.salvageAirplanes_;
						} else if ( j == 2 ) {
							vec =  appData.trunkAirplanes_;
						}
						for ( int i = 0; i < vec.Size(); i++ ) {
							Airplane plane = (Airplane)vec.ElementAt(i);
							for ( int j1 = 0; j1 < plane.parts_.Length; j1++ ) {
								for ( int k = 0; k < plane.parts_[j1].Length; k++ ) {
									if ( plane.parts_[j1][k] == data_ ) {
										// Writes -10 and then list, plane index, row and column;
										// the goto leaves all four loops at once, so index is no
										// longer -1 below.
										index = -10;
										StreamUtil.WriteInt(os, index);
										StreamUtil.WriteInt(os, j);
										StreamUtil.WriteInt(os, i);
										StreamUtil.WriteInt(os, j1);
										StreamUtil.WriteInt(os, k);
										goto end_searchPlane;
									}
								}
							}
						}
					}
					end_searchPlane:
					// 存在しない場合はインスタンスを送信する
					if ( index == -1 ) {
						StreamUtil.WriteInt(os, index);
						(( Parts ) (data_)).Serialize(os);
					}
				}
			}

			// アイテム
			if ( type_ == TYPE_ITEM ) {
				// Items are always sent as a full instance after a -1 marker, never by index.
				StreamUtil.WriteInt(os, -1);
				(( Item ) (data_)).Serialize(os);
			}

			if ( type_ == TYPE_ITEM_DATA ) {
				// Definition types (item, character, parts, plane, skill, technology, floor data)
				// are sent only by id_, which DeserializeFinal then uses as an index into the
				// matching AppData table.
				StreamUtil.WriteInt(os, ((ItemData)data_).id_);
			}

			// 機体
			if ( type_ == TYPE_PLANE ) {
				// Planes in airplanes_ go by index; any other plane writes -1 and then its full
				// data.
				int index = appData.airplanes_.IndexOf(data_);
				StreamUtil.WriteInt(os, index);
				if ( index == -1 ) { // 存在しない場合はインスタンスを送信する
					( (Airplane)data_ ) .Serialize(os);
				}
			}

			// キャラクターデータ
			if ( type_ == TYPE_CHARA ) {
				StreamUtil.WriteInt(os, ((Character)data_).id_);
			}

			// パーツデータ
			if ( type_ == TYPE_PARTS_DATA ) {
				StreamUtil.WriteInt(os, ((PartsData)data_).id_);
			}

			// 機体データ
			if ( type_ == TYPE_PLANE_DATA ) {
				StreamUtil.WriteInt(os, ((AirplaneData)data_).id_);
			}

			// スキルデータ
			if ( type_ == TYPE_SKILL_DATA ) {
				StreamUtil.WriteInt(os, ((SkillData)data_).id_);
			}

			// 整数値
			if ( type_ == TYPE_INTEGER ) {
				StreamUtil.WriteInt(os, ((JInteger)data_).IntValue());
			}

			// 床データ
			if ( type_ == TYPE_FLOOR ) {
				HangarFloor floor = (HangarFloor)data_;
				// Packs modelId_ and number_ into one int as two shorts, so each must fit in 16
				// bits; DeserializeFinal splits them again with BitUtil.Split.
				StreamUtil.WriteInt(os, BitUtil.Join((short)floor.modelId_, (short)floor.number_ ));
			}

			// テクノロジを送る
			if ( type_ == TYPE_TECHNOLOGY ) {
				StreamUtil.WriteInt(os, ((TechnologyData)data_).id_);
			}
			// 床を送る
			if ( type_ == TYPE_FLOOR_DATA ) {
				StreamUtil.WriteInt(os, ((FloorData)data_).id_);
			}
		}

		//デシリアライズ
		// @param stream	入力ストリーム
		// @exception java.io.IOException
		public void  Deserialize ( InputStream stream ) {
			// 型
			type_ = StreamUtil.ReadByte(stream);
			// Cleared first, so every early return below leaves data_ null until it is rebuilt or
			// resolved.
			data_ = null;
			if ( type_ == -1 ) {
				return;
			}

			// オプション
			int size = StreamUtil.ReadByte(stream);
			if ( size == -1 ) {
				opt_ = null;
			} else {
				opt_ = new int[size];
				for ( int i = 0; i < opt_.Length; i++ ) {
					opt_[i] = StreamUtil.ReadInt(stream);
				}
			}

			// オプションLong
			size = StreamUtil.ReadByte(stream);
			if ( size == -1 ) {
				optL_ = null;
			} else {
				optL_ = new long[size];
				for ( int i = 0; i < optL_.Length; i++ ) {
					optL_[i] = StreamUtil.ReadLong(stream);
				}
			}

			// データ次第で違う処理をする。
			deserialize_ = StreamUtil.ReadInt(stream);
			// Tested before the -99 and -10 markers, so for this type every payload read, whatever
			// its value, becomes the integer itself.
			if ( type_ == TYPE_INTEGER ) {// 整数値は値そのものとして扱う
				data_ = new JInteger(deserialize_);
				return;
			}
			if ( deserialize_ == -99 ) {// 空データはそのまま
				return;
			}

			// A part inside a plane: its four location ints follow, and the pack is queued so that
			// EndDeserialize can look the part up once the whole stream has been read.
			if ( deserialize_ == -10 ) {// 機体内部という特殊データ
				deserializeParam_ = new int[4];
				deserializeParam_[0] = StreamUtil.ReadInt(stream);
				deserializeParam_[1] = StreamUtil.ReadInt(stream);
				deserializeParam_[2] = StreamUtil.ReadInt(stream);
				deserializeParam_[3] = StreamUtil.ReadInt(stream);
				dataPackList_.AddElement( this );
				return;
			}

			// Any other value is an index or an id, and the pack waits in dataPackList_ with data_
			// still null until EndDeserialize runs.
			if ( deserialize_ != -1 ) {//他ゲーム要素情報とチェック
				dataPackList_.AddElement( this );
				return;
			}

			// インスタンスが送られてきたデータをデシリアライズする
			if ( type_ == TYPE_PARTS ) {
				Parts parts = new Parts();
				parts.Deserialize(stream);
				data_ = parts;
			}
			if ( type_ == TYPE_PLANE ) {
				Airplane plane = new Airplane();
				plane.Deserialize(stream);
				data_ = plane;
			}
			if ( type_ == TYPE_ITEM ) {
				Item item = new Item();
				item.Deserialize(stream);
				data_ = item;
			}
		}

		//デシリアライズを取り消す
		//
		public void DeserializeCancel () {
			// Drops a queued pack, for example one that is thrown away before EndDeserialize, so
			// that it is not resolved.
			dataPackList_.Remove(this);
		}

		//デシリアライズFinal
		//通信してきたデータを変換する
		private void  DeserializeFinal () {
			// Runs only for queued packs, so deserialize_ here is an index, an id or -10.
			AppData appData = AppData.GetInstance();
			if ( type_ == TYPE_PARTS ) {
				if ( deserialize_ == -10 ) {// 機体内部から特定
					Vector vec = null;
					// Selector values match the j loop in Serialize; a part located at {2, 0, 1,
					// 3} resolves to trunkAirplanes_[0].parts_[1][3].
					if ( deserializeParam_[0] == 0 ) {
						vec = appData.airplanes_;
					} else if ( deserializeParam_[0] == 1 ) {
						vec = appData.salvageAirplanes_;
					} else if ( deserializeParam_[0] == 2 ) {
						vec = appData.trunkAirplanes_;
					}
					Airplane plane = (Airplane)vec.ElementAt(deserializeParam_[1]);
					data_ = plane.parts_[deserializeParam_[2]][deserializeParam_[3]];
				} else {
					// Assumes the list on this side is ordered the same way as on the sender's
					// side, since the index is used without any check.
					data_ = appData.parts_.ElementAt(deserialize_);
				}
			}
			if ( type_ == TYPE_ITEM ) {
				data_ = appData.items_[deserialize_];
			}
			if ( type_ == TYPE_ITEM_DATA ) {
				data_ = appData.itemData_[deserialize_];
			}
			if ( type_ == TYPE_PLANE ) {
				data_ = appData.airplanes_.ElementAt(deserialize_);
			}
			if ( type_ == TYPE_CHARA ) {
				data_ = appData.characters_[deserialize_];
			}
			if ( type_ == TYPE_PARTS_DATA ) {
				data_ = appData.partsData_[deserialize_];
			}
			if ( type_ == TYPE_PLANE_DATA ) {
				data_ = appData.airplaneData_[deserialize_];
			}
			if ( type_ == TYPE_SKILL_DATA ) {
				data_ = appData.skillData_[deserialize_];
			}
			if ( type_ == TYPE_INTEGER ) {
				data_ = new JInteger(deserialize_);
			}
			if ( type_ == TYPE_FLOOR ) {
				// Reverses the Join in Serialize, then finds the placed floor by model id and
				// number through hangar_.SearchFloor.
				short[] parms = BitUtil.Split(deserialize_);
				data_ = appData.hangar_.SearchFloor((int)parms[0], (int)parms[1]);
			}
			if ( type_ == TYPE_TECHNOLOGY ) {
				data_ = appData.technologyData_[deserialize_];
			}
			if ( type_ == TYPE_FLOOR_DATA ) {
				data_ = appData.floorData_[deserialize_];
			}
			// Resets the temporaries so that a second resolution does not reuse an old location.
			deserialize_ = -1;
			deserializeParam_ = null;
		}

		//デシリアライズ開始
		public static void BeginDeserialize () {
			// Clears leftovers from an earlier read that never reached EndDeserialize, so they are
			// not resolved along with the new stream.
			dataPackList_.RemoveAllElements();
		}
		//デシリアライズ終了
		//通信してきたデータを変換
		public static void EndDeserialize () {
			// Resolves the packs in the order they were read, then clears the list so the same
			// packs are never resolved twice.
			for ( int i = 0; i < dataPackList_.Size(); i++ ) {
				DataPack dataPack = (DataPack)dataPackList_.ElementAt(i);
				dataPack.DeserializeFinal();
			}
			dataPackList_.RemoveAllElements();
		}

		//名前の取得
		public string GetName () {
			// Returns "" for TYPE_NONE, TYPE_BILLING_ITEM and any unknown type; the typed branches
			// assume data_ is not null.
			if ( type_ == TYPE_PARTS ) {
				return this.GetParts().GetName();
			}
			if ( type_ == TYPE_ITEM ) {
				return GetItem().GetName();
			}
			if ( type_ == TYPE_ITEM_DATA ) {
				return GetItemData().name_;
			}
			if ( type_ == TYPE_PLANE ) {
				return GetPlane().GetName();
			}
			if ( type_ == TYPE_CHARA ) {
				return GetChara().name_;
			}
			if ( type_ == TYPE_PARTS_DATA ) {
				return GetPartsData().name_;
			}
			if ( type_ == TYPE_PLANE_DATA )  {
				return GetPlaneData().GetName();
			}
			if ( type_ == TYPE_SKILL_DATA ) {
				return GetSkillData().name_;
			}
			if ( type_ == TYPE_INTEGER ) {
				// Integers are shown as their decimal text, for example 250 becomes "250".
				return JString.ValueOf(GetInteger().IntValue());
			}
			if ( type_ == TYPE_FLOOR ) {
				return GetFloor().GetName();
			}
			if ( type_ == TYPE_FLOOR_DATA ) {
				return GetFloorData().name_;
			}
			if ( type_ == TYPE_TECHNOLOGY ) {
				return GetTechnology().name_;
			}
			return "";
		}

		// 等しいか
		//
		// @param data1
		// data1
		// @param data2
		// data2
		//
		// @return
		// bool
		//
		public static bool Equals ( DataPack data1, DataPack data2 ) {
			// Equal when both are the same pack or wrap the same data_ reference; type_ and the
			// options are not compared, so packs with options {1} and {2} around one Parts count
			// as equal.
			if ( data1 == data2 ) {
				return true;
			}
			if ( data1 == null || data2 == null ) {
				return false;
			}
			if ( data1.data_ == data2.data_ ) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Shared by all packs and all threads, so only one deserialization pass may run at a time.
		/// </summary>
		internal static Vector dataPackList_ = new Vector();
	}

	/// <summary>
	/// Holds an event script to run later, with its position, wait time, hour, character and
	/// arguments. A registered script travels by delay id, and an unregistered one is written out
	/// in full.
	/// </summary>
	public class DelayEvent {
		//遅延実行するイベントスクリプト

		public int delayId_;

		public int line_;

		public int wait_;

		public int hour_;

		public int chara_;

		public int[][] script_;

		public string args_;

		public int[] argi_;

		public DelayEvent () {
			// argi_ is left null here, while the other constructor copies the given array.
			delayId_ = -1;
			script_ = null;
			line_ = 0;
			wait_ = 0;
			hour_ = -1;
			chara_ = -1;
			args_ = "";
		}

		public DelayEvent ( int[][] script, int line, int wait, int hour, int chara, string args, int[] argi ) {
			AppData appData = AppData.GetInstance();
			// GetDelayId is assumed to give -1 when the script has no id; only then does Serialize
			// write the script rows themselves.
			delayId_ = appData.GetDelayId(script);
			script_ = script;
			line_ = line;
			wait_ = wait;
			hour_ = hour;
			chara_ = chara;
			args_ = args;
			argi_ = null;
			// Copies the arguments, so later changes to the caller's array do not reach this
			// event.
			if ( argi != null ) {
				argi_ = new int[argi.Length];
				JSystem.Arraycopy(argi, 0, argi_, 0, argi_.Length);
			}
		}

		public void Serialize ( OutputStream os ) {
			StreamUtil.WriteInt(os, delayId_);
			StreamUtil.WriteInt(os, line_);
			StreamUtil.WriteInt(os, wait_);
			StreamUtil.WriteInt(os, hour_);
			StreamUtil.WriteInt(os, chara_);
			// A null args_ is written as "", so it reads back as an empty string and not as null.
			StreamUtil.WriteString(os, args_ == null ? "" : args_);
			if ( argi_ == null ) {
				// A null argi_ is written as count 0, so after Deserialize it becomes an empty
				// array and not null.
				StreamUtil.WriteInt(os, 0);
			} else {
				StreamUtil.WriteInt(os, argi_.Length);
				for ( int i = 0; i < argi_.Length; i++ ) {
					StreamUtil.WriteInt(os, argi_[i]);
				}
			}
			// Only unregistered scripts are inlined, with the row count and each row length
			// written as single bytes, followed by the ints of each row.
			if ( delayId_ == -1 ) {
				if ( script_ == null ) {
					StreamUtil.WriteByte(os, 0);
				} else {
					StreamUtil.WriteByte(os, (sbyte)script_.Length);
					for ( int i = 0; i < script_.Length; i++ ) {
						StreamUtil.WriteByte(os, (sbyte)script_[i].Length);
						for ( int j = 0; j < script_[i].Length; j++ ) {
							StreamUtil.WriteInt(os, script_[i][j]);
						}
					}
				}
			}
		}

		public void Deserialize ( InputStream stream ) {
			delayId_ = StreamUtil.ReadInt(stream);
			line_ = StreamUtil.ReadInt(stream);
			wait_ = StreamUtil.ReadInt(stream);
			hour_ = StreamUtil.ReadInt(stream);
			chara_ = StreamUtil.ReadInt(stream);
			args_ = StreamUtil.ReadString(stream);
			int argiCount = StreamUtil.ReadInt(stream);
			System.Collections.Generic.List<int> argi = new System.Collections.Generic.List<int>();
			for ( int i = 0; i < argiCount; i++ ) {
				argi.Add(StreamUtil.ReadInt(stream));
			}
			argi_ = argi.ToArray();
			// Mirrors Serialize: the inline script is present only when the id read is -1.
			if ( delayId_ == -1 ) {
				int size = StreamUtil.ReadByte(stream);
				script_ = new int[size][];
				for ( int i = 0; i < script_.Length; i++ ) {
					size = StreamUtil.ReadByte(stream);
					script_[i] = new int[size];
					for ( int j = 0; j < script_[i].Length; j++ ) {
						script_[i][j] = StreamUtil.ReadInt(stream);
					}
				}
			}
			AppData appData = AppData.GetInstance();
			// A registered script is fetched from AppData by its id, so both sides need the same
			// set of delay scripts.
			if ( delayId_ != -1 ) {
				script_ = appData.GetDelayScript(delayId_);
			}
		}
	}
}
