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

    // True: an interstitial was shown.
    public static bool ShowInterStitial()
    {
        System.Console.WriteLine("[Ad] interstitial shown");
        return true;
    }
}
