/*
 * Exposes instance methods that forward banner show/hide and interstitial requests to the single
 * MyADs instance.
 */
using UnityEngine;

public class Example_MyADs : MonoBehaviour {

	public Example_MyADs(){

	}

	public void ShowBanner()
	{
		MyADs.getInstance().ShowBanner();
	}

	public void HideBanner()
	{
		MyADs.getInstance().HideBanner();
	}

	public void ShowInterstitial()
	{
		MyADs.getInstance().ShowInterstitial();
	}
}
