// Stand-ins for Google Mobile Ads (interstitials) and Unity Ads (rewarded videos): an ad shown is
// printed, and a video always runs to its end. No video is ready while UNITYADS_NO_FILL=1.
// Not the ad services; only what the game calls.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        private string sAdUnitId;
        private bool bLoaded;

        public InterstitialAd( string adUnitId )
        {
            sAdUnitId = adUnitId;
        }

        public void LoadAd( AdRequest request )
        {
            bLoaded = true;
        }

        public bool IsLoaded()
        {
            return bLoaded;
        }

        // Once shown, the ad must be loaded again.
        public void Show()
        {
            Debug.Log( "interstitial ad shown: " + sAdUnitId );
            bLoaded = false;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        private static bool bInitialized;

        public static void Initialize( string gameId )
        {
            bInitialized = true;
        }

        public static bool IsReady( string placementId )
        {
            return bInitialized && Environment.GetEnvironmentVariable( "UNITYADS_NO_FILL" ) != "1";
        }

        public static void Show( string placementId, ShowOptions options )
        {
            Debug.Log( "video ad shown" );
            options.resultCallback( ShowResult.Finished );
        }
    }
}
