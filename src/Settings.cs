/*
 * A configuration object that persists across scenes. The first instance survives scene loads and
 * later copies destroy themselves, while Instance finds it lazily. It holds inspector data such as
 * level sprites, field sizes and ad and store settings, and wraps PlayerPrefs keys for audio,
 * difficulty, level, completed levels, rating prompts, background, rotation and first start. It
 * also works out banner height, advances progress, opens the store page and runs coroutines for
 * delayed calls and async scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Settings : MonoBehaviour{
	public bool HasAd = true;
	public string AdMobBanerID_ANDROID = string.Empty;
	public string AdMobInterstitialID_ANDROID = string.Empty;
	public string AdMobBanerID_IPHONE = string.Empty;
	public string AdMobInterstitialID_IPHONE = string.Empty;
	public string AmazonAppID_ANDROID = string.Empty;
	public string AmazonAppID_IPHONE = string.Empty;
	public bool isTest = true;
	public string AdMobTestDevice = "TEST_DEVICE_ID";
	public List<Sprite> SpriteLevels;
	public List<Vector2> SizeFieldComplexity;
	public TypeMarket typeMarket;
	public List<int> TimeShowAd;
	public TypeAD typeAD;

	public List<Sprite> SpriteBackgrounds;

	public List<MoreGames> MoreGamesAmazon;
	public List<MoreGames> MoreGamesGoogle;

	/// <summary>
	/// A non-null value means a persistent instance already exists; Awake tests this rather than
	/// the cached instance.
	/// </summary>
	public static Transform setingTransform;
	private static Settings settings;

	/// <summary>
	/// Searches the scene only while the cache is empty or destroyed; if no instance is found it
	/// logs an error and returns null.
	/// </summary>
	public static Settings Instance(){
		if(!settings){
			settings = FindObjectOfType(typeof(Settings)) as Settings;
			if (!settings){
				Debug.LogError("Ошибка класс скрипта Settings не найден в сцене "+Application.loadedLevelName+"!");
			}
		}

		return settings;
	}

	void Awake(){
		Application.targetFrameRate = -1;
		Screen.sleepTimeout = 60;

		// Only the first instance seeds the default preferences below.
		if(setingTransform != null) {
			Destroy(gameObject);
		}else{
			DontDestroyOnLoad(this);
			setingTransform = transform;

		if(!PlayerPrefs.HasKey("music"))
			PlayerPrefs.SetInt("music", 1);

		if(!PlayerPrefs.HasKey("sound"))
		PlayerPrefs.SetInt("sound", 1);

		// A rate value of -1 means rating prompts are off; because HasRateQ gives 0 when the key
		// is absent, the counter is seeded at 0 on first run.
		if(HasRateQ() != -1)
			if(!PlayerPrefs.HasKey("rate"))
			PlayerPrefs.SetInt("rate",0);
		}
	}

	PlayFonMusic playFonMusic;
	PlayButtonSound playButtonSound;
	// Use this for initialization
	void Start () {
		playFonMusic = PlayFonMusic.Instance();
		playButtonSound = PlayButtonSound.Instance();

		UpdMusic();
		UpdSound();
	}

	void SaveScore(int c, int l){
		// Key set_<complexity>_<level> with value 1 marks that level as completed.
		PlayerPrefs.SetInt("set_"+c.ToString()+"_"+l.ToString(),1);
	}

	int HasRateQ(){
		int _r = 0;
		if(PlayerPrefs.HasKey("rate"))
			_r = PlayerPrefs.GetInt("rate");
		return _r;
	}

	void openOnMarket(){
		onMarket(Application.identifier);
	}

	public void onMarket(string app_name){
		string _a = string.Empty;

		if(typeMarket != TypeMarket.YANDEX){
			switch (typeMarket)                                                
			{
				case TypeMarket.AMAZON : _a = "amzn://apps/android?p=";break;
				case TypeMarket.GOOGLE : _a = "market://details?id=";break;
			}

			_a = _a + app_name;

			Application.OpenURL(_a);
		}
	}

	/// <summary>
	/// Toggles the setting: a stored 0 becomes 1 and any other value becomes 0; GetMusic is true
	/// only for exactly 1.
	/// </summary>
	public void SetMusic(){
		int a;
		if(PlayerPrefs.GetInt("music") == 0)
			a = 1; else a = 0;
		PlayerPrefs.SetInt("music", a);
		UpdMusic();
	}

	public void SetSound(){
		int a;
		if(PlayerPrefs.GetInt("sound") == 0)
			a = 1; else a = 0;
		PlayerPrefs.SetInt("sound", a);
		UpdSound();
	}

	/// <summary>
	/// Looks the player up again on each call, so a player found after Start still gets muted.
	/// </summary>
	public void UpdMusic(){
		playFonMusic = PlayFonMusic.Instance();
		if(playFonMusic)
			playFonMusic.SetMute(!GetMusic());
	}

	public void UpdSound(){
		playButtonSound = PlayButtonSound.Instance();
		if(playButtonSound)
			playButtonSound.SetMute(!GetSound());
	}

	public bool GetMusic(){
		return PlayerPrefs.GetInt("music") == 1 ? true : false;
	}

	public bool GetSound(){
		return PlayerPrefs.GetInt("sound") == 1 ? true : false;
	}

	public Complexity GetComplexity(){
		Complexity _a = Complexity.none;

		if(PlayerPrefs.HasKey("Complexity"))
			_a = (Complexity)PlayerPrefs.GetInt("Complexity");

		return _a;
	}

	public void SetComplexity(Complexity c){
		PlayerPrefs.SetInt("Complexity",(int)c);
	}

	/// <summary>
	/// Returns -1 when no level is stored.
	/// </summary>
	public int GetLevel(){
		int _a = - 1;

		if(PlayerPrefs.HasKey("Level"))
			_a =  PlayerPrefs.GetInt("Level");

		return _a;
	}

	public void SetLevel(int l){
		PlayerPrefs.SetInt("Level",l);
	}

	/// <summary>
	/// Marks the current level done, then advances it. After the last sprite it moves to the next
	/// Complexity at level 0, and after the last level of heavy it resets to none and -1 and
	/// returns false. Example: with 10 sprites, level 9 below heavy moves to the next complexity at
	/// level 0.
	/// </summary>
	public bool NextLevel(){

		bool _a = false;

		Complexity _complexity = GetComplexity();
		int _level = GetLevel();

		SaveScore((int)_complexity,_level);

		if(_level < SpriteLevels.Count-1){
			_level = _level + 1;
			SetLevel(_level);
			_a = true;
		}else{
			if(_level >= SpriteLevels.Count-1 && _complexity != Complexity.heavy){
				Complexity _c = _complexity + 1;
				
				SetComplexity(_c);

				SetLevel(0);
				_a = true;
			}else{
				SetComplexity(Complexity.none);
				SetLevel(-1);
				_a = false;
			}
		}

		return _a;
	}

		public bool HasFirstStart(){
		bool _a = false;

		if(PlayerPrefs.HasKey("FirstStart"))
			_a = System.Convert.ToBoolean(PlayerPrefs.GetInt("FirstStart"));

		return _a;
	}

	public void SetFirstStart(){
		PlayerPrefs.SetInt("FirstStart",1);
	}

	/// <summary>
	/// AdMob uses 32, 50 or 90 dp depending on screen height, converted to pixels and halved;
	/// Amazon uses 75 dp, or 50 dp on screens narrower than 600 px; other types give 0. Example: a
	/// height of 1080 selects 90 dp.
	/// </summary>
	public float GetSizeH(){
		float _a = 0;

		if(typeAD == TypeAD.AdMob){
		_a = 50;

		if(Screen.height <= 400)
			_a = 32;
		else
			if(Screen.height > 720) 
			_a = 90;

		_a = DisplayMetricsUtil.DpToPixel(_a);
		_a = _a/2;
		}else if(typeAD == TypeAD.Amazon){
			_a = AdHeight_amazon;
			_a = 75;

			if(Screen.width < 600)
			_a = 50;

			
		_a = DisplayMetricsUtil.DpToPixel(_a);
		}else if(typeAD == TypeAD.AppLovin || typeAD == TypeAD.Chartboost){
			_a = 0;
		}

		return _a;
	}

	float AdHeight_amazon = 0f;
	public void SetAdHeight_amazon(float f){
		AdHeight_amazon = f;
	}

	public void SaveScores(){
		Complexity _complexity = GetComplexity();
		int _level = GetLevel();

		SaveScore((int)_complexity,_level);
	}

	/// <summary>
	/// Returns true only when the completion key exists with a non-zero value.
	/// </summary>
	public bool LoadScore(int c, int l){
		int _set = 0;

		if(PlayerPrefs.HasKey("set_"+c.ToString()+"_"+l.ToString()))
			_set = PlayerPrefs.GetInt("set_"+c.ToString()+"_"+l.ToString());

		return System.Convert.ToBoolean(_set);
	}

	public void SetLoading(bool b){
		PlayerPrefs.SetInt("IsLoading",System.Convert.ToInt32(b));
	}

	public bool GetLoading(){
		bool _b = false;

		if(PlayerPrefs.HasKey("IsLoading"))
			_b = System.Convert.ToBoolean(PlayerPrefs.GetInt("IsLoading"));

		return _b;
	}

	/// <summary>
	/// Counts calls while connected, on a market that is not YANDEX, and not opted out. When the
	/// counter reaches 9 the next call resets it and returns true, so starting from 0 every tenth
	/// call returns true.
	/// </summary>
	public bool HasShowRate(){
		bool _r = false;

		if(isConnection && typeMarket != TypeMarket.YANDEX){
			int _rate = HasRateQ();

			if(_rate != -1){
				if(_rate >= 9){
					PlayerPrefs.SetInt("rate",0);
					_r = true;
				} else PlayerPrefs.SetInt("rate",_rate+1);
			}
		}
		return _r;
	}

	/// <summary>
	/// Setting -1 disables future prompts before opening the store page.
	/// </summary>
	public void RateNow(){
			PlayerPrefs.SetInt("rate",-1);
			openOnMarket();
	}
	
	public void AskMeLater(){
			// The check keeps an opt-out in place.
			if(HasRateQ() != -1)
			PlayerPrefs.SetInt("rate",0);
	}
	
	public void LeaveMeAlone(){
			PlayerPrefs.SetInt("rate",-1);
	}

	public int GetBackgr(){
		int _a = 0;

		if(PlayerPrefs.HasKey("Backgr"))
			_a = PlayerPrefs.GetInt("Backgr");

		return _a;
	}

	public void SetBackgr(int l){
		PlayerPrefs.SetInt("Backgr",l);
	}

	bool isConnection = false;
	public void SetConnection(bool b){
		isConnection = b;
	}

	public bool GetConnection(){
		return isConnection;
	}

	public void SetPovorot(bool b){
		PlayerPrefs.SetInt("Povorot",System.Convert.ToInt16(b));
	}

	public bool GetPovorot(){
		bool _a = false;

		if(PlayerPrefs.HasKey("Povorot"))
			_a = System.Convert.ToBoolean(PlayerPrefs.GetInt("Povorot"));

		return _a;
	}

	/// <summary>
	/// Runs act after waitTime seconds as a coroutine on this object.
	/// </summary>
	public void Delay(float waitTime, System.Action act)
	{
        StartCoroutine(DelayImpl(waitTime, act));
    }
    private IEnumerator DelayImpl(float waitTime, System.Action act)
	{
        yield return new WaitForSeconds(waitTime);
        act();
    }

	public void LoadingLevel(string nameLevel,System.Action<float> call){
			StartCoroutine(ProgressState (nameLevel, call));
		}

	/// <summary>
	/// Waits one second, starts the async load, and reports progress times 100 on each frame until
	/// isDone; no call is made once it is done.
	/// </summary>
	IEnumerator ProgressState(string nameLevel, System.Action<float> call){
			yield return new WaitForSeconds(1f);

			AsyncOperation asyncLvl = Application.LoadLevelAsync (nameLevel);

			while (!asyncLvl.isDone) {
				float ProgressLoadLevel = asyncLvl.progress;

			call(ProgressLoadLevel*100);

				yield return null;
			}
		}
}

/// <summary>
/// Pairs an app name with an icon sprite for the more-games lists.
/// </summary>
[System.Serializable]
public class MoreGames{
	public string app_name;
	public Sprite img;
}
