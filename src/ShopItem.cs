/*
 * Displays one shop entry and handles its buy button. Initialize stores the entry data and fills
 * the icon, name and price. UpdateData then reads the saved purchase count to choose the next
 * level's price and multiplier. Initialize also starts a repeating coroutine whose SlowUpdate
 * recolours the price, swaps the available or unavailable sprites by balance, and destroys the
 * entry once AdditionalCheck fails. OnBuyButtonClick either opens the Shop confirmation window
 * with the current level data or, for real-money items, asks Shop to buy the product ID.
 * Initialize must run first, because every other method reads shopItem.
 */
using System.Collections;
using JsonClasses;
using FentaVo;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour {

    /// <summary>
    /// Multiplier of the next level to buy. It is shown in Count, added to Time in the description
    /// and passed to the confirmation window. It stays 1 unless UpdateData finds a five-level
    /// table.
    /// </summary>
    private int levelMultiplier = 1;

    // переменные элементов префаба
    public Image image;
    public Image panelimage;
    public Text description;
    public Text BuyButtonPrice;
    public Image BuyButtonImage;
    public Image BuyButtonCoinImage;
    public Text Count;
    public Text[] XpText;
    public Image[] XpImage;

    private JsonClasses.ShopItem shopItem; // информация о текущем айтеме
    private int ordedCount; // кол-во уже купленных уровней айтема
    private bool isDisabled; // айтем недоступен для покупки
    /// <summary>
    /// Game-currency price used when the flat shopItem.Price is not positive. It is set here from
    /// the flat price or in UpdateData from the next level, and stays 0 for real-money items.
    /// </summary>
    private int Price;

    /** Задает значения иконкам и текстам */
    public void Initialize(JsonClasses.ShopItem shopItem)
    {
        this.shopItem = shopItem;
        image.sprite = Resources.Load<Sprite>(shopItem.Icon);
        image.SetNativeSize(); 
        description.text = LocalizationManager.GetLocalizedValue(shopItem.Name);
        // Real-money items show the store's localized price string, while the others show their
        // numeric price.
        if (shopItem.Buy_Type != JsonClasses.ShopItem.BUY_TYPE.Money)
        {
            BuyButtonPrice.text = shopItem.Price.ToString();
            Price = (int)shopItem.Price;
        }
        else
            BuyButtonPrice.text = shopItem.LocalizedPrice;
        // Order matters: UpdateData may overwrite the price text and Price with level values, and
        // SetTextColor must compare the balance against that result.
        UpdateData();
        SetTextColor();
        StartCoroutine(SlowUpdate(GameConstants.SlowUpdateTime)); // запуск регулярного вызова отслеживания возможности покупки
    }

    /** Обновляение данных айтема */
    public void UpdateData()
    {
        ordedCount = SaveLoadData.LoadOrderCountData(shopItem.ID);
        // Levels are handled only when the data and both UI arrays have exactly five entries;
        // otherwise the flat price from Initialize stays on the button.
        if (shopItem.shopItemLevel != null && shopItem.shopItemLevel.Length == 5 && XpText.Length == 5 && XpImage.Length == 5)
        {
            // The next level index is ordedCount + 1. For example, ordedCount 1 buys index 2 since
            // 5 > 2, and ordedCount 4 gives 5 > 5 false, so the item counts as finished.
            if (shopItem.shopItemLevel.Length > ordedCount + 1)
            {
                for (int i = 0; i < shopItem.shopItemLevel.Length; i++)
                {
                    XpText[i].text = shopItem.shopItemLevel[i].Level.ToString();
                    if (i == ordedCount + 1)
                    {
                        BuyButtonPrice.text = shopItem.shopItemLevel[i].Price.ToString();
                        Price = shopItem.shopItemLevel[i].Price;
                        levelMultiplier = shopItem.shopItemLevel[i].Multiplier;
                        // A placeholder in the localized name is filled with Time and Time plus
                        // the multiplier, so Time 10 and multiplier 5 give 10 and 15. Otherwise a
                        // positive multiplier is shown as x5 in Count.
                        if (LocalizationManager.GetLocalizedValue(shopItem.Name).Contains("{"))
                        {
                            description.text = string.Format(LocalizationManager.GetLocalizedValue(shopItem.Name), shopItem.Time, shopItem.Time+levelMultiplier);
                        }
                        else
                        {
                            if (shopItem.shopItemLevel[i].Multiplier > 0)
                                Count.text = "x"+levelMultiplier;
                        }
                        // The level stays locked until the player's last challenge level reaches
                        // the required level. isDisabled then keeps the unavailable sprites and
                        // makes the button show ErrorSkillText.
                        if (GameConstants.Challenges.lastLevel < shopItem.shopItemLevel[i].Level)
                        {
                            isDisabled = true;
                            EnableItem(false);
                        }
                    }
                    // Indices up to ordedCount get the fixed colour and later ones white, so
                    // ordedCount 1 colours indices 0 and 1.
                    if (i <= ordedCount)
                        XpImage[i].color = new Color(129f/255f,19f/255f,19f/255f);
                    else
                        XpImage[i].color = Color.white;
                }
            }
            else
            {
                for (int i = 0; i < shopItem.shopItemLevel.Length && i < XpText.Length; i++)
                {
                    XpText[i].text = shopItem.shopItemLevel[i].Level.ToString();
                }
                if (LocalizationManager.GetLocalizedValue(shopItem.Name).Contains("{"))
                {
                    // For a finished item the description uses the last level's multiplier, and
                    // the button text becomes FinishText.
                    description.text = string.Format(LocalizationManager.GetLocalizedValue(shopItem.Name), shopItem.Time, shopItem.Time + shopItem.shopItemLevel[shopItem.shopItemLevel.Length - 1].Multiplier);
                }
                isDisabled = true;
                EnableItem(false);
                BuyButtonPrice.text = LocalizationManager.GetLocalizedValue(shopItem.FinishText);
            }
        }
    }

    /** Раскрашивает текст в красный или черный. Если игроку хватает денег, значит черный, иначе красный */
    private void SetTextColor()
    {
        if (shopItem.Buy_Type == JsonClasses.ShopItem.BUY_TYPE.AB)
        {
            // The flat price is used when it is positive, otherwise the level price. For example,
            // a flat price of 0, a level price of 300 and a balance of 250 give red.
            if (shopItem.Price > 0 ? GameConstants.AlienBlood < shopItem.Price : GameConstants.AlienBlood < Price)
            {
                BuyButtonPrice.color = Color.red;
            }
            else
            {
                BuyButtonPrice.color = Color.black;
            }
        }
        if (shopItem.Buy_Type == JsonClasses.ShopItem.BUY_TYPE.Coin)
        {
            if (shopItem.Price > 0 ? GameConstants.Money < shopItem.Price : GameConstants.Money < Price)
            {
                BuyButtonPrice.color = Color.red;
            }
            else
            {
                BuyButtonPrice.color = Color.black;
            }
        }

    }

    /** Ивент при нажатии на кнопку покупки. Открывает окно подтверждения или выдает ошибку, в зависимости от достатка игрока на счете. */
    public void OnBuyButtonClick()
    {
        if (shopItem.Buy_Type != JsonClasses.ShopItem.BUY_TYPE.Money)
        {
            // A locked or finished item never reaches the affordability check. The message depends
            // on the same index test as UpdateData.
            if (isDisabled)
            {
                if (shopItem.shopItemLevel.Length > ordedCount +1)
                {
                    Utils.ShowPopupOkWindow(string.Format(LocalizationManager.GetLocalizedValue(shopItem.ErrorSkillText),
                        shopItem.shopItemLevel[ordedCount + 1].Level));
                }
                else
                {
                    Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue(shopItem.FinishText));
                }
                return;
            }
            // This stays false for buy types other than AB and Coin, so those go straight to
            // confirmation.
            bool cannotAfford = false;
            switch (shopItem.Buy_Type)
            {
                case JsonClasses.ShopItem.BUY_TYPE.AB:
                    cannotAfford = shopItem.Price > 0 ? GameConstants.AlienBlood < shopItem.Price : GameConstants.AlienBlood < Price;
                    break;                    
                case JsonClasses.ShopItem.BUY_TYPE.Coin:
                    cannotAfford = shopItem.Price > 0 ? GameConstants.Money < shopItem.Price : GameConstants.Money < Price;
                    break;
            }
            if (cannotAfford)
            {
                InitializeTTT.Instance.PlayDefaultButtonSound();
                Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue(shopItem.ErrorMoneyText));
            }
            else
            {
                InitializeTTT.Instance.PlaySound(shopItem.ButtonSound);
                // Confirmation receives the current level, multiplier, price, formatted
                // description and coin sprite, so they must already be up to date from UpdateData.
                Shop.Instance.ShowConfirmationWindow(this, shopItem, ordedCount, levelMultiplier, Price, description.text, BuyButtonCoinImage.sprite);
            }
        }
        else
            if (AdditionalBuyCheck())
            {
                InitializeTTT.Instance.PlaySound(shopItem.ButtonSound);
                Shop.Instance.BuyProductID(shopItem.ID);
            }
            else
            {
                InitializeTTT.Instance.PlayDefaultButtonSound();
                Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Shop_Ordered_Text"));
            }
    }

    /** Ставит в итемы фон и иконку, в зависимости от состояния: активно или неактивно */
    private void EnableItem(bool enable)
    {
        // Passing true has no effect on a disabled item; it still gets the unavailable sprites.
        // Each sprite changes only if its image exists and its path is set.
        if (enable && !isDisabled)
        {
            if (BuyButtonImage != null && !string.IsNullOrEmpty(shopItem.Icon_Background))
            {
                BuyButtonImage.sprite = Resources.Load<Sprite>(shopItem.Icon_Background);
            }
            if (BuyButtonCoinImage != null && !string.IsNullOrEmpty(shopItem.Icon_Coin))
            {
                BuyButtonCoinImage.sprite = Resources.Load<Sprite>(shopItem.Icon_Coin);
            }
        }
        else
        {
            if (BuyButtonImage != null && !string.IsNullOrEmpty(shopItem.Icon_Background_na))
            {
                BuyButtonImage.sprite = Resources.Load<Sprite>(shopItem.Icon_Background_na);
            }
            if (BuyButtonCoinImage != null && !string.IsNullOrEmpty(shopItem.Icon_Coin_na))
            {
                BuyButtonCoinImage.sprite = Resources.Load<Sprite>(shopItem.Icon_Coin_na);
            }
        }
    }

    /** Финальная проверка, будет ли видно скин */
    private bool AdditionalCheck()
    {
        // Returns false once the matching skill is enabled, which makes SlowUpdate destroy this
        // entry. Other IDs always return true.
        if (shopItem.ID.Equals("com.quaravel.fentavo.lernhelmetskill"))
        {
            return !GameConstants.isHelmetEnabled;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.lernkatanaskill"))
        {
            return !GameConstants.isKatanaEnabled;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.lernenergyskill"))
        {
            return !GameConstants.isEnergyEnabled;
        }
        return true;
    }

    /** Финальная проверка, можно ли купить скин */
    private bool AdditionalBuyCheck()
    {
        // Blocks the money and blood doublers once their multiplier is no longer 1, and ad removal
        // once it is active.
        if (shopItem.ID.Equals("com.quaravel.fentavo.coinx2"))
        {
            return GameConstants.Shop.MoneyMultiplier == 1;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.alienbloodx2"))
        {
            return GameConstants.Shop.AlienBloodMultiplier == 1;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.removeads"))
        {
            return !GameConstants.Shop.RemoveAds;
        }
        return true;
    }

    private void OnDestroy()
    {
        StopCoroutine(SlowUpdate(GameConstants.SlowUpdateTime));
    }

    /** Регулярный вызов функции SlowUpdate */
    private IEnumerator SlowUpdate(float deltaTime)
    {
        // The loop never exits by itself; it ends when Unity stops the coroutine along with its
        // object.
        while (true)
        {
            SlowUpdate();
            yield return new WaitForSeconds(deltaTime);
        }
    }

    /** Отслеживает, достаточно ли денег для покупки, и обновляет соотвествующе активность скина */
    private void SlowUpdate() {
            // Runs at every interval so that changes in the balance elsewhere are reflected
            // without reopening the shop.
            SetTextColor();
            if (shopItem.Buy_Type != JsonClasses.ShopItem.BUY_TYPE.Money) {
                if (!shopItem.IsAlienBlood) {
                    // Currency here is chosen by IsAlienBlood, while SetTextColor chooses it by
                    // Buy_Type. An affordable, non-disabled item gets the available sprites.
                    EnableItem(shopItem.Price > 0 ? shopItem.Price <= GameConstants.Money : Price <= GameConstants.Money);
                }
                else {
                    EnableItem(shopItem.Price > 0 ? shopItem.Price <= GameConstants.AlienBlood : Price <= GameConstants.AlienBlood);
                }
                // This check runs after the affordability call, so it overrides that call and
                // forces the unavailable look.
                if (shopItem.shopItemLevel != null && shopItem.shopItemLevel.Length > 1 && shopItem.shopItemLevel.Length < ordedCount) {
                    EnableItem(false);
                }
            }
            else if (!AdditionalBuyCheck()) {
                EnableItem(false);
            }
            // The whole entry is removed from the shop once its skill is already enabled.
            if (!AdditionalCheck()) {
                Destroy(gameObject);
            }
    }
}
