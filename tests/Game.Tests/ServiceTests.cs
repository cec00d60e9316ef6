/*
 * Runs the game's service clients inside the engine loop. The tests cover the coin wallet's cap
 * and log, a store purchase that returns without payment, a native text panel answered through the
 * plugin, and a friend request against a GameServer.Server on a free local port. Tests that need
 * frames attach a ServiceApp to a GameObject named "main", which runs the form manager each
 * update. Each destroys that object in finally and runs one more frame. Every test points
 * persistentDataPath at a new temp folder through UseSaveFolder first.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.native;
using bririlin.unity.system;
using bririlin.unity.ui;
using system.billing.ui;
using system.coin;
using system.coin.ui;
using system.friend;
using system.friend.ui;
using system.panel;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// The outside services: the coin wallet's rules, a purchase the store leaves unpaid, a
	/// friendship made through the game's server (its stand-in on 127.0.0.1), and text entered in
	/// the native text-entry panel.
	/// </summary>
	[Collection("Engine")]
	public class ServiceTests
	{
		/// <summary>
		/// A subclass with no members of its own, used as the application's form manager.
		/// </summary>
		private class Manager : FormManagerBase
		{
		}

		/// <summary>An application that runs the UI thread's tasks each frame.</summary>
		private class ServiceApp : IApplication
		{
			private readonly Manager manager_ = new Manager();

			public ServiceApp()
			{
				Init(this);
			}

			public override FormManagerBase GetFormManager()
			{
				return manager_;
			}

			protected override void OnUpdate()
			{
				// Each update runs the manager's Execute. This lets the worker-thread purchase and
				// the panel's callback finish while the test runs frames.
				manager_.Execute();
			}

			protected override void OnDraw()
			{
				manager_.OnDraw();
			}

			protected override void OnResume()
			{
			}

			protected override void OnSuspend()
			{
			}
		}

		private static void UseSaveFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "service-tests-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			UnityEngine.Application.persistentDataPath = dir;
		}

		[Fact]
		public void WalletAddsUpToItsLimitAndMinusOneLiftsIt()
		{
			UseSaveFolder();
			MyCoin coin = MyCoin.GetInstance();
			// COIN_MAX belongs to the shared wallet, so it is put back in finally. The coins held
			// may be left over from earlier runs, so the cap is set relative to them: at held +
			// 10, an add of 25 accepts only 10.
			int max = coin.COIN_MAX;
			try
			{
				int held = coin.GetCoin();
				int logs = coin.GetLog().Count;
				coin.COIN_MAX = held + 10;

				Assert.Equal(10, coin.AddCoin(25, null));
				Assert.Equal(held + 10, coin.GetCoin());
				// The last CoinSet records the 10 accepted, not the 25 asked for, with item id -1.
				CoinSet set = coin.GetCoinList()[coin.GetCoinList().Count - 1];
				Assert.Equal(-1, (int)set.ItemId);
				Assert.Equal(10, (int)set.Num);

				// full: nothing is added and nothing logged
				Assert.Equal(0, coin.AddCoin(5, null));
				Assert.Equal(logs + 1, coin.GetLog().Count);

				// A cap of -1 removes the limit, so all 5 coins are added.
				coin.COIN_MAX = -1;
				Assert.Equal(5, coin.AddCoin(5, null));
				Assert.Equal(held + 15, coin.GetCoin());
				Assert.Equal(-1, coin.GetExpireDays());
			}
			finally
			{
				coin.COIN_MAX = max;
			}
		}

		[Fact]
		public void PurchaseTheStoreLeavesUnpaidGivesNothing()
		{
			UseSaveFolder();
			UnityEngine.GameObject go = new UnityEngine.GameObject("main");
			go.AddComponent<ServiceApp>();
			try
			{
				BillingManager store = new BillingManager();
				store.Init(new string[][] { new string[] { "10", "1100", "medal_24_case0", "Medal||Medal", "\0", "0", "\0" } }, "medal", "ad");
				BillingItem item = store.GetItem(10);
				Assert.Equal("medal", item.GetProvisionType());
				Assert.Equal(24, item.GetProvisionValue());

				// the purchase runs on a worker thread, as the shop runs it, while frames go on
				bool bought = true;
				// LaunchPurchaseFlow blocks, so it runs on a worker while WaitFor lets frames go
				// on. bought starts true, so a false value shows the call itself returned false.
				Thread buyer = new Thread(() => bought = store.LaunchPurchaseFlow(item));
				buyer.Start();
				Chain.WaitFor(() => !buyer.IsAlive);
				Assert.False(buyer.IsAlive);
				Assert.False(bought);
				// Nothing changed: state 0, no purchase, an empty log and no receipts.
				Assert.Equal(0, item.GetState());
				Assert.Null(item.GetPurchase());
				Assert.Equal(0, store.GetPurchaseLog().Size());
				Assert.Empty(store.GetReceipts());
			}
			finally
			{
				UnityEngine.Object.Destroy(go);
				UnityEngine.Engine.Frame();
			}
		}

		[Fact]
		public void TextEnteredInThePanelReachesTheForm()
		{
			UseSaveFolder();
			UnityEngine.GameObject go = new UnityEngine.GameObject("main");
			go.AddComponent<ServiceApp>();
			try
			{
				UnityEngine.Engine.Frame();
				string entered = null;
				// The callback is not called while the panel stays open.
				new InputPanel("ID", "", 9, 0, "ID").Show(Canvas.GetInstance(), delegate(string text) { entered = text; });
				Assert.True(BririlinPlugin.IsFepPanelOpen());
				UnityEngine.Engine.Frame();
				Assert.Null(entered);

				// as the host's type command answers it
				BririlinPlugin.FinishFepPanel(" 100001 ", true);
				// Two frames later the callback gets the text without its spaces, and the panel is
				// closed.
				UnityEngine.Engine.Frame();
				UnityEngine.Engine.Frame();
				Assert.Equal("100001", entered);
				Assert.False(BririlinPlugin.IsFepPanelOpen());
			}
			finally
			{
				UnityEngine.Object.Destroy(go);
				UnityEngine.Engine.Frame();
			}
		}

		// a request of another device, straight to the server
		private static JsonObject Post(string path, JsonObject body)
		{
			// Sends the JSON body straight through Http.Post and parses the answer as a JSON
			// object.
			byte[] answer = Http.Post(path, Encoding.UTF8.GetBytes(body.ToJsonString()));
			Assert.NotNull(answer);
			return (JsonObject)JsonNode.Parse(Encoding.UTF8.GetString(answer));
		}

		[Fact]
		public void FriendRegisteredAppliesAndIsListedAfterApproval()
		{
			UseSaveFolder();
			string url = Config.NUMB_SERVER;
			// The server listens on a free port. NUMB_SERVER is pointed at it and put back in
			// finally, before the using block disposes the server.
			using (GameServer.Server server = GameServer.Server.Start(FreePort(), null))
			{
				Config.NUMB_SERVER = server.Url;
				try
				{
					// this device logs in and registers its nickname
					BririlinBase.Connect(null);
					MyFriend me = MyFriend.GetInstance();
					string myId = me.GetFriendID();
					Assert.NotEqual("", myId);
					me.CgiRegistFriend("Team A", 0);
					me.SetFriendName("Team A");
					Assert.True(me.CheckRegistFriend());

					// another device registers and applies to this one
					string otherId = Post("account/connect", new JsonObject { ["key"] = "other" })["friendId"].ToString();
					Post("friend/regist", new JsonObject { ["friendId"] = otherId, ["name"] = "Team B", ["minute"] = 0 });
					Post("friend/apply", new JsonObject { ["friendId"] = otherId, ["target"] = myId });

					// RefreshFriendList brings the application into applyList_. Approval then
					// empties that list and adds the friend to the friend list and to
					// newFriendList_.
					me.RefreshFriendList();
					Assert.Equal(1, me.applyList_.Size());
					Friend applicant = (Friend)me.applyList_.ElementAt(0);
					Assert.Equal(otherId, applicant.friendId_.Get());
					Assert.Equal("Team B", applicant.name_.Get());
					Assert.Equal(Friend.STATE_APPLIED, applicant.state_.Get());

					me.CgiApproveFriend(otherId);
					Assert.Equal(0, me.applyList_.Size());
					Friend friend = me.GetFriend(otherId);
					Assert.NotNull(friend);
					Assert.Equal(Friend.STATE_FRIEND, friend.state_.Get());
					Assert.Contains(friend, me.newFriendList_);
					Assert.Equal(1, me.CgiFriendNum(myId, false));
					Assert.Equal(1, me.CgiGetFriendList().Size());

					// applying again is refused with the server's code
					Assert.Throws<IOException>(() => me.CgiApplyFriend(otherId));
					Assert.Equal(ErrorCode.ERROR_FRIEND_ALREADY_FRIEND, Http.PopErrorCode());
				}
				finally
				{
					Config.NUMB_SERVER = url;
				}
			}
		}
	}
}
