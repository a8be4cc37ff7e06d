// Stand-in for the ad service plug-in (not rebuilt): no ad is shown. ShowAd logs the placement;
// a rewarded video logs and credits one reward at once to its listener.
using UnityEngine;

public class AdsManager
{
    public static readonly AdsManager instance = new AdsManager();

    public enum AdPlacement { MainMenu, GameOver, GamePass }

    public void ShowAd(AdPlacement placement)
    {
        Debug.Log("Ad: " + placement);
    }

    public void ShowRewardedVideo(GameObject listener)
    {
        Debug.Log("Ad: rewarded video");
        listener.SendMessage("RVAdCredited", 1);
    }
}
