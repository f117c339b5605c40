using System;
using UnityEngine;

public class PurchaseManager : MonoBehaviour
{
    /// <summary>
    /// One fewer of the item owned, not below zero.
    /// </summary>
    public static void RemoveOne(string shopItemId)
    {
        var key = "bsOwned" + shopItemId;
        PlayerPrefs.SetInt(key, Math.Max(0, PlayerPrefs.GetInt(key, 0) - 1));
        PlayerPrefs.Save();
    }
}
