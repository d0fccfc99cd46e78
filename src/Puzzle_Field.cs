/*
 * Cuts the current level's sprite into a grid of jigsaw pieces, scatters them, handles picking
 * them up, and saves or restores their state in GAME.xml. Start reads level and complexity from
 * Settings and builds the pieces in row-major order into sr_puzzles. If a save is flagged, it is
 * applied by matching list index and object name, so CreateField must run first. On each press the
 * topmost registered piece is lifted to a reserved top sorting order. Releases, focus and pause
 * changes save, and every unpaused frame checks for completion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Bundles each piece's renderer, component and object so lookups by list index need no
/// GetComponent calls.
/// </summary>
public class ListPuzzle
{
    public SpriteRenderer sr;
    public Puzzle_obj po;
    public GameObject go;
}

/// <summary>
/// One piece's saved state: its list index and name for matching on load, its world transform, its
/// sorting order and which neighbor joins hold.
/// </summary>
[Serializable]
public class PuzzleSave
{
    public string NameObj;
    public int i;
    public Vector3 pos;
    public Quaternion rot;
    public bool HasPzTop;
    public bool HasPzBottom;
    public bool HasPzLeft;
    public bool HasPzRight;
    public int SortLayer;
}

/// <summary>
/// Root of GAME.xml; on load, its complexity and level must match the current settings or the whole
/// save is ignored.
/// </summary>
[Serializable]
public class XmlPuzzlesSave
{
    public Complexity compl;
    public int level;
    public List<PuzzleSave> puzzleSave;
    /// <summary>
    /// The field's old_sort, the order the lifted piece had before it was lifted; -1 in an older
    /// save.
    /// </summary>
    public int old_sort = -1;
}

public class Puzzle_Field : MonoBehaviour
{
    public Sprite Sp;
    public GameObject PuzzleObj;
    public Vector2 SizeField;
    private bool IsMove = true;
    /// <summary>
    /// Share of a piece's texture that covers its own grid cell; the rest is split into overlap
    /// margins on both sides.
    /// </summary>
    private const float k_xy = 0.6484375f;
    private const float k_size_fild = 1f;
    /// <summary>
    /// Holds all pieces in row-major order, top row first; InitSave and InitLoad rely on this order
    /// staying fixed.
    /// </summary>
    private List<ListPuzzle> sr_puzzles = new List<ListPuzzle>();
    /// <summary>
    /// Sorting order handed back to the piece that holds max_sort when another piece is lifted.
    /// </summary>
    private int old_sort = -1;
    /// <summary>
    /// Equals the piece count, one above the highest order dealt at creation, so a lifted piece
    /// draws above all others.
    /// </summary>
    private int max_sort = -1;
    /// <summary>
    /// Pieces registered through AddMovePuzzle; in this class only NotMove replaces the list.
    /// </summary>
    private List<Puzzle_obj> sel_puzzles = new List<Puzzle_obj>();
    private bool is_move_puzzle;

    private bool IsEnd;

    private Vector2 Min_pos = Vector2.zero;
    private Vector2 Max_pos = Vector2.zero;
    private bool IsPause;
    private Settings settings;
    private static Puzzle_Field puzzle_Field;

    public static Puzzle_Field Instance()
    {
        if (!puzzle_Field)
        {
            puzzle_Field = FindObjectOfType(typeof(Puzzle_Field)) as Puzzle_Field;

            if (!puzzle_Field)
            {
                Debug.LogError("Ошибка класс скрипта Puzzle_Field не найден в сцене " + Application.loadedLevelName + "!");
            }
        }

        return puzzle_Field;
    }

    void Start()
    {
        settings = Settings.Instance();
        Sp = settings.SpriteLevels[settings.GetLevel()];
        SizeField = settings.SizeFieldComplexity[(int)settings.GetComplexity()];
        CreateField();
        // Loading needs the pieces already built, since saved entries are matched to sr_puzzles by
        // index and name.
        if (settings.GetLoading())
        {
            LoadGAME();
        }
        ResetCamPos(false);

        // Saving at once also marks the save as loadable in settings, so a fresh layout survives a
        // restart.
        SaveGAME();
    }
    void Update()
    {
        if (!IsPause && IsMove)
        {
            if (!IsEnd)
            {
                Vector3 point = Vector3.zero;
                bool MD = false;
                bool MU = false;

                // Mouse input counts only with no touches and touch input only with exactly one
                // finger, so multi-touch never picks pieces. Points come from the second entry of
                // Camera.allCameras, which must exist.
                if ((Input.touchCount == 0) && Input.GetMouseButtonDown(0))
                {
                    point = Camera.allCameras[1].ScreenToWorldPoint(Input.mousePosition);
                    MD = true;
                }
                if ((Input.touchCount == 0) && Input.GetMouseButtonUp(0))
                {
                    MU = true;
                }

                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        point = Camera.allCameras[1].ScreenToWorldPoint(Input.GetTouch(0).position);
                        MD = true;
                    }
                }
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        MU = true;
                    }
                }

                // Every piece gets the press point before sel_puzzles is scanned; of the pieces
                // registered there, the one with the highest sortingOrder wins, so overlapping
                // pieces yield only the one drawn on top.
                if (MD)
                {
                    foreach (ListPuzzle p in sr_puzzles)
                    {
                        p.po.Upd(point);
                    }

                    GameObject ObjTop = null;
                    foreach (Puzzle_obj p in sel_puzzles)
                    {
                        if (ObjTop == null)
                        {
                            ObjTop = p.gameObject;
                        }
                        else
                        {
                            if (p.GetComponent<SpriteRenderer>().sortingOrder > ObjTop.GetComponent<SpriteRenderer>().sortingOrder)
                            {
                                ObjTop = p.gameObject;
                            }
                        }
                    }
                    if (ObjTop != null)
                    {
                        UpdateSort(ObjTop);
                        ObjTop.GetComponent<Puzzle_obj>().SetMove();
                    }
                }

                // Saving only on release stores positions after each drag rather than on every
                // frame.
                if (MU)
                {
                    if (!IsEnd)
                    {
                        SaveGAME();
                    }
                }
            }

            // Skipped while paused or while SetMove(true) holds; once the puzzle has ended it does
            // nothing.
            UpdHasEnd();
        }
    }

    /// <summary>
    /// Saves both when focus is lost and when it is gained; the settings check skips calls that
    /// arrive before Start assigns it.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (!IsEnd && settings)
        {
            SaveGAME();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!IsEnd && settings)
        {
            SaveGAME();
        }
    }

    private void CreateField()
    {
        NotMove();

        sr_puzzles = new List<ListPuzzle>();

        int _size_x = (int)SizeField.x;
        int _size_y = (int)SizeField.y;

        // Sort orders 0..n-1 are dealt to the pieces; n itself is kept for the lifted piece.
        max_sort = _size_x * _size_y;

        float x_step = 1f / _size_x;
        float y_step = 1f / _size_y;

        Vector2 size_fild = new Vector2(Sp.bounds.size.x, Sp.bounds.size.y) * k_size_fild;
        int MI = 0;
        float x = 0;
        float y = (y_step) * (_size_y - 1);

        // Piece size in texture pixels is the cell size divided by k_xy. Example: a
        // 1024-pixel-wide sprite in 4 columns has 256-pixel cells, width ≈ 394.8 and margin_w ≈
        // 69.4, and 394.8 - 2 × 69.4 = 256, so an inner piece spans its cell plus one margin on
        // each side.
        float width = Sp.rect.width / _size_x / k_xy;
        float height = Sp.rect.height / _size_y / k_xy;

        float margin_w = (1 - k_xy) * width / 2;
        float margin_h = (1 - k_xy) * height / 2;

        List<int> SortLayers = new List<int>();
        // Pool of distinct sort orders, drawn without replacement below so that no two pieces
        // share one.
        for (int m = 0; m < _size_y; ++m)
        {
            for (int n = 0; n < _size_x; ++n)
            {
                SortLayers.Add(m * _size_x + n);
            }
        }

        // MI is a row code times 4 plus a column code: 0 on the top row or left column, 3 on the
        // bottom row or right column, and between them 1 and 2 alternating by parity. Example: iy
        // = 1, ix = 2 on a 4×4 grid gives (2 % 2 + 1) × 4 + (3 % 2 + 1) = 6.
        for (int iy = 0; iy < _size_y; ++iy)
        {
            for (int ix = 0; ix < _size_x; ++ix)
            {
                //маска(т,л,б,п){включая углы}
                if (iy == 0 && ix == 0) MI = 0;//льво - верх
                else if (iy == 0 && ix == _size_x - 1) MI = 3;//права - верх
                else if (iy == _size_y - 1 && ix == 0) MI = 12;//льво - низ
                else if (iy == _size_y - 1 && ix == _size_x - 1) MI = 15;//права - низ

                else if (iy == 0) MI = (ix + 1) % 2 + 1;
                else if (iy == _size_y - 1) MI = 3 * 4 + (ix + 1) % 2 + 1;

                else if (ix == 0) MI = ((iy + 1) % 2 + 1) * 4;
                else if (ix == _size_x - 1) MI = 3 + ((iy + 1) % 2 + 1) * 4;

                else MI = ((iy + 1) % 2 + 1) * 4 + (ix + 1) % 2 + 1;

                // Pixels are read from one margin left of the cell, except in the first column,
                // and one margin below it, except on the bottom row, where the texture ends.
                // Border pieces lose the margin on their outer side, which WIn and HIn subtract.
                float Xin = 0;
                float Yin = 0;
                if (ix > 0) Xin = margin_w;
                if (iy < _size_y - 1) Yin = margin_h;

                float WIn = 0;
                if (ix == 0 || ix == _size_x - 1) WIn = margin_w;

                float HIn = 0;
                if (iy == 0 || iy == _size_y - 1) HIn = margin_h;

                float W = width - WIn;
                float H = height - HIn;

                // GetPixels needs the level texture to be readable, and the (int) casts drop
                // fractional pixels, so 394.8 becomes 394.
                Texture2D texture2D = new Texture2D((int)(W), (int)(H), TextureFormat.RGBA32, false);

                Color[] color = Sp.texture.GetPixels((int)(Sp.rect.width * x - Xin), (int)(Sp.rect.height * y - Yin), (int)(W), (int)(H));
                texture2D.SetPixels(color);
                texture2D.Apply();

                Rect rect = new Rect(0, 0, (int)(W), (int)(H));

                // A border piece's pivot shifts by half its missing margin's share of W, which
                // puts it where a full piece's center would be: for the left column, 0.5 -
                // margin_w / (2W) equals (width / 2 - margin_w) / W.
                Sprite sprite = Sprite.Create(texture2D, rect, new Vector2(0.5f + (ix == 0 ? -1 : 1) * (ix == 0 || ix == _size_x - 1 ? margin_w / W : 0) / 2, 0.5f + (iy == 0 ? 1 : -1) * (iy == 0 || iy == _size_y - 1 ? margin_h / H : 0) / 2), Sp.pixelsPerUnit);

                GameObject gobj = Instantiate(PuzzleObj);
                gobj.name = gobj.name + "_" + iy.ToString() + "_" + ix.ToString();
                gobj.transform.SetParent(transform, false);
                // Each piece lands at a random spot within one sprite size of the field center on
                // each axis; when rotation is enabled, it also turns by a random multiple of 90
                // degrees.
                gobj.transform.localPosition = new Vector3(UnityEngine.Random.Range(-size_fild.x, size_fild.x), UnityEngine.Random.Range(-size_fild.y, size_fild.y), 0);
                if (settings.GetPovorot())
                {
                    gobj.transform.Rotate(Vector3.back, 90 * UnityEngine.Random.Range(0, 4));
                }

                Puzzle_obj po = gobj.GetComponent<Puzzle_obj>();
                po.Sp = sprite;
                po.IndexMask = MI;
                po.Field = this;

                // For a border column margin_w / width ≈ 0.176, so k_x ≈ 1.213; inner columns keep
                // 1.
                po.k_x = 1 / (1 - (ix == 0 || ix == _size_x - 1 ? (margin_w / width) : 0));
                po.k_y = 1 / (1 - (iy == 0 || iy == _size_y - 1 ? (margin_h / height) : 0));

                Puzzle_obj PzTop = null;
                Puzzle_obj PzLeft = null;

                // Pieces are added row by row, so the entry size_x places back is directly above
                // and the last entry is to the left; each link is set in both directions.
                if (iy > 0)
                {
                    PzTop = sr_puzzles[sr_puzzles.Count - _size_x].po;
                    PzTop.PzBottom = po;
                }
                if (ix > 0)
                {
                    PzLeft = sr_puzzles[sr_puzzles.Count - 1].po;
                    PzLeft.PzRight = po;
                }
                po.PzTop = PzTop;
                po.PzLeft = PzLeft;

                int r = UnityEngine.Random.Range(0, SortLayers.Count);
                SpriteRenderer sr = gobj.GetComponent<SpriteRenderer>();
                sr.sortingOrder = SortLayers[r];
                SortLayers.RemoveAt(r);

                sr_puzzles.Add(new ListPuzzle() { sr = sr, po = po, go = gobj });
                x += x_step;
            }
            x = 0;
            y -= y_step;
        }
    }

    /// <summary>
    /// Example: lifting piece A with order 5 sets old_sort to 5 and gives A max_sort; lifting B
    /// with order 2 then hands A its 5 back, stores 2 and raises B. Lifting the same piece twice
    /// leaves old_sort unchanged.
    /// </summary>
    private void UpdateSort(GameObject ObjTop)
    {
        foreach (ListPuzzle p in sr_puzzles)
        {
            if (!ObjTop.Equals(p.go))
            {
                if (p.sr.sortingOrder == max_sort)
                {
                    p.sr.sortingOrder = old_sort;
                }
            }
        }
        SpriteRenderer sr = ObjTop.GetComponent<SpriteRenderer>();
        old_sort = sr.sortingOrder != max_sort ? sr.sortingOrder : old_sort;
        sr.sortingOrder = max_sort;

        ObjTop.GetComponent<Puzzle_obj>().SetOrderId(max_sort);
        YesMove();
    }

    /// <summary>
    /// The field is complete once every piece reports HasAllJoin; the loop stops at the first piece
    /// that doesn't, and an empty list counts as complete.
    /// </summary>
    private void UpdHasEnd()
    {
        if (!IsEnd)
        {
            bool has = true;
            foreach (ListPuzzle p in sr_puzzles)
            {
                has = p.po.HasAllJoin();
                if (!has)
                    break;
            }
            IsEnd = has;

            if (IsEnd)
            {
                // Clearing the loading flag keeps a finished puzzle from being restored on the
                // next start.
                settings.SetLoading(false);
                ResetCamPos(true);
            }
        }
    }

    /// <summary>
    /// Builds the bounding box of all pieces from each piece's p3 for the minimum and p1 for the
    /// maximum after UpdPoints. It then widens the box, moving only Max_pos, to at least twice the
    /// sprite size during play or once the sprite size at the end. Example: a 10-unit-wide sprite
    /// with pieces spanning 12 gives Max_pos.x = Min_pos.x + 20 during play.
    /// </summary>
    private void UpdMinMaxPos(bool is_end)
    {
        Min_pos = new Vector2(float.MaxValue, float.MaxValue);
        Max_pos = new Vector2(float.MinValue, float.MinValue);
        foreach (ListPuzzle p in sr_puzzles)
        {
            p.po.UpdPoints();
            if (p.po.p3.x < Min_pos.x)
            {
                Min_pos = new Vector2(p.po.p3.x, Min_pos.y);
            }
            if (p.po.p1.x > Max_pos.x)
            {
                Max_pos = new Vector2(p.po.p1.x, Max_pos.y);
            }
            if (p.po.p3.y < Min_pos.y)
            {
                Min_pos = new Vector2(Min_pos.x, p.po.p3.y);
            }
            if (p.po.p1.y > Max_pos.y)
            {
                Max_pos = new Vector2(Max_pos.x, p.po.p1.y);
            }
        }
        if (Sp.bounds.size.x * (is_end ? 1 : 2) > (Max_pos.x - Min_pos.x))
        {
            Max_pos = new Vector2(Min_pos.x + Sp.bounds.size.x * (is_end ? 1 : 2), Max_pos.y);
        }

        if (Sp.bounds.size.y * (is_end ? 1 : 2) > (Max_pos.y - Min_pos.y))
        {
            Max_pos = new Vector2(Max_pos.x, Min_pos.y + Sp.bounds.size.y * (is_end ? 1 : 2));
        }
    }

    private void ResetCamPos(bool is_end)
    {
        UpdMinMaxPos(is_end);
    }

    public void YesMove()
    {
        is_move_puzzle = true;
    }
    public void NotMove()
    {
        sel_puzzles = new List<Puzzle_obj>();
        is_move_puzzle = false;
    }
    public void AddMovePuzzle(GameObject ObjPuzzle)
    {
        sel_puzzles.Add(ObjPuzzle.GetComponent<Puzzle_obj>());
    }
    public bool Get_is_move_puzzle()
    {
        return is_move_puzzle;
    }
    public bool HasEnd()
    {
        return IsEnd;
    }
    public Vector2 GetMinPos()
    {
        return Min_pos;
    }
    public Vector2 GetMaxPos()
    {
        return Max_pos;
    }
    /// <summary>
    /// Clears the isGetCount flag on every piece at once.
    /// </summary>
    public void ResetGetCount()
    {
        foreach (ListPuzzle p in sr_puzzles)
        {
            p.po.isGetCount = false;
        }
    }
    public bool GetPause()
    {
        return IsPause;
    }
    public void SetPause(bool b)
    {
        IsPause = b;
    }
    /// <summary>
    /// Inverted flag: SetMove(true) stops input handling and end checks in Update, and
    /// SetMove(false) resumes them.
    /// </summary>
    public void SetMove(bool b)
    {
        IsMove = !b;
    }
    public bool HasMove()
    {
        return IsMove;
    }

    /// <summary>
    /// Overwrites GAME.xml in the persistent data folder. Success marks the save for loading on the
    /// next Start; an exception clears that mark instead, so a failed write is not read back.
    /// </summary>
    private void SaveGAME()
    {
        try
        {
            XmlPuzzlesSave s = InitSave();

            var serializer = new XmlSerializer(s.GetType());
            var stream = new FileStream(Application.persistentDataPath + "/GAME.xml", FileMode.Create);
            TextWriter writer = new StreamWriter(stream, Encoding.UTF8); ;

            serializer.Serialize(writer, s);
            writer.Close();

            stream.Dispose();
            stream.Close();
            settings.SetLoading(true);
        }
        catch (Exception ex)
        {
            settings.SetLoading(false);
            Debug.LogError("SaveGAME - " + ex.ToString());
        }
    }

    /// <summary>
    /// Reads the whole file before deserializing; any error, including a missing file, is logged
    /// and the random layout stays. If InitLoad throws partway, the entries it already applied
    /// remain.
    /// </summary>
    private void LoadGAME()
    {
        try
        {
            var serializer = new XmlSerializer(typeof(XmlPuzzlesSave));
            TextReader reader = new StreamReader(Application.persistentDataPath + "/GAME.xml", Encoding.UTF8);
            string xml = reader.ReadToEnd();
            reader.Close();
            var str = new StringReader(xml);
            XmlPuzzlesSave s = (XmlPuzzlesSave)serializer.Deserialize(str);
            InitLoad(s);
            str.Close();
            reader.Dispose();
            reader.Close();
        }
        catch (Exception ex)
        {
            Debug.LogError("LoadGAME - " + ex.ToString());
        }
    }

    /// <summary>
    /// Positions and rotations are stored in world space, and i records each piece's place in
    /// sr_puzzles.
    /// </summary>
    private XmlPuzzlesSave InitSave()
    {
        XmlPuzzlesSave s = new XmlPuzzlesSave();
        s.compl = settings.GetComplexity();
        s.level = settings.GetLevel();
        s.old_sort = old_sort;

        s.puzzleSave = new List<PuzzleSave>();
        int _i = 0;
        foreach (ListPuzzle p in sr_puzzles)
        {
            PuzzleSave p_s = new PuzzleSave();
            p_s.NameObj = p.go.name;
            p_s.i = _i;
            p_s.pos = p.go.transform.position;
            p_s.rot = p.go.transform.rotation;
            p_s.SortLayer = p.sr.sortingOrder;
            p_s.HasPzBottom = p.po.GetPzBottom();
            p_s.HasPzTop = p.po.GetPzTop();
            p_s.HasPzLeft = p.po.GetPzLeft();
            p_s.HasPzRight = p.po.GetPzRight();

            s.puzzleSave.Add(p_s);
            _i++;
        }
        return s;
    }
    /// <summary>
    /// Entries apply only when complexity and level match and the piece at index i still has the
    /// saved name; join flags are only ever set, never cleared. Restoring old_sort lets the piece
    /// holding max_sort return to its earlier order later.
    /// </summary>
    private void InitLoad(XmlPuzzlesSave s)
    {
        if (s.compl == settings.GetComplexity() && s.level == settings.GetLevel())
        {
            old_sort = s.old_sort;
            foreach (PuzzleSave p_s in s.puzzleSave)
            {
                if (sr_puzzles[p_s.i].go.name == p_s.NameObj)
                {
                    sr_puzzles[p_s.i].go.transform.position = p_s.pos;
                    sr_puzzles[p_s.i].go.transform.rotation = p_s.rot;
                    sr_puzzles[p_s.i].sr.sortingOrder = p_s.SortLayer;
                    if (p_s.HasPzBottom)
                    {
                        sr_puzzles[p_s.i].po.SetPzBottom();
                    }
                    if (p_s.HasPzTop)
                    {
                        sr_puzzles[p_s.i].po.SetPzTop();
                    }
                    if (p_s.HasPzLeft)
                    {
                        sr_puzzles[p_s.i].po.SetPzLeft();
                    }
                    if (p_s.HasPzRight)
                    {
                        sr_puzzles[p_s.i].po.SetPzRight();
                    }
                }
            }
        }
    }
}
