/*
 * Builds the level-selection screen. Start fetches the Settings and PlayButtonSound singletons and
 * wires the music, sound and settings buttons. It then fills the background picker, the level grid
 * and the more-games list from sprite and game lists held by settings. Each fixed step keeps the
 * UI camera above the ad banner height that settings reports. Picking a background works as in
 * UI_GAME: entries hold a back-reference here, and UpdBacks refreshes their marks and the
 * backdrop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Levels : MonoBehaviour
{
    public GameObject PanelSetting;
    [Space(20)]
    public GameObject PanelBackgrounds;
    public GameObject PrefabBackground;
    public Image ImgBack;

    [Space(20)]
    public Button OpenSetting;
    public Button CloseSetting;

    public Button Music;
    public Button Sound;    

    [Space(20)]
    public Sprite MusicOn;
    public Sprite MusicOff;
    public Sprite SoundOn;
    public Sprite SoundOff;

    [Space(20)]
    public GameObject ListMoreGames;
    public GameObject PrfabMoreGame;

    [Space(20)]
    public GridLayoutGroup Grid;
    public GameObject PrefabLevel;
    public string nameGame = "GAME";
    public Camera UICam;

    private PlayButtonSound playButtonSound;
    private Settings settings;
    List<PanelBackground> ListBacks;
    /// <summary>
    /// Last banner height applied; -1 makes the first check recompute unless the height is itself
    /// -1.
    /// </summary>
    private float sizeAd = -1;
    
    void Start()
    {
        playButtonSound = PlayButtonSound.Instance();
        settings = Settings.Instance();

        UpdMusic();
        UpdSound();
        // This screen's music and sound players follow the stored settings.
        settings.UpdMusic();
        settings.UpdSound();

        // With ads on, the camera is fitted before the grid is built; FixedUpdate fits it again
        // whenever the height changes.
        if (settings.HasAd)
        {
            UpdCamSize();
        }

        //Music
        Music.onClick.RemoveAllListeners();
        Music.onClick.AddListener(
        () =>
        {
            playButtonSound.PlaySound();
            settings.SetMusic();
            UpdMusic();
        }
        );

        //Sound
        Sound.onClick.RemoveAllListeners();
        Sound.onClick.AddListener(
        () =>
        {
            playButtonSound.PlaySound();
            settings.SetSound();
            UpdSound();
        }
        );

        //Setting
        OpenSetting.onClick.RemoveAllListeners();
        OpenSetting.onClick.AddListener(
        () =>
        {
            playButtonSound.PlaySound();
            PanelSetting.SetActive(true);
            UpdMusic();
            UpdSound();
            UpdBacks();
        }
        );

        CloseSetting.onClick.RemoveAllListeners();
        CloseSetting.onClick.AddListener(
        () =>
        {
            playButtonSound.PlaySound();
            PanelSetting.SetActive(false);
        }
        );

        ListBacks = new List<PanelBackground>();
        for (int i = 0; i < settings.SpriteBackgrounds.Count; i++)
        {
            GameObject go = Instantiate(PrefabBackground);
            go.transform.SetParent(PanelBackgrounds.transform, false);
            PanelBackground PB = go.GetComponent<PanelBackground>();
            // Entries on this screen get UILevel instead of UIGame as their back-reference.
            PB.UILevel = this;
            PB.Sp = settings.SpriteBackgrounds[i];
            PB.ID_list = i;
            ListBacks.Add(PB);
        }
        SetBackgr();

        //Levels: one item per played complexity and level
        for (int c = 0; c <= (int)Complexity.heavy; c++)
        {
            for (int i = 0; i < settings.SpriteLevels.Count; i++)
            {
                GameObject go = Instantiate(PrefabLevel);
                go.transform.SetParent(Grid.transform, false);
                LevelItem LI = go.GetComponent<LevelItem>();
                LI.Sp = settings.SpriteLevels[i];
                LI.complexity = (Complexity)c;
                LI.level = i;
                LI.nameGame = nameGame;
            }
        }

        //MoreGames
        if (settings.typeMarket == TypeMarket.AMAZON)
        {
            for (int i = 0; i < settings.MoreGamesAmazon.Count; i++)
            {
                GameObject go = Instantiate(PrfabMoreGame);
                go.transform.SetParent(ListMoreGames.transform, false);
                MoreGame MG = go.GetComponent<MoreGame>();
                MG.Img = settings.MoreGamesAmazon[i].img;
                MG.app_name = settings.MoreGamesAmazon[i].app_name;
            }
        }
        else
        if (settings.typeMarket == TypeMarket.GOOGLE)
        {
            for (int i = 0; i < settings.MoreGamesGoogle.Count; i++)
            {
                GameObject go = Instantiate(PrfabMoreGame);
                go.transform.SetParent(ListMoreGames.transform, false);
                MoreGame MG = go.GetComponent<MoreGame>();
                MG.Img = settings.MoreGamesGoogle[i].img;
                MG.app_name = settings.MoreGamesGoogle[i].app_name;
            }
        }

        // The settings panel starts closed only after its picker is filled; OpenSetting reopens it
        // and refreshes icons and marks.
        PanelSetting.SetActive(false);
    }

    void FixedUpdate()
    {
        UpdCamSize();
    }

    /// <summary>
    /// Reads the height from settings rather than from the ad object. On a change, the UI camera
    /// starts sizeH pixels up: 1280x720 with a 100 px banner gives rect (0,100,1280,620). The
    /// grid's top padding is then set to 0 while the other sides keep their values.
    /// </summary>
    private void UpdCamSize()
    {
        float sizeH = settings.GetSizeH();
        if (UICam != null && sizeAd != sizeH)
        {
            sizeAd = sizeH;

            UICam.pixelRect = new Rect(0, sizeH, Screen.width, Screen.height - sizeH);
            Grid.padding = new RectOffset(Grid.padding.left, Grid.padding.right, 0, Grid.padding.bottom);
        }
    }

    /// <summary>
    /// The button must carry an Image component, whose sprite follows the stored flag.
    /// </summary>
    void UpdMusic()
    {
        Image imgMusic = Music.GetComponent<Image>();
        imgMusic.sprite = settings.GetMusic() == true ? MusicOn : MusicOff;
    }
    void UpdSound()
    {
        Image imgSound = Sound.GetComponent<Image>();
        imgSound.sprite = settings.GetSound() == true ? SoundOn : SoundOff;
    }

    /// <summary>
    /// The stored background id must be a valid index into SpriteBackgrounds.
    /// </summary>
    void SetBackgr()
    {
        int id = settings.GetBackgr();
        ImgBack.sprite = settings.SpriteBackgrounds[id];
    }

    /// <summary>
    /// Each picker entry refreshes its selected mark, then the stored background is reapplied to
    /// ImgBack.
    /// </summary>
    public void UpdBacks()
    {
        for (int i = 0; i < ListBacks.Count; i++)
        {
            ListBacks[i].UpdYes();
        }
        SetBackgr();
    }
}
