/*
 * Fills one list entry for an upgradeable item. Set stores the list id, item and level. It shows
 * the upper-cased name and a price: coins when PriceCoins is positive, otherwise gems. When the
 * item has a linked object whose thumbnail atlas has a material, Set applies that thumbnail now or
 * once the atlas raises OnLoaded. SetLvl sets the state of the level sprites, while SetCount shows
 * a count and hides those sprites. A tap on the background raises OnBgrTap with the stored id,
 * item and level, and the atlas handler is removed when it fires or on destroy.
 */
using UnityEngine;
using ZalnotixJump;

public class LiUpFrogBase : MonoBehaviour
{
    public UIButton btn_Bgr;

    public PackedSprite[] aPS_Lvls;
    public SpriteText lbl_Name;
    public SpriteText lbl_Price;
    public SpriteText lbl_X;
    public SpriteText lbl_Count;
    public PackedSprite pS_Pic;

    public delegate void dOnBgrTap(int id, Item item, int lvl);
    public dOnBgrTap OnBgrTap;

    protected int listId;
    protected Item item;
    protected int lvl;

    public int ListId
    { get { return listId; } }
    public Item Item
    { get { return item; } }
    public int Lvl
    { get { return lvl; } }


    protected void Awake() {
        btn_Bgr.SetInputDelegate(OnBtn_BgrInput);
    }

	void Start () {
        for (int i = 0; i < aPS_Lvls.Length; i++){
            // Sprite i gets state 1 when i < lvl, so with lvl 2 and four sprites the states are 1,
            // 1, 0, 0.
            aPS_Lvls[i].SetState(i < lvl ? 1 : 0);
        }
	}

    void OnDestroy()
    {
        // Mirrors the subscription test in Set, so the handler is detached only from an atlas Set
        // could have subscribed to.
        if (item.LinkedObjectId > 0)
        {
            FJObject obj = ObjectStore.Objects[item.LinkedObjectId];
            if (obj.Thumbnail != null)
            {
                ObjectStore.Atlases[obj.Thumbnail.AtlasId].OnLoaded -= OnLoaded;
            }
        }
    }

	public virtual void Set (int id, Item item, int lvl) {
        this.item = item;
        listId = id;
        SetLvl(lvl);
        SetName(item.LocalizedName.ToUpper());
        if (item.PriceCoins > 0)
            SetPrice(item.PriceCoins, false);
        else
            SetPrice(item.PriceGems, true);

        if (item.LinkedObjectId > 0)
        {
            FJObject obj = ObjectStore.Objects[item.LinkedObjectId];
            if (obj.Thumbnail != null && ObjectStore.Atlases[obj.Thumbnail.AtlasId].Material != null)
            {
                if (ObjectStore.Atlases[obj.Thumbnail.AtlasId].IsLoaded)
                    OnLoaded(ObjectStore.Atlases[obj.Thumbnail.AtlasId]);
                else
                    ObjectStore.Atlases[obj.Thumbnail.AtlasId].OnLoaded += OnLoaded;
            }
        }

        // Clearing both labels undoes an earlier SetCount; the count labels are optional and may
        // be unassigned.
        if (lbl_X != null && lbl_Count != null)
        {
            lbl_X.Text = string.Empty;
            lbl_Count.Text = string.Empty;
        }
	}

    public void SetCount(int count)
    {
        lbl_X.Text = "x";
        lbl_Count.Text = count.ToString();
        foreach (PackedSprite ps in aPS_Lvls)
            ps.transform.localScale = Vector3.zero;
    }

    private void OnLoaded(FJAtlas atlas) {
        // Detaching first makes the handler run once per subscription even if the atlas raises
        // OnLoaded again.
        atlas.OnLoaded -= OnLoaded;

        FJObject obj = ObjectStore.Objects[item.LinkedObjectId];
        pS_Pic.SetMaterial(atlas.Material);
        pS_Pic.SetUVs(obj.Thumbnail.UV);
    }

    public void SetLvl (int currLvl) {
        // Clamps only from above, so with four sprites a level of 6 is stored as 4; a negative
        // level passes through and lights no sprite.
        if (currLvl > aPS_Lvls.Length)
            currLvl = aPS_Lvls.Length;

        lvl = currLvl;
        for (int i = 0; i < aPS_Lvls.Length; i++){
            aPS_Lvls[i].SetState(i < currLvl ? 1 : 0);
        }
    }

	private void SetName (string name) {
        lbl_Name.Text = name;
	}

	private void SetPrice (int price, bool isGem) {
        lbl_Price.Text = (isGem ? '\u0085' : '\u0084') + price.ToString();
	}

    private void OnBtn_BgrInput (ref POINTER_INFO ptr)
    {
        // Every pointer event except TAP is ignored, so OnBgrTap fires at most once per tap.
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP) {
            return;
        }

        if (OnBgrTap != null)
            OnBgrTap(listId, item, lvl);
    }
}
