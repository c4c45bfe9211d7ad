// Plain stand-in for the app store's billing service: every purchase the game asks for answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
    public static class Store
    {
        static readonly HashSet<string> s_Owned = new HashSet<string>();

        static Store()
        {
            Engine.s_ResetHooks.Add(s_Owned.Clear);
        }

        /// <summary>Raised with the product when a purchase goes through.</summary>
        public static event Action<string> OnPurchased;

        /// <summary>Asks to buy: the answer is always "not paid".</summary>
        public static void Buy(string productId, Action<bool> done) => done?.Invoke(false);

        public static bool IsOwned(string productId) => s_Owned.Contains(productId);

        /// <summary>For a test's own use only: the store reports the product as bought.</summary>
        public static void SetPurchasedForTest(string productId)
        {
            s_Owned.Add(productId);
            OnPurchased?.Invoke(productId);
        }
    }
}
