/*
 * Runs coin purchases through the Android activity in two steps. Buy stores the product code and
 * success callback, then asks the activity to log in. The Java side reports back by calling
 * message on this component by name. A login success sends the stored code to buy; the other
 * success string runs the stored callback.
 */
using Impeller;
using System;
using UnityEngine;
namespace IroncladWar
{
    public class Pay : MonoBehaviour
    {
        public const string COIN_200_CODE = "jj001";
        public const string COIN_900_CODE = "jj0005";
        public const string COIN_2400_CODE = "jj003";
        public const string COIN_5000_CODE = "jj006";

        private Action _action;
        private string _code = string.Empty;



        /// <summary>
        /// Only one purchase is pending at a time; a second Buy overwrites the stored code and
        /// callback.
        /// </summary>
        public void Buy(string code, Action action)
        {
            _code = code;
            _action = action;
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("login");
                }
            }
        }

        public void message(string msg)
        {
            if (msg == "GAMECENTER_SUCCESS")
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        // Clearing the code makes each Buy send at most one buy request, even if
                        // the login success arrives again.
                        if (_code != string.Empty)
                        {
                            jo.Call("buy", _code);
                            _code = string.Empty;
                        }
                    }
                }
            }
            else if (msg == "MI_XIAOMI_GAMECENTER_SUCCESS")
            {
                // The callback is cleared after it runs, so a repeated success message cannot
                // credit coins twice.
                if (_action != null)
                {
                    _action();
                    _action = null;
                }
            }
        }
    }
}
