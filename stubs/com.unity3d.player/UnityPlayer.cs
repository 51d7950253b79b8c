// Stand-in for the Java side of the phone app: the activity (UnityPlayer.currentActivity) with the
// in-app billing plugin's methods that VelrovoGoogleIAB calls through AndroidJavaObject. It answers
// on the next frame by UnitySendMessage, as the plugin does: setup succeeds, prices are listed from
// the store's product list, and a purchase is answered unpaid (the payment is cancelled) unless a
// test approves purchases.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static UnityPlayer currentActivity { get; } = new UnityPlayer();

        // The products as set up in the store: product ID and its listed price.
        static readonly Dictionary<string, string> storeProducts = new Dictionary<string, string>
        {
            { "com.wzc.price2000", "₩2,000" }, { "com.wzc.price5000", "₩5,000" }, { "com.wzc.price10000", "₩10,000" },
            { "com.wzc.price30000", "₩30,000" }, { "com.wzc.price50000", "₩50,000" }, { "com.wzc.price100000", "₩100,000" },
        };

        const string userCancelled = "-1005";

        /// <summary>Tests only: while true, a purchase is paid and delivered.</summary>
        public static bool ApprovePurchases;
        /// <summary>Tests only: a product paid earlier and not yet delivered, handed over by CheckRecoveryPurchase.</summary>
        public static string PendingPurchase;

        string listener;
        string[] skus = new string[0];

        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            Host.Schedule(Time.time, () =>
            {
                var target = GameObject.Find(gameObjectName);
                if (target != null)
                    target.SendMessage(methodName, message);
            });
        }

        public void SetEventListenerObjectName(string name)
        {
            listener = name;
        }

        public void Initilaize(string gameID, bool isFreeGame, bool isDebugMode, string itemCodes, bool isUseVerifySvr)
        {
            skus = itemCodes.Split(',');
            UnitySendMessage(listener, "onSetupFinished", "0");
        }

        public void RequestSKUPrices()
        {
            if (!skus.All(storeProducts.ContainsKey))
            {
                UnitySendMessage(listener, "onRecivedSKUPrice", "Error");
                return;
            }
            UnitySendMessage(listener, "onRecivedSKUPrice", string.Join("@", skus.Select(s => storeProducts[s])));
        }

        public void PurchaseItem(string itemCode)
        {
            Debug.Log("[billing] purchase " + itemCode + (ApprovePurchases ? ": paid" : ": not paid"));
            UnitySendMessage(listener, "onPurchaseStart", itemCode);
            if (ApprovePurchases)
                UnitySendMessage(listener, "onPurchaseFinished", itemCode);
            else
                UnitySendMessage(listener, "onError", userCancelled);
        }

        public void CheckRecoveryPurchase()
        {
            var pending = PendingPurchase;
            PendingPurchase = null;
            UnitySendMessage(listener, "onRecoveryPurchaseStart", pending ?? "");
            if (pending != null)
                UnitySendMessage(listener, "onPurchaseFinished", pending);
        }
    }
}
