/*
 * A MonoBehaviour created lazily on a new GameObject named ValuePotionManager the first time
 * Instance is read while no instance is set. OpenInterstitial stores the given handler and calls
 * it at once. OnRequestPurchaseHandler records the product, campaign and content IDs and calls
 * that same stored handler again. The tracking methods and Start have empty bodies, and the other
 * On* handlers only log.
 */
using System.Collections.Generic;

using UnityEngine;

public class ValuePotion : MonoBehaviour
{
    public enum VPInterstitial
    {
        Gold_Shop,
        Consume_Gold,
    }

    public delegate void FnPurchaseHandler();
    public FnPurchaseHandler PurchaseHandler;

    /// <summary>
    /// Entries match the VPInterstitial members in the same order and spelling.
    /// </summary>
    private static string[] m_sInterstitials = new string[]
    {
        "Gold_Shop",
        "Consume_Gold",
    };


    /// <summary>
    /// The field is public and static, so other code can also set it. Instance replaces it only
    /// while it is null.
    /// </summary>
    public static ValuePotion m_pInstance = null;
    public static ValuePotion Instance
    {
        get
        {
            // 先確認場上存不存在 Manager
            if (m_pInstance == null)
            {
                // 如果場上不存在的話，則直接加上
                Init();
            }

            return m_pInstance;
        }
    }

    public static void Init()
    {
        // Each call creates a new GameObject and overwrites m_pInstance. Calling Init directly
        // while an instance exists therefore leaves a second manager in the scene.
        GameObject go = new GameObject("ValuePotionManager");
        m_pInstance = go.AddComponent<ValuePotion>();
    }

    public void OpenInterstitial(VPInterstitial interstitial, FnPurchaseHandler handler)
    {
        // The handler replaces any earlier one and runs at once when not null. It stays stored, so
        // a later OnRequestPurchaseHandler runs it again.
        PurchaseHandler = handler;

        if (PurchaseHandler != null)
        {
            PurchaseHandler();
        }
    }

    private string m_productId;
    private string m_campaignId;
    private string m_contentId;

    public void TrackPurchaseEvent(string eventName, double revenueAmount, string currency)
    {
    }

    public void TrackPurchaseEvent(string eventName, double revenueAmount, string currency, string orderId)
    {
    }

    public void TrackEvent(string eventName, double eventValue)
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    public void OnCacheInterstitialHandler(string location)
    {
        Debug.Log("OnCacheInterstitial, " + location);
    }

    public void OnFailToCacheInterstitialHandler(string location, string errorMessage)
    {
        Debug.Log("OnFailToCacheInterstitial, " + location + ", " + errorMessage);
    }

    public void OnOpenInterstitialHandler(string location)
    {
        Debug.Log("OnOpenInterstitial, " + location);
    }

    public void OnFailToOpenInterstitialHandler(string location, string errorMessage)
    {
        Debug.Log("OnOpenInterstitial, " + location + ", " + errorMessage);
    }

    public void OnCloseInterstitialHandler(string location)
    {
        Debug.Log("OnCloseInterstitial, " + location);
    }

    public void OnRequestOpenUrlHandler(string location, string url)
    {
        Debug.Log("OnRequestOpenUrl, " + location + ", " + url);
    }

    public void OnRequestPurchaseHandler(string location, string name, string productId, int quantity, string campaignId, string contentId)
    {
        Debug.Log("OnRequestPurchase, " + location + ", " + name + ", " + productId + ", " + quantity.ToString() + ", " + campaignId + ", " + contentId);

        // Each request overwrites the IDs from the previous one.
        m_productId = productId;
        m_campaignId = campaignId;
        m_contentId = contentId;

        if (PurchaseHandler != null)
        {
            PurchaseHandler();
        }
    }

    public void OnRequestRewardsHandler(string location, Dictionary<string, object>[] rewards)
    {
        Debug.Log("OnRequestReward, " + location);

        for (int i = 0; i < rewards.Length; i++)
        {
            // Each reward dictionary must contain "name" and "quantity" keys, or the indexer
            // throws KeyNotFoundException. A null quantity value throws on ToString.
            Debug.Log(i.ToString() + ": " + rewards[i]["name"] + ", " + rewards[i]["quantity"].ToString());
        }
    }
}
