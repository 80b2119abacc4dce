/*
 * Shows a price on a button: SetCost chooses the icon and background sprites from the currency
 * type and writes the amount, and SetAction sets the label. The UI check requires a Button, the
 * four child references, and the coin and diamond sprites and backgrounds. The RMB sprites are not
 * checked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalveVia
{
	public class CurrencyButton : MonoBehaviourUICheckable
	{
		//Using Button to make use of transition in pressed state and some Button events.
		[SerializeField]
		protected Image currencyIcon = null;

		[SerializeField]
		protected Image currencyBG = null;

		[SerializeField]
		protected Text amountText = null;

		[SerializeField]
		protected Text actionText = null;

		[SerializeField]
		protected Sprite coinSprite = null;
		[SerializeField]
		protected Sprite coinBgSprite = null;

		[SerializeField]
		protected Sprite diamondSprite = null;

		[SerializeField]
		protected Sprite diamondBgSprite = null;

		[SerializeField]
		protected Sprite rmbSprite = null;

		[SerializeField]
		protected Sprite rmbBGSprite = null;

		protected override UICheck checkUIValidation(UICheck uiCheck)
		{
			return uiCheck.hasComponent<Button>(string.Empty)
				.contains(currencyIcon, "CurrencyIcon")
				.contains(currencyBG, "CurrencyBG")
				.contains(amountText, "AmountText")
				.contains(actionText, "ActionText")
				.and(coinSprite != null, "coin_sprite")
				.and(diamondSprite != null, "diamond_sprite")
				.and(coinBgSprite != null, "coin BG")
				.and(diamondBgSprite != null, "diamond BG");
		}

		public void SetAction(string str)
		{
			actionText.text = str;
		}

		public void SetCost(CostData cost)
		{
			if (cost == null)
			{
				// A null cost leaves the button as it was.
				return;
			}

			if (cost.currencyType == CurrencyType.Coin)
			{
				currencyIcon.sprite = coinSprite;
				currencyBG.sprite = coinBgSprite;
			}
			else if (cost.currencyType == CurrencyType.Diamond)
			{
				currencyIcon.sprite = diamondSprite;
				currencyBG.sprite = diamondBgSprite;
			}
			else if (cost.currencyType == CurrencyType.EXT_RMB)
			{
				currencyIcon.sprite = rmbSprite;
				currencyBG.sprite = rmbBGSprite;
			}
			else
			{
				// Unknown currency types clear both sprites, but the amount is still written
				// below.
				currencyIcon.sprite = null;
				currencyBG.sprite = null;
			}

			amountText.text = cost.costs.ToString();
		}
	}
}
