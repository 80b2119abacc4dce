/*
 * Price of an item as a currency type and an amount, with optional unlock data that controls
 * IsUnlocked.
 */
namespace JalveVia
{
	public class CostData {
		public float costs;
		public CurrencyType currencyType;

        public UnlockData unlockData;

        public CostData(CurrencyType t = CurrencyType.NULL, float c = 0){
			this.currencyType = t;
			this.costs = c;
		}

		public CostData(LitJson.JsonData data)
        {
			// Null data, or data without Currency, leaves the fields at their defaults; Cost is
			// read only when Currency exists.
			if (data == null) {
				return;
			}
			if (data.ContainsKey("Currency")) {
				int currency = (int)data ["Currency"];
				int cost = (int)data ["Cost"];
				this.currencyType = (CurrencyType)currency;
				this.costs = (float)cost;
			}
		}

        public bool IsUnlocked
        {
            get
            {
                return unlockData == null || unlockData.IsUnlocked;
            }
        }

    }
}
