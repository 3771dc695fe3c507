// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): banners and interstitials that load at once
// (no ad network) and only record whether and how often they show.
namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize { public static readonly AdSize Banner = new AdSize(); }

    public class AdRequest
    {
        public class Builder { public AdRequest Build() { return new AdRequest(); } }
    }

    public class BannerView
    {
        public bool IsLoaded { get; private set; }
        public bool IsShowing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public int ShowCount { get; private set; }
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }
        // A loaded banner appears by itself, as on the device.
        public void LoadAd(AdRequest request) { if (IsDestroyed) return; IsLoaded = true; Show(); }
        public void Show() { if (!IsLoaded || IsDestroyed || IsShowing) return; IsShowing = true; ShowCount++; }
        public void Hide() { IsShowing = false; }
        public void Destroy() { IsShowing = false; IsLoaded = false; IsDestroyed = true; }
    }

    public class InterstitialAd
    {
        public bool IsDestroyed { get; private set; }
        public int ShowCount { get; private set; }
        bool loaded;
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { if (!IsDestroyed) loaded = true; }
        public bool IsLoaded() { return loaded; }
        // Showing uses up the loaded ad; the next one has to be loaded again.
        public void Show() { if (!loaded || IsDestroyed) return; loaded = false; ShowCount++; }
        public void Destroy() { loaded = false; IsDestroyed = true; }
    }
}
