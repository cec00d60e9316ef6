/*
 * Picks random rewards and a rotating free helper from the loaded item, part, airplane and
 * character tables and the saved int and long slots. The GetHighValue methods find the top value
 * among obtainable entries, and each RandomChoice method uses that top value to split candidates
 * into an in-range main list and a lower sub list. The private RandomChoiceData sorts both lists,
 * pulls sub-list levels into the main list until it has enough candidates, and draws one by
 * weight. GetRandomItem maps a negative random id to one of these pickers, and MakeRandomItem
 * wraps it with up to ten retries, item or part instances and a quantity.
 */
using data;
using java.util;
using DataPack = game.DataPack;
using SecureInt = bririlin.unity.util.SecureInt;
using SecureLong = bririlin.unity.util.SecureLong;

namespace main
{
	public partial class AppData : bririlin.unity.ui.SaveRecorder
	{
		/// <summary>
		/// Keeps one helper id in save_.ints[91] together with its start time in save_.lngs[9].
		/// Once 1,800,000 GetTimeMillis units have passed, it draws a new helper from the
		/// lowest-level eligible characters, and the helper that just expired can't be drawn again
		/// straight away.
		/// </summary>
		public void UpdateFreeMercenary()
		{
			// With the flag off, the slots are left alone, so an expired helper stays stored until
			// the flag is set again.
			if ( !Check( FLAG_FREE_MERCENARY ) ) return;

			// Read before the expiry reset below so that the outgoing helper can still be excluded
			// from the new draw.
			int mercenaryId = (int)save_.ints[ 91 ];
			long mercenaryStartTime = GetTimeMillis() - (long)save_.lngs[ 9 ];

			if ( mercenaryStartTime >= 1800000 )
			{
				// -1 marks the slot as empty; the check below only goes on to a new draw when the
				// slot holds -1.
				save_.ints[ 91 ] = (SecureInt)( -1 );
			}

			if ( (int)save_.ints[ 91 ] != -1 ) return;


			Vector list = new Vector();

			// フリー助っ人候補リスト
			for ( int i = 0 ; i < characters_.Length ; i++ )
			{
				Character chara = characters_[ i ];
				if ( chara == null ) continue;
				// A candidate must have type_ 1, a state_ other than 2, no mercenaryLock_, a
				// different id from the previous helper, and must pass Check(16).
				if ( chara.type_ != 1 ) continue;
				if ( chara.state_ == 2 ) continue;
				if ( chara.mercenaryLock_ ) continue;
				if ( chara.id_ == mercenaryId ) continue;

				if ( chara.Check( 16 ) )
				{
					list.AddElement( chara );
				}

			}

			// レベル順に並べ変え
			for ( int i = 0 ; i < list.Size() - 1 ; i++ )
			{
				for ( int j = list.Size() - 1 ; j > i ; j-- )
				{
					Character chara1 = (Character)list.ElementAt( j - 1 );
					Character chara2 = (Character)list.ElementAt( j );

					if ( chara1.level_ > chara2.level_ )
					{
						Util.ArrayChange( list, j - 1, j );
					}
				}
			}


			// Counts the leading candidates whose level is not above the leader's level; the loop
			// can stop at the first higher one because the list is sorted.
			int leaderLevel = GetLeader().level_;
			int candidateNum = 0;
			for ( int i = 0 ; i < list.Size() ; i++ )
			{
				Character chara = (Character)list.ElementAt( i );
				if ( chara.level_ > leaderLevel ) break;

				candidateNum++;
			}

			// The count is raised to at least 3 and then capped at the list size. For example,
			// levels 5, 8, 12 and 20 with a leader at 10 give a count of 2, which becomes 3, so
			// the draw is among levels 5, 8 and 12.
			candidateNum = ClampMin( candidateNum, 3 );
			candidateNum = ClampMax( candidateNum, list.Size() );

			// This is reached only when the candidate list is empty; the slot then keeps -1 and
			// the next call tries again.
			if ( candidateNum <= 0 )
			{
				return;
			}

			Character mercenary = (Character)list.ElementAt( Util.Random( candidateNum ) );

			// The start time is written together with the id, and the expiry check above measures
			// time from it.
			save_.ints[ 91 ] = (SecureInt)mercenary.id_;
			save_.lngs[ 9 ] = (SecureLong)GetTimeMillis();

		}


		/******************************************************************************
		 *	助手取得関連
		 *****************************************************************************/

		public Character GetPupil( int number )
		{
			// Linear scan that returns the first pupil with a matching pupilNumber_, or null when
			// none matches.
			for ( int i = 0 ; i < pupilList_.Size() ; i++ )
			{
				Character pupil = (Character)pupilList_.ElementAt( i );
				if ( pupil.pupilNumber_ == number ) return pupil;
			}

			return null;
		}


		/******************************************************************************
		 *	レベル関連
		 *****************************************************************************/

		public int GetHighValueFromMaterial()
		{
			int highValue = 1;

			for ( int i = 0 ; i < itemDataTable_[ 2 ].Length ; i++ )
			{
				ItemData data = itemDataTable_[ 2 ][ i ];
				if ( data == null ) continue;
				if ( data.state_ == 0 ) continue;

				if ( !data.isLottery_ ) continue;
				if ( data.GetValue( false ) > highValue ) highValue = data.GetValue( false );
			}

			return highValue;
		}

		/// <summary>
		/// Same scan as GetHighValueFromMaterial with only the null check, so it gives the ceiling
		/// that premium draws may reach.
		/// </summary>
		public int GetHighValueFromMaterialAll()
		{
			int highValue = 1;

			for ( int i = 0 ; i < itemDataTable_[ 2 ].Length ; i++ )
			{
				ItemData data = itemDataTable_[ 2 ][ i ];
				if ( data == null ) continue;

				if ( data.GetValue( false ) > highValue ) highValue = data.GetValue( false );
			}

			return highValue;
		}

		public int GetHighValueFromPlane()
		{
			return GetHighValueFromPlane( -1 );
		}

		public int GetHighValueFromPlane( int type )
		{
			// Starts at 0, so with no qualifying plane the result is 0.
			int highValue = 0;

			for ( int i = 0 ; i < airplaneData_.Length ; i++ )
			{
				AirplaneData data = airplaneData_[ i ];
				if ( data == null ) continue;
				if ( data.state_ == 0 ) continue;
				if ( !data.isLottery_ ) continue;
				// A type of -1 means any plane type.
				if ( type != -1 && data.type_ != type ) continue;

				if ( data.GetValue() > highValue ) highValue = data.GetValue();
			}

			return highValue;
		}

		/// <summary>
		/// Per-index maximum of GetValues() over lottery-enabled planes. The returned array is the
		/// shared getHighValueFromPlanes_result field, which is cleared and refilled on every call,
		/// so callers must read it before the next call.
		/// </summary>
		public int[] GetHighValueFromPlanes()
		{
			int[] highList = getHighValueFromPlanes_result;
			Util.ArrayInit( highList, 0 );

			for ( int i = 0 ; i < airplaneData_.Length ; i++ )
			{
				AirplaneData data = airplaneData_[ i ];
				if ( data == null ) continue;
				if ( data.state_ == 0 ) continue;
				if ( !data.isLottery_ ) continue;

				int[] valueList = data.GetValues();
				for ( int j = 0 ; j < valueList.Length ; j++ )
				{
					if ( valueList[ j ] > highList[ j ] ) highList[ j ] = valueList[ j ];
				}
			}

			return highList;
		}

		public int GetHighValueFromPlaneAll()
		{
			return GetHighValueFromPlaneAll( -1 );
		}

		/// <summary>
		/// Like GetHighValueFromPlane but with no state_ or isLottery_ filter.
		/// </summary>
		public int GetHighValueFromPlaneAll( int type )
		{
			int highValue = 0;

			for ( int i = 0 ; i < airplaneData_.Length ; i++ )
			{
				AirplaneData data = airplaneData_[ i ];
				if ( data == null ) continue;
				if ( type != -1 && data.type_ != type ) continue;

				if ( data.GetValue() > highValue ) highValue = data.GetValue();
			}

			return highValue;
		}

		public int GetHighValueFromParts()
		{
			return GetHighValueFromParts( -1 );
		}

		public int GetHighValueFromParts( int partsType )
		{
			// Takes the maximum over the per-category results; a partsType of -1 includes every
			// category and any other value filters by GetTypeA().
			int highValue = 0;

			for ( int i = 0 ; i < partsDataTable_.Length ; i++ )
			{
				if ( partsCategoryData_[ i ] == null ) continue;
				if ( partsType != -1 && partsCategoryData_[ i ].GetTypeA() != partsType ) continue;

				int partsLevel = GetHighValueFromParts( partsCategoryData_[ i ] );
				if ( highValue < partsLevel ) highValue = partsLevel;
			}

			return highValue;
		}

		public int GetHighValueFromParts( PartsCategoryData category )
		{
			int highValue = 0;

			// The category's id_ selects its row in partsDataTable_.
			PartsData[] partsDataList = partsDataTable_[ category.id_ ];
			for ( int i = 0 ; i < partsDataList.Length ; i++ )
			{
				if ( partsDataList[ i ] == null ) continue;
				if ( partsDataList[ i ].state_ == 0 ) continue;
				if ( !partsDataList[ i ].isLottery_ ) continue;

				// Besides the state_ and isLottery_ filters, a part must pass CheckAcquirePossible
				// to count.
				if ( partsDataList[ i ].CheckAcquirePossible() )
				{
					if ( partsDataList[ i ].GetValue() > highValue )
					{
						highValue = partsDataList[ i ].GetValue();
					}
				}
			}

			return highValue;
		}

		public int GetHighValueFromPartsAll()
		{
			return GetHighValueFromPartsAll( -1 );
		}

		public int GetHighValueFromPartsAll( int partsType )
		{
			int highValue = 0;

			for ( int i = 0 ; i < partsDataTable_.Length ; i++ )
			{
				if ( partsCategoryData_[ i ] == null ) continue;
				if ( partsType != -1 && partsCategoryData_[ i ].GetTypeA() != partsType ) continue;

				int partsLevel = GetHighValueFromPartsAll( partsCategoryData_[ i ] );
				if ( highValue < partsLevel ) highValue = partsLevel;
			}

			return highValue;
		}

		public int GetHighValueFromPartsAll( PartsCategoryData category )
		{
			// Keeps the CheckAcquirePossible requirement but drops the state_ and isLottery_
			// filters.
			int highValue = 0;

			PartsData[] partsDataList = partsDataTable_[ category.id_ ];
			for ( int i = 0 ; i < partsDataList.Length ; i++ )
			{
				if ( partsDataList[ i ] == null ) continue;

				if ( partsDataList[ i ].CheckAcquirePossible() )
				{
					if ( partsDataList[ i ].GetValue() > highValue )
					{
						highValue = partsDataList[ i ].GetValue();
					}
				}
			}

			return highValue;
		}


		/******************************************************************************
		 *	ごほうびのランダム生成
		 *****************************************************************************/

		public ItemData RandomChoiceMaterial( bool lottery = false, bool premium = false )
		{
			int highValue = GetHighValueFromMaterial();
			int lowValue = 0;

			//プレミアムの場合は最高レベルの問屋ちゃんが出る
			if ( premium )
			{
				// Premium raises the top by one step, though not past the all-items maximum, and
				// sets the low bound to the same value, so only that exact value lands in the main
				// list. For example, a top of 4 with an overall maximum of 6 gives main items
				// valued exactly 5.
				highValue = ClampMax( highValue + 1, GetHighValueFromMaterialAll() );
				lowValue = highValue;
			}

			Vector mainList = new Vector();
			Vector subList = new Vector();

			for ( int i = 0 ; i < itemDataTable_[ 2 ].Length ; i++ )
			{
				ItemData item = itemDataTable_[ 2 ][ i ];

				if ( item == null ) continue;
				// Outside lottery mode an entry needs a nonzero state_; in lottery mode it needs
				// isLottery_ instead.
				if ( lottery == false && item.state_ == 0 ) continue;
				if ( lottery == true && item.isLottery_ == false ) continue;

				//4匹はだめ
				if ( item.Check( 16 ) ) continue;

				//復刻 ver1.4.8 
				if ( item.composeDurability_ != - 1 ) continue;

				int option = item.GetValue( false );
				if ( lowValue <= option && option <= highValue )
				{
					mainList.AddElement( new DataPack( item ).SetOption( option ) );
				}
				else if ( 0 <= option && option <= highValue )
				{
					subList.AddElement( new DataPack( item ).SetOption( option ) );
				}
			}

			// Non-premium draws want at least 10 candidates, or a third of the main list when that
			// is larger; premium draws want 3 before sub-list levels get merged in.
			DataPack result = RandomChoiceData( mainList, subList, premium ? 3 : ClampMin( 10, mainList.Size() / 3 ) );
			if ( result == null ) return null;

			return result.GetItemData();
		}

		/// <summary>
		/// Draws a part in two stages: first a category, with equal weight among those that hold at
		/// least one eligible part, then a part inside it through RandomChoiceData.
		/// </summary>
		public PartsData RandomChoiceParts( int partsType = -1, bool lottery = false, bool premium = false )
		{
			//カテゴリーを選ぶ
			int[] choiceList = new int[ partsCategoryData_.Length ];

			for ( int i = 0 ; i < partsCategoryData_.Length ; i++ )
			{
				PartsCategoryData category = partsCategoryData_[ i ];
				if ( category == null ) continue;

				if ( partsType != -1 && partsType != partsCategoryData_[ i ].GetTypeA() ) continue;

				for ( int j = 0 ; j < partsDataTable_[ i ].Length ; j++ )
				{
					PartsData data = partsDataTable_[ i ][ j ];

					if ( data == null ) continue;

					if ( !data.isEnable_ ) continue;

					if ( lottery == false && data.state_ == 0 ) continue;
					if ( lottery == true && data.isLottery_ == false ) continue;
					if ( !data.CheckAcquirePossible() ) continue;

					// Every category with one usable part gets weight 100, so the category draw is
					// uniform; the inner loop stops at the first hit.
					choiceList[ i ] = 100;

					break;
				}
			}


			while ( true )
			{
				int categoryId = Util.RandomChoice( choiceList );
				// A result of -1 from RandomChoice is the signal that no category is left.
				if ( categoryId == -1 ) return null;

				int highValue = GetHighValueFromParts( partsCategoryData_[ categoryId ] );
				int lowValue = 0;

				//プレミアムの場合は最高レベルの問屋ちゃんが出る
				if ( premium )
				{
					highValue = ClampMax( highValue + 1, GetHighValueFromPartsAll( partsCategoryData_[ categoryId ] ) );
					lowValue = highValue;
				}

				Vector mainList = new Vector();
				Vector subList = new Vector();

				for ( int i = 0 ; i < partsDataTable_[ categoryId ].Length ; i++ )
				{
					PartsData data = partsDataTable_[ categoryId ][ i ];

					if ( data == null ) continue;

					if ( !data.isEnable_ ) continue;

					if ( lottery == false && data.state_ == 0 ) continue;
					if ( lottery == true && data.isLottery_ == false ) continue;
					if ( !data.CheckAcquirePossible() ) continue;


					int option = data.GetValue();
					if ( lowValue <= option && option <= highValue )
					{
						mainList.AddElement( new DataPack( data ).SetOption( option ) );
					}
					else if ( 0 <= option && option <= highValue )
					{
						subList.AddElement( new DataPack( data ).SetOption( option ) );
					}
				}

				DataPack result = RandomChoiceData( mainList, subList, premium ? 1 : 5 );
				if ( result != null ) return result.GetPartsData();

				// A category whose lists both come out empty is zeroed and the loop draws again.
				// Each pass either returns or removes one category, so the loop ends.
				choiceList[ categoryId ] = 0;
			}
		}

		/// <summary>
		/// Picks an airplane by weighted draw. The weights come from how far each plane's scaled
		/// value sits below the fleet maximum, and from its rarity and whether it is already
		/// acquired.
		/// </summary>
		public AirplaneData RandomChoicePlane( bool lottery = false, bool premium = false, bool lucky = false )
		{
			int[] valueList = GetHighValueFromPlanes();

			int minValue = 0;
			// Takes the larger of the first two per-index maxima as the common scale.
			int maxValue = ClampMin( valueList[ 0 ], valueList[ 1 ] );

			//上限を超過するものと、世代が違うものを除外する
			Vector mainList = new Vector();
			Vector subList = new Vector();

			for ( int i = 0 ; i < airplaneData_.Length ; i++ )
			{
				AirplaneData data = airplaneData_[ i ];
				if ( data == null ) continue;

				if ( lottery == false && data.state_ == 0 ) continue;
				if ( lottery == true && data.isLottery_ == false ) continue;


				int[] suitableValueList = data.GetValues();

				int option = 0;
				for ( int j = 0 ; j < suitableValueList.Length ; j++ )
				{
					//補正値がない場合は飛ばす
					if ( suitableValueList[ j ] == -1 ) continue;

					// Scales each value to the common maximum and keeps the largest. For example,
					// maxima {10, 5} and plane values {-1, 4} give option 4*10/5 = 8.
					int tmp = suitableValueList[ j ] * maxValue / valueList[ j ];
					if ( option < tmp ) option = tmp;
				}

				if ( ( suitableValueList[ 0 ] == -1 || minValue <= suitableValueList[ 0 ] && suitableValueList[ 0 ] <= valueList[ 0 ] ) &&
					( suitableValueList[ 1 ] == -1 || minValue <= suitableValueList[ 1 ] && suitableValueList[ 1 ] <= valueList[ 1 ] ) )
				{
					mainList.AddElement( new DataPack( data ).SetOption( option ) );
				}
				else if ( ( suitableValueList[ 0 ] == -1 || 0 <= suitableValueList[ 0 ] && suitableValueList[ 0 ] <= valueList[ 0 ] ) &&
						  ( suitableValueList[ 1 ] == -1 || 0 <= suitableValueList[ 1 ] && suitableValueList[ 1 ] <= valueList[ 1 ] ) )
				{
					subList.AddElement( new DataPack( data ).SetOption( option ) );
				}
			}

			//ランダムにする
			for ( int i = 0 ; i < mainList.Size() ; i++ )
			{
				Util.ArrayChange( mainList, i, Util.Random( mainList.Size() ) );
			}

			int count = 0;
			int[] plusRateList = new int[ mainList.Size() ];
			int[] appearRateList = new int[ mainList.Size() ];

			if ( premium )
			{
				for ( int i = 0 ; i < mainList.Size() ; i++ )
				{
					DataPack pack = (DataPack)mainList.ElementAt( i );
					AirplaneData data = pack.GetPlaneData();

					// A premium draw considers only rare planes; skipped entries keep rate 0.
					if ( data.rare_ <= 0 ) continue;

					// Each step that the plane sits below the maximum divides both rates by 1.5,
					// or by 3 when lucky is set. For example, dif 2 without lucky gives 100, then
					// 66, then 44.
					int dif = maxValue - pack.opt_[ 0 ];

					int plusRate = 100;
					int appearRate = 100;
					for ( int j = 0 ; j < dif ; j++ )
					{
						if ( lucky )
						{
							appearRate = appearRate * 100 / 300;
							plusRate = plusRate * 100 / 300;
						}
						else
						{
							appearRate = appearRate * 100 / 150;
							plusRate = plusRate * 100 / 150;
						}
					}

					// Each rarity level above 1 halves only the plus rate, and an acquired plane
					// halves it once more. For example, 44 with rare 2 that is already acquired
					// gives 22, then 11.
					for ( int j = 1 ; j < data.rare_ ; j++ )
					{
						plusRate /= 2;
					}

					//取得済みへの補正
					if ( data.isAcquire_ )
					{
						plusRate /= 2;
					}

					appearRateList[ i ] = appearRate;
					plusRateList[ i ] = plusRate;
					count++;
				}
			}
			else
			{
				for ( int i = 0 ; i < mainList.Size() ; i++ )
				{
					DataPack pack = (DataPack)mainList.ElementAt( i );
					AirplaneData data = pack.GetPlaneData();

					// Without premium, lucky allows only rare 1 and the plain draw allows only
					// rare 0. Acquired planes have both rates halved.
					if ( lucky == true )
					{
						//★２つはだめ
						if ( data.rare_ != 1 ) continue;
					}
					else
					{
						//レア機体はだめ
						if ( data.rare_ > 0 ) continue;
					}

					int plusRate = 100;
					int appearRate = 100;

					//取得済みへの補正
					if ( data.isAcquire_ )
					{
						appearRate /= 2;
						plusRate /= 2;
					}
					for ( int j = 1 ; j < data.rare_ ; j++ )
					{
						plusRate /= 2;
					}

					appearRateList[ i ] = appearRate;
					plusRateList[ i ] = plusRate;
					count++;
				}
			}

			//プラス値が高い順で並べなおす
			int[] plusIndexList = new int[ appearRateList.Length ];
			for ( int i = 0 ; i < plusIndexList.Length ; i++ ) plusIndexList[ i ] = i;

			for ( int i = 0 ; i < plusIndexList.Length - 1 ; i++ )
			{
				for ( int j = plusIndexList.Length - 1 ; j > i ; j-- )
				{
					if ( appearRateList[ plusIndexList[ j - 1 ] ] < appearRateList[ plusIndexList[ j ] ] )
					{
						Util.ArrayChange( plusIndexList, j - 1, j );
					}
				}
			}

			// Only the first validNum indices keep their plus rate: count/5, raised to at least 10
			// and capped at count. For example, 60 eligible planes leave 12 in the draw.
			int validNum = ClampMin( count / 5, 10 );
			validNum = ClampMax( validNum, count );
			for ( int i = validNum ; i < plusIndexList.Length ; i++ )
			{
				plusRateList[ plusIndexList[ i ] ] = 0;
			}


			// The final draw is weighted by plus rate; it returns null when no weight is left.
			int choicedIndex = Util.RandomChoice( plusRateList );
			if ( choicedIndex == -1 ) return null;
			DataPack choicedPack = (DataPack)mainList.ElementAt( choicedIndex );
			if ( choicedPack == null ) return null;

			return choicedPack.GetPlaneData();
		}

		public int RandomChoicePoint()
		{
			// Grows with save_.ints[24]: 1 plus a third of it, then up to 49% more plus a bonus of
			// 0 to 2. For example, a slot value of 9 gives a base of 4.
			int num = 1 + ( (int)save_.ints[ 24 ] + 0 ) / 3;

			num += num * Util.Random( 50 ) / 100 + Util.Random( 3 );

			return num;
		}

		public int RandomChoiceMedal()
		{
			// Same shape as the point draw but divides by 10 and adds a bonus of 0 or 1.
			int num = 1 + ( (int)save_.ints[ 24 ] + 0 ) / 10;

			num += num * Util.Random( 50 ) / 100 + Util.Random( 2 );

			return num;
		}

		public ItemData RandomChoiceSeed( bool lottery = false, bool premium = false )
		{
			//とりあえず、分配できるシードのランダム選択、とする
			Vector list = new Vector();

			for ( int i = 0 ; i < itemDataTable_[ 0 ].Length ; i++ )
			{
				ItemData data = itemDataTable_[ 0 ][ i ];
				if ( data == null ) continue;

				if ( !data.Check( 8 ) ) continue;

				list.AddElement( data );
			}

			return (ItemData)list.ElementAt( Util.Random( list.Size() ) );
		}

		public ItemData RandomChoiceEgg( bool lottery = false, bool premium = false, bool weak = false )
		{
			//とりあえず、卵のみ
			int highValue = GetHighValueFromMaterial();
			int lowValue = 0;

			//プレミアムの場合は最高レベルの問屋ちゃんが出る
			if ( premium )
			{
				highValue = ClampMax( highValue + 1, GetHighValueFromMaterialAll() );
				lowValue = highValue;
			}

			// Weak scales the top value to between 60% and 100% of itself, with a floor of 1. For
			// example, a top of 10 and a roll of 15 give 10*75/100 = 7. The premium lowValue is
			// not scaled.
			if ( weak )
			{
				highValue = ClampMin( highValue * ( 60 + Util.Random( 41 ) ) / 100, 1 );
			}

			Vector mainList = new Vector();
			Vector subList = new Vector();

			for ( int i = 0 ; i < itemDataTable_[ 2 ].Length ; i++ )
			{
				ItemData item = itemDataTable_[ 2 ][ i ];

				// Only items that pass Check(16) count here, the reverse of the filter in
				// RandomChoiceMaterial. Value comes from GetValue(lottery) rather than
				// GetValue(false).
				if ( !item.Check( 16 ) ) continue;

				if ( lottery == false && item.state_ == 0 ) continue;
				if ( lottery == true && item.isLottery_ == false ) continue;

				int value = item.GetValue( lottery );
				if ( lowValue <= value && value <= highValue )
				{
					mainList.AddElement( new DataPack( item ).SetOption( value ) );
				}
				else if ( 0 <= value && value <= highValue )
				{
					subList.AddElement( new DataPack( item ).SetOption( value ) );
				}
			}

			DataPack result = RandomChoiceData( mainList, subList, premium ? 1 : 10 );
			if ( result == null ) return null;

			return result.GetItemData();

		}

		public ItemData RandomChoiceTool( bool lottery = false, bool premium = false )
		{
			//ガジェットとか、ブームボックスとか

			//プレミアムの場合は最高レベルの問屋ちゃんが出る

			int highValue = GetHighValueFromMaterial();
			int lowValue = 0;

			if ( premium )
			{
				highValue = ClampMax( highValue + 1, GetHighValueFromMaterialAll() );
				lowValue = highValue;
			}

			Vector mainList = new Vector();
			Vector subList = new Vector();

			for ( int i = 0 ; i < itemDataTable_[ 0 ].Length ; i++ )
			{
				ItemData item = itemDataTable_[ 0 ][ i ];

				//キャッシュBOXはだめ
				if ( item.Check( 128 ) ) continue;

				if ( lottery == false && item.state_ == 0 ) continue;
				if ( lottery == true && item.isLottery_ == false ) continue;

				int value = item.GetValue( lottery );
				if ( lowValue <= value && value <= highValue )
				{
					mainList.AddElement( new DataPack( item ).SetOption( value ) );
				}
				else if ( 0 <= value && value <= highValue )
				{
					subList.AddElement( new DataPack( item ).SetOption( value ) );
				}
			}

			DataPack result = RandomChoiceData( mainList, subList, premium ? 3 : 10 );
			if ( result == null ) return null;

			return result.GetItemData();
		}

		public ItemData RandomChoiceCashBox( bool lottery = false, bool premium = false )
		{
			//プレミアムの場合は最高レベルの問屋ちゃんが出る
			int highValue = GetHighValueFromMaterial();
			int lowValue = 0;

			if ( premium )
			{
				highValue = ClampMax( highValue + 1, GetHighValueFromMaterialAll() );
				lowValue = highValue;
			}

			Vector mainList = new Vector();
			Vector subList = new Vector();

			for ( int i = 0 ; i < itemDataTable_[ 0 ].Length ; i++ )
			{
				ItemData item = itemDataTable_[ 0 ][ i ];

				//キャッシュBOX以外はだめ
				if ( !item.Check( 128 ) ) continue;

				if ( lottery == false && item.state_ == 0 ) continue;
				if ( lottery == true && item.isLottery_ == false ) continue;

				int value = item.GetValue( lottery );
				if ( lowValue <= value && value <= highValue )
				{
					mainList.AddElement( new DataPack( item ).SetOption( value ) );
				}
				else if ( 0 <= value && value <= highValue )
				{
					subList.AddElement( new DataPack( item ).SetOption( value ) );
				}
			}

			DataPack result = RandomChoiceData( mainList, subList, premium ? 3 : 10 );
			if ( result == null ) return null;

			return result.GetItemData();
		}

		public long RandomChoiceMoney()
		{
			// Base is 1500 plus 300 per step of save_.ints[24] above 1. The part above 5000 is
			// halved, the part above 20000 is halved again, then up to 49% is added and the sum is
			// rounded down to a multiple of 50. For example, a slot value of 10 gives 4200; a roll
			// of 20 gives 5040, which rounds to 5000.
			long list = 1500 + ( ( (int)save_.ints[ 24 ] - 1 ) * 300 );
			if ( list > 5000 ) list = 5000 + ( list - 5000 ) / 2;
			if ( list > 20000 ) list = 20000 + ( list - 20000 ) / 2;
			list += ( list * Util.Random( 50 ) / 100 );

			//50円単位で丸める
			return list / 50 * 50;
		}


		/// <summary>
		/// Returns {item id, count} for a cash item drawn against a money budget, or null when
		/// nothing gets weight. Weak sets the budget to 75% of a money draw and otherwise it is
		/// 125%.
		/// </summary>
		public int[] RandomChoiceCashItem( bool weak = false )
		{
			long choicedMoney = RandomChoiceMoney();

			if ( weak )
			{
				choicedMoney = choicedMoney * 75 / 100;
			}
			else
			{
				choicedMoney = choicedMoney * 125 / 100;
			}

			int sum = 0;

			//キャッシュアイテムリスト
			Vector list = new Vector();
			for ( int i = 0 ; i < itemData_.Length ; i++ )
			{
				if ( itemData_[ i ] == null ) continue;
				if ( !itemData_[ i ].Check( 64 ) ) continue;

				list.AddElement( itemData_[ i ] );
			}

			//安い順に並べる
			for ( int i = 0 ; i < list.Size() - 1 ; i++ )
			{
				for ( int j = list.Size() - 1 ; j > i ; j-- )
				{
					ItemData itemData1 = (ItemData)list.ElementAt( j - 1 );
					ItemData itemData2 = (ItemData)list.ElementAt( j );

					if ( itemData1.GetBasePrice() > itemData2.GetBasePrice() )
					{
						Util.ArrayChange( list, j - 1, j );
					}
				}
			}

			//候補の列挙
			Vector resultList = new Vector();
			for ( int i = 0 ; i < list.Size() ; i++ )
			{
				ItemData itemData = (ItemData)list.ElementAt( i );
				int num = 1;
				long price = itemData.GetBasePrice();

				//予算に収まるかどうか
				if ( price < choicedMoney && Util.Random( 100 ) < 50 ) num += 1;
				if ( price * 2 < choicedMoney && Util.Random( 100 ) < 50 ) num += 1;
				if ( price * 3 < choicedMoney && Util.Random( 100 ) < 50 ) num += 1;

				//一番安い物以外は、予算の１００％以上の場合にしか出さない
				int rate = (int)( choicedMoney * 100 / ( num * price ) );
				if ( rate < 100 && i != 0 ) continue;

				//補正をかける
				if ( rate > 200 ) rate = ClampMin( 100 - ( rate - 200 ) / 10, 25 );
				if ( rate > 100 ) rate = 100;

				if ( rate > 0 )
				{
					resultList.AddElement( new int[]{ itemData.id_, num, rate } );
					sum += rate;
				}
			}

			if ( sum <= 0 ) return null;

			// Cumulative scan: the first entry whose running rate total passes the random value
			// wins, so each entry's chance is proportional to its rate.
			int choicedValue = Util.Random( sum );

			sum = 0;
			for ( int i = 0 ; i < resultList.Size() ; i++ )
			{
				int[] t = (int[])resultList.ElementAt( i );
				sum += t[ 2 ];

				if ( choicedValue < sum )
				{
					return new int[]{ t[ 0 ], t[ 1 ] };
				}
			}

			return null;
		}

		//選択肢の基準となる空DataPackと、隣接レベルが出そうになったときの補完用配列を入れる
		private DataPack RandomChoiceData( Vector mainList, Vector subList, int candidateNumMin )
		{
			return RandomChoiceData( mainList, subList, candidateNumMin, false );
		}

		//premiumフラグはガジェットのとき立てる
		private DataPack RandomChoiceData( Vector mainList, Vector subList, int candidateNumMin, bool premium )
		{
			DataPack sample = null;
			if ( mainList.Size() > 0 ) sample = (DataPack)mainList.FirstElement();
			else if ( subList.Size() > 0 ) sample = (DataPack)subList.FirstElement();
			if ( sample == null ) return null;

			int type = sample.type_;

			// 並び替え
			for ( int i = 0 ; i < 2 ; i++ )
			{
				Vector targetList = ( i == 0 ) ? mainList : subList;

				for ( int j = 0 ; j < targetList.Size() - 1 ; j++ )
				{
					for ( int k = targetList.Size() - 1 ; k > j ; k-- )
					{
						DataPack pack1 = (DataPack)targetList.ElementAt( k - 1 );
						DataPack pack2 = (DataPack)targetList.ElementAt( k );

						if ( pack1.opt_[ 0 ] < pack2.opt_[ 0 ] )
						{
							Util.ArrayChange( targetList, k - 1, k );
						}
					}
				}
			}

			// レアアイテム用の補完処理
			int rareValue = 1;
			if ( subList.Size() > 0 )
			{
				DataPack maxPack = (DataPack)subList.FirstElement();

				rareValue = maxPack.opt_[ 0 ];
			}

			// Moves the sub list into the main list one level at a time, from its highest level
			// down, until the main list reaches candidateNumMin or the sub list runs out. A whole
			// level moves at once, so the count can overshoot.
			while ( mainList.Size() < candidateNumMin && subList.Size() > 0 )
			{
				//隣接レベルを１個ずつ結合
				while ( subList.Size() > 0 )
				{
					DataPack packTmp = (DataPack)subList.FirstElement();
					if ( packTmp.opt_[ 0 ] != rareValue ) break;

					mainList.AddElement( packTmp );
					subList.RemoveElementAt( 0 );
				}

				rareValue--;
			}

			//////////////////////
			// 決め方

			int minOffset = 0;		//最高レベルよりも内側に見る値
			int baseRate = 0;		//割合再掲
			int attenuateRate = 0;	//開始位置から減衰して行く際の比率

			// 問屋ちゃん
			if ( type == 1 )
			{
				minOffset = 2;
				baseRate = 80;
				attenuateRate = baseRate;
			}

			// 装備
			if ( type == 4 )
			{
				minOffset = 0;
				baseRate = 80;
				attenuateRate = 25;
			}

			// ガジェットはどんどん絞る
			if ( type == 5 )
			{
				minOffset = 0;
				baseRate = 80;
				attenuateRate = 80;
			}


			int sum = 0;
			// The main list is sorted, so its first pack holds the highest level and diff is never
			// negative.
			int maxValue = ( (DataPack)mainList.FirstElement() ).opt_[ 0 ];


			//finalWeight最終的な重み
			int[] finalWeightList = new int[ mainList.Size() ];

			for ( int i = 0 ; i < mainList.Size() ; i++ )
			{
				DataPack pack = (DataPack)mainList.ElementAt( i );

				//抽選値　～　取得レベル
				int diff = maxValue - pack.opt_[ 0 ];

				//ダイス籤基礎重み
				int baseWeight = 1000;
				// Levels within minOffset of the top count as top level. For type 1, a pack 3
				// levels down gets diff 1 and weight 800; for type 4, a pack 3 levels down gets
				// 800, then 200, then 50.
				diff = ClampMin( diff - minOffset, 0 );

				//補正(特別)。重み減少。
				if ( type == 5 )
				{
					diff = ClampMax( diff, 5 );
				}

				//補正。取得レベル１以外は重みを減少。
				if ( diff >= 1 )
				{
					baseWeight = baseWeight * baseRate / 100;
				}

				//補正。取得レベルが低いほど重みが減少。
				for ( int j = 2 ; j <= diff ; j++ )
				{
					baseWeight = baseWeight * attenuateRate / 100;
				}

				//希少度0の物はプラス補正(アイテム)
				int rare = 0; //これが多いほど、値は小さくなる
				if ( type == 1 )
				{
					rare = pack.GetItemData().rare_;
				}
				//移植
				if ( type == 4 )
				{
					rare = pack.GetPartsData().rare_;
				}
				//希少度のマイナス補正(機体、パーツ)
				//復刻 ver1.5.6
				if ( type == 5 )
				{
					rare = pack.GetPlaneData().rare_;
				}
				if ( premium )
				{
					//マイナス補正()
					rare = ClampMin( rare - 1, 0 );
				}
				//移植
				if ( type == 4 )
				{
					//特殊パーツは重み増加
					if ( pack.GetPartsData().attribute_ == 7 )
					{
						baseWeight *= 2;
					}
				}

				//希少度ごとの重み減少
				for ( int j = 0 ; j < rare ; j++ )
				{
					// Each rarity point halves the weight, after the premium flag has lowered
					// rarity by one. For example, 800 with rare 2 gives 200.
					baseWeight = baseWeight * 50 / 100;
				}

				//finalweightをかき換える
				if ( baseWeight <= 0 ) baseWeight = 1;

				finalWeightList[ i ] = baseWeight;
				sum += finalWeightList[ i ];
			}

			//finalWeightを使って当たり玉を選択する。finalWeight値が大きいほど選択されやすい
			int choice = Util.RandomChoice( finalWeightList, sum );
			if ( choice == -1 ) return null;

			return (DataPack)mainList.ElementAt( choice );
		}


		//再抽選付き
		public DataPack MakeRandomItem( int randomId, int num, int attribute, bool rare, StageData stage )
		{
			return MakeRandomItem( randomId, num, attribute, rare, -1, stage );
		}

		/// <summary>
		/// Retries GetRandomItem up to ten times. Null results, and rare picks when rare is false,
		/// are thrown away. The quantity becomes num times the drawn option, at least 1. Entries
		/// other than items and parts are returned as drawn with that product, so a money pack of
		/// 5000 with num 2 becomes 10000.
		/// </summary>
		public DataPack MakeRandomItem( int randomId, int num, int attribute, bool rare, int attributeRatio, StageData stage )
		{
			//アイテム以外はだめ
			if ( !ItemData.IsRandomId( randomId ) ) return null;

			// A num of zero or less is treated as 1.
			if ( num <= 0 ) num = 1;

			for ( int loop = 0 ; loop < 10 ; loop++ )
			{
				DataPack item = GetRandomItem( randomId, stage );
				if ( item == null || item.data_ == null ) continue;

				int itemCount = ClampMin( num * item.opt_[ 0 ], 1 );

				//不正なrareが来たら再抽選
				DataPack result = null;
				if ( item.type_ == 1 )
				{
					if ( item.GetItemData().rare_ > 0 && !rare ) continue;

					game.Item newItem = new game.Item( item.GetItemData() );
					// Drawn items and parts are wrapped in fresh game instances with random
					// quality. For parts, an attributeRatio of -1 selects the SetRandomAttribute
					// overload without a ratio.
					newItem.SetRandomQuality( 0 );
					result = new DataPack( newItem );

				}
				else if ( item.type_ == 4 )
				{
					if ( item.GetPartsData().rare_ > 0 && !rare ) continue;

					game.Parts parts = new game.Parts( item.GetPartsData() );

					parts.SetRandomQuality();

					if ( attributeRatio == -1 )
					{
						parts.SetRandomAttribute( attribute );
					}
					else
					{
						parts.SetRandomAttribute( attribute, attributeRatio );
					}

					result = new DataPack( parts );
				}
				else
				{
					result = item;
				}

				result.SetOption( itemCount );
				return result;
			}

			//もうだめぽ
			//復刻 ver1.5
			Vector candidate = new Vector();
			for ( int i = 0 ; i < itemData_.Length ; i++ )
			{
				if ( itemData_[ i ] == null ) continue;

				if ( itemData_[ i ].Check( 8 ) )
				{
					candidate.AddElement( itemData_[ i ] );
				}
			}

			//領域外は来ない
			ItemData data = (ItemData)candidate.ElementAt( Util.Random( candidate.Size() ) );

			return new DataPack( new game.Item( data ) ).SetOption( num );
		}

		private DataPack GetRandomItem( int randomId, StageData stage )
		{
			// -12 resolves to another id by a roll out of 110: 60 for -2, 5 for -3, 20 for -10, 5
			// each for -5, -9 and -4, and 10 for -7.
			if ( randomId == -12 )
			{
				int randomValue = Util.Random( 110 );
				int offset = 0;
				//37.2.1で、新ランダム
				if ( randomValue < ( offset += 60 ) )
				{
					randomId = -2;
				}
				else if ( randomValue < ( offset += 5 ) )
				{
					randomId = -3;
				}
				else if ( randomValue < ( offset += 20 ) )
				{
					randomId = -10;
				}
				else if ( randomValue < ( offset += 5 ) )
				{
					randomId = -5;
				}
				else if ( randomValue < ( offset += 5 ) )
				{
					randomId = -9;
				}
				else if ( randomValue < ( offset += 5 ) )
				{
					randomId = -4;
				}
				else if ( randomValue < ( offset += 10 ) )
				{
					randomId = -7;
				}
				else
				{
					return new DataPack( itemData_[ 5 ] ).SetOption( 1 ); //大量にはこない
				}
			}

			if ( randomId == -2 )
			{
				int[] choiceValue = new int[ itemData_.Length ];
				for ( int i = 0 ; i < itemData_.Length ; i++ )
				{
					ItemData data = itemData_[ i ];

					if ( data == null ) continue;

					//基本売却はご法度
					if ( data.state_ == 0 ) continue;

					if ( data.category_ != 2 ) continue;
					if ( data.Check( 16 ) ) continue;

					// Each category-2 item that has a nonzero state_ and fails Check(16) gets
					// weight 100. The stage's landform entry in relationalLand_ replaces that
					// weight when the index is in range, and each rarity point halves it. For
					// example, 80 with rare 2 gives 20.
					choiceValue[ i ] = 100;

					//１は出現率を調整する
					if ( data.relationalLand_ != null && stage != null &&
						 stage.GetLandform() < data.relationalLand_.Length )
					{
						choiceValue[ i ] = data.relationalLand_[ stage.GetLandform() ];
					}

					for ( int j = 0 ; j < data.rare_ ; j++ )
					{
						choiceValue[ i ] = choiceValue[ i ] * 50 / 100;
					}
				}

				int choiceId = Util.RandomChoice( choiceValue );
				if ( choiceId == -1 ) return null;
				return new DataPack( itemData_[ choiceId ] ).SetOption( 1 );
			}

			//卵入手
			if ( randomId == -3 || randomId == -13 )
			{
				// Negative ids come in pairs where the second variant changes one setting: -13
				// draws a weak egg, -14 a weak cash item, and -15 a fixed medal count of 5.
				ItemData parts = RandomChoiceEgg( false, false, randomId == -13 );
				if ( parts == null ) return null;

				return new DataPack( parts ).SetOption( 1 );
			}
			//レギオン装備
			if ( randomId == -4 )
			{
				PartsData parts = RandomChoiceParts( -1, false, false );
				if ( parts == null ) return null;

				return new DataPack( parts ).SetOption( 1 );
			}

			//装備
			if ( randomId == -5 || randomId == -14 )
			{
				int[] result = RandomChoiceCashItem( randomId == -14 );
				if ( result == null ) return null;

				ItemData itemData = itemData_[ result[ 0 ] ];
				return new DataPack( itemData ).SetOption( result[ 1 ] );
			}

			//現金
			if ( randomId == -6 )
			{
				int money = (int)RandomChoiceMoney();
				return new DataPack( itemData_[ 0 ] ).SetOption( money );
			}

			//ポイント
			//復刻 ver1.3.2 ポイント抽出を移植
			if ( randomId == -7 )
			{
				int point = RandomChoicePoint();
				return new DataPack( itemData_[ 10 ] ).SetOption( point );
			}

			//勲章
			if ( randomId == -8 || randomId == -15 )
			{
				int medal = RandomChoiceMedal();
				if ( randomId == -15 ) medal = 5;
				return new DataPack( itemData_[ 20 ] ).SetOption( medal );
			}
			//シード卵入手
			if ( randomId == -9 )
			{
				ItemData parts = RandomChoiceSeed( false, false );
				if ( parts == null ) return null;

				return new DataPack( parts ).SetOption( 1 );
			}
			//ガジェット入手
			//復刻 ver1.3.2
			if ( randomId == -10 )
			{
				ItemData parts = RandomChoiceTool( false, false );
				if ( parts == null ) return null;

				return new DataPack( parts ).SetOption( 1 );
			}
			//キャッシュBOX
			//復刻 ver1.4.8
			if ( randomId == -11 )
			{
				ItemData parts = RandomChoiceCashBox( false, false );
				if ( parts == null ) return null;

				return new DataPack( parts ).SetOption( 1 );
			}

			// Any other id gives null, which MakeRandomItem counts as a failed try.
			return null;

		}
	}
}
