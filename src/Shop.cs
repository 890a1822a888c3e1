/*
 * Start reads each shop list from Resources, puts each item's prefab into the area of the same
 * index, and indexes the view and its data by item ID. A purchase paid in game takes two calls.
 * ShowConfirmationWindow stores the order and opens the window, then OnConfirmationOk grants it
 * through Utils.OnBuyButtonClick and refreshes that view and the money. A real-money item goes
 * through Store.Purchase and the same grant, with a price of 0.
 */
using System.Collections.Generic;
using FentaVo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The Shop screen: the items of the three shop lists, each list in its own area, the player's
/// money and alien blood, the confirmation of a purchase, and the store for real-money items.
/// </summary>
public class Shop : MonoBehaviour
{
    public static Shop Instance { get; private set; }

    public Transform[] lists;
    public Text Money;
    public Text AlienBlood;

    public GameObject confirmationWindow;
    public Text confirmationText;
    public Text confirmationDescription;
    public Text confirmationPrice;
    public Image confirmationCoin;

    private static readonly string[] ShopLists = { "JsonData/ShopItems", "JsonData/ShopItemsX3_1", "JsonData/ShopItemsX3_2" };

    /// <summary>
    /// Both are keyed by item ID. An ID repeated across lists keeps only its last view and data,
    /// though every copy is instantiated.
    /// </summary>
    private readonly Dictionary<string, ShopItem> views = new Dictionary<string, ShopItem>();
    private readonly Dictionary<string, JsonClasses.ShopItem> items = new Dictionary<string, JsonClasses.ShopItem>();

    /// <summary>
    /// The pending order is written by ShowConfirmationWindow and read by OnConfirmationOk, and it
    /// is left in place afterwards.
    /// </summary>
    private ShopItem orderedView;
    private JsonClasses.ShopItem orderedItem;
    private int orderedCount;
    private int orderedMultiplier;
    private int orderedPrice;

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(gameObject);
    }

    private void Start()
    {
        // Areas and lists pair by index. The shorter array sets how many lists load, so an extra
        // area stays empty.
        for (int i = 0; i < ShopLists.Length && i < lists.Length; i++)
        {
            // Each list asset must exist, since a null TextAsset has no text to read.
            JsonClasses.ShopItems shopItems = JsonUtility.FromJson<JsonClasses.ShopItems>(Resources.Load<TextAsset>(ShopLists[i]).text);
            foreach (JsonClasses.ShopItem item in shopItems.shopItemsList)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load(item.PrefabPath), lists[i]);
                go.name = item.ID;
                ShopItem view = go.GetComponent<ShopItem>();
                view.Initialize(item);
                views[item.ID] = view;
                items[item.ID] = item;
            }
        }
        UpdateMoney();
    }

    private void Update()
    {
        // On Android the back button arrives as Escape, so it closes the shop too.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseShop();
        }
    }

    private void UpdateMoney()
    {
        Money.text = "$ " + GameConstants.Money.ToString("N0");
        AlienBlood.text = GameConstants.AlienBlood.ToString("N0");
    }

    public void ShowConfirmationWindow(ShopItem view, JsonClasses.ShopItem item, int ordedCount, int multiplier, int price, string description, Sprite coinSprite)
    {
        orderedView = view;
        orderedItem = item;
        orderedCount = ordedCount;
        orderedMultiplier = multiplier;
        orderedPrice = price;
        // Only the confirmation text is localized here; the description is shown as the caller
        // gives it.
        confirmationText.text = LocalizationManager.GetLocalizedValue(item.ConfirmationText);
        confirmationDescription.text = description;
        confirmationPrice.text = price.ToString();
        confirmationCoin.sprite = coinSprite;
        confirmationWindow.SetActive(true);
    }

    public void OnConfirmationOk()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        confirmationWindow.SetActive(false);
        Utils.OnBuyButtonClick(orderedItem, orderedCount, orderedMultiplier, orderedPrice);
        // The item's view and the money texts are read again after the grant, so they show the
        // changed counts and balance.
        orderedView.UpdateData();
        UpdateMoney();
    }

    public void OnConfirmationCancel()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        confirmationWindow.SetActive(false);
    }

    /// <summary>
    /// An item paid with real money goes to the store; only a paid purchase grants it.
    /// </summary>
    public void BuyProductID(string productId)
    {
        if (!Store.Purchase(productId))
        {
            ShowPopupText(LocalizationManager.GetLocalizedValue("Shop_Purchase_Failed"));
            return;
        }
        // Store items are granted with multiplier 1, price 0 and the count saved for the product.
        // productId must be an item ID from the lists, or the dictionary lookup throws.
        Utils.OnBuyButtonClick(items[productId], SaveLoadData.LoadOrderCountData(productId), 1, 0);
        views[productId].UpdateData();
        UpdateMoney();
    }

    public void ShowPopupText(string text)
    {
        Utils.ShowPopupOkWindow(text);
    }

    public void CloseShop()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        SceneManager.LoadScene("MainMenu");
    }
}
