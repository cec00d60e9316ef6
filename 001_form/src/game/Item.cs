/*
 * Wraps one item entry from the shared AppData tables as an owned item with a quality tier and a
 * held count, and derives names, prices and costs from its ItemData. Construction and Init set the
 * static apdat_ and item indices before any other call. AddStock and SubStock change counts only
 * through the instance stored in apdat_.items_, and route point, medal and money items to global
 * totals. Two binary formats exist: a full save form and a shorter upload form, and each reader
 * must mirror its writer field for field.
 */
using System;

using java.io;

using bririlin.unity.graph;
using bririlin.unity.system;
using bririlin.unity.util;

using game;
using data;
using main;

namespace game
{
	public class Item
	{
		/// <summary>
		/// Shared by all instances and set on the first default or ItemData construction; every
		/// other method reads it.
		/// </summary>
		private static AppData apdat_=null;

		/// <summary>
		/// Table index from apdat_.GetItemIndex for this item and quality; AddStock uses it to find
		/// the stored instance.
		/// </summary>
		public int id_;
		private int itemId_;
		public int quality_;
		public int stock_;		//所持数

		public Item()
		{
			if(apdat_==null) apdat_=AppData.GetInstance();
		}
		public Item(ItemData item): this()
		{
			Init(item);
		}
		public Item(ItemData item,int quality): this()
		{
			Init(item,quality);
		}
		/// <summary>
		/// Does not chain to this(), so it relies on apdat_ already being set by an earlier
		/// construction.
		/// </summary>
		public Item(Item item)
		{
			id_      =item.id_;
			itemId_  =item.itemId_;
			quality_ =item.quality_;
			stock_   =item.stock_;
		}
		public Item Init(ItemData item)
		{
			return Init(item,0);
		}
		public Item Init(ItemData item,int quality)
		{
			// Items without quality always get tier 0, and stock_ starts at 1.
			if(!item.IsQuality()) quality=0;
			id_=apdat_.GetItemIndex(item.id_,quality);
			itemId_=item.id_;
			quality_=quality;
			stock_=1;
			return this;
		}
		public void NewGame()
		{
			stock_=0;
		}

		public ItemData GetData()
		{
			return apdat_.itemData_[itemId_];
		}
		/// <summary>
		/// 名前と等級込みの名前
		/// </summary>
		public string GetName()
		{
			ItemData data=GetData();
			return data.GetName(quality_);
		}
		/// <summary>
		/// 等級
		/// </summary>
		public int GetRank()
		{
			ItemData data=GetData();
			return data.GetRank(quality_);
		}
		/// <summary>
		/// 売却価格
		/// </summary>
		public int GetValue()
		{
			return GetData().GetValue(false);
		}
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os,itemId_);
			StreamUtil.WriteByte(os,(sbyte)quality_);
			StreamUtil.WriteInt(os,stock_);
		}
		/// <summary>
		/// Reads in the order Serialize writes: id, quality byte, then stock.
		/// </summary>
		public void Deserialize(InputStream stream)
		{
			int id=StreamUtil.ReadInt(stream);
			int quality=StreamUtil.ReadByte(stream);
			int stock=0;
			// When save value 12 is below 15, stock is read as a single byte; otherwise it is read
			// as an int, as Serialize writes it.
			if((int)apdat_.save_.ints[12]<15) stock=StreamUtil.ReadByte(stream);
			else stock=StreamUtil.ReadInt(stream);

			Init(apdat_.itemData_[id],quality);
			// Only unique items keep the saved stock; others keep the 1 set by Init.
			if(GetData().IsUnique()) stock_=stock;
		}
		public void SerializeUpload(OutputStream os)
		{
			StreamUtil.WriteInt(os,itemId_);
			// Quality is written only for quality items, so DeserializeUpload must check IsQuality
			// before reading it back.
			if(GetData().IsQuality()) StreamUtil.WriteByte(os,(sbyte)quality_);
		}
		public void DeserializeUpload(InputStream stream)
		{
			int id=StreamUtil.ReadInt(stream);
			Init(apdat_.itemData_[id]);
			if(GetData().IsQuality()) SetQuality(StreamUtil.ReadByte(stream));
		}
		public int GetIcon()
		{
			return GetData().icon_;
		}
		public int GetCategoryId()
		{
			return GetData().category_;
		}
		public bool Check(int bit)
		{
			return GetData().Check(bit);
		}
		/// <summary>
		/// ランダム等級
		/// </summary>
		public void SetRandomQuality(int bonus=0)
		{
			// bonus must be a valid index into QUALITY_RATIOS[0]; the tier stays 0 unless flag
			// 32768 is on.
			int quality=Util.RandomChoice(AppData.QUALITY_RATIOS[0][bonus]);
			if(!apdat_.Check(32768L)) quality=0;
			SetQuality(quality);
		}
		public void SetQuality(int quality)
		{
			ItemData data=GetData();
			// Raises the tier to at least rare_ and caps it at 2, then refreshes id_; for example,
			// rare_ 1 with request 0 gives 1.
			quality=AppData.ClampMin(quality,data.rare_);
			if(!data.IsQuality()) quality=0;
			quality_=AppData.ClampMax(quality,2);
			id_=apdat_.GetItemIndex(itemId_,quality_);
		}
		public long GetBasePrice()
		{
			long price=GetData().GetBasePrice();
			int ratio=100;
			// Tiers 0 to 3 scale the price by 100, 150, 200 and 300 percent; base 1230 at tier 1
			// gives 1845, which rounds down to 1800.
			if(quality_==1)      ratio=150;
			else if(quality_==2) ratio=200;
			else if(quality_==3) ratio=300;
			price=price*ratio/100;
			return price/50*50;
		}
		public long GetPrice()
		{
			long price=GetBasePrice()*apdat_.GetRevisePriceRatio()/100/50*50;
			return price;
		}
		public long GetPurchasePrice()
		{
			long price=GetBasePrice()*apdat_.GetRevisePurchaseRatio()/100;
			// Without bit 64, the price is one fifth and no higher than GetPrice; for example,
			// 1000 becomes 200. The result always rounds down to a multiple of 50, with a floor of
			// 50.
			if(!Check(64)) price=AppData.ClampMax(price/5,GetPrice());
			return AppData.ClampMin(price/50*50,50);
		}
		public bool IsPurchase()
		{
			ItemData data=GetData();
			return data.IsPurchase();
		}
		public bool IsBelongings()
		{
			ItemData data=GetData();
			return data.IsBelongings();
		}
		public int GetItemId()
		{
			return itemId_;
		}
		public int GetQuality()
		{
			return quality_;
		}
		public int GetReinforceCost()
		{
			// The base price is cast to int before the 150 percent step; 1800 gives 2700.
			int price=(int)GetBasePrice()*150/100;
			price=price/50*50;
			return price;
		}
		public int GetRecycleCost()
		{
			ItemData data=GetData();
			// The value from value_ is scaled through Graph.Easing, then scaled again by quality_;
			// rare items add half again, so 40 becomes 60.
			int yen=Graph.Easing(3,20,9,data.value_-1,0);
			yen=Graph.Easing(yen,yen*5,2,quality_,0);
			if(data.rare_>0) yen+=yen*50/100;
			return yen;
		}

		public bool IsReinforceParts()
		{
			return GetData().IsReinforceParts() && id_!=-1;
		}

		/// <summary>
		/// 所持数。ポイントやメダルなら最大値。
		/// </summary>
		public long GetStock()
		{
			ItemData data=GetData();
			// Categories 3, 4 and 5 report global totals (points, medals, money), not stock_.
			if(data.category_==3) return (int)apdat_.save_.ints[AppData.SAVEI_POINT];
			if(data.category_==4) return apdat_.GetMedal();
			if(data.category_==5) return (long)apdat_.save_.lngs[1];
			return stock_;
		}
		public void AddStock(long num)
		{
			//装備済みのinstanceからの操作
			if(apdat_.items_[id_]!=this){
				apdat_.items_[id_].AddStock(num);
				return;
			}
			ItemData data=GetData();
			if(data.category_==3){
				// For these categories the amount is multiplied by data_[0][0], and its sign picks
				// add or subtract.
				num*=data.data_[0][0];
				if(num>=0){
					apdat_.AddPoint((int)num);
				}else{
					apdat_.SubPoint((int)java.lang.JMath.Abs(num));
				}
			}else if(data.category_==4){
				num*=data.data_[0][0];
				if(num>=0){
					apdat_.AddMedal((int)num,4);
				}else{
					apdat_.SubMedal((int)java.lang.JMath.Abs(num),4);
				}
			}else if(data.category_==5){
				num*=data.data_[0][0];
				if(num>=0){
					apdat_.AddMoney(num);
				}else{
					apdat_.SubMoney(java.lang.JMath.Abs(num));
				}
			}else{
				// Held counts never drop below 0; the category counters below are clamped the same
				// way.
				stock_=(int)AppData.ClampMin(stock_+num,0);
				//画面更新とか
				if(data.IsUseCafe()) apdat_.On(2199023255552L);
				if(data.category_==2 && num>0){
					apdat_.save_.ints[71]=1;
				}
				//ストア更新！
				if(apdat_.updateStoreEnable_ && data.Check(512)) apdat_.UpdateStore();
				if(data.category_==13) apdat_.save_.ints[87]=AppData.ClampMin((int)apdat_.save_.ints[87]+(int)num,0);
				if(data.category_==14){
					if(apdat_.partsData_[data.data_[0][0]].IsArms()) apdat_.save_.ints[88]=AppData.ClampMin((int)apdat_.save_.ints[88]+(int)num,0);
					else apdat_.save_.ints[89]=AppData.ClampMin((int)apdat_.save_.ints[89]+(int)num,0);
				}
				if(data.category_==11) apdat_.save_.ints[90]=AppData.ClampMin((int)apdat_.save_.ints[90]+(int)num,0);
				if(data.id_==5 && data.state_==0){
					// Exceptions from discovery, events and scripts are swallowed, so the stock
					// change still stands.
					try{
						data.Find(false);
					}catch(System.Exception){}
				}
				if(data.IsUseCafe()) apdat_.save_.ints[118]=1;
				//イベント（入手時）
				if(data.category_==6 && num>0){
					if(!apdat_.CheckAlreadyEvent(206)) {
						try{
							if(apdat_.IsTopForm(apdat_.frmGame_)){
								apdat_.eventNum_[206]=1;
								apdat_.ExecEvent(366,GetName());
							}else{
								apdat_.ExecEvent(206,GetName());
							}
						}catch(System.Exception){}
					}
					apdat_.save_.ints[50]=(int)apdat_.save_.ints[50]+(int)num;
					//アイテム初入手
					if(data.state_==0){
						try{
							data.Find(false);
						}catch(System.Exception){}
					}
				}
				if(data.Check(256) && !apdat_.CheckAlreadyEvent(527)){
					apdat_.ExecEvent(527);
				}
				if(!apdat_.Check(17592186044416L) && data.category_==2){
					apdat_.On(17592186044416L);
				}
				try{
					apdat_.ExecuteScript(data.getScript_,true,data.GetName(),null,0);
				}catch(System.Exception){}
			}
			// Runs on every path that reaches the end, including the global-total categories.
			if(apdat_.frmGame_ != null) apdat_.frmGame_.ResetOffscreen();
		}
		public void SubStock(long num)
		{
			AddStock(-num);
		}
		/// <summary>
		///	文字列表現
		/// </summary>
		public string GetNumText(long num)
		{
			return GetData().GetNumText(num);
		}
		public string GetExplain()
		{
			return GetData().explain_;
		}
		/// <summary>
		/// 分析可能か
		/// </summary>
		public bool IsAnalyze()
		{
			return GetData().IsAnalyze();
		}
		/// <summary>
		/// 期待可能な分析可能値の文字列。今は空
		/// </summary>
		public string GetAnalyzePotenceText()
		{
			return String.Empty;
		}
		/// <summary>
		/// 分析率
		/// </summary>
		public int GetAnalyzeRatio(int[] items)
		{
			return GetData().GetAnalyzeRatio(items,quality_);
		}
		public int GetAnalyzeRatio()
		{
			return GetData().GetAnalyzeRatio(null,quality_);
		}
		/// <summary>
		/// 分析コスト
		/// </summary>
		public int GetAnalyzeCost(int[] items)
		{
			return GetData().GetAnalyzeCost(items,quality_);
		}
		public int GetAnalyzeCost()
		{
			return GetData().GetAnalyzeCost(null,quality_);
		}
		/// <summary>
		/// アイテムデータ値で比較
		/// </summary>
		public bool Equals(Item item)
		{
			// This is an overload rather than an override, so it is used only when the argument's
			// static type is Item.
			return item!=null && id_==item.id_ && quality_==item.quality_;
		}
	}
}
