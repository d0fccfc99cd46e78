/*
 * Keeps one ad controller alive across scenes and turns banner and interstitial requests into
 * flags that other code reads or that Update acts on. Awake keeps the first instance, which
 * getInstance returns, and destroys later copies. Start marks both ads as settled, prefetches a
 * Chartboost interstitial when that provider is chosen, and shows the banner. ShowInterstitial
 * only clears isInterstitialShown; Update then polls each frame until Chartboost has an ad cached,
 * shows it, and sets the flag again. GetSizeH reads the banner flag, and the Chartboost event
 * handlers are attached in OnEnable and detached in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System;

public class MyADs : MonoBehaviour {

    [Tooltip("Выбираем кем будет показываться баннер")]
    public  TypeMyADsBanner BannerType;
    [Tooltip("Выбираем кем будет показываться межстраничная реклама")]
    public TypeMyADs InterstitialType;

    [Tooltip("AdMob Banner ID ANDROID")]
    public string AdMobBanner_ANDROID = string.Empty;
    [Tooltip("AdMob Banner ID IPHONE")]
    public string AdMobBanner_IPHONE = string.Empty;
    [Tooltip("Расположение баннера на экране")]
    public MyAdPosition AdPosition = MyAdPosition.Bottom;
    [Tooltip("Баннер будет показываться автоматически как только будет создан данный объект на сцене")]
    public bool AutoShowBanner = true;

    [Tooltip("AdMob Interstitial ID ANDROID")]
    public string AdMobInters_ANDROID = string.Empty;
    [Tooltip("AdMob Interstitial ID IPHONE")]
    public string AdMobInters_IPHONE = string.Empty;

    [Tooltip("Amazon AppID ANDROID")]
    public string Amazon_ANDROID = string.Empty;
    [Tooltip("Amazon AppID IPHONE")]
    public string Amazon_IPHONE = string.Empty;

	[Tooltip("Appodeal AppID ANDROID")]
	public string Appodeal_ANDROID = string.Empty;
	[Tooltip("Appodeal AppID IPHONE")]
	public string Appodeal_IPHONE = string.Empty;
    [Tooltip("")]
    public string AdMobTestDevice = string.Empty;
    private string key_banner = string.Empty;
    private string key_interstitial = string.Empty;
	private string appKey_Appodeal = string.Empty;
	private string appKey = string.Empty;
    [Tooltip("")]
    public bool HasTest;
    
    private float AdHeight_amazon;

    /// <summary>
    /// Set by the first Awake that runs, so it stays null until then.
    /// </summary>
    public static MyADs instance=null;

    public MyADs(){
      
    }

    /// <summary>
    /// Callers such as Example_MyADs get null if no MyADs has woken yet.
    /// </summary>
    public static MyADs getInstance()
    {
        return instance;
    }

    void Awake() {
	    try
	    {
	        // Unity's bool conversion also treats a destroyed instance as absent, so a later copy
	        // can take over after the first is destroyed.
	        if (!instance)
	        {
	            instance = this;
	            // Keeps the kept instance and its game object when scenes change.
	            DontDestroyOnLoad(instance);
                
	        }
	        else
	        {
	             // A second copy removes its whole game object, so the scene never holds two
	             // controllers.
	             Destroy(gameObject);
	             return;
	        }
	    }
        catch(Exception e)
        {
            Debug.LogError(e.Message + " Stack: " + e.StackTrace);
        }
    }

	// Use this for initialization
	void Start () {
        try
        {
            // Both flags start as true so that Update shows nothing until ShowInterstitial clears
            // the interstitial flag.
            isBannerShown = true;
            isInterstitialShown = true;

            if (InterstitialType == TypeMyADs.Chartboost)
            {
                // Auto-caching plus an upfront cache request lets the first ShowInterstitial find
                // an ad ready sooner.
                ChartboostSDK.Chartboost.setAutoCacheAds(true);
                ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
            }



            ShowBanner();
        }
        catch(Exception e)
        {
            Debug.LogError(e.Message + " Stack: " + e.StackTrace);
        }

    }
	
	// Update is called once per frame
	void Update () {
        try
        {
            // A false value means an interstitial was requested and has not been shown yet.
            if (!isInterstitialShown)
            {
                if (InterstitialType == TypeMyADs.Chartboost)
                {
                    // Show only when an ad is cached. Otherwise the cache request is repeated on
                    // every frame until one arrives.
                    if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default))
                    {
                        ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
                        isInterstitialShown = true;
                    }
                    else
                    {
                        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
                    }
                }

            }
		}
        catch(Exception e)
        {
            Debug.LogError(e.Message + " Stack: " + e.StackTrace);
        }
	}

    public void ShowBanner()
    {
        try
        {
            // Only the flag changes here. The banner's visible effect comes through GetSizeH.
            isBannerShown = true;
        }
		catch(Exception e)
		{
			Debug.LogError(e.Message + " Stack: " + e.StackTrace);
		}
    }

    public void HideBanner()
    {
        try
        {
            isBannerShown = false;
        }
		catch(Exception e)
		{
			Debug.LogError(e.Message + " Stack: " + e.StackTrace);
		}
    }

	/// <summary>
	/// Default false. It becomes true in Start, and true again after each Chartboost show.
	/// </summary>
	bool isInterstitialShown;
    public void ShowInterstitial()
    {
        try
        {
            // Requests are ignored while InterstitialType holds its zero value.
            if (InterstitialType != default(TypeMyADs))
                isInterstitialShown = false;
        }
		catch(Exception e)
		{
			Debug.LogError(e.Message + " Stack: " + e.StackTrace);
		}
    }


	#region Chartboost Callback Handlers
	/// <summary>
	/// Logs the location and the error only. A pending request stays pending, so Update keeps
	/// asking for a cache.
	/// </summary>
	void didFailToLoadInterstitial( ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error )
	{
		Debug.LogError( "CBLocation: " + location.ToString() + " CBImpressionError: " + error.ToString() );
	}


	/// <summary>
	/// Returning true lets Chartboost display every interstitial it offers.
	/// </summary>
	bool shouldDisplayInterstitial( ChartboostSDK.CBLocation location )
	{
		return true;
	}


	void didDisplayInterstitial( ChartboostSDK.CBLocation location )
	{ }


	void didCacheInterstitial( ChartboostSDK.CBLocation location )
	{ }


	void didDismissInterstitial( ChartboostSDK.CBLocation location )
	{ }


	void didCloseInterstitial( ChartboostSDK.CBLocation location )
	{ }


	void didClickInterstitial( ChartboostSDK.CBLocation location )
	{ }
	#endregion

    void OnEnable()
    {
        // Handlers are attached only for the Chartboost type, and this is checked each time the
        // object is enabled.
        if (InterstitialType == TypeMyADs.Chartboost)
        {
            ChartboostSDK.Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
            ChartboostSDK.Chartboost.didDismissInterstitial += didDismissInterstitial;
            ChartboostSDK.Chartboost.didCloseInterstitial += didCloseInterstitial;
            ChartboostSDK.Chartboost.didClickInterstitial += didClickInterstitial;
            ChartboostSDK.Chartboost.didCacheInterstitial += didCacheInterstitial;
            ChartboostSDK.Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
            ChartboostSDK.Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        }
    }

    void OnDisable()
    {
        // Mirrors OnEnable, so handlers are detached only if InterstitialType is still Chartboost
        // at this point.
        if (InterstitialType == TypeMyADs.Chartboost)
        {
            ChartboostSDK.Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
            ChartboostSDK.Chartboost.didDismissInterstitial -= didDismissInterstitial;
            ChartboostSDK.Chartboost.didCloseInterstitial -= didCloseInterstitial;
            ChartboostSDK.Chartboost.didClickInterstitial -= didClickInterstitial;
            ChartboostSDK.Chartboost.didCacheInterstitial -= didCacheInterstitial;
            ChartboostSDK.Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
            ChartboostSDK.Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
        }
    }

    void OnDestroy()
    {
        try
        {
        }
		catch(Exception e)
		{
			Debug.LogError(e.Message + " Stack: " + e.StackTrace);
		}
    }

    public float GetSizeH()
    {
        // The banner's height while it is shown, else 0.
        float h = 0;
        try
        {
            // Settings supplies the height. A hidden banner leaves h at 0.
            if (isBannerShown)
                h = Settings.Instance().GetSizeH();
        }
        catch(Exception e)
        {
            // On any exception the error is logged and h is returned as it was, which is 0 if the
            // lookup failed.
            Debug.LogError(e.Message + " Stack: " + e.StackTrace);
        }
        return h;
    }

    private bool isBannerShown;
}
