/*
 * Offers to buy the smallest coin pack covering a shortfall and reports the current and needed
 * coins. The confirm button buys through Pay and runs the caller's callback after success. The
 * cancel button only closes the dialog, and the recharge button opens the full recharge shop
 * instead.
 */
using Impeller;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IroncladWar
{
    public class RechargeDialog : MonoBehaviour
    {

        [SerializeField]
        private GameObject buttonCancel;

        [SerializeField]
        private GameObject buttonSure;

        [SerializeField]
        private GameObject buttonRecharge;

        [SerializeField]
        private UILabel content;

        [SerializeField]
        private UILabel content1;

        /// <summary>
        /// Keys are coin amounts and values are prices in yuan; GetSuit scans these in enumeration
        /// order, smallest pack first as written.
        /// </summary>
        private Dictionary<int, int> coinAndRMB = new Dictionary<int, int>
        {
            {300, 2 },      // 300金币换2元
            {900, 6},       // 900金币换6元
            {2400, 12},     // 2400金币换12元
            {5000, 20},    // 5000金币换20元
         
        };

        
        /// <summary>
        /// Maps each pack's coin amount to the product code sent through Pay.
        /// </summary>
        private Dictionary<int, string> coinAndCode = new Dictionary<int, string>
        {
            {5000, Pay.COIN_5000_CODE },
            {2400, Pay.COIN_2400_CODE },
            {900, Pay.COIN_900_CODE },
            {300, Pay.COIN_200_CODE },
        };

        /// <summary>
        /// Returns the first pack whose coin amount covers need minus currentCoin. For example,
        /// need 1000 with 200 held is a shortfall of 800, which picks 900 for 6; a shortfall above
        /// 5000 returns Nothing.
        /// </summary>
        public Maybe<KeyValuePair<int, int>> GetSuit(int need, int currentCoin)
        {
            foreach (var item in coinAndRMB)
            {
                if (need - currentCoin <= item.Key)
                {
                    return item;
                }
            }
            return Maybe.Nothing;
        }

        public void Init(int need, Action action)
        {
            gameObject.SetActive(true);
            var currentCoin = IW_Creator.Instance().GlobalConfig.GetCoin();
            int rmb = 0;
            int coin = 0;
            string code = string.Empty;
            var suit = GetSuit(need, currentCoin);

            // When no pack fits, coin and rmb stay 0 and the code stays empty.
            if (suit.HasValue)
            {
                coin = suit.Value.Key;
                rmb = suit.Value.Value;
                code = coinAndCode[coin];
            }

            content.text = string.Format("[000000]您的当前金币数是[698B22]{0}[-]，所需金币数是[698B22]{1}[-]，[-]", currentCoin, need);
            content1.text = string.Format("[000000]是否花费[698B22]{0}[-]元购买[698B22]{1}[-][-]", rmb, coin);
            // Cancelling only hides the dialog; the caller's callback never runs, so nothing is
            // granted.
            UIEventListener.Get(buttonCancel).onClick = (a) =>
            {
                Utility.HideDialog(gameObject).onComplete = () => 
                    {
                        gameObject.SetActive(false);
                    };
            };

            UIEventListener.Get(buttonSure).onClick = (a) =>
            {

                Camera.main.GetComponent<Pay>().Buy(code, () =>
                {
                    // Adds the bought pack minus the needed amount, paying the caller's price in
                    // one step; e.g. 200 held, need 1000, pack 900 leaves 100.
                    IW_Creator.Instance().GlobalConfig.AddCoin(coin - need);
                    Utility.HideDialog(gameObject).onComplete = () =>
                    {

                        gameObject.SetActive(false);
                        if (action != null)
                        {
                            action();
                        }
                    };

                });

            };

            // The recharge button swaps to the shop with its background and side button shown,
            // passing no callback.
            UIEventListener.Get(buttonRecharge).onClick = (a) =>
            {
                Utility.HideDialog(gameObject).onComplete = () =>
                    { 
                        gameObject.SetActive(false);
                        IW_Creator.Instance().RechargeWidget.Show(null, true, true);
                    };
            };
            Utility.ShowDialog(gameObject);
        }

    }
}
