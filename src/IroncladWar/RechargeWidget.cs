/*
 * Shows the coin shop window. Each purchase button is bound by index to a product code, and a
 * successful Pay.Buy logs the price, credits coins from the button's ChargeItem, refreshes the
 * coin text and shows a thank-you dialog. The exit button slides the side recharge button back and
 * hides the window, then runs the optional callback. Each Show resets that button to its in
 * position and can slide it out after a short delay.
 */
using Impeller;
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Umeng;
namespace IroncladWar
{
    public class RechargeWidget : MonoBehaviour
    {

        [SerializeField]
        private GameObject[] rechargeButtons;

        [SerializeField]
        private GameObject exitButton;

        [SerializeField]
        private GameObject background;

        [SerializeField]
        private GameObject rechargeButton;

        [SerializeField]
        public UILabel iconCount;

        [SerializeField]
        private Transform RightTwnInPos;

        [SerializeField]
        private Transform RightTwnOutPos;

        [SerializeField]
        private GameObject window;

        /// <summary>
        /// rechargeButtons[i] is bound to codes[i], so there must be no more buttons than the four
        /// codes here.
        /// </summary>
        private string[] codes = new string[] { "jj006", "jj003", "jj0005", "jj001" };

        private Dictionary<string, int> codeAndRMB = new Dictionary<string, int> 
        { 
            {"jj006", 20}, 
            {"jj003", 12}, 
            {"jj0005", 6}, 
            {"jj001", 2} 
        };
        /// <summary>
        /// These coin amounts go only to the analytics call; the credited amount comes from
        /// ChargeItem.
        /// </summary>
        private Dictionary<string, int> codeAndCoin = new Dictionary<string, int> 
        { 
            {"jj006", 5000},
            {"jj003", 2400}, 
            {"jj0005", 900}, 
            {"jj001", 300} 
        };

        public void Show(Action action, bool showBackground = false, bool showRechargeButton = false)
        {
            gameObject.SetActive(true);
            background.gameObject.SetActive(showBackground);
            var creator = IW_Creator.Instance();
            for (int i = 0; i < rechargeButtons.Length; i++)
            {
                // Per-iteration locals keep each click handler bound to its own button and code.
                GameObject button = rechargeButtons[i];
                var code = codes[i];
                var rmb = codeAndRMB[code];
                var coin = codeAndCoin[code];

                UIEventListener.Get(button).onClick = (a) =>
                {
                    Sounds.UI.Click.All.PlayRandom();
                    Camera.main.GetComponent<Pay>().Buy(code, () =>
                      {
                          Umeng.GA.Pay(rmb, Umeng.GA.PaySource.支付宝, coin);
                          // ChargeItem is found on the button or an ancestor; its base plus extra
                          // coins are what get credited.
                          var charge = button.GetComponentInParent<ChargeItem>();
                          creator.GlobalConfig.AddCoin(charge._coin + charge._extra);           
                          Utility.SetCoinText();
                          creator.Dialog.Show("购买成功", "[008900]感谢您的支持！[-]", IroncladWar_Dialog.ButtonType.Yes,
                              false, () => { }, "好的", "", () => { }, 38, 6);
                      });
                };
            }

            UIEventListener.Get(exitButton).onClick = (a) =>
            {
                Sounds.UI.Click.All.PlayRandom();
                // On exit the side button slides back to the in position over the dialog's out
                // time while the window hides.
                LeanTween.moveLocalX(rechargeButton, RightTwnInPos.localPosition.x, creator.GlobalConfig.DialogTwnOutTime);

                Utility.HideDialog(window).onComplete = () => 
                    {
                        gameObject.SetActive(false);
                        if (action != null) action();
                    };
            };
            Utility.ShowDialog(window);
            // The side button is placed at the in position right away, so every Show starts from
            // the same place.
            Vector3 pos = rechargeButton.transform.localPosition;
            pos.x = RightTwnInPos.localPosition.x;
            rechargeButton.transform.localPosition = pos;
            if (showRechargeButton)
            {
                // When requested, the side button slides to the out position 0.1 seconds after the
                // window starts showing.
                LeanTween.delayedCall(0.1f, () =>
                    {
                        LeanTween.moveLocalX(rechargeButton, RightTwnOutPos.localPosition.x, creator.GlobalConfig.DialogTwnInTime);
                    });
            }

        }
    }
}
