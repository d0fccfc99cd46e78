/// <summary>
/// Played complexities index Settings.TimeShowAd and SizeFieldComplexity; none means no level chosen.
/// </summary>
public enum Complexity { none = -1, easy, medium, heavy }

public enum TypeMarket { GOOGLE, AMAZON, YANDEX }

public enum TypeAD { AdMob, Amazon, AppLovin, Chartboost }

/// <summary>
/// The first, default member asks for no interstitial.
/// </summary>
public enum TypeMyADs { None, Chartboost }

public enum TypeMyADsBanner { None }

public enum MyAdPosition { Bottom }
