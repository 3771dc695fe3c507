using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// The banner at the bottom of the menus and the interstitial between screens. Once the player has
/// bought remove-ads neither shows again and a showing banner is taken down.
/// </summary>
public class AdmobManager : MonoBehaviour
{
    static AdmobManager _instance;
    public static BannerView bannerView;
    public InterstitialAd interstitial;
    public string BannerUnitId, InterstitialUnitId;

    public static AdmobManager Instance
    {
        get
        {
            if (!_instance)
                new GameObject("AdmobManager").AddComponent<AdmobManager>();
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        // A new manager means a fresh start: no banner is up yet.
        bannerView = null;
        DontDestroyOnLoad(gameObject);
    }

    static bool AdsRemoved
    {
        get { return ProfileManager.Instance.Pstats._IsPlayerPurchasedRemoveAds; }
    }

    public void ShowBanner()
    {
        if (AdsRemoved)
        {
            DestroyBanerAd();
            return;
        }
        if (bannerView == null)
        {
            bannerView = new BannerView(BannerUnitId, AdSize.Banner, AdPosition.Bottom);
            bannerView.LoadAd(new AdRequest.Builder().Build());
        }
        else
            bannerView.Show();
    }

    public void DestroyBanerAd()
    {
        if (bannerView != null)
            bannerView.Destroy();
        bannerView = null;
    }

    /// <summary>
    /// Shows the loaded interstitial and loads the next one for later.
    /// </summary>
    public void ShowInterstial()
    {
        if (AdsRemoved)
            return;
        if (interstitial == null)
        {
            interstitial = new InterstitialAd(InterstitialUnitId);
            interstitial.LoadAd(new AdRequest.Builder().Build());
        }
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            interstitial.LoadAd(new AdRequest.Builder().Build());
        }
    }

    public void DestroyInsterAds()
    {
        if (interstitial != null)
            interstitial.Destroy();
        interstitial = null;
    }
}
