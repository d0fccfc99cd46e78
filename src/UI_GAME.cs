/*
 * Runs the in-game interface of a puzzle scene. Start fetches the Puzzle_Field, Settings,
 * PlayButtonSound and ad singletons, wires the buttons to them, builds the background picker and
 * opens the help or rate panels when settings ask for them. While the game is unpaused,
 * FixedUpdate shows an interstitial at a set interval during play. Once the puzzle ends, it saves
 * scores and opens the pause canvas after three seconds. SetPause shows or hides that canvas,
 * pauses the game and swaps its buttons between a playing set and a finished set. Each fixed step
 * also fits both cameras above the ad banner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_GAME : MonoBehaviour
{

    public GameObject PanelSetting;
    [Space(20)]
    public GameObject PanelBackgrounds;
    public GameObject PrefabBackground;
    public Image ImgBack;

    [Space(20)]
    public Button OpenSetting;
    public Button CloseSetting;

    public Image ImgMove;
    public Button BMove;

    [Space(20)]
    public Button Pause;
    public Canvas UI_PAUSE;
    public Button Resume;
    public Button Restart;
    public Button Back;
    public Button Next;
    
    public Button Music;
    public Button Sound;
    public Button SaveTexture;

    [Space(20)]
    public Sprite MusicOn;
    public Sprite MusicOff;
    public Sprite SoundOn;
    public Sprite SoundOff;
    public Sprite MoveYES;
    public Sprite MoveNOT;
    [Space(20)]
    public GameObject PanelHelp;
    public Button CloseHelp;

    [Space(20)]
    public MyADs Reklama;
    public Camera GameCam;
    public Camera UICam;

    [Space(20)]
    public LOADING load;

    [Space(20)]
    public Button Rate;
    public Button Ask;
    public Button Leave;
    public GameObject RateField;


    [Space(20)]
    public string NameLevelBack = string.Empty;
    public string NameLevelMenu = string.Empty;

    /// <summary>
    /// Singleton handles are fetched in Start, and the button handlers and FixedUpdate use them, so
    /// nothing here works before Start has run.
    /// </summary>
    private Puzzle_Field game;
    private PlayButtonSound playButtonSound;
    private Settings settings;
    
    /// <summary>
    /// One picker entry per background sprite, filled in Start and refreshed by UpdBacks.
    /// </summary>
    List<PanelBackground> ListBacks;
    /// <summary>
    /// Seconds elapsed since the puzzle ended; when this reaches Max_t (3 s), the pause canvas
    /// opens with the finished-game buttons.
    /// </summary>
    private float t = 0.0f, Max_t = 3.0f;
    /// <summary>
    /// Seconds of unpaused play since the last periodic ad; it resets to zero each time the
    /// interval is reached.
    /// </summary>
    private float t_ad = 0.0f;
    /// <summary>
    /// Interval in seconds for periodic ads, read from settings.TimeShowAd by complexity; -1 leaves
    /// the periodic ad off.
    /// </summary>
    private int Max_t_ad = -1;
    /// <summary>
    /// Last banner height applied to the cameras; -1 makes the first UpdCamSize call recompute
    /// unless the banner height is itself -1.
    /// </summary>
    private float sizeAd = -1;
    /// <summary>
    /// Set after the end-of-game save and ad have run, so they happen once per scene load.
    /// </summary>
    private bool AdFirst = false;

    void Start()
    {
        game = Puzzle_Field.Instance();
        playButtonSound = PlayButtonSound.Instance();
        settings = Settings.Instance();
        // Replaces any object assigned in the inspector with the shared ad instance.
        Reklama = MyADs.getInstance();

        // Sets the button icons from the stored flags before any click can change them.
        UpdMusic();
        UpdSound();
        // This screen's music and sound players follow the stored settings.
        settings.UpdMusic();
        settings.UpdSound();

        // With complexity none the table is not read and Max_t_ad stays -1, so no periodic ad
        // runs.
        if (settings.GetComplexity() != Complexity.none)
        {
            // The enum value is the table index: a complexity that casts to 1 reads TimeShowAd[1].
            Max_t_ad = settings.TimeShowAd[(int)settings.GetComplexity()];
        }

        //Pause
        Pause.onClick.RemoveAllListeners();
        // RemoveAllListeners clears listeners added from script before each AddListener, so wiring
        // again does not stack handlers. Pause is refused after the end or while already paused.
        Pause.onClick.AddListener(
        () =>
        {
            if (!game.HasEnd() && !game.GetPause())
            {
                playButtonSound.PlaySound();
                SetPause(true);
            }
        }
        );

        //Resume
        Resume.onClick.RemoveAllListeners();
        Resume.onClick.AddListener(
        () =>
        {
            playButtonSound.PlaySound();
            // After the end the pause canvas stays open and Resume only plays the click.
            if (!game.HasEnd())
            {
                SetPause(false);
            }
        }
        );

        //Restart
        Restart.onClick.RemoveAllListeners();
        Restart.onClick.AddListener(
        () =>
        {
            playButtonSound.PlaySound();
            settings.SetLoading(false);
            load.gameObject.SetActive(true);
            // Restarting reloads the running scene while the loading overlay, shown first,
            // receives progress through load.SetPrc.
            settings.LoadingLevel(Application.loadedLevelName, load.SetPrc);
        }
        );
        //Back
        Back.onClick.RemoveAllListeners();
        Back.onClick.AddListener(
        () =>
        {
            playButtonSound.PlaySound();
            settings.SetLoading(false);
            // Complexity and level are cleared before leaving, so the stored choice reads as none
            // and -1 afterwards.
            settings.SetComplexity(Complexity.none);
            settings.SetLevel(-1);
            if (settings.HasAd)
            {
                Reklama.ShowInterstitial();
            }
            settings.Delay(0.2f, () =>
            {
                Application.LoadLevel(NameLevelBack);
            }
            );
        }
        );
        //Next
        Next.onClick.RemoveAllListeners();
        Next.onClick.AddListener(
        () =>
        {
            playButtonSound.PlaySound();
            // NextLevel reports whether another level follows. If one does, this same scene is
            // reloaded and the level choice is left to settings; otherwise the choice is cleared
            // and the menu scene loads.
            if (settings.NextLevel())
            {
                settings.SetLoading(false);
                load.gameObject.SetActive(true);
                settings.LoadingLevel(Application.loadedLevelName, load.SetPrc);
            }
            else
            {
                settings.SetLoading(false);
                settings.SetComplexity(Complexity.none);
                settings.SetLevel(-1);
                settings.Delay(0.2f, () =>
                {
                    Application.LoadLevel(NameLevelMenu);
                }
                );
            }
        }
        );

        //Music
        Music.onClick.RemoveAllListeners();
        Music.onClick.AddListener(
        () =>
        {
            playButtonSound.PlaySound();
            // SetMusic updates the stored flag, and UpdMusic then redraws the icon from whatever
            // it now holds.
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

        // The help and loading overlays start hidden. SetPause(false) also selects the
        // playing-state button set.
        load.gameObject.SetActive(false);
        PanelHelp.gameObject.SetActive(false);

        SetPause(false);

        CloseHelp.onClick.RemoveAllListeners();
        CloseHelp.onClick.AddListener(
        () =>
        {
            playButtonSound.PlaySound();
            PanelHelp.gameObject.SetActive(false);
            SetPause(false);
        }
        );

        // On the first start the help panel opens and the game is paused directly, without the
        // pause canvas; CloseHelp later unpauses through SetPause(false).
        if (!settings.HasFirstStart())
        {
            PanelHelp.gameObject.SetActive(true);
            game.SetPause(true);
            settings.SetFirstStart();
        }

        //RATE US
        Rate.onClick.RemoveAllListeners();
        Rate.onClick.AddListener(
        () =>
        {
            // Each of the three rate answers closes the field and unpauses the game directly; each
            // passes a different answer to settings.
            game.SetPause(false);
            RateField.SetActive(false);
            settings.RateNow();
        }
        );

        Ask.onClick.RemoveAllListeners();
        Ask.onClick.AddListener(
        () =>
        {
            game.SetPause(false);
            RateField.SetActive(false);
            settings.AskMeLater();
        }
        );

        Leave.onClick.RemoveAllListeners();
        Leave.onClick.AddListener(
        () =>
        {
            game.SetPause(false);
            RateField.SetActive(false);
            settings.LeaveMeAlone();
        }
        );

        //SAVE TEXTURE
        SaveTexture.onClick.RemoveAllListeners();
        SaveTexture.onClick.AddListener(
        () =>
        {
            playButtonSound.PlaySound();
            // The file name is 1-based while the level index is 0-based: level index 4 is saved as
            // Level5.png, in a folder named after the product.
            SaveTextureToFile(settings.SpriteLevels[settings.GetLevel()], Application.productName, "Level" + (settings.GetLevel() + 1).ToString() + ".png");
        }
        );

        RateField.SetActive(false);
        // When the rate prompt is due, it pauses the game just like the help panel; nothing here
        // stops both from being open at once.
        if (settings.HasShowRate())
        {
            RateField.SetActive(true);
            game.SetPause(true);
        }
        // With ads on, the cameras are fitted to the banner before the first interstitial shows.
        if (settings.HasAd)
        {
            UpdCamSize();
            Reklama.ShowInterstitial();
        }

        //MOVE
        BMove.onClick.RemoveAllListeners();
        BMove.onClick.AddListener(
        () =>
        {
            // The move toggle works only during unpaused play; UpdMove then redraws the icon from
            // game.HasMove().
            if (!game.HasEnd() && !game.GetPause())
            {
                playButtonSound.PlaySound();
                if (game != null)
                {
                    game.SetMove(game.HasMove());
                }
                UpdMove();
            }
        }
        );
        UpdMove();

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

        // Each picker entry gets a back-reference to this screen, its sprite and its index in
        // SpriteBackgrounds.
        ListBacks = new List<PanelBackground>();
        for (int i = 0; i < settings.SpriteBackgrounds.Count; i++)
        {
            GameObject go = Instantiate(PrefabBackground);
            go.transform.SetParent(PanelBackgrounds.transform, false);
            PanelBackground PB = go.GetComponent<PanelBackground>();
            PB.UIGame = this;
            PB.Sp = settings.SpriteBackgrounds[i];
            PB.ID_list = i;
            ListBacks.Add(PB);
        }
        // The settings panel is hidden only after the picker is filled; OpenSetting reopens it and
        // refreshes the icons and background marks.
        SetBackgr();
        PanelSetting.SetActive(false);
    }

    void FixedUpdate()
    {
        // While paused, neither the end timer nor the ad timer advances. Time.deltaTime read
        // inside FixedUpdate gives the fixed step length.
        if (!game.GetPause())
        {
            if (game.HasEnd())
            {
                t += Time.deltaTime;
                // On the first step after the end, scores are saved and one ad is shown, guarded
                // by AdFirst.
                if (!AdFirst)
                {
                    settings.SetLoading(false);
                    settings.SaveScores();

                    if (settings.HasAd)
                    {
                        Reklama.ShowInterstitial();
                    }
                    AdFirst = true;
                }
                // With Max_t at 3 s and a 0.02 s fixed step, the pause canvas opens about 150
                // steps after the end.
                if (t >= Max_t)
                {
                    SetPause(true);
                }
            }
            else
            {
                if (Max_t_ad >= 0)
                {
                    // Example: with Max_t_ad at 60, an ad shows after 60 s of unpaused play and
                    // the count restarts at zero; the timer resets even when HasAd is false.
                    t_ad += Time.deltaTime;
                    if (t_ad >= Max_t_ad)
                    {
                        if (settings.HasAd)
                        {
                            Reklama.ShowInterstitial();
                        }
                        t_ad = 0.0f;
                    }
                }
            }
        }

        // This runs on every step, even while paused, so the cameras follow banner height changes
        // at once.
        UpdCamSize();
    }

    /// <summary>
    /// Recomputes only when the banner height changes. Example: at 1600x1200, scale = (2+2)/2 = 2,
    /// so the game camera starts 212 px from the left. With sizeH 100 its rect is
    /// (212,100,1388,1100). The banner height is applied in raw pixels.
    /// </summary>
    private void UpdCamSize()
    {
        float sizeH = Reklama.GetSizeH();
        if (GameCam != null && sizeAd != sizeH)
        {
            sizeAd = sizeH;
            float scale_x = (float)Screen.width / 800;
            float scale_y = (float)Screen.height / 600;
            float scale = (scale_x + scale_y) / 2.0f;

            GameCam.pixelRect = new Rect(106 * scale, sizeH, Screen.width - 106 * scale, Screen.height - sizeH);
            // The UI camera keeps the full width and is raised by the banner in the same raw
            // pixels.
            UICam.pixelRect = new Rect(0, sizeH, Screen.width, Screen.height - sizeH);
        }
    }

    /// <summary>
    /// Shows MoveNOT when the field is missing or HasMove is false.
    /// </summary>
    private void UpdMove()
    {
        if (game != null && game.HasMove() == true)
        {
            ImgMove.sprite = MoveYES;
        }
        else
        {
            ImgMove.sprite = MoveNOT;
        }
    }

    /// <summary>
    /// Shows or hides the pause canvas and passes the flag to the game, then picks the button set
    /// by end state whatever b is. While playing, Resume, Music and Sound show and Next and
    /// SaveTexture hide; after the end it is the reverse. Each reference is null-checked, so a
    /// scene may omit any of these buttons.
    /// </summary>
    void SetPause(bool b)
    {
        if (UI_PAUSE != null)
        {
            UI_PAUSE.gameObject.SetActive(b);
        }
        if (game != null)
        {

            game.SetPause(b);

            if (!game.HasEnd())
            {
                if (Next != null)
                {
                    Next.gameObject.SetActive(false);
                }
                if (Resume != null)
                {
                    Resume.gameObject.SetActive(true);
                }
                if (Music != null)
                {
                    Music.gameObject.SetActive(true);
                }
                if (Sound != null)
                {
                    Sound.gameObject.SetActive(true);
                }
                if (SaveTexture != null)
                {
                    SaveTexture.gameObject.SetActive(false);
                }
            }
            else
            {
                if (Next != null)
                {
                    Next.gameObject.SetActive(true);
                }
                if (Resume != null)
                {
                    Resume.gameObject.SetActive(false);
                }
                if (Music != null)
                {
                    Music.gameObject.SetActive(false);
                }
                if (Sound != null)
                {
                    Sound.gameObject.SetActive(false);
                }
                if (SaveTexture != null)
                {
                    SaveTexture.gameObject.SetActive(true);
                }
            }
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

    /// <summary>
    /// Copies width by height pixels from the bottom-left of the sprite's texture into a new RGBA32
    /// texture, encodes it as PNG and writes it to persistentDataPath. Only if that file exists is
    /// it moved into the sdcard folder, creating the folder and replacing an older file of the same
    /// name.
    /// </summary>
    private void SaveTextureToFile(Sprite sprite, string add_dir, string fileName)
    {
        Texture2D texture = new Texture2D((int)(sprite.rect.width), (int)(sprite.rect.height), TextureFormat.RGBA32, false);
        Color[] pix = sprite.texture.GetPixels(0, 0, (int)(sprite.rect.width), (int)(sprite.rect.height));
        texture.SetPixels(pix);
        texture.Apply();

        // A non-empty add_dir adds a trailing separator: "Pix" gives /sdcard/PuzzleScreen/Pix/,
        // and an empty one gives /sdcard/PuzzleScreen/.
        string path = @"/sdcard/" + "PuzzleScreen/" + add_dir + (add_dir != string.Empty ? "/" : string.Empty);
        string file_f = System.IO.Path.Combine(Application.persistentDataPath, fileName);
        string file_t = path + fileName;
        byte[] bytes = texture.EncodeToPNG();
        // Only the PNG bytes are needed after encoding, so the temporary texture is destroyed
        // here.
        Destroy(texture);

        System.IO.FileStream file = System.IO.File.Open(file_f, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
        System.IO.BinaryWriter binary = new System.IO.BinaryWriter(file);
        binary.Write(bytes);
        file.Close();

        if (System.IO.File.Exists(file_f))
        {
            if (!System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);

            // File.Move fails when the target exists, so an older file is deleted first.
            if (System.IO.File.Exists(file_t))
                System.IO.File.Delete(file_t);

            System.IO.File.Move(file_f, file_t);
        }
    }
}
