// The game's four scenes, built in code as a scene file would hold them, with blank placeholder art:
// textures of one colour and silent clips, each named so that `look` can show the name.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder runs inside Engine.LoadScene while its building count is raised, so Engine.Added
/// wakes nothing yet. That is why fields assigned just after AddComponent are already set when
/// Awake and OnEnable run, after the whole scene exists.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Logo_0", () => new GameObject("Logo_0").AddComponent<Logo_0>());
        Engine.RegisterScene("Logo", BuildLogo);
        Engine.RegisterScene("Levels", BuildLevels);
        Engine.RegisterScene("GAME", BuildGame);
    }

    /// <summary>
    /// Every pixel gets one grey-blue colour. The sprite pivots at its centre at 100 pixels per
    /// unit, so a 512 by 384 level picture spans 5.12 by 3.84 world units.
    /// </summary>
    static Sprite Art(string name, int width = 64, int height = 64)
    {
        Texture2D texture = new Texture2D(width, height);
        texture.name = name;
        Color[] pixels = new Color[width * height];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(0.5f, 0.6f, 0.7f);
        texture.SetPixels(pixels);
        return Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100);
    }

    /// <summary>
    /// Holds a name only and no samples, so playing it is silent.
    /// </summary>
    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    static GameObject Obj(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays false keeps the new child's local position at zero under its parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static Image Img(string name, GameObject parent, string sprite)
    {
        Image image = Obj(name, parent).AddComponent<Image>();
        // A null art name leaves the Image with no sprite, which look prints as "-".
        image.sprite = sprite == null ? null : Art(sprite);
        return image;
    }

    static Button Btn(string name, GameObject parent, string sprite = null)
    {
        // The art name defaults to the button's own name, so Btn("Pause", canvas) gets a sprite
        // named Pause.
        Image image = Img(name, parent, sprite ?? name);
        return image.gameObject.AddComponent<Button>();
    }

    /// <summary>
    /// orthographicSize is half the view height in world units. The z of -10 puts the camera in
    /// front of sprites at z 0, and Program's ToScreen reads both the size and the position.
    /// </summary>
    static Camera Cam(string name, float size)
    {
        Camera cam = Obj(name, null).AddComponent<Camera>();
        cam.orthographicSize = size;
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    /// The background music and button sound of a kind: menu or game.
    static void Players(bool isGame)
    {
        // The kind prefix keeps menu and game clips apart in look output, for example MenuMusic1
        // against GameMusic1.
        string kind = isGame ? "Game" : "Menu";
        GameObject music = Obj("FonMusic", null);
        // Each AudioSource sits on the same object as the behaviour that is handed it, so look
        // shows the clip and playing state on FonMusic and ButtonSound.
        PlayFonMusic fon = music.AddComponent<PlayFonMusic>();
        fon.isGame = isGame;
        fon.Music = music.AddComponent<AudioSource>();
        fon.Musics = new List<AudioClip> { Clip(kind + "Music1"), Clip(kind + "Music2") };
        GameObject sound = Obj("ButtonSound", null);
        PlayButtonSound click = sound.AddComponent<PlayButtonSound>();
        click.isGame = isGame;
        click.Sound = sound.AddComponent<AudioSource>();
        click.Sound.clip = Clip(kind + "Click");
    }

    static void BuildLogo()
    {
        // Settings is created only in this scene; the Levels scene's Povorot listener and
        // LevelItem reach it through Settings.Instance().
        Settings settings = Obj("Settings", null).AddComponent<Settings>();
        settings.HasAd = true;
        settings.SpriteLevels = new List<Sprite> { Art("Level1", 512, 384), Art("Level2", 512, 384), Art("Level3", 512, 384) };
        // SpriteLevels, SizeFieldComplexity and TimeShowAd each have three entries. Complexity
        // easy (0) takes (3,2) and 60, and heavy (2) takes (6,4) and 30.
        settings.SizeFieldComplexity = new List<Vector2> { new Vector2(3, 2), new Vector2(4, 3), new Vector2(6, 4) };
        settings.TimeShowAd = new List<int> { 60, 45, 30 };
        settings.typeMarket = TypeMarket.GOOGLE;
        settings.typeAD = TypeAD.AdMob;
        settings.SpriteBackgrounds = new List<Sprite> { Art("Back1"), Art("Back2"), Art("Back3") };
        settings.MoreGamesGoogle = new List<MoreGames> { new MoreGames { app_name = "com.example.cards", img = Art("Cards") }, new MoreGames { app_name = "com.example.chess", img = Art("Chess") } };
        settings.MoreGamesAmazon = new List<MoreGames> { new MoreGames { app_name = "com.example.cards.amz", img = Art("CardsAmz") }, new MoreGames { app_name = "com.example.chess.amz", img = Art("ChessAmz") } };
        Players(false);
        // Chartboost is set here because the enum's default, None, asks for no interstitial.
        Obj("MyADs", null).AddComponent<MyADs>().InterstitialType = TypeMyADs.Chartboost;
        Obj("LogSQL", null).AddComponent<LogSQL>();

        GameObject canvas = Obj("Canvas", null);
        Img("Logo", canvas, "Logo");
        Logo logo = canvas.AddComponent<Logo>();
        logo.NotConn = Img("NotConn", canvas, "NotConn").gameObject;
        // BRestart is a child of NotConn, so it is active in the hierarchy only while NotConn is.
        logo.BRestart = Btn("BRestart", logo.NotConn);
    }

    /// Sets the fields that UI_Levels and UI_GAME share: the settings panel with the backgrounds.
    static GameObject SettingsPanel(GameObject canvas, out Button open, out Button close, out GameObject backs, out GameObject prefab)
    {
        // The out parameters let one builder fill the same-named fields of both UI_Levels and
        // UI_GAME.
        open = Btn("OpenSetting", canvas);
        GameObject panel = Img("PanelSetting", canvas, "Panel").gameObject;
        close = Btn("CloseSetting", panel);
        backs = Obj("PanelBackgrounds", panel);
        // The object is marked as a prefab before its components are added. Engine.IsLive is then
        // false for the whole tree, so no Awake or Start ever runs on the asset itself.
        prefab = Engine.Prefab(new GameObject("BackgroundTile"));
        PanelBackground tile = prefab.AddComponent<PanelBackground>();
        // button, image and Yes point inside the prefab; Engine.Instantiate remaps them to the
        // matching parts of each copy.
        tile.button = Btn("Background", prefab, "Tile");
        tile.image = tile.button.GetComponent<Image>();
        tile.Yes = Img("Yes", prefab, "Yes").gameObject;
        return panel;
    }

    static void BuildLevels()
    {
        Players(false);
        Camera cam = Cam("UICam", 5);
        GameObject canvas = Obj("Canvas", null);
        UI_Levels ui = canvas.AddComponent<UI_Levels>();
        ui.UICam = cam;
        ui.ImgBack = Img("ImgBack", canvas, null);
        ui.PanelSetting = SettingsPanel(canvas, out ui.OpenSetting, out ui.CloseSetting, out ui.PanelBackgrounds, out ui.PrefabBackground);
        ui.Music = Btn("Music", ui.PanelSetting, "MusicOn");
        ui.Sound = Btn("Sound", ui.PanelSetting, "SoundOn");
        // Each click flips the stored Povorot value through Settings.Instance().
        Btn("Povorot", ui.PanelSetting).onClick.AddListener(() => Settings.Instance().SetPovorot(!Settings.Instance().GetPovorot()));
        ui.MusicOn = Art("MusicOn");
        ui.MusicOff = Art("MusicOff");
        ui.SoundOn = Art("SoundOn");
        ui.SoundOff = Art("SoundOff");
        ui.Grid = Obj("Grid", canvas).AddComponent<GridLayoutGroup>();
        // RectOffset takes left, right, top, bottom, so this is 10 at the sides and bottom and 40
        // at the top.
        ui.Grid.padding = new RectOffset(10, 10, 40, 10);
        ui.ListMoreGames = Obj("ListMoreGames", canvas);

        ui.PrfabMoreGame = Engine.Prefab(new GameObject("MoreGameItem"));
        ui.PrfabMoreGame.AddComponent<MoreGame>().Click = Btn("MoreGame", ui.PrfabMoreGame, "Store");

        ui.PrefabLevel = Engine.Prefab(new GameObject("LevelItem"));
        LevelItem item = ui.PrefabLevel.AddComponent<LevelItem>();
        item.button = Btn("Level", ui.PrefabLevel, "Level");
        // The level Image is on the button's own object, so setting image.sprite changes the
        // picture that is clicked.
        item.image = item.button.GetComponent<Image>();
        item.Yes = Img("Done", ui.PrefabLevel, "Done").gameObject;
    }

    static void BuildGame()
    {
        Players(true);
        GameObject canvas = Obj("Canvas", null);
        UI_GAME ui = canvas.AddComponent<UI_GAME>();
        ui.UICam = Cam("UICam", 5);
        ui.GameCam = Cam("GameCam", 7);
        ui.NameLevelBack = "Levels";
        // Both the back and the menu targets lead to the Levels scene.
        ui.NameLevelMenu = "Levels";
        ui.ImgBack = Img("ImgBack", canvas, null);
        ui.Pause = Btn("Pause", canvas);
        ui.BMove = Btn("BMove", canvas, "MoveYES");
        ui.ImgMove = ui.BMove.GetComponent<Image>();
        ui.MoveYES = Art("MoveYES");
        ui.MoveNOT = Art("MoveNOT");
        ui.PanelSetting = SettingsPanel(canvas, out ui.OpenSetting, out ui.CloseSetting, out ui.PanelBackgrounds, out ui.PrefabBackground);

        GameObject pause = Img("UI_PAUSE", canvas, "Panel").gameObject;
        // The pause panel is reached through a Canvas component added to it.
        ui.UI_PAUSE = pause.AddComponent<Canvas>();
        ui.Resume = Btn("Resume", pause);
        ui.Restart = Btn("Restart", pause);
        ui.Back = Btn("Back", pause);
        ui.Next = Btn("Next", pause);
        ui.Music = Btn("Music", pause, "MusicOn");
        ui.Sound = Btn("Sound", pause, "SoundOn");
        ui.SaveTexture = Btn("SaveTexture", pause);
        ui.MusicOn = Art("MusicOn");
        ui.MusicOff = Art("MusicOff");
        ui.SoundOn = Art("SoundOn");
        ui.SoundOff = Art("SoundOff");

        ui.PanelHelp = Img("PanelHelp", canvas, "Help").gameObject;
        ui.CloseHelp = Btn("CloseHelp", ui.PanelHelp);
        ui.RateField = Img("RateField", canvas, "RateUs").gameObject;
        ui.Rate = Btn("Rate", ui.RateField);
        ui.Ask = Btn("Ask", ui.RateField);
        ui.Leave = Btn("Leave", ui.RateField);
        ui.load = Img("LOADING", canvas, "Loading").gameObject.AddComponent<LOADING>();
        // LOADING.SetPrc writes its "NN%" text into this child.
        ui.load.Prc = Obj("Prc", ui.load.gameObject).AddComponent<Text>();

        // Wired as a scene's inspector wires them.
        Example_MyADs ads = Obj("Example_MyADs", canvas).AddComponent<Example_MyADs>();
        Btn("ShowBanner", ads.gameObject).onClick.AddListener(ads.ShowBanner);
        Btn("HideBanner", ads.gameObject).onClick.AddListener(ads.HideBanner);
        Btn("ShowInterstitial", ads.gameObject).onClick.AddListener(ads.ShowInterstitial);

        GameObject piece = Engine.Prefab(new GameObject("PuzzleObj"));
        Puzzle_obj po = piece.AddComponent<Puzzle_obj>();
        po.SR = piece.AddComponent<SpriteRenderer>();
        po.shader = Shader.Find("Puzzle/Mask");
        // Sixteen mask textures, Alpha0 to Alpha15, are stored in the piece prefab's Alphas array.
        po.Alphas = new Texture[16];
        for (int i = 0; i < 16; i++) po.Alphas[i] = Art("Alpha" + i).texture;
        // Puzzle_Field gets the piece prefab through PuzzleObj; its own object stays outside the
        // Canvas.
        Obj("Field", null).AddComponent<Puzzle_Field>().PuzzleObj = piece;
    }
}
