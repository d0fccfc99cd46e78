/*
 * Shows one selectable background tile. Clicking it plays the button sound, shows its Yes mark,
 * stores ID_list as the chosen background in Settings and asks any assigned levels or game screen
 * to refresh its backgrounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelBackground : MonoBehaviour {
	public Sprite Sp;
	public Button button;
	public Image image;
	public GameObject Yes;
    public UI_Levels UILevel;
    public UI_GAME UIGame;
    public int ID_list;
    PlayButtonSound playButtonSound;
    Settings settings;
    // Use this for initialization
    void Start () {
        playButtonSound = PlayButtonSound.Instance();
        settings = Settings.Instance();
        image.sprite = Sp;
		button.onClick.RemoveAllListeners ();
		button.onClick.AddListener (() => {
            playButtonSound.PlaySound();
            Yes.SetActive(true);
            settings.SetBackgr(ID_list);

            if (UILevel)
            {
                UILevel.UpdBacks();               
            }
            if (UIGame)
            {
                UIGame.UpdBacks();               
            }
		}
		);

        UpdYes();

    }
    public void UpdYes(){
        // settings is set only in Start, so an earlier call leaves Yes hidden; afterwards the mark
        // is shown only when the stored background equals ID_list.
        if (settings && settings.GetBackgr() == ID_list)
        {
            Yes.SetActive(true);
        }
        else
        {
            Yes.SetActive(false);
        }
    }
}
