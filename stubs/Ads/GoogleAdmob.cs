// Stand-in for the game's AdMob wrapper: banners and interstitials only print that they show.
public static class GoogleAdmob
{
    public static void ShowBanner()
    {
        System.Console.WriteLine("[Ad] banner shown");
    }

    public static void HideBanner()
    {
        System.Console.WriteLine("[Ad] banner hidden");
    }

    static bool s_interstitialLoaded = true;

    // A fresh launch has one loaded.
    static GoogleAdmob() { UnityEngine.EngineHost.OnReset += () => s_interstitialLoaded = true; }

    // True: an interstitial was shown. As with a real ad network, a shown one must load again,
    // so the call after a shown one finds none ready.
    public static bool ShowInterStitial()
    {
        bool shown = s_interstitialLoaded;
        s_interstitialLoaded = !shown;
        System.Console.WriteLine(shown ? "[Ad] interstitial shown" : "[Ad] interstitial not ready");
        return shown;
    }
}
