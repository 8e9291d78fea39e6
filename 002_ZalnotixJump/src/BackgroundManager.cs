/*
 * Builds and scrolls a four-layer parallax background for the orthographic camera on this
 * GameObject, taking every tile from a pool built once in Awake and keyed by layer and height
 * band. Each UpdateBackground call moves the colour, pattern, main and DOF roots by a fraction of
 * the camera's rise. Whenever a layer's stack top (its lastY plus the root's world y) falls below
 * a point half a screen above the view, the matching AddXBG() picks a band from the climbed height
 * and theme thresholds and stacks a random free tile there. Before each add, that layer's
 * visibility check returns tiles that sank below the camera to the free pool. Start must run
 * before UpdateBackground and the public reset, wormhole and end calls, because it creates the
 * roots. AddDieBG switches to a freefall mode that scrolls only the colour layer and hangs End
 * tiles downward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Must sit on a GameObject that has a Camera, because Awake reads it before building the pool.
/// </summary>
public class BackgroundManager : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// Values index the first dimension of bgFreeTiles and are stored on each tile, so it can be
    /// put back on the right free list. Max only sizes that array.
    /// </summary>
    public enum eBGlayer
    {
        ColorLayer = 0,
        PatternLayer = 1,
        MainLayer = 2,
        DofLayer = 3,
        Max = 4,
    }

    /// <summary>
    /// Bands index the second dimension of bgFreeTiles. LowToMid and MidToHigh are transition bands
    /// that AddColorBG() and AddMainBG() choose only when bgColorState or bgMainState allows. The
    /// Wormhole entries are used while Gamelogic.IsInWormhole is set, and for DOF on the Challange2
    /// track.
    /// </summary>
    public enum eHeight
    {
        Base = 0,
        Low = 1,
        LowToMid = 2,
        Mid = 3,
        MidToHigh = 4,
        High = 5,
        End = 6,
        WormholeBottom = 7,
        Wormhole = 8,
        WormholeTop = 9,
        Max = 10, // -> max possible array size of first dimension in bgFreeTiles
    }
    #endregion

    /// <summary>
    /// Parent of the four layer roots. Start places it at x = -halfWorldWidth, so a tile at local x
    /// 0 sits on the left edge of a camera centred on x 0.
    /// </summary>
    private Transform backgroundRoot;

    /// <summary>
    /// Defaults for a 640 wide view. Start overwrites all three from the camera, so code that runs
    /// in Awake reads the camera directly instead.
    /// </summary>
    private float halfWorldWidth = 320;
    private float worldWidth = 640;
    private float worldScale = 1;

    private Transform bgRootColor;
    private Transform bgRootPattern;
    public Transform bgRootMain;
    private Transform bgRootDof;

    // Holds free tiles for reuse
    private List<BackgroundTile> bgDofTiles = new List<BackgroundTile>();
    /// <summary>
    /// Tiles currently placed on each layer, in the order they were stacked. Index 0 is the lowest
    /// tile, or the highest one in freefall, and it is the first that the visibility checks return
    /// to bgFreeTiles.
    /// </summary>
    private List<BackgroundTile> bgMainTiles = new List<BackgroundTile>();
    private List<BackgroundTile> bgPatternTiles = new List<BackgroundTile>();
    private List<BackgroundTile> bgColorTiles = new List<BackgroundTile>();

    /// <summary>
    /// Free tiles per [layer, height]. GetRandomTile takes from these lists, and the visibility and
    /// clear methods put tiles back. The counts added in InitBackgroundTiles therefore cap how many
    /// tiles of one band can be placed at once.
    /// </summary>
    private List<BackgroundTile>[,] bgFreeTiles = new List<BackgroundTile>[(int)eBGlayer.Max, (int)eHeight.Max];

    private Camera ingameCamera;
    private Transform cameraTransform;

    /// <summary>
    /// A zoom above 1 makes the layer wider than the view, which leaves spare width for the
    /// sideways slide in UpdateBackground. Deeper layers get more zoom and larger slide offsets.
    /// </summary>
    private float zoomMain = 1.05f;
    private float zoomPattern = 1.1f;
    private float zoomDof = 1.15f;

    /// <summary>
    /// Matches the scale AddMainBG gives non-cloud main tiles: worldScale alone inside a wormhole,
    /// otherwise worldScale times 1.05.
    /// </summary>
    public float MainLayerScale
    {
        get { return worldScale * (Gamelogic.IsInWormhole ? 1 : zoomMain); }
    }

    private float zoomMainOffset = 0;
    private float zoomPatternOffset = 0;
    private float zoomDofOffset = 0;

    /// <summary>
    /// Each flag is set for the span of one add on its layer, and UpdateBackground checks it before
    /// starting another add on that layer.
    /// </summary>
    private bool creatingColorBG = false;
    private bool creatingPatternBG = false;
    private bool creatingMainBG = false;
    private bool creatingDofBG = false;

    /// <summary>
    /// While true, UpdateBackground runs only the colour free-fall scroll. Set by AddDieBG and
    /// cleared by ShowEndBG, Reset and SaveFroggyBackground.
    /// </summary>
    private bool freefall = false;

    /// <summary>
    /// Local y, in the layer root's space, where the next tile goes, so it is the top of that
    /// layer's stack. In freefall, lastColorY is the bottom of the colour stack instead. These are
    /// static, so every instance shares them.
    /// </summary>
    private static float lastDofY = 0;
    private static float lastMainY = 0;
    private static float lastPatternY = 0;
    private static float lastColorY = 0;

    /// <summary>
    /// Fraction of the camera's rise that each root follows, from the theme distance divided by the
    /// max distance. Example: with speed 0.75, a 1000 unit climb moves the root 750 up, so the
    /// layer slides 250 down on screen. A larger value means slower apparent scrolling.
    /// </summary>
    private static float bgSpeedDof = 0;
    private static float bgSpeedMain = 0;
    private static float bgSpeedPattern = 0;
    private static float bgSpeedColor = 0;
    /// <summary>
    /// Extra factor on the camera height inside a wormhole. At 1 it leaves the height unchanged.
    /// </summary>
    private static float bgSpeedWormhole = 1;

    /// <summary>
    /// AddCloudAnim gives each cloud tile one clip from this list, picked at random the first time
    /// that tile becomes a cloud.
    /// </summary>
    public List<AnimationClip> cloudMainAnimations = new List<AnimationClip>();

    /// <summary>
    /// Template only. AddSpeedParticle clones it once into speedParticleDOF, and later calls reuse
    /// that clone.
    /// </summary>
    public ParticleSystem speedParticle;
    private ParticleSystem speedParticleDOF;

    /// <summary>
    /// Parked tiles and the hidden particle are moved 10000 units below the origin.
    /// </summary>
    private Vector3 hidePos = Vector3.down * 10000;

    private Transform backgroundPool;
    /// <summary>
    /// Created on first use, so CreateBackgroundTile can parent tiles to it during Awake before
    /// anything else exists. Tiles that are removed are parked under it.
    /// </summary>
    private Transform BackgroundPool
    {
        get
        {
            if (backgroundPool == null)
            {
                backgroundPool = new GameObject("BackgroundPool").transform;
            }
            return (backgroundPool);
        }
    }

    /// <summary>
    /// Runs before Start, so the pool is full before the first tile is placed. Froggy.CurrentTheme
    /// must already be set when it runs.
    /// </summary>
    private void Awake()
    {
        ingameCamera = GetComponent<Camera>();
        cameraTransform = ingameCamera.transform;
        InitBackgroundTiles();
    }

    void Start()
    {
        // orthographicSize is half the view height, so size times aspect is half the view width.
        // Example: size 480 and aspect 2/3 give 320, so worldWidth is 640 and worldScale is 1.
        halfWorldWidth = ingameCamera.orthographicSize * ingameCamera.aspect;
        worldWidth = halfWorldWidth * 2f;
        worldScale = worldWidth / 640f; // initial sprites are 640x960 as initially background was there was 640px wide
        // Each zoomed layer is wider than the screen by (zoom - 1) * worldWidth. Shifting it left
        // by half of that keeps it centred. On a 640 wide view, (1.05 - 1) / 2 * 640 = 16 units for
        // Main, 32 for Pattern and 48 for Dof.
        zoomMainOffset = ((zoomMain - 1) / 2) * worldWidth;
        zoomPatternOffset = ((zoomPattern - 1) / 2) * worldWidth;
        zoomDofOffset = ((zoomDof - 1) / 2) * worldWidth;
        backgroundRoot = new GameObject("BackgroundRoot").transform;
        bgRootDof = new GameObject("bgDofRoot").transform;
        bgRootMain = new GameObject("bgMainRoot").transform;
        bgRootPattern = new GameObject("bgPatternRoot").transform;
        bgRootColor = new GameObject("bgColorRoot").transform;
        bgRootDof.parent = backgroundRoot;
        bgRootMain.parent = backgroundRoot;
        bgRootPattern.parent = backgroundRoot;
        bgRootColor.parent = backgroundRoot;
        // Moving the shared root left by half a view lines local x 0 up with the left screen edge,
        // for a camera at x 0.
        backgroundRoot.transform.position = Vector3.left * halfWorldWidth;

        // Dividing by the theme's max distance turns each layer distance into a 0 to 1 follow
        // rate. The float cast avoids integer division.
        bgSpeedDof = Froggy.CurrentTheme.BackgroundDistanceDOF / (float)Froggy.CurrentTheme.BackgroundDistanceMax;
        bgSpeedMain = Froggy.CurrentTheme.BackgroundDistanceMain / (float)Froggy.CurrentTheme.BackgroundDistanceMax;
        bgSpeedPattern = Froggy.CurrentTheme.BackgroundDistancePattern / (float)Froggy.CurrentTheme.BackgroundDistanceMax;
        bgSpeedColor = Froggy.CurrentTheme.BackgroundDistanceColor / (float)Froggy.CurrentTheme.BackgroundDistanceMax;

        // A smaller follow rate makes the colour layer fall behind the camera faster, by a factor
        // of 1.125 on phones and 1.5 otherwise.
        bgSpeedColor /= GfxSettings.Device == DeviceType.Phone ? 1.125f : 1.5f;

        // Needs the roots created above and the zoom offsets, which is why it runs last.
        InitStartBackground();
    }

    /// <summary>
    /// Inits background when level starts etc. Static part.
    /// </summary>
    private void InitBackground()
    {
        // Zeroing local positions puts each root back on backgroundRoot, so the lastY values reset
        // below line up with the roots again.
        bgRootDof.localPosition = Vector3.zero;
        bgRootMain.localPosition = Vector3.zero;
        bgRootPattern.localPosition = Vector3.zero;
        bgRootColor.localPosition = Vector3.zero;

        lastMainY = lastPatternY = lastColorY = 0;
        // Outside Challange2, the first DOF tile starts 2000 units up, so none is on screen at the
        // start.
        lastDofY = Gamelogic.Instance.track == ChallangeModes.Challange2 ? 0 : 2000;
    }

    private void InitStartBackground()
    {
        InitBackground();
        // The Base main tile is one-sided because the pool holds only one Base main tile,
        // startScreenObject. These three seed stacks that UpdateBackground then extends through
        // the state-driven adders.
        AddMainBG(eBGlayer.MainLayer, eHeight.Base, false);
        AddPatternBG(eBGlayer.PatternLayer, eHeight.Base);
        AddColorBG(eBGlayer.ColorLayer, eHeight.Low);

        if (Gamelogic.Instance.track == ChallangeModes.Challange2)
        {
            // On Challange2, three wormhole DOF pairs are stacked up front. That is six of the ten
            // wormhole DOF tiles, placed with no random gap because this track skips it.
            AddDofBG(eBGlayer.DofLayer, eHeight.Wormhole, true);
            AddDofBG(eBGlayer.DofLayer, eHeight.Wormhole, true);
            AddDofBG(eBGlayer.DofLayer, eHeight.Wormhole, true);
        }
    }

    private void InitBackgroundTiles()
    {
        // Every [layer, height] list must exist before AddBackgroundTile adds to it, and before
        // GetRandomTile reads from it.
        for (int i = 0; i < (int)eBGlayer.Max; i++)
        {
            for (int j = 0; j < (int)eHeight.Max; j++)
            {
                bgFreeTiles[i, j] = new List<BackgroundTile>();
            }
        }
        // COLOR
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.Low, Froggy.CurrentTheme.Colors[0][0]);
        // The colour bands Low, Mid and High get three tiles each and the two transitions one
        // each, which bounds how many of each can be placed at once.
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.Low, Froggy.CurrentTheme.Colors[0][0]);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.Low, Froggy.CurrentTheme.Colors[0][0]);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.LowToMid, Froggy.CurrentTheme.Colors[0][1]);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.Mid, Froggy.CurrentTheme.Colors[0][2]);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.Mid, Froggy.CurrentTheme.Colors[0][2]);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.Mid, Froggy.CurrentTheme.Colors[0][2]);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.MidToHigh, Froggy.CurrentTheme.Colors[0][3]);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.High, Froggy.CurrentTheme.Colors[0][4]);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.High, Froggy.CurrentTheme.Colors[0][4]);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.High, Froggy.CurrentTheme.Colors[0][4]);

        // MAIN
        startScreenObject = AddBackgroundTile(eBGlayer.MainLayer, eHeight.Base, Froggy.CurrentTheme.BackgroundStart);
        // Two finish tiles make exactly one two-sided LowToMid main pair. End has a single tile,
        // so AddEndBG places it one-sided.
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.LowToMid, Froggy.CurrentTheme.BackgroundMainFinish);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.LowToMid, Froggy.CurrentTheme.BackgroundMainFinish);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.End, Froggy.CurrentTheme.BackgroundEnd);

        // PATTERN
        AddBackgroundTile(eBGlayer.PatternLayer, eHeight.Base, Froggy.CurrentTheme.Patterns[0][0]);
        // Patterns[0][0] is the Base tile; rows 1 to 3 feed the Low, Mid and High pattern bands,
        // with one tile per id.
        foreach (int id in Froggy.CurrentTheme.Patterns[1])
        {
            AddBackgroundTile(eBGlayer.PatternLayer, eHeight.Low, id);
        }
        foreach (int id in Froggy.CurrentTheme.Patterns[2])
        {
            AddBackgroundTile(eBGlayer.PatternLayer, eHeight.Mid, id);
        }
        foreach (int id in Froggy.CurrentTheme.Patterns[3])
        {
            AddBackgroundTile(eBGlayer.PatternLayer, eHeight.High, id);
        }

        // MAIN
        foreach (int id in Froggy.CurrentTheme.Mains[0])
        {
            AddBackgroundTile(eBGlayer.MainLayer, eHeight.Low, id);
        }
        foreach (int id in Froggy.CurrentTheme.Mains[1])
        {
            AddBackgroundTile(eBGlayer.MainLayer, eHeight.Mid, id);
        }
        foreach (int id in Froggy.CurrentTheme.Mains[2])
        {
            AddBackgroundTile(eBGlayer.MainLayer, eHeight.High, id);
        }

        // DOF
        foreach (int id in Froggy.CurrentTheme.DOFs[0])
        {
            AddBackgroundTile(eBGlayer.DofLayer, eHeight.Low, id);
        }
        foreach (int id in Froggy.CurrentTheme.DOFs[1])
        {
            AddBackgroundTile(eBGlayer.DofLayer, eHeight.Mid, id);
        }

        // Wormhole pools: five colour tiles, six pattern tiles, and for main one bottom, one top
        // and eleven middle tiles.
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleColor);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleColor);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleColor);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleColor);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleColor);

        AddBackgroundTile(eBGlayer.PatternLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHolePattern);
        AddBackgroundTile(eBGlayer.PatternLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHolePattern);
        AddBackgroundTile(eBGlayer.PatternLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHolePattern);
        AddBackgroundTile(eBGlayer.PatternLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHolePattern);
        AddBackgroundTile(eBGlayer.PatternLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHolePattern);
        AddBackgroundTile(eBGlayer.PatternLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHolePattern);

        AddBackgroundTile(eBGlayer.MainLayer, eHeight.WormholeBottom, Froggy.CurrentTheme.WormHoleMainBottom);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.WormholeTop, Froggy.CurrentTheme.WormHoleMainTop);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleMain);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleMain);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleMain);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleMain);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleMain);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleMain);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleMain);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleMain);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleMain);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleMain);
        AddBackgroundTile(eBGlayer.MainLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleMain);

        // DOFs[2] is optional. Without it, the High DOF list stays empty, so GetRandomTile logs
        // and returns null, and AddDofBG then places nothing.
        if (Froggy.CurrentTheme.DOFs.Length > 2 && Froggy.CurrentTheme.DOFs[2] != null)
        {
            foreach (int id in Froggy.CurrentTheme.DOFs[2])
            {
                AddBackgroundTile(eBGlayer.DofLayer, eHeight.High, id);
            }
        }


        // Three End colour tiles serve the freefall stack. Ten wormhole DOF tiles serve Challange2
        // pairs.
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.End, Froggy.CurrentTheme.EndScreenColor);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.End, Froggy.CurrentTheme.EndScreenColor);
        AddBackgroundTile(eBGlayer.ColorLayer, eHeight.End, Froggy.CurrentTheme.EndScreenColor);
        AddBackgroundTile(eBGlayer.DofLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleDOF);
        AddBackgroundTile(eBGlayer.DofLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleDOF);
        AddBackgroundTile(eBGlayer.DofLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleDOF);
        AddBackgroundTile(eBGlayer.DofLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleDOF);
        AddBackgroundTile(eBGlayer.DofLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleDOF);
        AddBackgroundTile(eBGlayer.DofLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleDOF);
        AddBackgroundTile(eBGlayer.DofLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleDOF);
        AddBackgroundTile(eBGlayer.DofLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleDOF);
        AddBackgroundTile(eBGlayer.DofLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleDOF);
        AddBackgroundTile(eBGlayer.DofLayer, eHeight.Wormhole, Froggy.CurrentTheme.WormHoleDOF);
    }

    /// <summary>
    /// Move background layers accordingly to current layer and see if we need to create new background tiles
    /// </summary>
    /// <param name="xOffset"></param>
    public void UpdateBackground(float xOffset = 0)
    {
        // Freefall replaces the whole normal update, so no other layer moves or grows.
        if (freefall)
        {
            UpdateFallBackground();
            return;
        }
        // The camera bottom's y, as an upward vector, is what each root follows.
        camHeight = Vector3.up * (cameraTransform.position.y - ingameCamera.orthographicSize);
        // camTop is half a view height above the top edge. Example: camera y 1000 and size 480
        // give a bottom of 520 and a camTop of 1960.
        camTop = cameraTransform.position.y + camera.orthographicSize * 2;

        if (Gamelogic.IsInWormhole)
        {
            camHeight *= bgSpeedWormhole;
        }

        // Each root sits at camera bottom times its speed. The tile stacks move with the roots, so
        // each layer scrolls at its own rate.
        bgRootDof.localPosition = camHeight * bgSpeedDof;
        bgRootMain.localPosition = camHeight * bgSpeedMain;
        bgRootPattern.localPosition = camHeight * bgSpeedPattern;
        bgRootColor.localPosition = camHeight * bgSpeedColor;

        // Add BG slidings on X-axis
        if (!Gamelogic.IsInWormhole && Gamelogic.Instance.GameState != eGameState.End)
        {
            // The slide is skipped in wormholes and in the End state. Dof moves right while Main
            // and Pattern move left, each by its zoom offset per unit of xOffset. Example on a 640
            // wide view: xOffset 0.5 moves Main 8 left, Pattern 16 left and Dof 24 right.
            if (Gamelogic.Instance.track != ChallangeModes.Challange2)
            {
                bgRootDof.localPosition += Vector3.right * xOffset * zoomDofOffset;
            }
            bgRootMain.localPosition += Vector3.left * xOffset * zoomMainOffset;
            bgRootPattern.localPosition += Vector3.left * xOffset * zoomPatternOffset;
        }

        // The sum is the world y of the stack top. At most one tile per layer is added per call,
        // so a big jump fills over several frames.
        if (lastColorY + bgRootColor.position.y <= camTop && !creatingColorBG)
        {
            AddColorBG();
        }

        if (lastPatternY + bgRootPattern.position.y <= camTop && !creatingPatternBG)
        {
            AddPatternBG();
        }

        if (lastMainY + bgRootMain.position.y <= camTop && !creatingMainBG)
        {
            AddMainBG();
        }

        // DOF tiles are only added while in game and outside a wormhole, so in other states the
        // DOF stack stops growing.
        if (lastDofY + bgRootDof.position.y <= camTop && !creatingDofBG && !Gamelogic.IsInWormhole && Gamelogic.Instance.GameState == eGameState.Ingame)
        {
            AddDofBG();
        }
    }

    /// <summary>
    /// Written by UpdateBackground each call.
    /// </summary>
    Vector3 camHeight;
    float camTop;

    public void UpdateFallBackground()
    {
        // Raises the colour root 1536 units per second, so the layer appears to rush upward past a
        // falling view.
        bgRootColor.localPosition += Vector3.up * Time.deltaTime * 1536;
        // Here lastColorY is the stack bottom. Once it rises to the camera bottom, another End
        // tile is hung beneath it.
        if (lastColorY + bgRootColor.position.y >= cameraTransform.position.y - camera.orthographicSize)
        {
            AddColorBGReverse(eBGlayer.ColorLayer, eHeight.End);
        }
    }

    /// <summary>
    /// Count how many transition tiles have been chosen. Main uses 0 to 1 for LowToMid; colour uses
    /// 0 to 1 to 2 for LowToMid and then MidToHigh.
    /// </summary>
    private int bgMainState = 0;
    private int bgColorState = 0;

    /// <summary>
    /// Determine DOF BG type to add, update everything accordingly to new BG and add it to free tile list
    /// </summary>
    private void AddDofBG()
    {
        // currentHeight is the DOF stack top in world y plus Gamelogic's height offset. The
        // thresholds are lowered by worldWidth / (1 - bgSpeedDof). Example: width 640 and speed
        // 0.5 give 1280, so Low is chosen while currentHeight - 3000 < HeightLow - 1280.
        eHeight heightType = eHeight.Low;
        float currentHeight = lastDofY + bgRootDof.position.y + Gamelogic.Instance.HeightOffset;
        if (Gamelogic.Instance.track == ChallangeModes.Challange2)
        {
            heightType = eHeight.Wormhole;
        }
        else if (currentHeight - 3000 < Froggy.CurrentTheme.HeightLow - (worldWidth / (1 - bgSpeedDof)))
        {
            heightType = eHeight.Low;
        }
        else if (currentHeight - 4000 < Froggy.CurrentTheme.HeightMid - (worldWidth / (1 - bgSpeedDof)))
        {
            heightType = eHeight.Mid;
        }
        else
        {
            heightType = eHeight.High;
        }

        // Only Wormhole DOF tiles come as mirrored pairs. Other bands place one tile on a random
        // side.
        AddDofBG(eBGlayer.DofLayer, heightType, heightType == eHeight.Wormhole);
    }

    /// <summary>
    /// Adds new DOF BG to specified params
    /// </summary>
    private void AddDofBG(eBGlayer layer, eHeight height, bool twoSided = false)
    {
        // Places one DOF tile, or a mirrored pair, at lastDofY, then raises lastDofY by the tile
        // height plus a random gap off Challange2.
        creatingDofBG = true;
        BackgroundTile tileObject = null;
        BackgroundTile tileObject2 = null;
        FJObjectImpl spriteObject = null;
        FJObjectImpl spriteObject2 = null;
        Transform obj = null;
        Transform obj2 = null;
        // On Challange2 the tiles are not zoomed, so additionalScale is 1.
        float additionalScale = Gamelogic.Instance.track == ChallangeModes.Challange2 ? 1 : zoomDof;

        // Tiles already below the camera are freed first, so this very add can reuse them.
        CheckDofBackgroundVisibility();

        tileObject = GetRandomTile(layer, height);

        // Unlike the other adders, this one tolerates an empty free list: it clears the flag and
        // leaves lastDofY unchanged.
        if (tileObject == null)
        {
            creatingDofBG = false;
            return;
        }
        spriteObject = tileObject.obj;

        obj = spriteObject.SkeletonImpl.Root.Trans;
        obj.parent = bgRootDof;

        // On Challange2 the x scale is widened to 1.1 while y stays at worldScale.
        float xScale = worldScale * (Gamelogic.Instance.track == ChallangeModes.Challange2 ? 1.1f : additionalScale);
        float yScale = worldScale * additionalScale;
        // On Challange2 the shift is the sprite's scaled width beyond halfWorldWidth - 320,
        // clamped at 0. Example: worldScale 1, width 200, xScale 1.1 and halfWorldWidth 320 give
        // 220. Elsewhere the shift is zoomDofOffset.
        float xOffset = Gamelogic.Instance.track == ChallangeModes.Challange2 ? Mathf.Max(0, 320 + spriteObject.GetFirstBoneWithSprite().Sprite.LinkedSprite.Size.x * xScale - halfWorldWidth) : zoomDofOffset;
        Vector3 localPos = Vector3.forward * Froggy.CurrentTheme.BackgroundDistanceDOF + Vector3.up * lastDofY;

        // Random.Range(0, 1f) returns a float between 0 and 1 inclusive, so about half the single
        // tiles go on the left unmirrored.
        if (twoSided || UnityEngine.Random.Range(0, 1f) <= 0.5f)
        {
            localPos += Vector3.left * xOffset;
        }
        else
        {
            // A negative x scale mirrors the tile. Placing it at worldWidth + xOffset sets it
            // against the right edge.
            xScale *= -1;
            localPos += Vector3.right * (worldWidth + xOffset);
        }

        obj.localScale = new Vector3(xScale, yScale, 1);
        obj.localPosition = localPos;

        if (twoSided)
        {
            // The mirrored copy uses additionalScale on both axes, so on Challange2 it is not
            // widened to 1.1 like the first tile.
            tileObject2 = GetRandomTile(layer, height);
            spriteObject2 = tileObject2.obj;

            obj2 = spriteObject2.SkeletonImpl.Root.Trans;
            obj2.parent = bgRootDof;
            obj2.localScale = new Vector3(-worldScale, worldScale, 1) * additionalScale;
            obj2.localPosition = Vector3.forward * Froggy.CurrentTheme.BackgroundDistanceDOF + Vector3.up * lastDofY + Vector3.right * (worldWidth + xOffset);
        }
        
        // The pair shares one height, taken from the first tile's sprite and yScale.
        lastDofY += spriteObject.GetFirstBoneWithSprite().Sprite.LinkedSprite.Size.y * (yScale);

        // topY is the stack top in root space. The visibility check compares it with the camera
        // bottom.
        tileObject.topY = lastDofY;
        bgDofTiles.Add(tileObject);
        if (twoSided)
        {
            tileObject2.topY = lastDofY;
            bgDofTiles.Add(tileObject2);
        }

        if (Gamelogic.Instance.track != ChallangeModes.Challange2)
        {
            // The int overload of Random.Range excludes its max, so the gap is 1500 to 2499.
            lastDofY += UnityEngine.Random.Range(1500, 2500);
        }
        creatingDofBG = false;
    }

    /// <summary>
    /// Determine Main BG type to add, update everything accordingly to new BG and add it to free tile list
    /// </summary>
    private void AddMainBG()
    {
        eHeight heightType = eHeight.Low;
        // The thresholds are lowered by the camera climb over which one unzoomed 1920 * worldScale
        // main tile scrolls past, and 4000 is subtracted from the height in every branch.
        float currentHeight = lastMainY + bgRootMain.position.y + Gamelogic.Instance.HeightOffset;
        if (Gamelogic.IsInWormhole)
        {
            heightType = eHeight.Wormhole;
        }
        else if (currentHeight - 4000 < (Froggy.CurrentTheme.HeightLow - (1920 * worldScale / (1 - bgSpeedMain))))
        {
            heightType = eHeight.Low;
        }
        else if (currentHeight - 4000 < (Froggy.CurrentTheme.HeightMid - (1920 * worldScale / (1 - bgSpeedMain))) && bgMainState == 0)
        {
            heightType = eHeight.LowToMid;
            // LowToMid is taken once, when the Low test fails and the Mid test passes with
            // bgMainState at 0. Later calls fall through to Mid.
            bgMainState += 1;
        }
        else if (currentHeight - 4000 < (Froggy.CurrentTheme.HeightMid - (1920 * worldScale / (1 - bgSpeedMain))))
        {
            heightType = eHeight.Mid;
        }
        else
        {
            heightType = eHeight.High;
        }

        // heightType is never Base here, so every state-driven main add is a two-sided pair.
        AddMainBG(eBGlayer.MainLayer, heightType, heightType != eHeight.Base);
    }

    /// <summary>
    /// A non-null state marks the tile as the end screen and starts that state on it.
    /// </summary>
    private void AddMainBG(eBGlayer layer, eHeight height, bool twoSided, string state = null)
    {
        creatingMainBG = true;
        FJObjectImpl spriteObject = null;
        FJObjectImpl spriteObject2 = null;
        Transform obj = null;
        Transform obj2 = null;


        BackgroundTile tileObject = null;
        BackgroundTile tileObject2 = null;

        // Inside a wormhole the main layer is unzoomed and unshifted, which matches
        // MainLayerScale.
        float zoom = Gamelogic.IsInWormhole ? 1 : zoomMain;
        float zoomOffset = Gamelogic.IsInWormhole ? 0 : zoomMainOffset; 
        
        CheckMainBackgroundVisibility();

        // There is no null check here, so the free list for this band must have a tile.
        tileObject = GetRandomTile(layer, height);

        spriteObject = tileObject.obj;

        obj = spriteObject.SkeletonImpl.Root.Trans;

        // Mid tiles are animated clouds under a mover, and they skip the zoom and x offset used
        // below.
        if (height == eHeight.Mid)
        {
            AddCloudAnim(obj, bgRootMain);
        }
        else
        {
            obj.parent = bgRootMain;
            obj.localScale = Vector3.one * worldScale * zoom;
            obj.localPosition = Vector3.forward * Froggy.CurrentTheme.BackgroundDistanceMain + Vector3.up * lastMainY + Vector3.left * zoomOffset;
        }

        // The second tile is mirrored on the right edge at the same y, except for clouds, which
        // stay unmirrored.
        if (twoSided)
        {
            tileObject2 = GetRandomTile(layer, height);

            spriteObject2 = tileObject2.obj;

            obj2 = spriteObject2.SkeletonImpl.Root.Trans;

            if (height == eHeight.Mid)
            {
                AddCloudAnim(obj2, bgRootMain);
            }
            else
            {
                    obj2.parent = bgRootMain;
                    obj2.localScale = new Vector3(-worldScale, worldScale, 1) * zoom;
                    obj2.localPosition = Vector3.forward * Froggy.CurrentTheme.BackgroundDistanceMain + Vector3.up * lastMainY + Vector3.right * (worldWidth + zoomOffset);
            }
        }

        // Each branch raises lastMainY by a band-specific height, which sets the y of the next
        // main tile.
        if (height == eHeight.Wormhole)
        {
            lastMainY += (512) * worldScale * zoom;
            // obj2 exists here because AddMainBG() always passes twoSided for non-Base bands.
            // Dropping it half a tile (256 scaled) staggers the wormhole sides. The wormhole step
            // is 512 * worldScale * zoom.
            obj2.localPosition -= Vector3.up * (256) * worldScale * zoom;
        }
        else if (height == eHeight.LowToMid)
        {
            // Transition steps are fixed and not scaled by worldScale or zoom.
            lastMainY += (1000);
        }
        else if (height == eHeight.MidToHigh)
        {
            lastMainY += (1500);
        }
        else
        {
            // The usual step is one 1920 tall main tile at the current scale.
            lastMainY += (1920) * worldScale * zoom;
        }
        
        tileObject.topY = lastMainY;
        bgMainTiles.Add(tileObject);

        if (twoSided)
        {
            tileObject2.topY = lastMainY;
            bgMainTiles.Add(tileObject2);
        }

        if (state != null)
        {
            // The handler unsubscribes itself, so Gamelogic is notified only once per end-screen
            // setup.
            endScreenObject = tileObject;
            endScreenObject.obj.SkeletonImpl.OnMarkerReached += EndScreenSkeletonImpl_OnMarkerReached;
            endScreenObject.obj.SetState(state);
        }
        creatingMainBG = false;
    }

    private void EndScreenSkeletonImpl_OnMarkerReached()
    {
        endScreenObject.obj.SkeletonImpl.OnMarkerReached -= EndScreenSkeletonImpl_OnMarkerReached;
        Gamelogic.Instance.EndScreenSkeletonImpl_OnMarkerReached();
    }

    private void AddCloudAnim(Transform trans, Transform parent)
    {
        // The mover carries the position and scale, while the tile sits at its origin. The clip
        // can then move the tile relative to the mover without overwriting where it was placed.
        Transform mover = new GameObject("mover").transform;
        trans.parent = mover;
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;

        mover.parent = parent;
        // Scale is worldScale only, and there is no x offset, unlike other main tiles.
        mover.localScale = Vector3.one * worldScale;
        mover.localPosition = Vector3.forward * Froggy.CurrentTheme.BackgroundDistanceMain + Vector3.up * lastMainY;

        Animation anim = trans.gameObject.GetComponent<Animation>();
        if (anim == null)
        {
            anim = trans.gameObject.AddComponent<Animation>();
        }
        // A pooled tile keeps the clip it was given the first time.
        if (anim.GetClipCount() == 0)
        {
            anim.AddClip(cloudMainAnimations[UnityEngine.Random.Range(0, cloudMainAnimations.Count)], "move");
        }
        anim.clip = anim.GetClip("move");
        anim.Play("move");
    }

    /// <summary>
    /// Determine Pattern BG type to add, update everything accordingly to new BG and add it to free tile list
    /// </summary>
    private void AddPatternBG()
    {
        eHeight heightType = eHeight.Low;
        // Pattern thresholds use 1920 / (1 - bgSpeedPattern) without worldScale, and subtract 3000
        // for Low and 2500 for Mid.
        float currenHeight = lastPatternY + bgRootPattern.position.y + Gamelogic.Instance.HeightOffset;
        if (Gamelogic.IsInWormhole)
        {
            heightType = eHeight.Wormhole;
        }
        else if (currenHeight - 3000 < Froggy.CurrentTheme.HeightLow - (1920 / (1 - bgSpeedPattern)))
        {
            heightType = eHeight.Low;
        }
        else if (currenHeight - 2500 < Froggy.CurrentTheme.HeightMid - (1920 / ((1 - bgSpeedPattern))))
        {
            heightType = eHeight.Mid;
        }
        else
        {
            heightType = eHeight.High;
        }

        AddPatternBG(eBGlayer.PatternLayer, heightType);
    }

    private void AddPatternBG(eBGlayer layer, eHeight height)
    {
        creatingPatternBG = true;
        BackgroundTile tileObject = null;

        CheckPatternBackgroundVisibility();

        FJSpriteImpl spriteObject = null;
        GameObject obj = null;
        float worldMultilpie = worldScale;

        float zoom = Gamelogic.IsInWormhole ? 1 : zoomPattern;
        float zoomOffset = Gamelogic.IsInWormhole ? 0 : zoomPatternOffset;

        tileObject = GetRandomTile(layer, height);

        spriteObject = tileObject.sprite;

        obj = spriteObject.U3DObject;
        obj.transform.parent = bgRootPattern;

        // X is fitted to the world width and y to 1920 (a view width in a wormhole), both times
        // zoom. Example: width 640, a 512x512 sprite and zoom 1.1 give scales 1.375 and 4.125, and
        // the stack rises 2112.
        worldMultilpie = worldWidth / spriteObject.LinkedSprite.Size.x;
        obj.transform.localScale = new Vector3(worldMultilpie, (Gamelogic.IsInWormhole ? worldWidth : 1920) / spriteObject.LinkedSprite.Size.y, 1) * zoom;
        obj.transform.localPosition = Vector3.forward * Froggy.CurrentTheme.BackgroundDistancePattern + Vector3.up * lastPatternY + Vector3.left * zoomOffset;
        
        lastPatternY += ((Gamelogic.IsInWormhole ? worldWidth : 1920) * zoom);
        tileObject.topY = lastPatternY;
        bgPatternTiles.Add(tileObject);

        creatingPatternBG = false;
    }
 
    /// <summary>
    /// Determine Color BG type to add, update everything accordingly to new BG and add it to free tile list
    /// </summary>
    private void AddColorBG()
    {
        eHeight heightType = eHeight.Low;
        // The branches are tried in order: wormhole, freefall, then the Low band, then the
        // transitions and Mid. The Low and Mid tests are lowered by three view widths divided by
        // (1 - bgSpeedColor).
        float currenHeight = lastColorY + bgRootColor.position.y + Gamelogic.Instance.HeightOffset;
        if (Gamelogic.IsInWormhole)
        {
            heightType = eHeight.Wormhole;
        }
        else if (freefall)
        {
            heightType = eHeight.End;
        }
        else if (currenHeight < Froggy.CurrentTheme.HeightLow - (worldWidth * 3 / (1 - bgSpeedColor)))
        {
            heightType = eHeight.Low;
        }
        else if (currenHeight < Froggy.CurrentTheme.HeightMid && bgColorState == 0)
        {
            // LowToMid is taken once: the first time Low fails while the height is still below
            // HeightMid with bgColorState at 0.
            heightType = eHeight.LowToMid;
            bgColorState += 1;
        }
        else if (currenHeight < Froggy.CurrentTheme.HeightMid - (worldWidth * 3 / (1 - bgSpeedColor)))
        {
            heightType = eHeight.Mid;
        }
        else if (currenHeight < Froggy.CurrentTheme.HeightHigh && bgColorState == 1)
        {
            // MidToHigh is taken once, when bgColorState is 1 and the height is below HeightHigh.
            // After that only High is chosen.
            heightType = eHeight.MidToHigh;
            bgColorState += 1;
        }
        else
        {
            heightType = eHeight.High;
        }

        AddColorBG(eBGlayer.ColorLayer, heightType);
    }

    private void AddColorBG(eBGlayer layer, eHeight height)
    {
        creatingColorBG = true;
        BackgroundTile tileObject = null;

        CheckColorBackgroundVisibility();

        FJSpriteImpl spriteObject = null;
        GameObject obj = null;
        float worldMultiplier = 1;

        tileObject = GetRandomTile(layer, height);

        spriteObject = tileObject.sprite;

        obj = spriteObject.U3DObject;
        obj.transform.parent = bgRootColor;
        obj.transform.localPosition = Vector3.forward * Froggy.CurrentTheme.BackgroundDistanceColor + Vector3.up * lastColorY;
        // The object is placed unscaled, and then its sprite is scaled to fill the view width.
        obj.transform.localScale = Vector3.one;

        worldMultiplier = worldWidth / spriteObject.LinkedSprite.Size.x;
        spriteObject.Trans.localScale = Vector3.one * worldMultiplier;

        // The stack rises by the scaled sprite height. Example: a 320x480 sprite on a 640 wide
        // view has multiplier 2 and adds 960.
        lastColorY += spriteObject.LinkedSprite.Size.y * worldMultiplier;
        tileObject.topY = lastColorY;
        bgColorTiles.Add(tileObject);

        creatingColorBG = false;
    }

    /// <summary>
    /// Mirror of AddColorBG for freefall: the tile's base goes one tile height below lastColorY,
    /// and lastColorY drops by that height.
    /// </summary>
    private void AddColorBGReverse(eBGlayer layer, eHeight height)
    {
        CheckColorBackgroundVisibilityReverse();

        creatingColorBG = true;
        BackgroundTile tileObject = null;

        tileObject = GetRandomTile(layer, height);

        FJSpriteImpl spriteObject = tileObject.sprite;

        float worldMultiplier = worldWidth / spriteObject.LinkedSprite.Size.x;

        GameObject obj = spriteObject.U3DObject;
        obj.transform.parent = bgRootColor;

        obj.transform.localPosition = Vector3.forward * Froggy.CurrentTheme.BackgroundDistanceColor + Vector3.up * (lastColorY - spriteObject.LinkedSprite.Size.y * worldMultiplier);
        obj.transform.localScale = Vector3.one;

        spriteObject.Trans.localScale = Vector3.one * worldMultiplier;


        lastColorY -= spriteObject.LinkedSprite.Size.y * worldMultiplier;
        // topY is the stack bottom here, which is what the reverse visibility check compares.
        tileObject.topY = lastColorY;
        bgColorTiles.Add(tileObject);

        creatingColorBG = false;
    }

    public void ShowEndBG()
    {
        // Returns UpdateBackground to its normal path.
        freefall = false;
    }

    public void AddEndBG(string state)
    {
        // Zeroing lastMainY places the end tile at the main root's origin.
        lastMainY = 0;
        AddMainBG(eBGlayer.MainLayer, eHeight.End, false, state);
    }

    public void AddDieBG(bool inWormhole = false)
    {
        // InitBackground zeroes the roots, so camera y plus size is the view top in colour-root
        // space. Two End tiles are hung downward from it.
        freefall = true;
        InitBackground();
        lastColorY = ingameCamera.transform.position.y + ingameCamera.orthographicSize;
        AddColorBGReverse(eBGlayer.ColorLayer, eHeight.End);
        AddColorBGReverse(eBGlayer.ColorLayer, eHeight.End);
        // A negative speed turns the streaks to run the other way.
        AddSpeedParticle(-1.5f);
    }

    public void AddSpeedParticle(float speed = 1)
    {
        // The clone is made once, parented to the camera and scaled in x to the world width. Later
        // calls only re-aim and replay it.
        if (speedParticleDOF == null)
        {
            speedParticleDOF = Instantiate(speedParticle) as ParticleSystem;
            speedParticleDOF.transform.parent = ingameCamera.transform;
            speedParticleDOF.transform.localScale = new Vector3(worldScale, 1, 1);
        }

        speedParticleDOF.transform.localPosition = Vector3.forward * 10;
        // The emitter faces one way for negative speeds and the opposite way otherwise. Children 0
        // and 2 flip their sprites by π to match.
        speedParticleDOF.transform.localRotation = Quaternion.Euler(speed < 0 ? 90 : -90, 0, 0);

        speedParticleDOF.transform.GetChild(0).particleSystem.startRotation = speed < 0 ? -Mathf.PI : 0;
        speedParticleDOF.transform.GetChild(2).particleSystem.startRotation = speed < 0 ? -Mathf.PI : 0;
        // The sign has been used for direction, so only the magnitude scales the speeds. Example:
        // -1.5 gives child speeds -3000, -2250 and -1500. The prefab must have at least three
        // children.
        speed = Mathf.Abs(speed);
        speedParticleDOF.transform.GetChild(0).particleSystem.startSpeed = speed * -2000;
        speedParticleDOF.transform.GetChild(1).particleSystem.startSpeed = speed * -1500;
        speedParticleDOF.transform.GetChild(2).particleSystem.startSpeed = speed * -1000;
        speedParticleDOF.Play();
    }

    public void RemoveSpeedParticle()
    {
        if (speedParticleDOF != null)
        {
            // The particle is parked off-screen as well as stopped, so it can be replayed in place
            // by AddSpeedParticle.
            speedParticleDOF.transform.localPosition = hidePos;
            speedParticleDOF.Stop();
        }
    }

    /// <summary>
    /// Hide BGs that are not visible from camera position
    /// </summary>
    private void CheckBackgroundVisibility()
    {
        // Runs the bottom-edge check on every layer.
        CheckDofBackgroundVisibility();
        CheckMainBackgroundVisibility();
        CheckPatternBackgroundVisibility();
        CheckColorBackgroundVisibility();
    }

    private void CheckBackgroundLayerVisibility(List<BackgroundTile> bgLayer)
    {
        BackgroundTile bgToRemove = null;

        float cameraBottom = cameraTransform.position.y - ingameCamera.orthographicSize;
        while (bgLayer.Count > 1 && cameraBottom > bgRootColor.position.y + bgLayer[0].topY)
        {
            bgToRemove = bgColorTiles[0];
            bgColorTiles.RemoveAt(0);

            bgToRemove.sprite.Disable();
        }
    }

    private void CheckColorBackgroundVisibility()
    {
        BackgroundTile bgToRemove = null;
        List<BackgroundTile> bgLayer = bgColorTiles;

        // The lowest tile is freed while its top edge lies below the camera bottom. Count > 1
        // always leaves the newest tile in place.
        float cameraBottom = cameraTransform.position.y - ingameCamera.orthographicSize;
        while (bgLayer.Count > 1 && cameraBottom > bgRootColor.position.y + bgLayer[0].topY)
        {
            bgToRemove = bgLayer[0];
            bgLayer.RemoveAt(0);
            // The tile goes back to the free list for its own layer and band, then is scaled to
            // zero and parked.
            bgFreeTiles[(int)bgToRemove.layer, (int)bgToRemove.height].Add(bgToRemove);

            bgToRemove.sprite.U3DObject.transform.parent = BackgroundPool;
            bgToRemove.sprite.U3DObject.transform.localScale = Vector3.zero;
            bgToRemove.sprite.U3DObject.transform.localPosition = hidePos;
        }
    }

    private void CheckColorBackgroundVisibilityReverse()
    {
        BackgroundTile bgToRemove = null;
        List<BackgroundTile> bgLayer = bgColorTiles;

        // In freefall the list starts at the highest tile. The highest tile is freed while its
        // bottom edge (topY) lies above the camera top.
        float cameraTop = cameraTransform.position.y + ingameCamera.orthographicSize;
        while (bgLayer.Count > 1 && cameraTop < bgRootColor.position.y + bgLayer[0].topY)
        {
            bgToRemove = bgLayer[0];
            bgLayer.RemoveAt(0);
            bgFreeTiles[(int)bgToRemove.layer, (int)bgToRemove.height].Add(bgToRemove);

            bgToRemove.sprite.U3DObject.transform.parent = BackgroundPool;
            bgToRemove.sprite.U3DObject.transform.localScale = Vector3.zero;
            bgToRemove.sprite.U3DObject.transform.localPosition = hidePos;
        }
    }

    private void CheckPatternBackgroundVisibility()
    {
        BackgroundTile bgToRemove = null;
        List<BackgroundTile> bgLayer = bgPatternTiles;

        float cameraBottom = cameraTransform.position.y - ingameCamera.orthographicSize;
        while (bgLayer.Count > 1 && cameraBottom > bgRootPattern.position.y + bgLayer[0].topY)
        {
            bgToRemove = bgLayer[0];
            bgLayer.RemoveAt(0);
            bgFreeTiles[(int)bgToRemove.layer, (int)bgToRemove.height].Add(bgToRemove);

            bgToRemove.sprite.U3DObject.transform.parent = BackgroundPool;
            bgToRemove.sprite.U3DObject.transform.localScale = Vector3.zero;
            bgToRemove.sprite.U3DObject.transform.localPosition = hidePos;
        }
    }

    private void CheckMainBackgroundVisibility()
    {
        BackgroundTile bgToRemove = null;
        List<BackgroundTile> bgLayer = bgMainTiles;
        GameObject mover = null;

        while (bgLayer.Count > 1 && cameraTransform.position.y - ingameCamera.orthographicSize > bgRootMain.position.y + bgLayer[0].topY)
        {
            bgToRemove = bgLayer[0];

            // A parent named "mover" marks a cloud tile from AddCloudAnim. Its animation is
            // stopped before the tile is returned.
            if (bgToRemove.obj.SkeletonImpl.Root.Trans.parent.name == "mover")
            {
                bgToRemove.obj.SkeletonImpl.Root.Trans.gameObject.GetComponent<Animation>().Stop("move");
                mover = bgToRemove.obj.SkeletonImpl.Root.Trans.parent.gameObject;
            }
            bgLayer.RemoveAt(0);
            
            bgFreeTiles[(int)bgToRemove.layer, (int)bgToRemove.height].Add(bgToRemove);
            bgToRemove.obj.SkeletonImpl.Root.Trans.localPosition = hidePos;
            bgToRemove.obj.SkeletonImpl.Root.Trans.localScale = Vector3.zero;
            // The tile is reparented to the pool before its mover is destroyed, so it is not
            // destroyed along with the mover.
            bgToRemove.obj.SkeletonImpl.Root.Trans.parent = BackgroundPool;
            if (mover)
            {
                Destroy(mover);
            }

        }
    }

    private void CheckDofBackgroundVisibility()
    {
        BackgroundTile bgToRemove = null;
        List<BackgroundTile> bgLayer = bgDofTiles;

        // Same bottom-edge rule as the other layers, applied to DOF skeleton roots.
        while (bgLayer.Count > 1 && cameraTransform.position.y - ingameCamera.orthographicSize > bgRootDof.position.y + bgLayer[0].topY)
        {
            bgToRemove = bgLayer[0];
            bgLayer.RemoveAt(0);
            bgFreeTiles[(int)bgToRemove.layer, (int)bgToRemove.height].Add(bgToRemove);
            bgToRemove.obj.SkeletonImpl.Root.Trans.parent = BackgroundPool;
            bgToRemove.obj.SkeletonImpl.Root.Trans.localScale = Vector3.zero;
            bgToRemove.obj.SkeletonImpl.Root.Trans.localPosition = hidePos;
        }
    }

    /// <summary>
    /// Removes static BG values, like positions and last layer y values
    /// </summary>
    public void Reset()
    {
        // Clears all placed tiles and reseeds the start stacks. The state counters reset
        // afterwards, which is fine because the seeding does not read them.
        freefall = false;
        ClearBackground();
        InitStartBackground();


        bgColorState = bgMainState = 0;
    }

    public void SaveFroggyBackground(float height)
    {
        freefall = false;
        // Clears everything and zeroes the roots and stacks without placing tiles. The next
        // UpdateBackground finds each top below camTop and refills from the current height.
        ClearBackground();
        InitBackground();
        // Stepping back lets the last transition come again: from 2 to 1, MidToHigh can be picked
        // once more.
        bgColorState--;
        bgMainState = 0;
    }

    public void ClearBackgroundDOF()
    {
        // Frees every DOF tile with no exception, and also hides the speed particle.
        while (bgDofTiles.Count > 0)
        {
            BackgroundTile bgToRemove = bgDofTiles[0];
            bgDofTiles.RemoveAt(0);
            bgToRemove.obj.SkeletonImpl.Root.Trans.parent = BackgroundPool;
            bgToRemove.obj.SkeletonImpl.Root.Trans.position = hidePos;
            bgFreeTiles[(int)bgToRemove.layer, (int)bgToRemove.height].Add(bgToRemove);
            bgToRemove.Hide();
        }

        RemoveSpeedParticle();
    }


    public BackgroundTile startScreenObject = null;
    public BackgroundTile endScreenObject = null; 

    /// <summary>
    /// Removes BG tile objects, but writes them down to tiles list for further use
    /// </summary>
    public void ClearBackground(BackgroundTile except = null)
    {
        BackgroundTile bgToRemove = null;
        GameObject mover = null;

        // The end-screen tile is reset to its default state and pose unless it is the tile being
        // kept.
        if (except != endScreenObject && endScreenObject != null)
        {
            endScreenObject.obj.SetDefaultState();
            endScreenObject.obj.SkeletonImpl.MoveToDefaultPositionInstant();
        }

        // The kept tile is stepped over by advancing c. Others are removed at c, so the next one
        // shifts into that slot.
        int c = 0;
        while (bgDofTiles.Count > c)
        {
            bgToRemove = bgDofTiles[c];
            if (bgToRemove == except)
            {
                c++;
                continue;
            }
            bgDofTiles.RemoveAt(c);
            bgToRemove.obj.SkeletonImpl.Root.Trans.parent = BackgroundPool;
            bgToRemove.obj.SkeletonImpl.Root.Trans.position = hidePos;
            bgFreeTiles[(int)bgToRemove.layer, (int)bgToRemove.height].Add(bgToRemove);
            bgToRemove.Hide();
        }

        c = 0;
        while (bgMainTiles.Count > c)
        {
            bgToRemove = bgMainTiles[c];
            if (bgToRemove == except)
            {
                c++;
                continue;
            }

            // Cloud tiles need the animation stopped and the mover destroyed after the tile is
            // reparented, as in the main visibility check.
            if (bgToRemove.obj.SkeletonImpl.Root.Trans.parent.name == "mover")
            {
                bgToRemove.obj.SkeletonImpl.Root.Trans.gameObject.GetComponent<Animation>().Stop("move");
                mover = bgToRemove.obj.SkeletonImpl.Root.Trans.parent.gameObject;
            }

            bgMainTiles.RemoveAt(c);

            bgToRemove.obj.SkeletonImpl.Root.Trans.parent = BackgroundPool;
            bgToRemove.obj.SkeletonImpl.Root.Trans.localPosition = hidePos;
            bgFreeTiles[(int)bgToRemove.layer, (int)bgToRemove.height].Add(bgToRemove);
            bgToRemove.Hide();

            if (mover)
            {
                Destroy(mover);
            }
        }

        c = 0;
        while (bgPatternTiles.Count > c)
        {
            bgToRemove = bgPatternTiles[c];
            if (bgToRemove == except)
            {
                c++;
                continue;
            }
            bgPatternTiles.RemoveAt(c);

            bgToRemove.sprite.Trans.parent = BackgroundPool;
            bgToRemove.sprite.Trans.position = hidePos;
            bgFreeTiles[(int)bgToRemove.layer, (int)bgToRemove.height].Add(bgToRemove);
            bgToRemove.Hide();
        }

        c = 0;
        while (bgColorTiles.Count > c)
        {
            bgToRemove = bgColorTiles[c];
            if (bgToRemove == except)
            {
                c++;
                continue;
            }
            bgColorTiles.RemoveAt(c);
            
            bgToRemove.sprite.Trans.parent = BackgroundPool;
            bgToRemove.sprite.Trans.position = hidePos;
            bgFreeTiles[(int)bgToRemove.layer, (int)bgToRemove.height].Add(bgToRemove);
            bgToRemove.Hide();
        }
        // lastY values are not touched here. Callers reset or set them themselves.
        RemoveSpeedParticle();
    }

    /// <summary>
    /// Adds BG tile to manager free tile list
    /// </summary>
    private BackgroundTile AddBackgroundTile(eBGlayer layer, eHeight height, int id)
    {
        // New tiles start in the free list, so they are only placed through GetRandomTile.
        BackgroundTile bgTileObj = CreateBackgroundTile(layer, height, id);
        bgFreeTiles[(int)layer, (int)height].Add(bgTileObj);

        return bgTileObj;
    }

    /// <summary>
    /// Destroys the skeleton root of obj, so it only applies to main and DOF tiles, which carry
    /// obj.
    /// </summary>
    private void RemoveBackgroundTile(eBGlayer layer, eHeight height, BackgroundTile tileObject)
    {
        if (bgFreeTiles[(int)layer, (int)height].Contains(tileObject))
        {
            bgFreeTiles[(int)layer, (int)height].Remove(tileObject);
        }
        if (tileObject.sprite != null)
        {
        }
        if (tileObject.obj != null)
        {
        }

        Destroy(tileObject.obj.SkeletonImpl.Root.U3DObject);
    }

    /// <summary>
    /// Creates BG tile object with specified params
    /// </summary>
    private BackgroundTile CreateBackgroundTile(eBGlayer layer, eHeight height, int id)
    {
        BackgroundTile bgTileObj = null;

        // Colour and pattern tiles are flat sprites. Main and DOF tiles are skeleton objects whose
        // roots the placers position.
        switch (layer)
        {
            case eBGlayer.ColorLayer:
            case eBGlayer.PatternLayer:
                FJSpriteImpl bgTileSpriteM = new FJSpriteImpl();
                bgTileSpriteM.ChangeSprite(id);

                // Computed from the camera because this runs from Awake, before Start sets
                // worldWidth.
                float spriteWorldMultiplier = (ingameCamera.orthographicSize * ingameCamera.aspect * 2) / bgTileSpriteM.LinkedSprite.Size.x;
                bgTileSpriteM.Trans.parent = BackgroundPool;           
                bgTileSpriteM.Trans.localScale = Vector3.one * spriteWorldMultiplier;
                bgTileSpriteM.Trans.localPosition = hidePos;

                // topY stays at float.MinValue until the tile is placed.
                bgTileObj = new BackgroundTile(layer, height, bgTileSpriteM, float.MinValue);

                break;
            case eBGlayer.MainLayer:
            case eBGlayer.DofLayer:
                FJObjectImpl bgObj = new FJObjectImpl(id);

                bgObj.SkeletonImpl.Root.Trans.parent = BackgroundPool;
                bgObj.SkeletonImpl.Root.Trans.localScale = Vector3.zero;
                bgObj.SkeletonImpl.Root.Trans.localPosition = hidePos;

                bgTileObj = new BackgroundTile(layer, height, bgObj, float.MinValue);

                break;

            default:
                break;
        }

        bgTileObj.Hide();

        return bgTileObj;
    }

    /// <summary>
    /// Removes current normal BG and add wormhole type BG
    /// </summary>
    public void CreateWormhole()
    {
        // Each layer's next tile is set to start at the current camera bottom in that root's
        // space. If IsInWormhole is already set, the adders below then pick Wormhole bands.
        float currentCameraY = cameraTransform.position.y - ingameCamera.orthographicSize;
        lastColorY = currentCameraY - bgRootColor.position.y;
        lastPatternY = currentCameraY - bgRootPattern.position.y;
        lastMainY = currentCameraY - bgRootMain.position.y;
        lastDofY = currentCameraY - bgRootDof.position.y;
        ClearBackground();
        // Two main adds stack two wormhole pairs, so the view is covered before UpdateBackground
        // takes over.
        AddColorBG();
        AddMainBG();
        AddPatternBG();
        AddMainBG();
        
        AddSpeedParticle();
    }

    /// <summary>
    /// Removes current wormhole BG and restores usual one
    /// </summary>
    public void DestroyWormhole()
    {
        // Like CreateWormhole, this restarts every stack at the camera bottom but places nothing.
        // UpdateBackground refills it with normal bands.
        float currentHeight = cameraTransform.position.y - ingameCamera.orthographicSize;

        lastDofY = currentHeight;
        lastMainY = currentHeight;
        lastPatternY = currentHeight;
        lastColorY = currentHeight;


        lastColorY -= bgRootColor.position.y;
        lastPatternY -= bgRootPattern.position.y;
        lastMainY -= bgRootMain.position.y;
        lastDofY -= bgRootDof.position.y;

        ClearBackground();
    }

    /// <summary>
    /// Gets tile object from free tiles by specified params
    /// </summary>
    private BackgroundTile GetRandomTile(eBGlayer layer, eHeight height)
    {
        BackgroundTile bgTileObject = null;

        List<BackgroundTile> bgTileList = bgFreeTiles[(int)layer, (int)height];

        if (bgTileList != null && bgTileList.Count > 0)
        {
            // The int Range excludes its max, so any index of the list can be chosen. The chosen
            // tile leaves the free list until it is put back.
            int index = UnityEngine.Random.Range(0, bgTileList.Count);
            bgTileObject = bgTileList[index];
            bgTileList.RemoveAt(index);
        }
        else
        {
            // An empty list makes the caller receive null.
            Debug.LogError("Empty list: " + layer + " - " + height);
        }

        return (bgTileObject);
    }

    /// <summary>
    /// Returns two different random indices. idx2 is idx1 moved forward by 1 to Length - 1 and
    /// wrapped, so it never equals idx1. Example: Length 5 and idx1 3 give idx2 from {4, 0, 1, 2}.
    /// </summary>
    private bool Get2randomIndex(out int idx1, out int idx2, int[] array)
    {
        idx1 = idx2 = -1;
        bool succeeded = false;

        if (array != null && array.Length > 1)
        {
            idx1 = UnityEngine.Random.Range(0, array.Length);
            idx2 = (UnityEngine.Random.Range(1, array.Length) + idx1) % array.Length;
            succeeded = true;
        }

        return (succeeded);
    }


    private bool Get2randomIndex(out int idx1, out int idx2, List<int> list)
    {
        idx1 = idx2 = -1;
        bool succeeded = false;

        // Same method as the array overload, but there is no null test, so list must not be null.
        if (list.Count > 1)
        {
            idx1 = UnityEngine.Random.Range(0, list.Count);
            idx2 = (UnityEngine.Random.Range(1, list.Count) + idx1) % list.Count;
            succeeded = true;
        }

        return (succeeded);
    }
}
