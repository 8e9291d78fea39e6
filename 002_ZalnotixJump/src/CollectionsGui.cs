/*
 * Builds a collection screen on a 3x3 grid. Grayscale copies of every item in the current
 * collection lie behind, and the items collected so far sit on top as sliding tiles plus one empty
 * tile. Awake runs Setup, which calls CreateBgr first and only then fills lItems with the
 * collected items and calls InitPuzzle. Both builders set size, which SetNeighboors and
 * IsCompleted then read. lPuzzleElements keeps the tiles in grid slot order, and every reorder by
 * Shuffle, a drag or the reset button must be followed by SetNeighboors. A solved puzzle finishes
 * the collection and Setup rebuilds the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using UnityEngine;


public class CollectionsGui : MainMenuPanelCommon
{
    /// <summary>
    /// Prefab used for both the grayscale background tiles and the puzzle tiles.
    /// </summary>
    public GameObject pPuzzleElement;
    /// <summary>
    /// Parent of all tiles; slot (0,0) sits at its origin and rows grow downward.
    /// </summary>
    public Transform aTopLeft;
    public UIButton btn_Reset;
    public SpriteText lbl_Desc;
    /// <summary>
    /// Only its width and height are read, to size the grid cells.
    /// </summary>
    public PackedSprite pS_Bgr;

    /// <summary>
    /// Tiles in row-major slot order with the empty tile included, so index i is column i % size
    /// and row i / size.
    /// </summary>
    private List<PuzzleElement> lPuzzleElements;
    private List<PuzzleElement> lBgrElements;
    private List<FJObjectImpl> lItems;
    /// <summary>
    /// Grid side length, 3 for the default eight items; set by InitBgr and InitPuzzle and read by
    /// SetNeighboors and IsCompleted.
    /// </summary>
    private int size;
    /// <summary>
    /// Stays unset until InitPuzzle runs with at least one item.
    /// </summary>
    private PuzzleElement emptyPElement;

    void Awake()
    {
        Setup();
    }

    void Start()
    {
        // event signal
        if (OnCeated != null)
            OnCeated();
    }

    void OnDestroy()
    {
        // Releases the collected items built in Setup; the background items were already destroyed
        // inside CreateBgr.
        foreach(FJObjectImpl item in lItems)
        {
            item.Destroy(true);
        }
    }

    private void Setup()
    {
        // CreateBgr replaces lItems itself, so it has to run before lItems is refilled with the
        // collected items below.
        CreateBgr();
        
        btn_Reset.SetInputDelegate(OnBtn_ResetInput);
        
        // Removes tiles left by an earlier Setup call, such as the rebuild after a solved puzzle.
        if (lPuzzleElements != null)
        {
            foreach (PuzzleElement item in lPuzzleElements)
                Destroy(item.gameObject);
            lPuzzleElements.Clear();
        }
        lPuzzleElements = new List<PuzzleElement>();
        
        lItems = new List<FJObjectImpl>();
        if (Froggy.CurrentTheme.CollectedCollectionItemIds != null)
        {
            foreach (int id in Froggy.CurrentTheme.CollectedCollectionItemIds)
            {
                FJObjectImpl item = new FJObjectImpl(id);
                lItems.Add(item);
            }
            // With an empty list InitPuzzle returns at once, so no empty tile is created and
            // emptyPElement keeps its previous value.
            InitPuzzle(lItems);
        }
        else
        {
            btn_Reset.gameObject.SetActive(false);
        }

        // Fewer than 8 items means the collection is still being gathered, so reset is hidden and
        // the tiles stay fixed.
        if(lItems.Count < 8)
        {
            lbl_Desc.Text = "COLLECTIONS_GATHER".Localize();
            btn_Reset.gameObject.SetActive(false);
        }
        else
        {
            lbl_Desc.Text = "COLLECTIONS_SOLVE".Localize();
        }
    }

    private void InitPuzzle(List<FJObjectImpl> lElements, int elementsNo = 8)
    {
        if (lElements == null || lElements.Count == 0)
            return;

        // size = (int)Sqrt(8 + 1) = 3. A 300-wide background gives a step of 300 / 3 - 1 = 99,
        // while tiles are drawn 100 wide, so neighbours overlap by one unit.
        size = (int)Mathf.Sqrt(elementsNo+1);
        float width = pS_Bgr.width/size-1;
        float height = pS_Bgr.height/size-1;

        int x = 0;
        int y = 0;

        GameObject go;
        PuzzleElement element;
        int id = 0;

        bool complete = true;

        // With fewer items than eight the tiles are laid out but made immobile instead of
        // draggable.
        if (lElements.Count < elementsNo)
            complete = false;
        
        foreach (FJObjectImpl item in lElements)
        {
            go = Instantiate(pPuzzleElement) as GameObject;
            go.transform.parent = aTopLeft.transform;
            element = go.GetComponent<PuzzleElement>();
            // Columns go right and rows go down through negative y; z of -0.1 separates puzzle
            // tiles from the background tiles at 0.
            element.transform.localPosition = new Vector3(width * x, height * y * -1, -0.1f);
            element.SetSize(width+1, height+1);
            // Ids follow the solved order, 0 at top left; IsCompleted and the parity check in
            // Shuffle compare against them.
            element.Id = id;
            element.SetPic(item);
            id++;

            if (complete)
            {
               element.OnDrag = OnElementDragged;
            }
            else
            {
                element.SetImmobile();
            }
            
            lPuzzleElements.Add(element);
            x += 1;
            // Wraps to the next row after size tiles; eight items end with x = 2, y = 2, the
            // bottom-right slot for the empty tile.
            if(x == size)
            {
                y += 1;
                x = 0;
            }
        }

        // The empty tile takes the slot after the last item and the next Id, 8 with eight items,
        // so it is last when solved. It gets a drag handler even when the other tiles are
        // immobile.
        go = Instantiate(pPuzzleElement) as GameObject;
        go.transform.parent = aTopLeft.transform;
        emptyPElement = go.GetComponent<PuzzleElement>();
        emptyPElement.transform.localPosition = new Vector3(width * x, height * y * -1, -0.1f);
        emptyPElement.SetSize(width, height);
        emptyPElement.Id = id;
        emptyPElement.SetEmpty();
        emptyPElement.OnDrag = OnElementDragged;
        lPuzzleElements.Add(emptyPElement);
            
        // Only exactly elementsNo items are shuffled, and the loop repeats until the shuffle
        // yields an unsolved layout; any other count hides the reset button.
        if (lElements.Count == elementsNo)
        {
            do
            {
                Shuffle();
                SetNeighboors();
            }
            while (IsCompleted() == true);
        }
        else
        {
            btn_Reset.gameObject.SetActive(false);
        }
        
    }

    private void CreateBgr()
    {
        if (lBgrElements != null)
        {
            foreach (PuzzleElement item in lBgrElements)
                Destroy(item.gameObject);
            lBgrElements.Clear();
        }
        lBgrElements = new List<PuzzleElement>();


        if (lItems != null)
        {
            foreach (FJObjectImpl item in lItems)
            {
                item.Destroy(true);
            }
        }

        lItems = new List<FJObjectImpl>();
        
        // Uses every id of the current collection, not only the collected ones.
        foreach(int id in Froggy.CurrentTheme.CollectionItemIds[Froggy.CurrentTheme.CurrentCollectionIdx])
        {
            FJObjectImpl item = new FJObjectImpl(id);
            lItems.Add(item);
        }

        InitBgr(lItems);

        // These items are needed only while the grayscale tiles take their pictures.
        foreach (FJObjectImpl item in lItems)
        {
            item.Destroy(true);
        }
    }

    private void InitBgr(List<FJObjectImpl> lElements, int elementsNo = 8)
    {
        if (lElements == null || lElements.Count == 0)
            return;

        size = (int)Mathf.Sqrt(elementsNo + 1);
        float width = pS_Bgr.width / size-1;
        float height = pS_Bgr.height / size-1;

        int x = 0;
        int y = 0;

        GameObject go;
        PuzzleElement element;
        int id = 0;

        // One shader lookup shared by all background tiles.
        Shader uberGrayscale = Shader.Find("Custom/Grayscale Effect");
        
        foreach (FJObjectImpl item in lElements)
        {
            go = Instantiate(pPuzzleElement) as GameObject;
            go.transform.parent = aTopLeft.transform;
            element = go.GetComponent<PuzzleElement>();
            // Same layout as the puzzle tiles but at z 0, with no Id and no drag handler.
            element.transform.localPosition = new Vector3(width * x, height * y * -1, 0.0f);
            element.SetSize(width + 1, height + 1);
            element.SetShader(uberGrayscale);

            element.SetPic(item);
            id++;

            element.SetImmobile();


            lBgrElements.Add(element);
            x += 1;
            if (x == size)
            {
                y += 1;
                x = 0;
            }
        }
    }

    private void Shuffle()
    {
        // Fisher-Yates shuffle over the list slots, the empty tile included.
        RNGCryptoServiceProvider rnd = new RNGCryptoServiceProvider();
        int n = lPuzzleElements.Count;
        while (n > 1)
        {
            byte[] box = new byte[1];
            do rnd.GetBytes(box);
            while (!(box[0] < n * (Byte.MaxValue / n)));
            // k is drawn before n is decremented, so it can equal the new n, which leaves that
            // element in place.
            int k = (box[0] % n);
            n--;
            PuzzleElement tmp = lPuzzleElements[k];
            lPuzzleElements[k] = lPuzzleElements[n];
            lPuzzleElements[n] = tmp;
            // Positions are swapped along with the slots, so each tile's transform stays at the
            // cell its list index describes.
            Vector3 tmpPos = lPuzzleElements[k].transform.localPosition;
            lPuzzleElements[k].transform.localPosition = lPuzzleElements[n].transform.localPosition;
            lPuzzleElements[n].transform.localPosition = tmpPos;
        }

        // A 3x3 sliding puzzle can be solved only when its tiles, the empty slot left out, hold an
        // even number of pairs out of order; any other order is shuffled again.
        int inversions = 0;
        // Counts pairs by Id in slot order with the empty tile skipped; for example, Ids
        // 1,0,2,3... give one inversion.
        for (int i = 0; i < lPuzzleElements.Count; i++)
            for (int j = i + 1; j < lPuzzleElements.Count; j++)
                if (lPuzzleElements[i] != emptyPElement && lPuzzleElements[j] != emptyPElement && lPuzzleElements[i].Id > lPuzzleElements[j].Id)
                    inversions++;
        // Recurses with a fresh shuffle until the parity comes out even.
        if (inversions % 2 == 1)
            Shuffle();
    }

    private void SetNeighboors()
    {
        if (lPuzzleElements == null)
            return;
        
        PuzzleElement left, right, up, down;

        for (int i = 0; i < lPuzzleElements.Count; i++)
        {
            // Row-major neighbours: with size 3, slot 4 gets up 1, down 7, left 3 and right 5;
            // slot 3 has no left since 3 % 3 == 0, and slot 5 has no right.
            if (i - size < 0)
                up = null;
            else
                up = lPuzzleElements[i - size];
            if (i + size >= lPuzzleElements.Count)
                down = null;
            else
                down = lPuzzleElements[i + size];

            if (i % size == 0)
                left = null;
            else
                left = lPuzzleElements[(i - 1)];
            
            if (i % size == size - 1)
                right = null;
            else
                right = lPuzzleElements[i + 1];
            
            lPuzzleElements[i].SetNeighboors(left, right, up, down);
        }
    }

    private void OnElementDragged(eDirection dir, PuzzleElement moved)
    {
        if (dir == eDirection.none) return;
        
        // The dragged tile and the empty tile trade list slots. Only the empty tile's transform is
        // set here, to the moved tile's OriginalPos.
        int iMoved = lPuzzleElements.IndexOf(moved);
        int iEmpty = lPuzzleElements.IndexOf(emptyPElement);
        
        lPuzzleElements[iMoved] = emptyPElement;
        lPuzzleElements[iEmpty] = moved;
        emptyPElement.transform.localPosition = moved.OriginalPos;
        // Neighbours are recomputed after every swap so the next drag sees the new layout.
        SetNeighboors();
        
        if (IsCompleted() == true)
        {
            // On claim the collection is finished, the event is tracked, and Setup rebuilds the
            // whole panel from the updated theme data.
            PopupManager.Instance.ThrowInfoPopup("PUZZLECOMPLETED".LocalizeFormatted(((char)SoundPlayer.eGUISound.gemUI).ToString()) + 20,
                                                 true,
                                                 () =>
                                                    {
                                                        PopupManager.Instance.ClosePopup();
                                                        Froggy.CurrentTheme.FinishCurrentCollection();
                                                        GA_Froggy.TrackEvent(GA_Froggy.Category.Puzzle, GA_Froggy.Action.Completed, Froggy.CurrentTheme.Name, 1);
                                                        Setup();
                                                    },
                                                 "CLAIM");

            Debug.Log("PUZZLECOMLETED");
        }
    }

    bool IsCompleted()  {
        bool bIsCompleted = false;

        int i = 0;
        foreach (PuzzleElement item in lPuzzleElements)
        {
            if (item.Id != i)
            {
                break;
            }
            else
                i++;
        }
        // Solved only when the first size*size tiles carry Ids 0, 1, 2... in order; Ids
        // 0,1,2,3,4,5,7,6,8 stop the count at 6. With fewer than eight items the list holds fewer
        // than nine tiles, so this is never true.
        if (i == size * size)
        {
            bIsCompleted = true;
        }
        return bIsCompleted;
    }

	private void OnBtn_ResetInput(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
        case POINTER_INFO.INPUT_EVENT.TAP:
            // Reshuffles the current tiles in place and refreshes their neighbours.
            Shuffle();
            SetNeighboors();
            break;
        }
    }
}
