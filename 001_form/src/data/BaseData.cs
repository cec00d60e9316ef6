namespace data
{
	using java.io;

	/// <summary>
	/// 基礎データ
	/// </summary>
	public class BaseData
	{
		/// <summary>
		/// ID
		/// </summary>
		public int	id_;

		/// <summary>
		/// 各種設定
		/// </summary>
		public int	flag_;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BaseData()
		{
		}

		/// <summary>
		/// 指定bitを持っているか
		/// </summary>
		/// <param name="bit">bitフラグ</param>
		/// <returns>bitを持っていればtrue</returns>
		public bool Check( int bit )
		{
			// This is true if any of the given bits is set, so a mask of several flags tests for
			// any one of them, not all of them.
			return ( flag_ & bit ) != 0;
		}


		/// <summary>
		/// イベントタイミングの取得
		/// </summary>
		/// <returns>イベントタイミング</returns>
		public virtual int	GetTiming()
		{
			// Default timing for data that has no events; AreaData overrides it.
			return 0;
		}


		/// <summary>
		/// 出現条件チェック
		/// </summary>
		/// <returns>出現条件</returns>
		public virtual bool	CheckTerm()
		{
			return false;
		}

		/// <summary>
		/// 当データが未発見か
		/// </summary>
		/// <returns>未発見の場合にはtrue</returns>
		public virtual bool CheckNotFind()
		{
			return false;
		}

		/// <summary>
		/// ゲーム初期化
		/// </summary>
		public virtual void	NewGame()
		{
		}

		/// <summary>
		/// セーブデータの読み込み
		/// </summary>
		/// <param name="stream">入力ストリーム</param>
		public virtual void	Deserialize( InputStream stream )
		{
		}

		/// <summary>
		/// セーブデータの書き出し
		/// </summary>
		/// <param name="os">書き出しストリーム</param>
		public virtual void	Serialize( OutputStream os )
		{
		}
	} // END OF CLASS
} // END OF NAMESPACE
