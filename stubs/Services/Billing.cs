// Stand-in for the app store's in-app billing. No purchase is ever paid: the answer comes from
// the IsPaid hook, which answers false unless a test sets it.
using System;
using UnityEngine;

public static class Billing
{
    public static Func<string, bool> IsPaid = Unpaid;

    private static bool Unpaid(string productId)
    {
        return false;
    }

    public static void Purchase(string productId, Action<bool> onResult)
    {
        Func<string, bool> answer = IsPaid;
        bool paid = answer != null && answer(productId);
        Debug.Log("[billing] " + productId + (paid ? ": paid" : ": not paid"));
        if (onResult != null) onResult(paid);
    }

    internal static void ClearStatics()
    {
        IsPaid = Unpaid;
    }
}
