/*
 * Supplies one layout's bonus settings through a lazily created singleton that is kept in the base
 * class. A price is converted into bonus medals through a rate table. Applying a bonus pushes a
 * form that shows its value, then credits it as medals while the coin cap is temporarily changed.
 */
namespace system.install {
    using kairo;
    using bririlin.unity;
    using bririlin.unity.util;
    using bririlin.unity.form;
    using system.coin;
    using global::form;
    using data;

	/// <summary>
	/// MyInstall
	/// </summary>
	public class MyInstall : InstallManager {
		internal static FormManager fm_;
		internal static main.AppData apdat_;

		private MyInstall() {
            fm_ = FormManager.GetInstance();
            apdat_ = main.AppData.GetInstance();
            LAYOUT_ID = 0;
            BONUS_NAME = "青空ﾒﾀﾞﾙ";
            BONUS_MAX = 9999;
	    }

        /// <summary>
        /// Layout 99 returns only a one-element row, which GetBonusFromPrice skips, so that layout
        /// always yields 0.
        /// </summary>
        internal override int[][] GetBonusItemRateTable() {
            if (LAYOUT_ID == 99) {
                return new int[][]{
				    new int[]{25},
				}; 
            }
            return new int[][]{
				new int[]{  0, 200},
				new int[]{100,  60},
			};
        }  
        
        public static new MyInstall GetInstance() {
			if (InstallManager.instance_ == null){
				InstallManager.instance_ = new MyInstall();
			}
			return (MyInstall)InstallManager.instance_;
		}

        public override void Init() {
            base.Init();
        }

		public override bool ExecuteApplyBonus(BonusItem item) {
            SubForm form = new SubForm(175);
            form.value1_ = item.GetBonusValue();
            fm_.Push(form);
            Provisioning(item);
            return true;
		}

        public override void Provisioning(BonusItem item) {
            MyCoin coin = MyCoin.GetInstance();
            int max = (int)coin.COIN_MAX;
            try {
                // The finally block restores the original cap even if AddMedal throws.
                coin.COIN_MAX = -1;
                apdat_.AddMedal(item.GetBonusValue(), 2);
            } finally {
                coin.COIN_MAX = max;
            }
            base.Provisioning(item);
        }

        public int GetBonusFromPrice(int price) {
            int[][] tab = GetBonusItemRateTable();
            foreach(int[] v in tab) {
                if (v.Length <= 1) continue;
                // Price 0 uses the zero row: 200 / 100 = 2. Price 500 uses the 100 row: 500 * 60 /
                // 100 / 100 = 3, with integer division truncating.
                if (price == 0 && v[0] == 0)
                    return v[1] / 100;
                if (price > 0 && v[0] > 0)
                    return price * v[1] / v[0] / 100;
            }
            return 0;
        }
    }
}
