// Stand-in for com.norriria.gameworks' GameAdManager: interstitials and rewarded videos print that they show; a video always finishes.
using System;

namespace com.norriria.gameworks
{
    public class GameAdManager : SingletonMono<GameAdManager>
    {
        // Screen changes counted since the last interstitial, and how many of them bring the next one.
        public static int inst_count = 0;
        public static int InstCounter = 3;

        // A fresh launch counts from zero.
        static GameAdManager() { UnityEngine.EngineHost.OnReset += () => inst_count = 0; }

        public bool CheckInterstitialTime()
        {
            return true;
        }

        public void ShowInterstitial()
        {
            Console.WriteLine("[Ad] interstitial shown");
        }

        public bool getRewardOK()
        {
            return true;
        }

        public void ShowVideo(Action ok, Action fail)
        {
            Console.WriteLine("[Ad] rewarded video played");
            if (ok != null)
            {
                ok();
            }
        }
    }
}
