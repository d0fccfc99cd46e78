/*
 * Runs the startup scene. After a one-second pause it requests the log server address as a
 * connection check. On failure it shows the NotConn panel, whose restart button repeats the check.
 * On success it records the connection in Settings and then either opens the game scene at once,
 * when loading, a complexity and a level are all set, or opens the levels scene after maxTime.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Logo : MonoBehaviour {
    public GameObject NotConn;
    public Button BRestart;
    public string nameLevels = "Levels";
    public string nameGame = "GAME";
    [Space(20f)]
    public float maxTime = 1.0f;
    float dt;
    bool isLevels = false;
    PlayButtonSound playButtonSound;
    Settings settings;

    // Use this for initialization
    void Start () {
        playButtonSound = PlayButtonSound.Instance ();
        settings = Settings.Instance ();
        BRestart.onClick.RemoveAllListeners ();
        BRestart.onClick.AddListener (() => { playButtonSound.PlaySound(); Restart ();});

	    Restart ();
	}
	void FixedUpdate () {
		if (isLevels) {
			// Inside FixedUpdate Time.deltaTime returns the fixed step, so dt sums the physics
			// steps since the check succeeded.
			dt += Time.deltaTime;
			if (dt >= maxTime) {
                Application.LoadLevel (nameLevels);
			}
		}
	}

    IEnumerator CheckConnectionToMasterServer () {
        yield return new WaitForSeconds (1.0f);
        WWW www = new WWW (LogSQL.Url);
        yield return www;
        if (!string.IsNullOrEmpty (www.error)) {
            NoInternetConnectionMessage ();
            yield break;
        }
        settings.SetConnection (true);
        InternetConnectionMessage ();
        yield break;
    }
    void InternetConnectionMessage () {
        NotConn.SetActive (false);               
        bool isConn = settings.GetLoading ();
        bool isComp = settings.GetComplexity () != Complexity.none;
        bool isLev = settings.GetLevel () >= 0;
        if (isConn && isComp && isLev) {
            Application.LoadLevel (nameGame);
            isLevels = false;
		} else {
			isLevels = true;
		}
    }
    void NoInternetConnectionMessage () {
        NotConn.SetActive (true);    
    }
    public void Restart () {
        NotConn.SetActive (false);
        StartCoroutine (CheckConnectionToMasterServer ());
    }
}
