/*
 * Clothing item that, once attached, dresses the player's skeleton (Froggy.FroggyObj) in a fresh
 * copy of its linked object. AttachToFroggy builds that copy and moves each bone mesh of the copy
 * under the matching player bone's ScaleNode. It hides the player's own mesh for that bone and
 * records the mesh and its previous active flag by bone id. RemoveFromFroggy uses those records to
 * re-show the meshes that were active, then purges the bones and destroys the copy. Refresh,
 * SetState and SetDefaultState return early until AttachToFroggy has run, and SetLayer reads
 * AttachedBones directly, so it also expects an attached cloth.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;
using ZalnotixJump;

#region Class implementation

public class Clothing : Item
{
    /// <summary>
    /// Shared by every Clothing instance and created lazily on the first attach. It parents the
    /// skeleton root of each attached copy, while the moved meshes themselves live under the
    /// player's bones.
    /// </summary>
    private static GameObject ClothRoot
    {
        get;
        set;
    }

    /// <summary>
    /// The copy built from LinkedObjectId on each attach. Its bones fill AttachedBones, and
    /// RemoveFromFroggy destroys it.
    /// </summary>
    private FJObjectImpl Original
    {
        get;
        set;
    }

    public ClothType Type
    {
        get;
        set;
    }

    /// <summary>
    /// Определяет, присоеденена ли кожа к жабе
    /// </summary>
    public bool IsAttached
    {
        get;
        private set;
    }

    /// <summary>
    /// Bones of Original that carry a SpriteMesh. It is null before the first attach and again
    /// after RemoveFromFroggy.
    /// </summary>
    public List<FJBoneImpl> AttachedBones
    {
        get;
        private set;
    }

    /// <summary>
    /// Хранит SpriteMesh из Шаблона жабы
    /// </summary>
    public Dictionary<byte, GameObject> SpriteMeshBackup
    {
        get;
        private set;
    }

    /// <summary>
    /// Хранит ActiveSelf из Шаблона жабы для SpriteMesh
    /// </summary>
    public Dictionary<byte, bool> SpriteActiveBackup
    {
        get;
        private set;
    }

    /// <summary>
    /// Показывает, изменилось ли состояние Кожи
    /// </summary>
    public bool ChangedState
    {
        get;
        private set;
    }

    #region ISavable

    /// <summary>
    /// Every attribute is written here directly, without calling the base. LoadFromXml reads them
    /// back through base.LoadFromXml and then reads CT.
    /// </summary>
    public override void SaveAsXml(XmlNode node)
    {
        node.AddAttribute("Id", this.Id);
        node.AddAttribute("Name", this.Name);
        node.AddAttribute("LOI", this.LinkedObjectId);
        node.AddAttribute("TI", (byte)this.ThemeId);
        node.AddAttribute("PC", this.PriceCoins);
        node.AddAttribute("PG", this.PriceGems);
        node.AddAttribute("PTR", this.PriceThemeResource);
        node.AddAttribute("D", DependsOnId);
        node.AddAttribute("CT", this.Type.ToString(), ClothType.Head.ToString());
    }

    public override void LoadFromXml(XmlNode node)
    {
        base.LoadFromXml(node);
        // A missing CT attribute falls back to Head. A CT text that matches no ClothType name and
        // is not numeric makes Enum.Parse throw.
        Type = (ClothType)Enum.Parse(typeof(ClothType), node.GetAttribute("CT", ClothType.Head.ToString()));
    }

    #endregion

    #region Methods

    /// <summary>
    /// A mesh stays visible only if its parent bone is linked in the player's current state
    /// (GetLink not 0) and that parent is not passBone. For example, with passBone 5, every cloth
    /// bone whose parent Id is 5 is hidden. The player's state is used here, not Original's.
    /// </summary>
    public void Refresh(FJObjectState state, int passBone)
    {
        if (!IsAttached)
        {
            return;
        }

        foreach (var b in AttachedBones)
        {
            //проверяем, надо ли показывать SpriteMesh кости
            if (b.LinkedBone.Parent.GetLink(Froggy.FroggyObj.CurrentState.Id) != 0 && passBone != b.LinkedBone.Parent.Id)
            {
                b.Sprite.SpriteMesh.SetActive(true);
            }
            else
            {
                b.Sprite.SpriteMesh.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Присоединяет кожу к жабe: создает клонов костей на основании кожи и родительских костей.
    /// Добавляет SpriteMesh кости в список AttachedBones, который потом используется для siblingIndex'a костей
    /// </summary>
    public void AttachToFroggy()
    {
        // Computed before the early return so that an attached cloth whose Unity objects were
        // destroyed is torn down and built again instead of staying attached.
        var hasDestroyedBones = HasDestroyedBones();
        if (IsAttached && !hasDestroyedBones)
        {
            return;
        }

        // Reached only if attached with destroyed bones: the stale attachment is removed, then
        // rebuilt below.
        if (IsAttached)
        {
            RemoveFromFroggy();
        }

        if (hasDestroyedBones)
        {
            if (AttachedBones != null)
            {
                AttachedBones.Clear();
            }

            if (SpriteMeshBackup != null)
            {
                SpriteMeshBackup.Clear();
            }

            if (SpriteActiveBackup != null)
            {
                SpriteActiveBackup.Clear();
            }
        }

        if (AttachedBones == null)
        {
            AttachedBones = new List<FJBoneImpl>();
        }

        // A new copy is created on every attach. Its bones are what get reparented below.
        Original = new FJObjectImpl(LinkedObjectId);

        for (int i = 0; i < Original.SkeletonImpl.Bones.Length; i++)
        {
            var bone = Original.SkeletonImpl.Bones[i];

            if (bone != null)
            {
                if (bone.Sprite != null && bone.Sprite.SpriteMesh != null)
                {
                    AttachedBones.Add(bone);

                    // Captured before the parent changes, because assigning transform.parent keeps
                    // the world position and would alter localPosition. Restoring it keeps the
                    // mesh at the same offset under the player's bone.
                    var originalPosition = bone.Sprite.SpriteMesh.transform.localPosition;

                    var boneInFroggy = Froggy.FroggyObj.SkeletonImpl.GetBoneById(bone.LinkedBone.Id);

                    // Bones whose player counterpart has no ScaleNode are still listed in
                    // AttachedBones but stay under the copy's skeleton, so only Refresh and
                    // SetLayer affect them.
                    if (boneInFroggy.Sprite.ScaleNode)
                    {
                        bone.Sprite.SpriteMesh.transform.parent = boneInFroggy.Sprite.ScaleNode.transform;
                        bone.Sprite.SpriteMesh.transform.localPosition = originalPosition;
                        bone.Sprite.SpriteMesh.transform.localRotation = Quaternion.identity;
                        bone.Sprite.SpriteMesh.transform.localScale = Vector3.one;

                        if (boneInFroggy.Sprite.SpriteMesh)
                        {
                            if (SpriteMeshBackup == null)
                            {
                                SpriteMeshBackup = new Dictionary<byte, GameObject>();
                            }

                            // Each player bone may be covered by only one copy bone. A second copy
                            // bone with the same LinkedBone.Id makes Dictionary.Add throw.
                            SpriteMeshBackup.Add(boneInFroggy.LinkedBone.Id, boneInFroggy.Sprite.SpriteMesh);

                            if (SpriteActiveBackup == null)
                            {
                                SpriteActiveBackup = new Dictionary<byte, bool>();
                            }

                            // The active flag is stored before hiding, so RemoveFromFroggy
                            // re-shows only meshes that were visible at attach time.
                            SpriteActiveBackup.Add(boneInFroggy.LinkedBone.Id, boneInFroggy.Sprite.SpriteMesh.activeSelf);

                            boneInFroggy.Sprite.SpriteMesh.SetActive(false);
                        }
                    }
                }
            }
        }

        // Unity's bool test is false for a destroyed object, so a destroyed root is recreated here
        // rather than reused.
        if (!ClothRoot)
        {
            ClothRoot = new GameObject("Cloths");
            ClothRoot.transform.position = new Vector3(6000f, 0f, 0f);
        }

        Original.SkeletonImpl.Root.Trans.parent = ClothRoot.transform;

        IsAttached = true;
    }

    /// <summary>
    /// Removes from froggy.
    /// </summary>
    public void RemoveFromFroggy()
    {
        // Calling this on a detached cloth is a no-op, which lets AttachToFroggy call it
        // unconditionally.
        if (!IsAttached)
        {
            return;
        }

        //обнуление AttachedBones, SpriteMeshBackup, SpriteActiveBackup и удаление
        for (int i = 0; i < AttachedBones.Count; i++)
        {
            var bone = AttachedBones[i];

            GameObject spriteMesh;
            // A player mesh is re-activated only if it was backed up, still exists and was active
            // when the cloth was attached.
            if (SpriteMeshBackup != null && SpriteMeshBackup.TryGetValue(bone.LinkedBone.Id, out spriteMesh) &&
                spriteMesh && SpriteActiveBackup != null && SpriteActiveBackup[bone.LinkedBone.Id])
            {
                spriteMesh.SetActive(true);
            }

            bone.Purge();
        }

        if (SpriteMeshBackup != null)
        {
            SpriteMeshBackup.Clear();
            SpriteMeshBackup = null;
        }

        if (SpriteActiveBackup != null)
        {
            SpriteActiveBackup.Clear();
            SpriteActiveBackup = null;
        }

        if (Original != null)
        {
            Original.Destroy(true);
        }

        // AttachedBones ends up null, so SetLayer must not be called until the next
        // AttachToFroggy.
        AttachedBones.Clear();
        AttachedBones = null;

        IsAttached = false;
    }

    public void SetLayer(int layer)
    {
        for (int i = 0; i < AttachedBones.Count; i++)
        {
            // The null test uses Unity's bool, which skips meshes that were destroyed.
            if (AttachedBones[i].Sprite.SpriteMesh)
            {
                AttachedBones[i].Sprite.SpriteMesh.layer = layer;
            }
        }
    }

    /// <summary>
    /// Sets the state.
    /// </summary>
    /// <param name="stateName">State name.</param>
    public void SetState(string stateName)
    {
        if (!IsAttached)
        {
            return;
        }

        // An unknown state name leaves ChangedState untouched, so a later SetDefaultState does
        // nothing for it.
        if (!Original.HasState(stateName))
        {
            return;
        }

        ChangedState = true;

        Original.SetState(stateName);
    }

    /// <summary>
    /// Устанавливает для кожи состояние по умолчанию.
    /// </summary>
    /// <param name="stateName">Имя состояния.</param>
    public void SetDefaultState(string stateName)
    {
        if (!IsAttached)
        {
            return;
        }

        //устанавливаем состояние по умолчанию, если состояние кожи изменялось
        if (ChangedState)
        {
            //если текущее состояние кожи не соответствует переданному, то выходим
            if (Original.CurrentState.Name != stateName)
            {
                return;
            }

            // The flag is cleared only when the copy is still in the requested state. A default
            // reset asked for a different state leaves the cloth in its changed state.
            ChangedState = false;
            Original.SetDefaultState();
        }
    }

    /// <summary>
    /// Определяет, есть ли в списке Bone, у которых U3DObject == null
    /// </summary>
    /// <returns><c>true</c>, если такие кости есть, <c>false</c> иначе.</returns>
    private bool HasDestroyedBones()
    {
        // A detached cloth has no list and reports no destroyed bones.
        if (AttachedBones == null)
        {
            return false;
        }

        foreach (var bone in AttachedBones)
        {
            // Unity's overloaded bool is false once the bone's object has been destroyed.
            if (!bone.U3DObject)
            {
                return true;
            }
        }

        return false;
    }

    #endregion Methods

    #region Override Methods

    public override string ToString()
    {
        // Gives Id, Name and Type separated by spaces, for example "7 Cap Head".
        return string.Format("{0} {1} {2}", Id.ToString(), Name, Type.ToString());
    }

    #endregion Override Methods
}

#endregion Class implementation
