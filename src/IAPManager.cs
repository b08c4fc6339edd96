/*
 * Builds one comma-separated SKU list from a fixed prefix and item names, and passes it to the
 * Android plugin's billing setup only when the language is Fa. Purchases and subscriptions are
 * launched through the plugin with a payload of the item type name and index, such as "Gold,2",
 * and any open popup is closed. Completion reads a "payload;token" string saved in PlayerPrefs,
 * splits it back into type and id, and forwards a purchase to PacketManager.ShopBuyItem. Store
 * errors at or below code 20 go back and show a toast.
 */
using UnityEngine;


public class IAPManager : MonoBehaviour
{
    public enum ItemType
    {
        Test, Gold, Pack, Subscription
    }
    public string RSAKey;
    public static IAPManager Me;

    /// <summary>
    /// Every SKU starts with this prefix, as in "BMPack1".
    /// </summary>
    public const string PREFIX = "BM";
    public static string TestPack = PREFIX + "TestPack";
	/// <summary>
	/// The array index is the itemId that BuyMarketItem and the payload use.
	/// </summary>
	public static string[] GoldItemNames = { PREFIX + "1SmallGold", PREFIX + "2MediumGold", PREFIX + "3LargeGold", PREFIX + "4ExlargeGold", PREFIX + "5HugeGold", PREFIX + "6ExHugeGold", PREFIX + "7UnblieveGold" };
    public static string[] PackItemNames = { PREFIX + "Pack1", PREFIX + "Pack2",  PREFIX + "Pack3", PREFIX + "Pack4",  PREFIX + "Pack5", PREFIX + "Pack6" };
	public static string[] AccountItemNames = { PREFIX + "Monthly", PREFIX + "Yearly" };


    void Awake()
    {
        Me = this;
    }

    void Start() 
    {
        string allSKUs = string.Empty;
        foreach (string item in GoldItemNames)
            allSKUs += string.Format("{0},", item);
        foreach (string item in PackItemNames)
            allSKUs += string.Format("{0},", item);
        foreach (string item in AccountItemNames)
            allSKUs += string.Format("{0},", item);
        // The list ends with "patchItem" after the last comma, so it has no trailing separator.
        allSKUs += "patchItem";

        if (GameDic.CurEnumLang == EnumLangs.Fa)
            AndroidPlugin.InitIAP(RSAKey, CommonDB.BundleID, allSKUs);
    }

    public void onMarketItemsRefreshFinished(string allSKUs)
    {

    }

    public static void BuyMarketItem(ItemType itemType, int itemId)
    {
        string sku = string.Empty;
        // Any other type, including Subscription, leaves the SKU empty.
        switch (itemType)
        {
        case ItemType.Test:
            sku = TestPack;
            break;
        case ItemType.Gold:
            // An itemId outside the array throws IndexOutOfRangeException.
            sku = GoldItemNames[itemId];
            break;
        case ItemType.Pack:
            sku = PackItemNames[itemId];
            break;
        }

        string payload = string.Format("{0},{1}", itemType, itemId);

        AndroidPlugin.CallPluginFunc("launchPurchaseFlow", sku, payload);

        if (GUIManager.CurrentPopup != null)
            GUIManager.GoBacK();

        ZenrilorAnalytics.AddTag(string.Format("{0}_Cliked", sku), 1);
    }

    public static void RecoverShopItems()
    {
        Me.onBuyMarketItemFinished();
    }

    void onBuyMarketItemFinished()
    {
        if (PlayerPrefs.HasKey("iap_item"))
        {
            // The stored value must hold at least "payload;token", with the payload as
            // "TypeName,id". A malformed value throws from the indexing, Enum.Parse or int.Parse.
            string[] iapParams = PlayerPrefs.GetString("iap_item").Split(';');
            string payload = iapParams[0];
            string token = iapParams[1];

            ItemType itemType = (ItemType)System.Enum.Parse(typeof(ItemType), payload.Split(',')[0]);
            int itemId = int.Parse(payload.Split(',')[1]);

            ZenrilorDebug.Log("Purchase Finished ... Payload = " + payload);
            PacketManager.ShopBuyItem(itemType, itemId, token);
        }
    }
	public static void BuySubsItem(int itemId)
	{
        string itemName = AccountItemNames[itemId];
        string payload = string.Format("{0},{1}", ItemType.Subscription.ToString(), itemId);

        AndroidPlugin.CallPluginFunc("launchSubsFlow", itemName, payload);

        if (GUIManager.CurrentPopup != null)
            GUIManager.GoBacK();

        ZenrilorAnalytics.AddTag("SubsItem_Clicked", 1);
    }

	public void onSubsUpdateFinished()
	{

        if (PlayerPrefs.HasKey("subs_item"))
        {
            string[] subsParams = PlayerPrefs.GetString("subs_item").Split(';');
            string payload = subsParams[0];
            string token = subsParams[1];

            ItemType itemType = ItemType.Subscription;
            int itemId = int.Parse(payload.Split(',')[1]);

            ZenrilorDebug.Log("Subscription Finished ... Payload = " + payload);
        }
    }

    public void onUnexpectedErrorInStore(string payload)
    {
        if (int.Parse(payload) <= 20) // to avoid user cancelled error
            UnsuccessfulBuy(GameDic.tr(Dic.unexpected_error));
    }

    public static void UnsuccessfulBuy(string title)
    {
        // Navigates back first, then shows the message as a toast for duration 1.
        GUIManager.GoBacK();
        GUIManager.ShowToast(title, 1);
    }
}
