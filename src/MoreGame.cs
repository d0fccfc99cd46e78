/*
 * Shows Img on a button that, when clicked, plays the button sound and passes app_name to
 * Settings.onMarket.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreGame : MonoBehaviour {
    public Sprite Img;
    public Button Click;
    public string app_name;
    PlayButtonSound playButtonSound;
    Settings settings;

    void Start()
    {
        playButtonSound = PlayButtonSound.Instance();
        settings = Settings.Instance();
        Click.GetComponent<Image>().sprite = Img;
        // Clears runtime listeners so this handler is the only one added by code.
        Click.onClick.RemoveAllListeners();


        Click.onClick.AddListener(() => {
            playButtonSound.PlaySound();
            settings.onMarket(app_name);
        }
        );
    }

}
