/*
 * Sets up one button on the level-select screen: it shows the level sprite and shows the Yes mark
 * when Settings.LoadScore reports the level done. A click plays the button sound, stores
 * complexity and level in Settings and loads the scene named by nameGame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level of one complexity on the level-select screen; a completed level shows Yes.
/// </summary>
public class LevelItem : MonoBehaviour {
    public Sprite Sp;
    public Button button;
    public Image image;
    public GameObject Yes;
    public Complexity complexity;
    public int level;
    public string nameGame = "GAME";
    PlayButtonSound playButtonSound;
    Settings settings;

    void Start () {
        playButtonSound = PlayButtonSound.Instance();
        settings = Settings.Instance();
        image.sprite = Sp;
        Yes.SetActive(settings.LoadScore((int)complexity, level));
        // Drops any handlers already on the button before adding this one, so one click runs one
        // handler.
        button.onClick.RemoveAllListeners ();
        button.onClick.AddListener (() => {
            playButtonSound.PlaySound();
            settings.SetComplexity(complexity);
            settings.SetLevel(level);
            settings.SetLoading(false);
            Application.LoadLevel(nameGame);
        }
        );
    }
}
