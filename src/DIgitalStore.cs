/*
 * Runs the game's shop. On Awake it registers five real-money products with Unity IAP, and it
 * sells coin-priced customisations and battery refills from the serialized Items list. Coin
 * purchases share one confirmation dialog, and each Purchase* call replaces that dialog's OK and
 * Cancel listeners. OK calls PurchseItemLocal, which deducts coins from ProfileManager's stats and
 * saves. Real-money purchases start in PurchaseRealItem and come back through ProcessPurchase or
 * OnPurchaseFailed into the two Fullfill overloads, which check receipts, grant rewards and show a
 * result popup. Instance is only set once this component has run Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Collections;
using System;
using System.Collections.Generic;

public class DIgitalStore : MonoBehaviour, IStoreListener
{

    /// <summary>
    /// Assigned unconditionally in Awake, so the last instance to awake wins, and it stays null
    /// until one has.
    /// </summary>
    public static DIgitalStore _instance;
    /// <summary>
    /// One shop entry as edited in the inspector. Purchases look it up by ItemID, and
    /// PurchseItemLocal also requires _itemtype to match. Of its fields, only ItemQuadatecPrice is
    /// read here.
    /// </summary>
    [Serializable]
    public class Digital_Item
    {
        public enum CurrencyType
        {
            QuadatecCoins,
            RealCurrency
        }
        public enum ItemType
        {
            QuadatecCar,
            QuadatecFlag,
            BatteryRecharger,
            BoostChange,
            CarColorChange,
            flagchange
        }
        public ItemType _itemtype;
        public CurrencyType _currencyType;
        public int ItemID;
        public string ItemName;
        public float ItemRealPrice;
        public int ItemQuadatecPrice;
        public bool ItemPurchased;

    }

    /// <summary>
    /// Must hold entries with IDs 101, 201, 202 and 301. The Purchase* dialogs use the result of
    /// Items.Find for these IDs directly, so a missing entry gives null and a
    /// NullReferenceException.
    /// </summary>
    public List<Digital_Item> Items = new List<Digital_Item>();
    /// <summary>
    /// One confirmation dialog reused by all four coin purchases. GeneralInformation holds the
    /// question or the low-balance prompt, and PriceText holds the price or the shop label.
    /// </summary>
    public GameObject ConformPurchase;
    public Text GeneralInformation, PriceText;
    public Button Button_Ok, Button_Cancle;

    public GameObject Screen_Success;
    public AudioSource AS_success;

    /// <summary>
    /// BattryFullMsg replaces the dialog when energy is already full. Screen_Battry hosts the
    /// charge animation, and AS_Loop plays under it.
    /// </summary>
    public GameObject BattryFullMsg, Screen_Battry;
    public AudioSource AS_Loop;
    public Image Battry_fill;
    public Text Battry_PER;
    private float FillPer;
    public static DIgitalStore Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
        // Initialization is asynchronous: the store later calls OnInitialized, which stores the
        // controller, or OnInitializeFailed. Two products are non-consumable and three are
        // consumable, and Fullfill matches these same ID strings.
        UnityPurchasing.Initialize(this, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance())
            .AddProduct("quadatec.removeads", ProductType.NonConsumable).AddProduct("quadatec.lifetimebattery", ProductType.NonConsumable)
            .AddProduct("quadatec.smallpack", ProductType.Consumable).AddProduct("quadatec.mediumpack", ProductType.Consumable)
            .AddProduct("quadatec.largepack", ProductType.Consumable));
    }
    /// <summary>
    /// Starts a real-money purchase; the store answers through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void PurchaseRealItem(string productId)
    {
        // controller is only assigned in OnInitialized, so this requires the store to have
        // finished initializing.
        controller.InitiatePurchase(productId);
    }

    /// <summary>
    /// Scans Items for entries matching both type and itemid. The first match the player can afford
    /// is charged and returns true. A match the player cannot afford does not stop the scan. With
    /// no match, or no affordable match, it returns false and coins are unchanged.
    /// </summary>
    public bool PurchseItemLocal(Digital_Item.ItemType type, int itemid)
    {
        {
            foreach (Digital_Item I in Items)
            {
                if (I._itemtype == type)
                {
                    if (I.ItemID == itemid)
                    {
                        if (AuthenticatePurchseLocal(I.ItemQuadatecPrice))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Deducts and saves only when the balance covers the price, and an equal balance is enough.
    /// For example, 500 coins and a price of 300 leaves 200, while a price of 600 returns false and
    /// leaves 500.
    /// </summary>
    internal bool AuthenticatePurchseLocal(int price)
    {
        if (ProfileManager.Instance.Pstats.Currency1 >= price)
        {
            ProfileManager.Instance.Pstats.Currency1 -= price;
            ProfileManager.Instance.SaveGame();
            return true;
        }
        else
            return false;
    }
    /// <summary>
    /// Shows the success screen and sound after a coin customisation.
    /// </summary>
    void ShowPurchase()
    {
        Screen_Success.SetActive(true);
        AS_success.Play();
        // Invoke finds the method by its name string, so renaming HidePurchse stops the 3-second
        // auto-hide without any compile error.
        Invoke("HidePurchse", 3.0f);
    }
    void HidePurchse()
    {
        Screen_Success.SetActive(false);
    }
    /// <summary>
    /// Energy uses a 0–10 scale. newdata is clamped to 10 so the animation target never exceeds a
    /// full battery, while olddata is used as given.
    /// </summary>
    public void ShowPurchase2(float olddata, float newdata)
    {
        if (newdata > 10)
        {
            newdata = 10;
        }
        Screen_Battry.SetActive(true);
        StartCoroutine(AnimBattry(olddata, newdata));
    }

    /// <summary>
    /// Counts old up towards newval while driving the label and fill: old 4.5 shows "45%" with fill
    /// 0.45. The colour is picked from the value before each step: under 4 red, under 7 yellow,
    /// otherwise green.
    /// </summary>
    IEnumerator AnimBattry(float old,float newval)
    {
        
        
        AS_Loop.loop = true;
        AS_Loop.Play();

        // Because the condition is <=, the final step can push old up to one increment past newval
        // before the loop exits.
        while (old <= newval)
        {
            if (old < 4)
            {
                Battry_PER.color = Color.red; Battry_fill.color = Color.red;
            }
                
            else if (old < 7)
            {
                Battry_PER.color = Color.yellow; Battry_fill.color = Color.yellow;
            }
            else
            {
                Battry_PER.color = Color.green; Battry_fill.color = Color.green;
            }
                    
            if (Screen_Battry.activeSelf)
            {
                // Each step adds five fixed time steps of charge. With a fixed step of 0.02 that
                // is 0.1, one percent on the label, so one unit of energy takes ten steps.
                old += Time.fixedDeltaTime * 5f;
                Battry_PER.text = (int)(old * 10) + "%";
                Battry_fill.fillAmount = old * 0.1f;
                yield return new WaitForSeconds(Time.fixedDeltaTime / 5);
            }
            else
            {
                // Closing the battery screen mid-animation ends the loop at once, and the loop
                // sound is still stopped below.
                old = newval;
                break;
            }
        }
        AS_Loop.Stop();
        yield return new WaitForSeconds(0.5f);
        // The screen hides itself half a second after the count finishes.
        Screen_Battry.SetActive(false);
        yield return null;
    }
    /// <summary>
    /// Prepares the dialog for item 101, one unit of energy. When coins are short, only the texts
    /// change to the shop prompt; OK stays wired to the purchase, which then fails and opens screen
    /// 22. When affordable but energy is already 10 or more, the full-battery message replaces the
    /// dialog.
    /// </summary>
    public void PurchaseBattery()
    {
       
        ConformPurchase.SetActive(true);
        GeneralInformation.text = "" + LocalizationLang.Instance.DynamicString("DO YOU WANT TO FILL 10% BATTERY?") + "";
        // Clearing first means each button runs only the latest dialog's handler.
        // RemoveAllListeners removes only runtime listeners, so any set in the inspector still
        // run.
        Button_Ok.onClick.RemoveAllListeners();

        {

            PriceText.text = "" + (Items.Find(x => x.ItemID == 101)).ItemQuadatecPrice + "";


            if (Items.Find(x => x.ItemID == 101).ItemQuadatecPrice > ProfileManager.Instance.Pstats.Currency1)
            {
                GeneralInformation.text = "" + LocalizationLang.Instance.DynamicString("YOU HAVE INSUFFICIENT BALANCE!! \n  PLEASE VISIT COIN SHOP!!") + "";
                PriceText.text = "" + LocalizationLang.Instance.DynamicString("SHOP!") + "";
            }
            else
            {
                if (ProfileManager.Instance.Pstats.Energy >= 10)
                {
                    BattryFullMsg.SetActive(true);
                    ConformPurchase.SetActive(false);
                }
            }
        }
        Button_Ok.onClick.AddListener(() =>
        {
            if (PurchseItemLocal(DIgitalStore.Digital_Item.ItemType.BatteryRecharger, 101))
            {
                // Coins are charged in this branch too. RefillBatteries is counted and Energy is
                // set to exactly 10, with no animation.
                if (ProfileManager.Instance.Pstats.Energy >= 10)
                {
                    ProfileManager.Instance.Pstats.RefillBatteries++;
                    ProfileManager.Instance.Pstats.Energy = 10;
                }
                else
                {
                    // The animation starts from the current value before Energy is incremented, so
                    // energy 6 animates from 6 to 7. The save follows the increment.
                    ShowPurchase2(ProfileManager.Instance.Pstats.Energy, ProfileManager.Instance.Pstats.Energy + 1);
                    ProfileManager.Instance.Pstats.RefillBatteries++;
                    ProfileManager.Instance.Pstats.Energy++;
                    ProfileManager.Instance.SaveGame();
                }
            }
            else
            {
                // Reached whenever PurchseItemLocal returned false.
                UI_Manager.Instance.EnterScreen(22);
            }
            ConformPurchase.SetActive(false);
        });
        Button_Cancle.onClick.RemoveAllListeners();

        Button_Cancle.onClick.AddListener(() =>
        {
            // Battery cancel reuses the car colour reset.
            CCOf();

        });



    }
    /// <summary>
    /// Same dialog flow for item 202. On success the counter is bumped and the colour confirmed. On
    /// failure, screen 22 opens and the colour is reset with the same call Cancel uses.
    /// </summary>
    public void PurchaseCarColor()
    {
        
        ConformPurchase.SetActive(true);
        GeneralInformation.text = "" + LocalizationLang.Instance.DynamicString("DO YOU WANT TO CHANGE CAR COLOR?") +"";
        Button_Ok.onClick.RemoveAllListeners();
        {

            PriceText.text = "" + (Items.Find(x => x.ItemID == 202)).ItemQuadatecPrice + "";
            if (Items.Find(x => x.ItemID == 202).ItemQuadatecPrice > ProfileManager.Instance.Pstats.Currency1)
            {
                GeneralInformation.text = "" + LocalizationLang.Instance.DynamicString("YOU HAVE INSUFFICIENT BALANCE!! \n  PLEASE VISIT COIN SHOP!!") + "";
                PriceText.text = "" + LocalizationLang.Instance.DynamicString("SHOP!") + "";
            }
        }
        Button_Ok.onClick.AddListener(() =>
        {
            if (PurchseItemLocal(DIgitalStore.Digital_Item.ItemType.CarColorChange, 202))
            {
                CCO();
                ShowPurchase();
            }
            else
            {
                UI_Manager.Instance.EnterScreen(22);
                CCOf();
            }

            ConformPurchase.SetActive(false);
        });
        Button_Cancle.onClick.RemoveAllListeners();
        Button_Cancle.onClick.AddListener(() =>
        {
            CCOf();

        });
    }
    /// <summary>
    /// Same dialog flow for item 201. Failure resets the boost colour before opening screen 22, and
    /// Cancel uses the same reset.
    /// </summary>
    public void PurchaseCarBoost()
    {
        
        ConformPurchase.SetActive(true);
        GeneralInformation.text = "" + LocalizationLang.Instance.DynamicString("DO YOU WANT TO CHANGE BOOST COLOR?") + "";
        Button_Ok.onClick.RemoveAllListeners();
        {

            PriceText.text = "" + (Items.Find(x => x.ItemID == 201)).ItemQuadatecPrice + "";
            if (Items.Find(x => x.ItemID == 201).ItemQuadatecPrice > ProfileManager.Instance.Pstats.Currency1)
            {               
                    GeneralInformation.text = "" + LocalizationLang.Instance.DynamicString("YOU HAVE INSUFFICIENT BALANCE!! \n  PLEASE VISIT COIN SHOP!!") + "";
                    PriceText.text = "" + LocalizationLang.Instance.DynamicString("SHOP!") + "";                
            }
        }
        Button_Ok.onClick.AddListener(() =>
        {
            if (PurchseItemLocal(DIgitalStore.Digital_Item.ItemType.BoostChange, 201))
            {
                CbpO();
                ShowPurchase();
            }
            else
            {
                CbpOf();
                UI_Manager.Instance.EnterScreen(22);
            }

            ConformPurchase.SetActive(false);
        });
        Button_Cancle.onClick.RemoveAllListeners();
        Button_Cancle.onClick.AddListener(() =>
        {
            CbpOf();

        });
    }
    /// <summary>
    /// Same dialog flow for item 301. Both failure and Cancel revert through FCF.
    /// </summary>
    public void PurchaseCarFlag()
    {
       
        ConformPurchase.SetActive(true);
        GeneralInformation.text = "" + LocalizationLang.Instance.DynamicString("DO YOU WANT TO CHANGE CAR FLAG?") + "";
        Button_Ok.onClick.RemoveAllListeners();
        
        {

            PriceText.text = "" + (Items.Find(x => x.ItemID == 301)).ItemQuadatecPrice + "";
            if (Items.Find(x => x.ItemID == 301).ItemQuadatecPrice > ProfileManager.Instance.Pstats.Currency1)
            {
               
                    GeneralInformation.text = "" + LocalizationLang.Instance.DynamicString("YOU HAVE INSUFFICIENT BALANCE!! \n PLEASE VISIT COIN SHOP!!") + "";
                    PriceText.text = "" + LocalizationLang.Instance.DynamicString("SHOP!") + "";
                
            }
        }

        Button_Ok.onClick.AddListener(() =>
        {
            if (PurchseItemLocal(DIgitalStore.Digital_Item.ItemType.flagchange, 301))
            {
                FCO();
                ShowPurchase();

            }

            else
            {
                FCF();
                UI_Manager.Instance.EnterScreen(22);
            }

            ConformPurchase.SetActive(false);
        });

        Button_Cancle.onClick.RemoveAllListeners();

        Button_Cancle.onClick.AddListener(() =>
        {
            FCF();

        });
    }
    /// <summary>
    /// Each successful colour, boost or flag purchase increments CarCustCounter before the UI
    /// confirms it. CCO, CbpO and FCO differ only in their UI call.
    /// </summary>
    void CCO()
    {
        ProfileManager.Instance.Pstats.CarCustCounter++;
        UI_Manager.Instance.CarColorOk();
    }
    void CCOf()
    {

        UI_Manager.Instance.CarColorCancle();
    }
    void CbpO()
    {
        ProfileManager.Instance.Pstats.CarCustCounter++;
        UI_Manager.Instance.BoostParticlesColorOK();
    }
    void CbpOf()
    {
        UI_Manager.Instance.BoostParticlesColorReset();
    }
    void FCO()
    {
        ProfileManager.Instance.Pstats.CarCustCounter++;
        UI_Manager.Instance.FlagOk();
    }
    /// <summary>
    /// The flag revert has no UI reset call; it reloads the profile's startup data instead.
    /// </summary>
    void FCF()
    {
        ProfileManager.Instance.LoadStartupData();
    }
    /// <summary>
    /// Result popup shared by both Fullfill overloads. Its header and message texts are overwritten
    /// before each showing.
    /// </summary>
    public GameObject POPUP_SUCCESS;
    public Text _MessageText;
    public Text _HeaderText;

    /// <summary>
    /// Checks the receipt against the embedded Google Play and Apple tangle data and this app's
    /// identifier. Validate throws IAPSecurityException for a receipt that fails, which sets valid
    /// to false and grants nothing.
    /// </summary>
    public void Fullfill(Product product, PurchaseEventArgs e)
    {
        bool valid = true;
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            IPurchaseReceipt[] result = validator.Validate(e.purchasedProduct.receipt);
            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");

            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            valid = false;
        }
        if (valid)
        {
            // Products are matched by ID string, so these must stay equal to the IDs registered in
            // Awake. Each case saves, calls InitializeProfile and sets the popup texts. The
            // non-consumables set a flag, and the packs add 8000, 22500 or 150000 coins.
            switch (e.purchasedProduct.definition.id)
            {
                case "quadatec.removeads":
                    {
                        ProfileManager.Instance.Pstats._IsPlayerPurchasedRemoveAds = true;
                        ProfileManager.Instance.SaveGame();
                        ProfileManager.Instance.InitializeProfile();
                        _HeaderText.text = "" + LocalizationLang.Instance.DynamicString("PURCHASE SUCCESS!") + "";
                        _MessageText.text = "" + LocalizationLang.Instance.DynamicString("ADS REMOVED!!") + "";
                        break;
                    }
                case "quadatec.lifetimebattery":
                    {
                        ProfileManager.Instance.Pstats._IsPlayerPurchasedBattries = true;
                        ProfileManager.Instance.SaveGame();
                        ProfileManager.Instance.InitializeProfile();
                        _HeaderText.text = "" + LocalizationLang.Instance.DynamicString("PURCHASE SUCCESS!") + "";
                        _MessageText.text = "" + LocalizationLang.Instance.DynamicString("THANK YOU \n NOW YOU CAN ENJOY UNLIMITED BATTERY FOR LIFE!") + "";
                        // Reports progress 99999 on an achievement through SocialManager.
                        SocialManager.Instance.ReportAchivementsLocalGlobal("CgkIsfrJoMEZEAIQJQ", 99999);
                        break;
                    }
                case "quadatec.smallpack":
                    {
                        ProfileManager.Instance.Pstats.Currency1 += 8000;
                        ProfileManager.Instance.SaveGame();
                        ProfileManager.Instance.InitializeProfile();
                        _HeaderText.text = "" + LocalizationLang.Instance.DynamicString("PURCHASE SUCCESS!") + "";
                        _MessageText.text = "" + 8000 + LocalizationLang.Instance.DynamicString("COINS ADDED TO ACCOUNT!") + "";
                        break;
                    }
                case "quadatec.mediumpack":
                    {
                        ProfileManager.Instance.Pstats.Currency1 += 22500;
                        ProfileManager.Instance.SaveGame();
                        ProfileManager.Instance.InitializeProfile();
                        _HeaderText.text = "" + LocalizationLang.Instance.DynamicString("PURCHASE SUCCESS!") + "";
                        _MessageText.text = "" + 22500 + LocalizationLang.Instance.DynamicString("COINS ADDED TO ACCOUNT!") + "";
                        break;
                    }
                case "quadatec.largepack":
                    {
                        ProfileManager.Instance.Pstats.Currency1 += 150000;
                        ProfileManager.Instance.SaveGame();
                        ProfileManager.Instance.InitializeProfile();
                        _HeaderText.text = "" + LocalizationLang.Instance.DynamicString("PURCHASE SUCCESS!") + "";
                        _MessageText.text = "" + 150000 + LocalizationLang.Instance.DynamicString("COINS ADDED TO ACCOUNT!") + " ";
                        break;
                    }
            }
            // Shown for every valid receipt. An ID matching no case grants nothing and shows
            // whatever texts the popup last held.
            POPUP_SUCCESS.gameObject.SetActive(true);
        }
        else
        {
            _HeaderText.text = "" + LocalizationLang.Instance.DynamicString("ERROR!") + "";
            _MessageText.text = "" + LocalizationLang.Instance.DynamicString("INTERNAL ERROR!") + "";
            POPUP_SUCCESS.gameObject.SetActive(true);

        }
    }

    /// <summary>
    /// Shows the failure reason's enum name in upper case, so UserCancelled becomes USERCANCELLED.
    /// A null product shows nothing.
    /// </summary>
    public void Fullfill(Product product, PurchaseFailureReason Fr)
    {
        if (product != null)
        {
            
            {
                _HeaderText.text = ""+ LocalizationLang.Instance.DynamicString("ERROR!")+"";
                _MessageText.text = Fr.ToString().ToUpper() + "";
                POPUP_SUCCESS.gameObject.SetActive(true);
            }
        }
    }

    private IStoreController m_Controller;
    /// <summary>
    /// Stores the controller that PurchaseRealItem needs; until this runs, controller is null.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
    }

    /// <summary>
    /// Only logs, so controller stays unset and real-money purchases cannot start.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Init Failed~!");
    }
    private IStoreController controller;
    public IExtensionProvider extensions;
    /// <summary>
    /// Every purchase goes to Fullfill, which grants it only when its receipt is valid.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Fullfill(e.purchasedProduct, e);
        // Complete finishes the transaction with the store whether or not the receipt passed, so
        // the store does not deliver this purchase again.
        return PurchaseProcessingResult.Complete;
    }
    /// <summary>
    /// Routes to the failure overload of Fullfill.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Fullfill(i, p);
    }

}
