/*
 * Builds character models from asset bundles: an actor description, a skeleton prototype and one
 * mesh part per equipment slot, merged into the root's skinned mesh. Weapons, wings and precious
 * objects are further actorbase instances, loaded the same way and attached to slot transforms.
 * Each load call starts a coroutine that adds a request to a static queue, and only the coroutine
 * that found the queue empty drains it, so requests of each kind run one at a time in order.
 * Bundles are shared through static caches keyed by file path. Calls made before mRoot exists are
 * stored and replayed once loading finishes, and the mesh is rebuilt after equipCounter counts the
 * batch down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using ProtocolBuffer;
using DG.Tweening;

public class actorbase
{
    /// <summary>
    /// Resource name of this actor, set by the constructor. Every bundle path is built from it, and
    /// so are the slot lookups through actorslot.getSlotInfo and the default weapon choice in
    /// equipDefaultWeapon.
    /// </summary>
    public string mActor;
    /// <summary>
    /// Skeleton bundle name, copied from the loaded actor file. The skeleton path is assetActor +
    /// mActor + "/" + this value.
    /// </summary>
    public string mSkeleton;
    /// <summary>
    /// Stays null until a load helper instantiates the skeleton prototype. equip, equipWeapon and
    /// equipWing check it and store their request instead of loading, and the helpers replay those
    /// requests. unloadActor reads it without a null check.
    /// </summary>
    public GameObject mRoot;
    /// <summary>
    /// Every equipment entry from the actor file, keyed by mEquipName. Each load helper adds to it
    /// with Add, so one instance must not be loaded twice or Add throws on the duplicate keys.
    /// </summary>
    public Dictionary<string, actorequip> mEquips = new Dictionary<string, actorequip>();
    /// <summary>
    /// Part name mapped to the loaded actorpart that rebuild merges into the mesh. equipAsyncHelper
    /// replaces entries, and unloadActor releases one cache reference for each entry.
    /// </summary>
    public Dictionary<string, actorpart> mCurEquip = new Dictionary<string, actorpart>();
    /// <summary>
    /// Part name mapped to the default equipment name. equipDefault and equipSimple take
    /// equipCounter from its Count, and unequip uses it to fall back to the default for a part.
    /// </summary>
    public Dictionary<string, string> mDefault = new Dictionary<string, string>();
    /// <summary>
    /// Equipment file paths of replaced parts. Their cache release waits until equipCounter reaches
    /// zero and rebuild no longer needs them.
    /// </summary>
    public List<string> mUnloadEquip = new List<string>();
    /// <summary>
    /// Two weapon actors. getWeaponSlot attaches index 0 to the left slots and index 1 to the right
    /// slots.
    /// </summary>
    public actorbase[] mWeapon = new actorbase[2];
    public actorbase mWing;
    public long mEntityID;
    public string mType;
    public string mViewType;
    public string mShaderEftName;
    /// <summary>
    /// -1 means no wall state. Any other value is passed to remoteactor.SetWallState once a remote
    /// actor is instantiated.
    /// </summary>
    public int mWallState = -1;
    public string mName;
    public Color mColor;
    public string mNameBlood;
    public string mNameRel;
    public float mSpeed;
    public bool mInBattle;
    public bool mCollect;
    public bool mKneel;
    public bool mDropAni;
    public bool mIsDeath;
    /// <summary>
    /// A value above zero makes loadAsyncHelper attach the two actors to each other through
    /// mHoldSlot. The woman ID attaches that actor under this one, and the man ID attaches this
    /// actor under the man's slot.
    /// </summary>
    public long mHoldManID;
    public long mHoldWomanID;
    public string mHoldSlot;
    /// <summary>
    /// Wing name and effects recorded by equipWing with record set. show() replays them after a
    /// hide.
    /// </summary>
    public string mWiSName;
    public string[] mWiSEffect;
    /// <summary>
    /// Wing name and effects requested while mRoot was still null. loadAsyncHelper replays them at
    /// the end of loading.
    /// </summary>
    public string mWiQName;
    public string[] mWiQEffect;
    public string mHangTitleType;
    public string mHangTitleEffect;
    public int mHangTitlePri;
    public Color mHangTitleColor;
    public string mHangTitleText;
    public string mBuffEffect;
    public string mBuffSlot;
    /// <summary>
    /// When set, it is passed to remoteactor.skillAction as soon as the remote component exists.
    /// </summary>
    public string mActionQueue;
    public remoteactor mRemoteActor;
    public UIWidget mUIWidget;
    /// <summary>
    /// Position handed to remoteactor.setPosition after instantiation, separate from the spawn
    /// position given to loadAsync.
    /// </summary>
    public Vector3 mPos = Vector3.zero;
    public Vector2 mDropSrc = Vector2.zero;
    public Vector2 mDropDes = Vector2.zero;

    /// <summary>
    /// Path pieces for the bundle files. For an actor named x the actor file is
    /// "/assetbundles/actor/x/actor_x.assetbundle" and the skeleton file is
    /// "/assetbundles/actor/x/" + mSkeleton.
    /// </summary>
    public static string assetActor = "/assetbundles/actor/";
    public static string actorPrefix = "/actor_";
    public static string actorPrefix1 = "actor";
    public static string assetSkeleton = "skeleton";
    public static string rendererObject = "rendererobject";
    public static string boneNames = "bonenames";
    /// <summary>
    /// Values compared with the type argument of loadAsync. They choose which behaviour component
    /// is added to the root.
    /// </summary>
    public static string localActor = "local";
    public static string remoteActor = "remote";
    public static string demoActor = "demo";
    public static string previewActor = "preview";
    public static string previewActor1 = "preview_";
    public static string attachPrefix = "attach";
    /// <summary>
    /// Slot key from slotinfo mapped to the child GameObject under the root. loadAsyncHelper fills
    /// it, and getBuffSlot, getWingSlot and getWeaponSlot read it.
    /// </summary>
    public Dictionary<string, GameObject> mSlotObj = new Dictionary<string, GameObject>();
    /// <summary>
    /// Weapon names recorded per index when record is set. show() replays them.
    /// </summary>
    public string[] mWSName = new string[2];
    /// <summary>
    /// Part name mapped to the equipment name last recorded for that part. show() reloads these
    /// after hide() swapped in the plain parts.
    /// </summary>
    public Dictionary<string, string> mShowEquip = new Dictionary<string, string>();
    /// <summary>
    /// Weapon names per index requested before mRoot existed. They are replayed at the end of
    /// loadAsyncHelper.
    /// </summary>
    public string[] mWQName = new string[2];
    /// <summary>
    /// Display level. 0 means plain parts and no weapons or wing beyond the defaults. 1 means full
    /// equipment and counted in baselogic.curActorCount. 2 means full equipment without being
    /// counted. checkShowLevel picks it for remote actors, and the other types use 2.
    /// </summary>
    public int mShowing = 0;
    /// <summary>
    /// Set when an unload is asked for while the root is still loading. The helpers check it right
    /// after instantiation and unload the new object instead of keeping it.
    /// </summary>
    public bool mDestroyed = false;
    /// <summary>
    /// When false, renderers of actors at mShowing 0 are turned off by setShowing.
    /// </summary>
    public static bool sShowOther = true;
    /// <summary>
    /// Caches shared by all actors, keyed by bundle path. Each cache hit calls load() on the entry.
    /// A release calls unload() and removes the entry when unload() returns true.
    /// </summary>
    public static Dictionary<string, actorloadcache> sAsyncActorCache = new Dictionary<string, actorloadcache>();
    public static Dictionary<string, actorloadcache> sAsyncSkeletonCache = new Dictionary<string, actorloadcache>();
    public static Dictionary<string, actorloadcache> sAsyncMatCache = new Dictionary<string, actorloadcache>();
    /// <summary>
    /// Each skeleton path loaded for the first time is also added here.
    /// </summary>
    public static List<string> sAsyncSkeletonRemove = new List<string>();
    /// <summary>
    /// Keys have the form "entityID/slotName" and map to the slot GameObject. loadAsyncHelper fills
    /// it, unloadActor removes this actor's keys, and unload() clears it.
    /// </summary>
    public static Dictionary<string, GameObject> sSlotCache = new Dictionary<string, GameObject>();
    /// <summary>
    /// Shared scratch buffer. Every use resets Length to 0 and calls ToString before the next
    /// yield, because other coroutines reuse it between frames.
    /// </summary>
    public static StringBuilder textBuilder = new StringBuilder(128);
    /// <summary>
    /// Equipment names asked for before mRoot existed. They are equipped in order at the end of
    /// loadAsyncHelper.
    /// </summary>
    public ArrayList mEquipQueue = new ArrayList(8);
    /// <summary>
    /// When true, unloadActor only clears the slot cache and destroys the root. Weapons, wing and
    /// cached parts are left as they are.
    /// </summary>
    public bool isDropActor = false;
    /// <summary>
    /// Number of equipment loads still expected before rebuild runs. equipAsyncHelper decrements it
    /// for each processed request and rebuilds when it reaches zero or below.
    /// </summary>
    public int equipCounter = 0;
    /// <summary>
    /// Holds the arguments of one loadPreciousAsyncHelper call until the draining coroutine reaches
    /// it. mActor is the instance whose helper was called.
    /// </summary>
    public class loadPreciousQueue
    {
        public loadPreciousQueue(Vector3 pos, Quaternion rot, actorbase parent, string loadPreciousID, string loadParentType, float loadPosX, float loadPosY, float loadPosZ, float loadScale, string loadEffectSlot, string loadEffect, string loadGuirenEffect, actorbase actor)
        {
            mPos = pos;
            mRot = rot;
            mParent = parent;
            mPreciousID = loadPreciousID;
            mParentType = loadParentType;
            mPosX = loadPosX;
            mPosY = loadPosY;
            mPosZ = loadPosZ;
            mScale = loadScale;
            mEffectSlot = loadEffectSlot;
            mEffect = loadEffect;
            mGuirenEffect = loadGuirenEffect;
            mActor = actor;
        }
        public Vector3 mPos;
        public Quaternion mRot;
        public actorbase mParent;
        public string mPreciousID;
        public string mParentType;
        public float mPosX;
        public float mPosY;
        public float mPosZ;
        public float mScale;
        public string mEffectSlot;
        public string mEffect;
        public string mGuirenEffect;
        public actorbase mActor;
    }
    /// <summary>
    /// FIFO of precious requests. The entry at index 0 is the one in progress and is removed only
    /// after it is fully handled.
    /// </summary>
    public static List<loadPreciousQueue> sPreciousLoadQueue = new List<loadPreciousQueue>();

    /// <summary>
    /// Holds the arguments of one loadAttachAsyncHelper call. mParent is the actor that owns the
    /// slot, and mActor is the weapon or wing being loaded.
    /// </summary>
    public class loadAttachQueue
    {
        public loadAttachQueue(actorbase loadParent, Vector3 pos, Quaternion rot, GameObject slotObj, string[] effect, actorbase actor)
        {
            mParent = loadParent;
            mPos = pos;
            mRot = rot;
            mSlotObj = slotObj;
            mEffect = effect;
            mActor = actor;
        }
        public actorbase mParent;
        public Vector3 mPos;
        public Quaternion mRot;
        public GameObject mSlotObj;
        public string[] mEffect;
        public actorbase mActor;
    }
    public static List<loadAttachQueue> sAttachLoadQueue = new List<loadAttachQueue>();
    /// <summary>
    /// Scratch lists reused by every rebuild call. rebuild clears them first, so only one rebuild
    /// may use them at a time.
    /// </summary>
    static List<CombineInstance> combineInstances = new List<CombineInstance>();
    static List<Material> materials = new List<Material>();
    static Dictionary<string, Transform> boneDic = new Dictionary<string, Transform>();
    static List<Transform> bones = new List<Transform>();
    static List<Transform> transforms = new List<Transform>();
    /// <summary>
    /// Pool of CombineInstance structs. Copying an element gives a fresh struct, and rebuild
    /// indexes it once per submesh, so all parts of one actor together must have at most 12
    /// submeshes.
    /// </summary>
    static CombineInstance[] ciCache = new CombineInstance[12];
    /// <summary>
    /// Holds the arguments of one loadAsyncHelper call until the draining coroutine reaches it.
    /// </summary>
    public class loadqueue
    {
        public loadqueue(long entityID, Vector3 pos, Quaternion rot, float scale, string type, string viewType, string[] equipItem, string[] weaponItem, string[] wingItem, string callback, ByteArray stream, actorbase actor)
        {
            mEntityID = entityID;
            mPos = pos;
            mRot = rot;
            mScale = scale;
            mType = type;
            mViewType = viewType;
            mEquipItem = equipItem;
            mWeaponItem = weaponItem;
            mWingItem = wingItem;
            mCallback = callback;
            mStream = stream;
            mActor = actor;
        }
        public long mEntityID;
        public Vector3 mPos;
        public Quaternion mRot;
        public float mScale;
        public string mType;
        public string mViewType;
        public string[] mEquipItem;
        public string[] mWeaponItem;
        public string[] mWingItem;
        public string mCallback;
        public ByteArray mStream;
        public actorbase mActor;
    }
    /// <summary>
    /// FIFO of actor loads. Index 0 is the request in progress.
    /// </summary>
    public static List<loadqueue> sLoadQueue = new List<loadqueue>();

    /// <summary>
    /// Only stores the resource name. Nothing loads until loadAsync, loadAttachAsync or
    /// loadPrecious is called.
    /// </summary>
    public actorbase(string resName)
    {
        mActor = resName;
    }

    /// <summary>
    /// Clears only the slot lookup cache. Loaded actors and bundle caches stay as they are.
    /// </summary>
    public static void unload()
    {
        sSlotCache.Clear();
    }

    /// <summary>
    /// Holds one equipment request: the actor it belongs to, the equipment name and the script
    /// callback with its stream.
    /// </summary>
    public class equipLoadQueue
    {
        public equipLoadQueue(actorbase actor, string equipName, string callback, ByteArray stream)
        {
            mActor = actor;
            mEquipName = equipName;
            mCallback = callback;
            mStream = stream;
        }
        public actorbase mActor;
        public string mEquipName;
        public string mCallback;
        public ByteArray mStream;
    }
    /// <summary>
    /// FIFO of equipment loads from all actors. Requests from different actors wait behind each
    /// other.
    /// </summary>
    public static List<equipLoadQueue> sEquipLoadQueue = new List<equipLoadQueue>();

    /// <summary>
    /// Stores the level and turns on or off the root renderer and the renderers of any loaded
    /// weapons and wing. Only level 0 with sShowOther false hides them. Levels 1 and 2 always show.
    /// </summary>
    public void setShowing(int showing)
    {
        mShowing = showing;
        bool show = false;
        if (showing == 0 && !sShowOther)
        {
            show = false;
        }
        else
        {
            show = true;
        }

        // Items whose root or renderer is missing are skipped, so this may run while attachments
        // are still loading.
        if (mRoot != null && mRoot.renderer != null)
        {
            this.mRoot.renderer.enabled = show;
        }
        if (this.mWeapon[0] != null && this.mWeapon[0].mRoot != null && this.mWeapon[0].mRoot.renderer != null)
        {
            this.mWeapon[0].mRoot.renderer.enabled = show;
        }
        if (this.mWeapon[1] != null && this.mWeapon[1].mRoot != null && this.mWeapon[1].mRoot.renderer != null)
        {
            this.mWeapon[1].mRoot.renderer.enabled = show;
        }
        if (this.mWing != null && this.mWing.mRoot != null && this.mWing.mRoot.renderer != null)
        {
            this.mWing.mRoot.renderer.enabled = show;
        }
    }

    /// <summary>
    /// Must run after mShowing changes. For example, with curActorCount 4 and actorMaxCount 5,
    /// showing adds one to reach 5, and a further show stays at 5. Hiding subtracts one but never
    /// goes below 0. Level 2 leaves the count unchanged.
    /// </summary>
    public void refreshShowCount()
    {
        if (mShowing == 1)
        {
            baselogic.curActorCount = Math.Min(baselogic.actorMaxCount, baselogic.curActorCount + 1);
        }
        else if (mShowing == 0)
        {
            baselogic.curActorCount = Math.Max(0, baselogic.curActorCount - 1);
        }
    }

    /// <summary>
    /// Builds a DOTween sequence that raises the root 1.2 units over 0.5 s with OutSine and lowers
    /// it again with InSine. Both tweens are relative, so the actor ends at its starting height.
    /// Nothing happens when baselogic.terrain is null.
    /// </summary>
    public void dropAni(Vector2 srcPos, Vector2 desPos)
    {
        if (baselogic.terrain == null)
        {
            return;
        }
        Sequence seq = DOTween.Sequence();
        Tweener u = mRoot.transform.DOMoveY(1.2f, 0.5f);
        u.SetEase<Tweener>(Ease.OutSine);
        u.SetRelative<Tweener>();

        Tweener d = mRoot.transform.DOMoveY(-1.2f, 0.5f);
        d.SetEase<Tweener>(Ease.InSine);
        d.SetRelative<Tweener>();

        seq.Append(u);
        seq.Append(d);
        seq.SetLoops(1, LoopType.Yoyo);
    }

    /// <summary>
    /// Requires mRoot to be non-null. Every "slot" child is removed from sSlotCache under the same
    /// "entityID/name" key that loadAsyncHelper used.
    /// </summary>
    public void unloadActor()
    {
        for (int i = 0; i < mRoot.transform.childCount; i++)
        {
            Transform child = mRoot.transform.GetChild(i);
            if (child.name.StartsWith("slot"))
            {
                textBuilder.Length = 0;
                textBuilder.Append(mEntityID);
                textBuilder.Append("/");
                textBuilder.Append(child.name);
                string slotName = textBuilder.ToString();
                sSlotCache.Remove(slotName);
            }
        }
        if (isDropActor)
        {
            UnityEngine.Object.Destroy(mRoot);
            return;
        }
        // Weapons and wing are unloaded recursively, so their slot entries and cached parts are
        // released too, and then they are dropped from this actor.
        for (int i = 0; i < 2; i++)
        {
            if (mWeapon[i] != null && mWeapon[i].mRoot != null)
            {
                mWeapon[i].unloadActor();
                mWeapon[i].mRoot = null;
                mWeapon[i] = null;
            }
        }
        if (mWing != null && mWing.mRoot != null)
        {
            mWing.unloadActor();
            mWing.mRoot = null;
            mWing = null;
        }
        // Releases one cache reference for each part in use. sAsyncMatCache[equipFile] throws if
        // an entry is already gone, so every part in mCurEquip must still have its cache entry.
        foreach (actorpart part in this.mCurEquip.Values)
        {
            string equipFile = actorpart.getEquipFile(this.mActor, part.mEquip.mBundleName);
            if (sAsyncMatCache[equipFile].unload())
            {
                sAsyncMatCache.Remove(equipFile);
            }
        }
        // With more than one part, rebuild assigned a Mesh it made with new Mesh(), so that mesh
        // is destroyed here. With one part the renderer holds the part's own cached mesh, which
        // must not be destroyed.
        if (this.mCurEquip.Count > 1)
        {
            SkinnedMeshRenderer render = this.mRoot.renderer as SkinnedMeshRenderer;
            if (render != null)
            {
                GameObject.DestroyImmediate(render.sharedMesh);
            }
        }
        GameObject.DestroyImmediate(mRoot);
    }

    /// <summary>
    /// Adds the request to the queue. Only the call that finds the queue empty keeps running and
    /// processes every entry, including entries added while it waits on a WWW load.
    /// </summary>
    public IEnumerator loadPreciousAsyncHelper(Vector3 loadPos, Quaternion loadRot, actorbase loadParent, string loadPreciousID, string loadParentType, float loadPosX, float loadPosY, float loadPosZ, float loadScale, string loadEffectSlot, string loadEffect, string loadGuirenEffect)
    {
        sPreciousLoadQueue.Add(new loadPreciousQueue(loadPos, loadRot, loadParent, loadPreciousID, loadParentType, loadPosX, loadPosY, loadPosZ, loadScale, loadEffectSlot, loadEffect, loadGuirenEffect, this));
        if (sPreciousLoadQueue.Count > 1)
        {
            yield break;
        }
        while (sPreciousLoadQueue.Count > 0)
        {
            loadPreciousQueue preciousLoad = sPreciousLoadQueue[0];

            Vector3 pos = preciousLoad.mPos;
            Quaternion rot = preciousLoad.mRot;
            actorbase parent = preciousLoad.mParent;
            string preciousID = preciousLoad.mPreciousID;
            string parentType = preciousLoad.mParentType;
            float posX = preciousLoad.mPosX;
            float posY = preciousLoad.mPosY;
            float posZ = preciousLoad.mPosZ;
            float scale = preciousLoad.mScale;
            string effectSlot = preciousLoad.mEffectSlot;
            string effect = preciousLoad.mEffect;
            string guirenEffect = preciousLoad.mGuirenEffect;
            actorbase precActor = preciousLoad.mActor;

            // Builds the actor file path from the actor being loaded, not from this instance,
            // because the loop also handles requests from other instances.
            textBuilder.Length = 0;
            textBuilder.Append(assetActor);
            textBuilder.Append(precActor.mActor);
            textBuilder.Append(actorPrefix);
            textBuilder.Append(precActor.mActor);
            textBuilder.Append(".assetbundle");
            string actorFile = textBuilder.ToString();
            actorfile actor = null;
            actorloadcache loadCache = null;
            // A cache hit reuses the actorfile already loaded and calls load() on the entry. A
            // miss loads the bundle from the local file through WWW and waits one or more frames.
            if (actorbase.sAsyncActorCache.TryGetValue(actorFile, out loadCache))
            {
                actor = loadCache.mCache as actorfile;
                loadCache.load();
            }
            else
            {
                var loadRes = new WWW("file://" + baselogic.getFilePath(actorFile));
                yield return loadRes;
                AssetBundle _actorbundle = loadRes.assetBundle;
                actor = _actorbundle.mainAsset as actorfile;
                // Unload(false) releases the bundle but keeps the objects already loaded from it,
                // which the cache then holds.
                _actorbundle.Unload(false);
                loadCache = new actorloadcache(actor, _actorbundle);
                actorbase.sAsyncActorCache.Add(actorFile, loadCache);
            }
            // Copies the skeleton name and every equipment entry from the actor file. The Add
            // calls throw if this actor was filled before.
            precActor.mSkeleton = actor.mSkeleton;
            for (int i = 0; i < actor.mContent.Count; i++)
            {
                actorequip equip = actor.mContent[i];
                precActor.mEquips.Add(equip.mEquipName, equip);
            }
            textBuilder.Length = 0;
            textBuilder.Append(assetActor);
            textBuilder.Append(precActor.mActor);
            textBuilder.Append("/");
            textBuilder.Append(precActor.mSkeleton);
            string skeletonFile = textBuilder.ToString();
            GameObject actorProto = null;
            if (actorbase.sAsyncSkeletonCache.TryGetValue(skeletonFile, out loadCache))
            {
                actorProto = loadCache.mCache as GameObject;
                loadCache.load();
            }
            else
            {
                var loadRes = new WWW("file://" + baselogic.getFilePath(skeletonFile));
                yield return loadRes;
                AssetBundle _skeletonbundle = loadRes.assetBundle;
                actorProto = _skeletonbundle.mainAsset as GameObject;
                _skeletonbundle.Unload(false);
                loadCache = new actorloadcache(actorProto, _skeletonbundle);
                actorbase.sAsyncSkeletonCache.Add(skeletonFile, loadCache);
                actorbase.sAsyncSkeletonRemove.Add(skeletonFile);
            }
            // Unlike loadAsyncHelper, every default part is loaded right here and put into
            // mCurEquip, so rebuild below can merge them at once.
            for (int i = 0; i < actor.mDefault.Count; i++)
            {
                string equipName = actor.mDefault[i];
                actorequip equip = precActor.mEquips[equipName];
                actorpart part = null;
                string equipFile = actorpart.getEquipFile(precActor.mActor, equip.mBundleName);
                if (actorbase.sAsyncMatCache.TryGetValue(equipFile, out loadCache))
                {
                    part = loadCache.mCache as actorpart;
                    loadCache.load();
                }
                else
                {
                    var loadRes = new WWW("file://" + baselogic.getFilePath(equipFile));
                    yield return loadRes;
                    AssetBundle _equipbundle = loadRes.assetBundle;
                    part = new actorpart(equip);
                    part.load(_equipbundle);
                    loadCache = new actorloadcache(part, _equipbundle);
                    actorbase.sAsyncMatCache.Add(equipFile, loadCache);
                }
                precActor.mCurEquip.Add(equip.mPartName, part);
                precActor.mDefault.Add(equip.mPartName, equipName);
            }
            // The model is instantiated only after all bundles are loaded, and it is named by
            // preciousID. rebuild runs before the parent or destroyed check, so even a model that
            // is thrown away is built first.
            precActor.mRoot = UnityEngine.Object.Instantiate(actorProto, pos, rot) as GameObject;
            precActor.mRoot.name = preciousID;
            // Preview models go on the UI layer with UISortBehavior tied to the parent's widget.
            // The root is also stored in windowfunction.objCache under the hash of "/" + name, and
            // an existing entry with that key is overwritten.
            if (parentType == actorbase.previewActor)
            {
                precActor.mRoot.layer = baselogic.UILayer;
                UISortBehavior sort = precActor.mRoot.AddComponent<UISortBehavior>();
                sort.RQ_Widget = parent.mUIWidget;

                string objName = "/" + precActor.mRoot.name;
                var hashCode = objName.GetHashCode();

                if (!windowfunction.objCache.ContainsKey(hashCode))
                {
                    windowfunction.objCache.Add(hashCode, precActor.mRoot);
                }
                else
                {
                    windowfunction.objCache[hashCode] = precActor.mRoot;
                }
            }
            precActor.rebuild();
            // The parent may be gone, or mDestroyed may have been set while the bundles loaded.
            // Either way the new model is unloaded at once.
            if (parent == null || precActor.mDestroyed)
            {
                precActor.unloadActor();
            }
            else
            {
                preciousactor _precious = precActor.mRoot.AddComponent<preciousactor>();
                _precious.mPreciousID = preciousID;
                _precious.mParent = parent.mRoot;
                _precious.mParentType = parentType;
                _precious.mScale = scale;
                // Places the model at the parent root's position plus the requested offset. For
                // example, a parent at (10, 0, 5) with offsets (1, 2, 0) gives (11, 2, 5).
                Vector3 posPrecious = _precious.mParent.transform.position;
                posPrecious.x += posX;
                posPrecious.y += posY;
                posPrecious.z += posZ;
                _precious.transform.position = posPrecious;
                if (parentType == actorbase.previewActor)
                {
                    baselogic.createPreciousEffect(parent.mUIWidget, preciousID, effectSlot, effect, parent.mRoot.transform.localScale.x, baselogic.effShowType.Preview);
                }
                else
                {
                    baselogic.createPreciousEffect(null, preciousID, effectSlot, effect, parent.mRoot.transform.localScale.x, baselogic.effShowType.DontDeal);
                }
                // The extra effect on "slot_skill1" is made only when guirenEffect is not the
                // empty string. loadPrecious passes string.Empty for previews.
                if (guirenEffect != string.Empty)
                {
                    baselogic.createPreciousEffect(null, preciousID, "slot_skill1", guirenEffect, 0.0f, baselogic.effShowType.DontDeal);
                }
            }
            // Removed only after full processing, so new requests queued meanwhile keep the loop
            // running.
            sPreciousLoadQueue.RemoveAt(0);
        }
    }

    /// <summary>
    /// Loads a weapon or wing for loadParent. It has the same queue pattern and actor, skeleton and
    /// default part loading as loadPreciousAsyncHelper, but uses sAttachLoadQueue.
    /// </summary>
    public IEnumerator loadAttachAsyncHelper(actorbase loadParent, Vector3 loadPos, Quaternion loadRot, GameObject loadSlotObj, string[] loadEffect)
    {
        sAttachLoadQueue.Add(new loadAttachQueue(loadParent, loadPos, loadRot, loadSlotObj, loadEffect, this));
        if (sAttachLoadQueue.Count > 1)
        {
            yield break;
        }
        while (sAttachLoadQueue.Count > 0)
        {
            loadAttachQueue attachLoad = sAttachLoadQueue[0];

            actorbase parent = attachLoad.mParent;
            Vector3 pos = attachLoad.mPos;
            Quaternion rot = attachLoad.mRot;
            GameObject slotObj = attachLoad.mSlotObj;
            string[] effect = attachLoad.mEffect;
            actorbase attachActor = attachLoad.mActor;

            textBuilder.Length = 0;
            textBuilder.Append(assetActor);
            textBuilder.Append(attachActor.mActor);
            textBuilder.Append(actorPrefix);
            textBuilder.Append(attachActor.mActor);
            textBuilder.Append(".assetbundle");
            string actorFile = textBuilder.ToString();

            actorfile actor = null;
            actorloadcache loadCache = null;
            if (actorbase.sAsyncActorCache.TryGetValue(actorFile, out loadCache))
            {
                actor = loadCache.mCache as actorfile;
                loadCache.load();
            }
            else
            {
                var loadRes = new WWW("file://" + baselogic.getFilePath(actorFile));
                yield return loadRes;
                AssetBundle _actorbundle = loadRes.assetBundle;
                actor = _actorbundle.mainAsset as actorfile;
                _actorbundle.Unload(false);
                loadCache = new actorloadcache(actor, _actorbundle);
                actorbase.sAsyncActorCache.Add(actorFile, loadCache);
            }
            attachActor.mSkeleton = actor.mSkeleton;
            for (int i = 0; i < actor.mContent.Count; i++)
            {
                actorequip equip = actor.mContent[i];
                attachActor.mEquips.Add(equip.mEquipName, equip);
            }
            textBuilder.Length = 0;
            textBuilder.Append(assetActor);
            textBuilder.Append(attachActor.mActor);
            textBuilder.Append("/");
            textBuilder.Append(attachActor.mSkeleton);
            string skeletonFile = textBuilder.ToString();
            GameObject actorProto = null;
            if (actorbase.sAsyncSkeletonCache.TryGetValue(skeletonFile, out loadCache))
            {
                actorProto = loadCache.mCache as GameObject;
                loadCache.load();
            }
            else
            {
                var loadRes = new WWW("file://" + baselogic.getFilePath(skeletonFile));
                yield return loadRes;
                AssetBundle _skeletonbundle = loadRes.assetBundle;
                actorProto = _skeletonbundle.mainAsset as GameObject;
                _skeletonbundle.Unload(false);
                loadCache = new actorloadcache(actorProto, _skeletonbundle);
                actorbase.sAsyncSkeletonCache.Add(skeletonFile, loadCache);
                actorbase.sAsyncSkeletonRemove.Add(skeletonFile);
            }
            for (int i = 0; i < actor.mDefault.Count; i++)
            {
                string equipName = actor.mDefault[i];
                actorequip equip = attachActor.mEquips[equipName];
                actorpart part = null;
                string equipFile = actorpart.getEquipFile(attachActor.mActor, equip.mBundleName);
                if (actorbase.sAsyncMatCache.TryGetValue(equipFile, out loadCache))
                {
                    part = loadCache.mCache as actorpart;
                    loadCache.load();
                }
                else
                {
                    var loadRes = new WWW("file://" + baselogic.getFilePath(equipFile));
                    yield return loadRes;
                    AssetBundle _equipbundle = loadRes.assetBundle;
                    part = new actorpart(equip);
                    part.load(_equipbundle);
                    loadCache = new actorloadcache(part, _equipbundle);
                    actorbase.sAsyncMatCache.Add(equipFile, loadCache);
                }
                attachActor.mCurEquip.Add(equip.mPartName, part);
                attachActor.mDefault.Add(equip.mPartName, equipName);
            }

            // The root takes the name "attach_" + mActor, so all attachments of one kind share a
            // name.
            attachActor.mRoot = UnityEngine.Object.Instantiate(actorProto, pos, rot) as GameObject;
            attachActor.rebuild();

            //设置坐骑显示与隐藏
            if (attachActor.mShowing == 0)
            {
                attachActor.setShowing(attachActor.mShowing);
            }

            textBuilder.Length = 0;
            textBuilder.Append(attachPrefix);
            textBuilder.Append("_");
            textBuilder.Append(attachActor.mActor);
            attachActor.mRoot.name = textBuilder.ToString();
            // A null slot (for example when getWingSlot found none) or a destroy request made
            // during loading unloads the new object instead of attaching it.
            if (slotObj == null || attachActor.mDestroyed)
            {
                attachActor.unloadActor();
            }
            else
            {
                // The object is parented to the slot and its local transform reset, so it follows
                // the slot bone at the slot's scale.
                Transform t = attachActor.mRoot.transform;
                t.parent = slotObj.transform;
                t.localScale = Vector3.one;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                // Preview parents put the attachment on the UI layer with their widget for
                // sorting. Other attachments copy the parent root's layer.
                if (parent.mType == actorbase.previewActor)
                {
                    attachActor.mRoot.layer = baselogic.UILayer;
                    UISortBehavior sort = attachActor.mRoot.AddComponent<UISortBehavior>();
                    sort.RQ_Widget = parent.mUIWidget;
                }
                else
                {
                    t.gameObject.layer = attachLoad.mParent.mRoot.layer;
                }
                // effect holds the wing name at index 0, then pairs of effect name and slot
                // suffix. For { "w", "e1", "a", "e2", "b" }, effect e1 goes on wingslot + "a" and
                // e2 on wingslot + "b". The array must have an odd length, since effect[i + 1] is
                // read before the null check. A null name ends the loop.
                if (effect != null)
                {
                    slotinfo slotInfo = actorslot.getSlotInfo(parent.mActor);
                    for (int i = 1; i < effect.Length; i += 2)
                    {
                        string effectName = effect[i];
                        string wingSlotName = slotInfo.slotItem["wingslot"] + effect[i + 1];
                        if (effect[i] == null)
                        {
                            break;
                        }
                        // Preview effects use the parent's uniform scale and UI widget. Other
                        // effects are made with zero scale and the DontDeal mode.
                        if (parent.mType == actorbase.previewActor)
                        {
                            float effScale = parent.mRoot.transform.localScale.x;
                            baselogic.createActorEffect(parent.mUIWidget, parent.mEntityID.ToString(), wingSlotName, effectName, new Vector3(effScale, effScale, effScale), 0.0f, baselogic.effShowType.Preview, null);
                        }
                        else
                        {
                            baselogic.createActorEffect(parent.mEntityID.ToString(), wingSlotName, effectName, Vector3.zero, 0.0f, baselogic.effShowType.DontDeal, null);
                        }
                    }
                }

                // Runs only for attachments that were kept, after they are placed under the slot.
                baselogic.setActorShader(attachActor);
            }
            sAttachLoadQueue.RemoveAt(0);
        }
    }

    public int checkShowLevel(string viewType)
    {
        if (viewType != "user" && viewType != "mirror")
        {
            return 2;
        }
        if (baselogic.curActorCount == baselogic.actorMaxCount)
        {
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// The main actor load. It fills the actor file data and default names, instantiates the
    /// skeleton, adds the behaviour for the type, caches slots, attaches held actors and then
    /// starts equipment loads. Those run through equipAsyncHelper, which rebuilds the mesh later.
    /// </summary>
    public IEnumerator loadAsyncHelper(long loadEntityID, Vector3 loadPos, Quaternion loadRot, float loadScale, string loadType, string loadViewType, string[] loadEquipItem, string[] loadWeaponItem, string[] loadWingItem, string loadCallback, ByteArray loadStream)
    {
        sLoadQueue.Add(new loadqueue(loadEntityID, loadPos, loadRot, loadScale, loadType, loadViewType, loadEquipItem, loadWeaponItem, loadWingItem, loadCallback, loadStream, this));
        if (sLoadQueue.Count > 1)
        {
            yield break;
        }
        while (sLoadQueue.Count > 0)
        {
            loadqueue loadQueue = sLoadQueue[0];

            long entityID = loadQueue.mEntityID;
            Vector3 pos = loadQueue.mPos;
            Quaternion rot = loadQueue.mRot;
            // A scale of 0 means "not given" and becomes 1, so the root is never scaled to
            // nothing.
            float scale = loadQueue.mScale == 0.0f ? 1.0f : loadQueue.mScale;
            string type = loadQueue.mType;
            string viewType = loadQueue.mViewType;
            string[] equipItem = loadQueue.mEquipItem;
            string[] weaponItem = loadQueue.mWeaponItem;
            string[] wingItem = loadQueue.mWingItem;
            string callback = loadQueue.mCallback;
            ByteArray stream = loadQueue.mStream;
            actorbase loadActor = loadQueue.mActor;

            textBuilder.Length = 0;
            textBuilder.Append(assetActor);
            textBuilder.Append(loadActor.mActor);
            textBuilder.Append(actorPrefix);
            textBuilder.Append(loadActor.mActor);
            textBuilder.Append(".assetbundle");

            string actorFile = textBuilder.ToString();

            actorfile actor = null;
            actorloadcache loadCache = null;
            // Cache hit or new load as in the other helpers, but here a failed load is checked.
            if (actorbase.sAsyncActorCache.TryGetValue(actorFile, out loadCache))
            {
                actor = loadCache.mCache as actorfile;
                loadCache.load();
            }
            else
            {
                var loadRes = new WWW("file://" + baselogic.getFilePath(actorFile));
                yield return loadRes;
                // This load checks loadRes.error; when it is set, the failure is logged and the
                // request leaves the queue, so the actor keeps no model and the next one loads.
                if (loadRes.error == null)
                {
                    AssetBundle _actorbundle = loadRes.assetBundle;

                    actor = _actorbundle.mainAsset as actorfile;
                    _actorbundle.Unload(false);

                    loadCache = new actorloadcache(actor, _actorbundle);
                    actorbase.sAsyncActorCache.Add(actorFile, loadCache);
                }
                else
                {
                    Debug.Log(actorFile + " - 加载失败 - " + loadRes.error);
                    sLoadQueue.RemoveAt(0);
                    continue;
                }
            }
            // Only the default names are recorded at this point. mCurEquip stays empty until the
            // equip calls below bring in parts.
            loadActor.mSkeleton = actor.mSkeleton;
            for (int i = 0; i < actor.mContent.Count; i++)
            {
                actorequip equip = actor.mContent[i];
                loadActor.mEquips.Add(equip.mEquipName, equip);
            }

            textBuilder.Length = 0;
            textBuilder.Append(assetActor);
            textBuilder.Append(loadActor.mActor);
            textBuilder.Append("/");
            textBuilder.Append(loadActor.mSkeleton);

            string skeletonFile = textBuilder.ToString();
            GameObject actorProto = null;
            if (actorbase.sAsyncSkeletonCache.TryGetValue(skeletonFile, out loadCache))
            {
                actorProto = loadCache.mCache as GameObject;
                loadCache.load();
            }
            else
            {
                var loadRes = new WWW("file://" + baselogic.getFilePath(skeletonFile));
                yield return loadRes;
                AssetBundle _skeletonbundle = loadRes.assetBundle;
                actorProto = _skeletonbundle.mainAsset as GameObject;
                _skeletonbundle.Unload(false);
                loadCache = new actorloadcache(actorProto, _skeletonbundle);
                actorbase.sAsyncSkeletonCache.Add(skeletonFile, loadCache);
                actorbase.sAsyncSkeletonRemove.Add(skeletonFile);
            }
            for (int i = 0; i < actor.mDefault.Count; i++)
            {
                string equipName = actor.mDefault[i];
                actorequip equip = loadActor.mEquips[equipName];

                loadActor.mDefault.Add(equip.mPartName, equipName);
            }
            // showing holds the display level for the type. slot stays null for an unknown type,
            // and then no slot objects are mapped.
            int showing = 0;
            slotinfo slot = null;
            loadActor.mRoot = UnityEngine.Object.Instantiate(actorProto, pos, rot) as GameObject;

            // A local actor becomes pad's hero. It gets a localactor component and the
            // AudioListener, and it always shows at level 2.
            if (type == actorbase.localActor)
            {
                pad.sHeroComp = loadActor.mRoot.AddComponent<localactor>();
                loadActor.mRoot.AddComponent<AudioListener>();
                pad.sHero = loadActor.mRoot;
                pad.sHeroID = entityID;
                pad.sHeroComp.mEntityID = entityID;
                pad.sHeroComp.mSpeed = loadActor.mSpeed;
                pad.sHeroComp.mActor = loadActor;
                pad.sHeroComp.hangName(loadActor.mName, loadActor.mColor, loadActor.mNameBlood, loadActor.mNameRel);
                showing = 2;
                slot = actorslot.getSlotInfo(loadActor.mActor);
                if (loadActor.mHangTitleType != null)
                {
                    pad.sHeroComp.hangTitle(loadActor.mHangTitleType, loadActor.mHangTitlePri, loadActor.mHangTitleEffect, loadActor.mHangTitleText, null, loadActor.mHangTitleColor, null);
                }
            }
            else if (type == actorbase.remoteActor)
            {
                // Remote actors apply states that were stored on this instance before the model
                // existed: battle, drop animation, death, wall state, queued skill actions and
                // title. Their level comes from checkShowLevel.
                remoteactor remoteactor = loadActor.mRoot.AddComponent<remoteactor>();
                remoteactor.mEntityID = entityID;
                remoteactor.mViewType = viewType;
                remoteactor.mSpeed = loadActor.mSpeed;
                remoteactor.mActor = loadActor;
                remoteactor.setPosition(loadActor.mPos);
                remoteactor.hangName(loadActor.mName, loadActor.mColor, loadActor.mNameBlood, loadActor.mNameRel);
                loadActor.mRemoteActor = remoteactor;
                showing = loadActor.checkShowLevel(viewType);
                slot = actorslot.getSlotInfo(loadActor.mActor);
                if (loadActor.mInBattle)
                {
                    remoteactor.enterBattle();
                }
                if (loadActor.mDropAni)
                {
                    loadActor.dropAni(loadActor.mDropSrc, loadActor.mDropDes);
                }
                if (loadActor.mIsDeath)
                {
                    remoteactor.death();
                }
                if (loadActor.mWallState != -1)
                {
                    remoteactor.SetWallState(loadActor.mWallState);
                }
                if (loadActor.mActionQueue != null)
                {
                    remoteactor.skillAction(loadActor.mActionQueue);
                }
                if (loadActor.mHangTitleType != null)
                {
                    remoteactor.hangTitle(loadActor.mHangTitleType, loadActor.mHangTitlePri, loadActor.mHangTitleEffect, loadActor.mHangTitleText, null, loadActor.mHangTitleColor, null);
                }
            }
            else if (type == actorbase.demoActor)
            {
                // Demo actors always show fully and are not counted.
                demoactor demoactor = loadActor.mRoot.AddComponent<demoactor>();
                demoactor.mEntityID = entityID;
                demoactor.mActor = loadActor;
                showing = 2;
                slot = actorslot.getSlotInfo(loadActor.mActor);
            }
            else if (type == actorbase.previewActor)
            {

                // Preview roots are stored in windowfunction.objCache under the hash of "/" +
                // entityID, and an existing entry is overwritten.
                string objName = "/" + entityID.ToString();

                var hashCode = objName.GetHashCode();

                if (!windowfunction.objCache.ContainsKey(hashCode))
                {
                    windowfunction.objCache.Add(hashCode, loadActor.mRoot);
                }
                else
                {
                    windowfunction.objCache[hashCode] = loadActor.mRoot;
                }

                previewactor preactor = loadActor.mRoot.AddComponent<previewactor>();
                preactor.mEntityID = entityID;
                preactor.mScale = scale;
                preactor.mActor = loadActor;
                showing = 2;
                slot = actorslot.getSlotInfo(loadActor.mActor);
            }

            // The root is named by the entity ID. This lets GameObject.Find resolve slot paths of
            // the form "entityID/slotName" in getSlotObject.
            loadActor.mRoot.name = entityID.ToString();

            // The uniform scale goes through baselogic.tempVec, which is shared, and is then
            // copied into localScale.
            baselogic.tempVec.x = scale;
            baselogic.tempVec.y = scale;
            baselogic.tempVec.z = scale;

            loadActor.mRoot.transform.localScale = baselogic.tempVec;
            loadActor.mEntityID = entityID;
            loadActor.mViewType = viewType;
            loadActor.mType = type;
            // Renderers are set for the level. Only level 1 adds to the shown-actor count, because
            // level 0 would take one off a count it never added.
            loadActor.setShowing(showing);
            if (showing == 1)
            {
                loadActor.refreshShowCount();
            }
            // Maps each slotinfo key to the child named by its value. A value with no matching
            // child makes slotObj null and the .gameObject access throws.
            if (slot != null)
            {
                var iter = slot.slotItem.GetEnumerator();
                while (iter.MoveNext())
                {
                    string slotName = iter.Current.Value;
                    Transform slotObj = loadActor.mRoot.transform.FindChild(slotName);

                    loadActor.mSlotObj.Add(iter.Current.Key, slotObj.gameObject);
                }
            }
            // Caches every direct "slot" child under "entityID/name" and replaces a stale entry
            // from an earlier actor with the same ID. The child named "slot_shadow" gets the
            // "feetshadow" material.
            for (int i = 0; i < loadActor.mRoot.transform.childCount; i++)
            {
                Transform slotTrans = loadActor.mRoot.transform.GetChild(i);
                if (slotTrans.name.StartsWith("slot"))
                {
                    textBuilder.Length = 0;
                    textBuilder.Append(entityID);
                    textBuilder.Append("/");
                    textBuilder.Append(slotTrans.name);
                    var slotName = textBuilder.ToString();

                    if (sSlotCache.ContainsKey(slotName))
                    {
                        sSlotCache.Remove(slotName);
                    }
                    sSlotCache.Add(slotName, slotTrans.gameObject);
                    if (slotTrans.name.CompareTo("slot_shadow") == 0)
                    {
                        MeshRenderer mr = slotTrans.GetComponent<MeshRenderer>();
                        mr.sharedMaterial = baselogic.getMaterial("feetshadow");
                    }
                }
            }
            // Holding links two remote actors. If the other actor has not loaded yet, the lookups
            // give null and nothing is attached here.
            if (type == actorbase.remoteActor)
            {
                if (loadActor.mHoldWomanID > 0)
                {
                    textBuilder.Length = 0;
                    textBuilder.Append(entityID);
                    textBuilder.Append("/");
                    textBuilder.Append(loadActor.mHoldSlot);
                    GameObject slotObjMan = actorbase.getSlotObject(textBuilder.ToString());
                    actorbase woman = baselogic.getActor(loadActor.mHoldWomanID);
                    if (slotObjMan != null && woman != null && woman.mRoot != null)
                    {
                        remoteactor ractor = loadActor.mRoot.GetComponent<remoteactor>();
                        ractor.enterHold();
                        woman.mRoot.transform.parent = slotObjMan.transform;
                        woman.mRoot.transform.position = slotObjMan.transform.position;
                        woman.mRoot.transform.rotation = slotObjMan.transform.rotation;
                    }
                }
                // Attaches this actor under the holding actor's slot. The key is built from that
                // actor's ID, so its slots must already be in sSlotCache or findable by name.
                if (loadActor.mHoldManID > 0)
                {
                    textBuilder.Length = 0;
                    textBuilder.Append(loadActor.mHoldManID);
                    textBuilder.Append("/");
                    textBuilder.Append(loadActor.mHoldSlot);
                    GameObject slotObjMan = actorbase.getSlotObject(textBuilder.ToString());
                    if (slotObjMan != null)
                    {
                        remoteactor ractor = loadActor.mRoot.GetComponent<remoteactor>();
                        ractor.enterHold();
                        loadActor.mRoot.transform.parent = slotObjMan.transform;
                        loadActor.mRoot.transform.position = slotObjMan.transform.position;
                        loadActor.mRoot.transform.rotation = slotObjMan.transform.rotation;
                    }
                }
            }
            // getBuffSlot returns null and logs when mBuffSlot is not a known slot key. The effect
            // call then receives a null slot.
            if (loadActor.mBuffEffect != null)
            {
                GameObject slotObj = loadActor.getBuffSlot(loadActor.mBuffSlot);
                baselogic.createActorEffect(slotObj, loadActor.mBuffEffect, Vector3.zero, 0.0f, baselogic.effShowType.DontDeal, null);
            }
            // A destroy request made while loading unloads the actor before any equipment is
            // requested.
            if (loadActor.mDestroyed)
            {
                loadActor.unloadActor();
            }
            else
            {
                // At level 0 the five plain parts are loaded (forceShow is true) with the default
                // weapon. Then equipItem is only recorded into mShowEquip, because record is true
                // and forceShow false, so show() can load it later.
                if (showing == 0)
                {
                    loadActor.equipSimple(callback, stream);
                    loadActor.equipDefaultWeapon();

                    if (equipItem != null && equipItem.Length != 0)
                    {
                        for (int i = 0; i < equipItem.Length; i++)
                        {
                            loadActor.equip(equipItem[i], true, false, callback, stream);
                        }
                    }
                }
                else
                {
                    // With no item list, every default part is loaded.
                    if (equipItem == null || equipItem.Length == 0)
                    {
                        loadActor.equipDefault(true, false, callback, stream);
                    }
                    else
                    {
                        // Otherwise the counter is set to the default count, so rebuild and the
                        // callback run after that many equipment loads. An item list with one
                        // entry per default part therefore triggers one rebuild.
                        loadActor.equipCounter = actor.mDefault.Count;
                        for (int i = 0; i < equipItem.Length; i++)
                        {
                            loadActor.equip(equipItem[i], true, false, callback, stream);
                        }
                    }
                }
                // weaponItem[0] holds the index and weaponItem[1] the name. "0" or "1" equips one
                // side, and any other number, such as "2", equips the same weapon on both sides.
                if (weaponItem != null)
                {
                    int weaponIndex = int.Parse(weaponItem[0]);
                    if (weaponIndex == 0 || weaponIndex == 1)
                    {
                        string weaponName = weaponItem[1];

                        loadActor.equipWeapon(weaponIndex, weaponName, true, false);
                    }
                    else
                    {
                        string weaponName = weaponItem[1];

                        loadActor.equipWeapon(0, weaponName, true, false);
                        loadActor.equipWeapon(1, weaponName, true, false);
                    }
                }
                // The whole wingItem array is passed as the effect list, so its index 0 is the
                // wing name.
                if (wingItem != null)
                {
                    string wingName = wingItem[0];
                    loadActor.equipWing(wingName, wingItem, true, false);
                }
                // Replays requests made while mRoot was null. These now find the root and either
                // load or record.
                for (int i = 0; i < loadActor.mEquipQueue.Count; i++)
                {
                    loadActor.equip(loadActor.mEquipQueue[i] as string, true, false, null, null);
                }
                for (int i = 0; i < 2; i++)
                {
                    if (loadActor.mWQName[i] != null)
                    {
                        loadActor.equipWeapon(i, loadActor.mWQName[i], true, false);
                    }
                }
                if (loadActor.mWiQName != null)
                {
                    loadActor.equipWing(loadActor.mWiQName, loadActor.mWiQEffect, true, false);
                }
            }
            // Dequeued last, so a request queued by another actor during these steps is handled
            // next.
            sLoadQueue.RemoveAt(0);
        }
    }

    public IEnumerator equipAsyncHelper(string loadEquipName, string loadCallback, ByteArray loadStream)
    {
        // Adds the request and returns unless the queue was empty. The running coroutine handles
        // requests for every actor, so the loop works on loadInfo.mActor and not on this instance.
        sEquipLoadQueue.Add(new equipLoadQueue(this, loadEquipName, loadCallback, loadStream));
        if (sEquipLoadQueue.Count > 1)
        {
            yield break;
        }
        while (sEquipLoadQueue.Count > 0)
        {
            equipLoadQueue loadInfo = sEquipLoadQueue[0];

            string equipName = loadInfo.mEquipName;
            string callback = loadInfo.mCallback;
            ByteArray stream = loadInfo.mStream;
            actorbase actor = loadInfo.mActor;
            // Requests for actors whose root is gone are dropped. An unknown equipment name is
            // also dropped, and in that case equipCounter is not decremented.
            if (actor.mRoot != null)
            {
                actorequip equip = null;
                if (actor.mEquips.TryGetValue(equipName, out equip))
                {
                    actorpart part = null;
                    string equipFile = actorpart.getEquipFile(actor.mActor, equip.mBundleName);
                    actorloadcache loadCache = null;
                    // A cached part is reused with load(). Otherwise the part's bundle is read and
                    // wrapped in a new actorpart and cache entry.
                    if (actorbase.sAsyncMatCache.TryGetValue(equipFile, out loadCache))
                    {
                        part = loadCache.mCache as actorpart;
                        loadCache.load();
                    }
                    else
                    {
                        var loadRes = new WWW("file://" + baselogic.getFilePath(equipFile));
                        yield return loadRes;
                        // The actor was unloaded while the bundle loaded, so the bundle (if it
                        // loaded) is dropped and the entry removed here. The continue skips the
                        // RemoveAt at the bottom of the loop, so the entry is not removed twice.
                        if (actor.mRoot == null)
                        {
                            if (loadRes.error == null)
                            {
                                loadRes.assetBundle.Unload(false);
                            }
                            sEquipLoadQueue.RemoveAt(0);
                            continue;
                        }
                        if (loadRes.error == null)
                        {
                            AssetBundle _equipbundle = loadRes.assetBundle;
                            part = new actorpart(equip);
                            part.load(_equipbundle);
                            loadCache = new actorloadcache(part, _equipbundle);
                            actorbase.sAsyncMatCache.Add(equipFile, loadCache);
                        }
                        else
                        {
                            Debug.Log(equipFile + " - 加载错误 - " + loadRes.error);
                        }
                    }
                    // The replaced part's bundle is not unloaded yet, only listed. The skinned
                    // mesh still uses it until rebuild runs once the whole batch is in. A part
                    // that failed to load replaces nothing but still counts towards the batch.
                    if (part != null && actor.mCurEquip.ContainsKey(equip.mPartName))
                    {
                        actorpart oldPart = actor.mCurEquip[equip.mPartName];
                        string oldEquipFile = actorpart.getEquipFile(actor.mActor, oldPart.mEquip.mBundleName);
                        actor.mUnloadEquip.Add(oldEquipFile);
                        actor.mCurEquip.Remove(equip.mPartName);
                    }
                    // For example, equipDefault with 5 defaults sets the counter to 5, and the
                    // fifth load brings it to 0 and rebuilds. unequip sets no counter, so from 0
                    // its single load reaches -1 and rebuilds at once.
                    actor.equipCounter--;
                    if (part != null)
                    {
                        actor.mCurEquip.Add(equip.mPartName, part);
                    }
                    if (actor.equipCounter <= 0)
                    {
                        // Releases the parts replaced during the batch now that rebuild will stop
                        // using them. An entry is removed from the cache when its unload() returns
                        // true.
                        List<string>.Enumerator iter = actor.mUnloadEquip.GetEnumerator();
                        while (iter.MoveNext())
                        {
                            string oldEquipFile = iter.Current;
                            if (actorbase.sAsyncMatCache[oldEquipFile].unload())
                            {
                                actorbase.sAsyncMatCache.Remove(oldEquipFile);
                            }
                        }
                        actor.mUnloadEquip.Clear();
                        actor.rebuild();

                        //重新设置装备材质
                        baselogic.setActorShader(actor);

                        // Actors shown in a UI widget get UISortBehavior, added if missing, reset
                        // and bound to the widget again after the rebuild.
                        if (actor.mRoot != null && actor.mUIWidget != null)
                        {
                            UISortBehavior sort = actor.mRoot.GetComponent<UISortBehavior>();
                            if (sort == null)
                            {
                                sort = actor.mRoot.AddComponent<UISortBehavior>();
                            }
                            sort.RQ_Widget = actor.mUIWidget;
                            sort.isMax = false;
                            sort.isMin = false;
                            sort.Init();
                        }
                        // The script callback runs once per completed batch, with the caller's
                        // stream and this actor's ID, type and view type.
                        if (!string.IsNullOrEmpty(callback))
                        {
                            luahelper.callScript(callback, stream, actor.mEntityID, actor.mType, actor.mViewType);
                        }
                    }
                }
            }
            // Every path except the early continue reaches this removal, so each request is
            // removed once.
            sEquipLoadQueue.RemoveAt(0);
        }
    }

    /// <summary>
    /// Returns the slot GameObject for a slotinfo key, or null with a log line when the key is
    /// unknown.
    /// </summary>
    public GameObject getBuffSlot(string name)
    {
        GameObject obj = null;
        if (!mSlotObj.TryGetValue(name, out obj))
        {
            Debug.Log("挂点 - " + name + "角色文件 + " + mActor + "Name + " + mName);
        }
        return obj;
    }

    /// <summary>
    /// Like getBuffSlot for the fixed key "wingslot". A null result makes loadAttachAsyncHelper
    /// unload the wing.
    /// </summary>
    public GameObject getWingSlot()
    {
        GameObject obj = null;
        if (!mSlotObj.TryGetValue("wingslot", out obj))
        {
            Debug.Log("挂点 - wingslot" + "角色文件 + " + mActor + "Name + " + mName);
        }
        return obj;
    }

    /// <summary>
    /// In battle, weapons go to the hand slots; otherwise they go to the back slots. An index other
    /// than 0 or 1 gives null. A missing slot key throws KeyNotFoundException from the dictionary
    /// indexer.
    /// </summary>
    public GameObject getWeaponSlot(int index, bool inBattle)
    {
        GameObject obj = null;
        if (inBattle)
        {
            if (index == 0)
            {
                obj = mSlotObj["leftweapon"];
            }
            else if (index == 1)
            {
                obj = mSlotObj["rightweapon"];
            }
        }
        else
        {
            if (index == 0)
            {
                obj = mSlotObj["leftback"];
            }
            else if (index == 1)
            {
                obj = mSlotObj["rightback"];
            }
        }
        return obj;
    }

    /// <summary>
    /// Looks up a slot by "entityID/slotName". An entry that is missing or whose object was
    /// destroyed (Unity compares it equal to null) is looked up again with GameObject.Find, which
    /// reads the string as a root-name/child path. The result is cached even when it is null, so
    /// the next call tries again.
    /// </summary>
    public static GameObject getSlotObject(string slotName)
    {
        GameObject bone = null;
        if (sSlotCache.TryGetValue(slotName, out bone))
        {
            if (bone == null)
            {
                bone = GameObject.Find(slotName);
                sSlotCache.Remove(slotName);
                sSlotCache.Add(slotName, bone);
            }
            return bone;
        }
        else
        {
            bone = GameObject.Find(slotName);
            sSlotCache.Add(slotName, bone);
            return bone;
        }
    }

    /// <summary>
    /// Starts the actor load on baselogic.mUIRoot. The coroutine depends on that behaviour and not
    /// on this actor.
    /// </summary>
    public void loadAsync(long entityID, Vector3 pos, Quaternion rot, float scale, string type, string viewType, string[] equipItem, string[] weaponItem, string[] wingItem, string callback, ByteArray stream) 
    {
        baselogic.mUIRoot.StartCoroutine(loadAsyncHelper(entityID, pos, rot, scale, type, viewType, equipItem, weaponItem, wingItem, callback, stream));
    }

    /// <summary>
    /// Starts loading this instance as an attachment of parent. slotObj may be null, and the helper
    /// then unloads the result.
    /// </summary>
    public void loadAttachAsync(actorbase parent, Vector3 pos, Quaternion rot, GameObject slotObj, string[] wingEffect)
    {
        baselogic.mUIRoot.StartCoroutine(loadAttachAsyncHelper(parent, pos, rot, slotObj, wingEffect));
    }

    /// <summary>
    /// Loads this instance as a precious object near an actor or a preview actor found by actorID.
    /// Other parentType values, or a missing parent, do nothing.
    /// </summary>
    public void loadPrecious(uint actorID, string preciousID, string parentType, float posX, float posY, float posZ, float scale, string effectSlot, string effect, string guirenEffect)
    {
        if (parentType == "actor")
        {
            actorbase loadParentActor = baselogic.getActor(actorID);
            if (loadParentActor == null || loadParentActor.mRoot == null)
            {
                return;
            }
            baselogic.mUIRoot.StartCoroutine(loadPreciousAsyncHelper(loadParentActor.mRoot.transform.position, Quaternion.identity, loadParentActor, preciousID, parentType, posX, posY, posZ, scale, effectSlot, effect, guirenEffect));
        }
        if (parentType == "preview")
        {
            actorbase loadPreActor = baselogic.getPreActor(actorID);
            if (loadPreActor == null)
            {
                return;
            }
            GameObject loadPreGameObject = loadPreActor.mRoot;
            if (loadPreGameObject == null)
            {
                return;
            }
            // Preview offsets are scaled by the UIRoot scale divided by 0.0033. For example, a
            // root scale of 0.0066 gives a factor of 2, so posX 1 becomes 2 and the scale doubles.
            // posZ is not scaled, and the guiren effect is always left empty.
            Transform previewTrans = loadPreGameObject.transform;
            UIRoot uiroot = GameObject.FindObjectOfType<UIRoot>();
            float uirootScale = 1.0f;
            if (uiroot != null)
            {
                float rootScale = uiroot.transform.localScale.x;
                uirootScale = rootScale / 0.0033f;
            }
            baselogic.mUIRoot.StartCoroutine(loadPreciousAsyncHelper(previewTrans.position, Quaternion.identity, loadPreActor, preciousID, parentType, posX * uirootScale, posY * uirootScale, posZ, scale * uirootScale, effectSlot, effect, string.Empty));
        }
    }

    /// <summary>
    /// Picks a default weapon from mActor. Index 2 means the same weapon on both sides. An actor
    /// name not listed gets no weapon. record is false, so mWSName keeps whatever the player had,
    /// and forceShow loads the weapon even at level 0.
    /// </summary>
    public void equipDefaultWeapon()
    {
        string weaponName = null;
        uint weaponIndex = 0;
        if (this.mActor == "zs")
        {
            weaponIndex = 1;
            weaponName = "zsweapon1";
        }
        else if (this.mActor == "fs")
        {
            weaponIndex = 1;
            weaponName = "fsweapon1";
        }
        else if (this.mActor == "gjs")
        {
            weaponIndex = 0;
            weaponName = "gjsweapon1";
        }
        else if (this.mActor == "lts")
        {
            weaponIndex = 2;
            weaponName = "ltsweapon1";
        }
        if (weaponName == null)
        {
            return;
        }
        if (weaponIndex == 0)
        {
            equipWeapon(0, weaponName, false, true);
        }
        else if (weaponIndex == 1)
        {
            equipWeapon(1, weaponName, false, true);
        }
        else if (weaponIndex == 2)
        {
            equipWeapon(0, weaponName, false, true);
            equipWeapon(1, weaponName, false, true);
        }
    }

    /// <summary>
    /// Before the root exists, the request is only stored in mWiQName and mWiQEffect. At level 0
    /// without forceShow it is only recorded. Otherwise any current wing is replaced.
    /// </summary>
    public void equipWing(string wingName, string[] wingEffect, bool record, bool forceShow)
    {
        if (this.mRoot == null)
        {
            mWiQName = wingName;
            mWiQEffect = wingEffect;
            return;
        }
        if (record)
        {
            mWiSName = wingName;
            mWiSEffect = wingEffect;
        }
        if (forceShow || mShowing == 1 || mShowing == 2)
        {
            // A wing still loading cannot be unloaded yet, so it is marked destroyed, and its
            // helper unloads it as soon as it is instantiated.
            if (mWing != null && mWing.mRoot == null)
            {
                mWing.mDestroyed = true;
            }
            if (mWing != null && mWing.mRoot != null)
            {
                mWing.unloadActor();
            }

            // The new wing copies this actor's level, so the attach helper can hide it along with
            // its owner.
            mWing = new actorbase(wingName);
            mWing.mShowing = mShowing;

            GameObject slotObj = getWingSlot();
            mWing.loadAttachAsync(this, Vector3.zero, Quaternion.identity, slotObj, wingEffect);
        }
    }

    /// <summary>
    /// A wing still loading is only marked destroyed and stays in mWing. A loaded wing is unloaded
    /// and cleared.
    /// </summary>
    public void unEquipWing()
    {
        if (mWing == null)
        {
            return;
        }
        if (mWing.mRoot == null)
        {
            mWing.mDestroyed = true;
            return;
        }
        if (mWing != null && mWing.mRoot != null)
        {
            mWing.unloadActor();
        }
        mWing = null;
    }

    /// <summary>
    /// Moves a loaded weapon between the hand and back slots and resets its local transform. It
    /// does nothing while the weapon is absent or still loading.
    /// </summary>
    public void hangWeapon(int index, bool inBattle)
    {
        if (mWeapon[index] == null)
        {
            return;
        }
        if (mWeapon[index].mRoot == null)
        {
            return;
        }

        GameObject slotObj = getWeaponSlot(index, inBattle);
        mWeapon[index].mRoot.transform.parent = slotObj.transform;
        mWeapon[index].mRoot.transform.localPosition = Vector3.zero;
        mWeapon[index].mRoot.transform.localRotation = Quaternion.identity;
        mWeapon[index].mRoot.transform.localScale = Vector3.one;

    }

    /// <summary>
    /// Same pattern as equipWing: stored in mWQName before the root exists, recorded in mWSName
    /// when asked, and loaded only when forced or shown. A weapon still loading is marked destroyed
    /// and not unloaded.
    /// </summary>
    public void equipWeapon(int index, string weaponName, bool record, bool forceShow)
    {
        if (this.mRoot == null)
        {
            mWQName[index] = weaponName;
            return;
        }
        if (record)
        {
            mWSName[index] = weaponName;
        }
        if (forceShow || mShowing == 1 || mShowing == 2)
        {
            if (this.mWeapon[index] != null && this.mWeapon[index].mRoot == null)
            {
                this.mWeapon[index].mDestroyed = true;
            }
            if (this.mWeapon[index] != null && this.mWeapon[index].mRoot != null)
            {
                this.mWeapon[index].unloadActor();
            }
            GameObject slotObj = getWeaponSlot(index, this.mInBattle);
            this.mWeapon[index] = new actorbase(weaponName);
            // The new weapon copies the owner's shader effect name and level before loading
            // starts.
            this.mWeapon[index].mShaderEftName = this.mShaderEftName;
            this.mWeapon[index].mShowing = this.mShowing;
            this.mWeapon[index].loadAttachAsync(this, Vector3.zero, Quaternion.identity, slotObj, null);
        }
    }

    /// <summary>
    /// Loads the five plain parts, always with forceShow and without recording. The counter is
    /// taken from the default count, so rebuild runs when the default count of loads has finished.
    /// </summary>
    public void equipSimple(string callback, ByteArray stream)
    {
        this.equipCounter = this.mDefault.Count;
        this.equip("top0", false, true, callback, stream);
        this.equip("boots0", false, true, callback, stream);
        this.equip("head0", false, true, callback, stream);
        this.equip("pant0", false, true, callback, stream);
        this.equip("hand0", false, true, callback, stream);
    }

    /// <summary>
    /// With no defaults, no load would ever reach the callback, so the callback runs right away.
    /// </summary>
    public void equipDefault(bool record, bool forceShow, string callback, ByteArray stream)
    {
        this.equipCounter = this.mDefault.Count;
        if (this.equipCounter == 0)
        {
            if (!string.IsNullOrEmpty(callback))
            {
                luahelper.callScript(callback, stream, this.mEntityID, this.mType, this.mViewType);
            }
            return;
        }
        Dictionary<string, string>.ValueCollection.Enumerator iter = this.mDefault.Values.GetEnumerator();
        while (iter.MoveNext())
        {
            string equipName = iter.Current;
            this.equip(equipName, record, forceShow, callback, stream);
        }
    }

    /// <summary>
    /// Goes to level 1 and reloads the recorded equipment, weapons and wing, all without recording
    /// again. The counter is set to the number of recorded parts, so one rebuild follows them.
    /// </summary>
    public void show()
    {
        if (mShowing == 1)
        {
            return;
        }
        setShowing(1);
        refreshShowCount();

        ArrayList list = new ArrayList();
        Dictionary<string, string>.Enumerator iter = mShowEquip.GetEnumerator();
        while (iter.MoveNext())
        {
            list.Add(iter.Current.Value);
        }
        equipCounter = list.Count;
        for (int i = 0; i < list.Count; i++)
        {
            this.equip(list[i] as string, false, false);
        }
        for (int i = 0; i < 2; i++)
        {
            if (mWSName[i] != null)
            {
                equipWeapon(i, mWSName[i], false, false);
            }
        }
        if (mWiSName != null)
        {
            equipWing(mWiSName, mWiSEffect, false, false);
        }
    }

    /// <summary>
    /// Goes to level 0, loads the plain parts and the default weapon, and removes the wing.
    /// mShowEquip, mWSName and mWiSName are kept for the next show().
    /// </summary>
    public void hide()
    {
        if (mShowing == 0)
        {
            return;
        }
        setShowing(0);
        refreshShowCount();
        this.equipSimple(null, null);
        this.equipDefaultWeapon();
        this.unEquipWing();
    }

    /// <summary>
    /// With no root yet, only the name is queued. record replaces the part's entry in mShowEquip,
    /// and only known names are recorded. The load itself runs only when forced or at level 1 or 2.
    /// </summary>
    public void equip(string equipName, bool record, bool forceShow, string callback = null, ByteArray stream = null)
    {
        if (this.mRoot == null)
        {
            this.mEquipQueue.Add(equipName);
            return;
        }
        if (record)
        {
            actorequip equip = null;
            if (mEquips.TryGetValue(equipName, out equip))
            {
                if (mShowEquip.ContainsKey(equip.mPartName))
                {
                    mShowEquip.Remove(equip.mPartName);
                }
                mShowEquip.Add(equip.mPartName, equipName);
            }
        }
        if (forceShow || mShowing == 1 || mShowing == 2)
        {
            baselogic.mUIRoot.StartCoroutine(equipAsyncHelper(equipName, callback, stream));
        }
    }

    /// <summary>
    /// Returns a part to its default by equipping the default for that part. An unknown name is
    /// printed and ignored. A part missing from mDefault makes the indexer throw.
    /// </summary>
    public void unequip(string equipName, bool record, bool forceShow)
    {
        actorequip equip;
        this.mEquips.TryGetValue(equipName, out equip);
        if (equip == null)
        {
            MonoBehaviour.print("装备["+equipName+"]没有找到");
            return;
        }
        string defaultEquipName = this.mDefault[equip.mPartName];
        this.equip(defaultEquipName, record, forceShow);
    }

    /// <summary>
    /// Rebuilds the root's SkinnedMeshRenderer from mCurEquip. It does nothing if the root has no
    /// skinned renderer. Shadows are turned off and skinning is limited to two bones per vertex.
    /// </summary>
    public void rebuild()
    {
        combineInstances.Clear();
        materials.Clear();
        bones.Clear();
        transforms.Clear();
        boneDic.Clear();
        SkinnedMeshRenderer smr = this.mRoot.renderer as SkinnedMeshRenderer;
        if (smr == null)
        {
            return;
        }
        smr.quality = SkinQuality.Bone2;
        smr.receiveShadows = false;
        smr.castShadows = false;
        // With more than one part, the mesh currently on the renderer is destroyed before a new
        // merged mesh replaces it.
        if (smr.sharedMesh != null && this.mCurEquip.Count > 1)
        {
            UnityEngine.Object.DestroyImmediate(smr.sharedMesh);
        }

        // Wing and weapons hang under slots of this root. GetComponentsInChildren skips inactive
        // objects, so they are switched off while the bones are collected and then switched back
        // on, which keeps their transforms out of the bone lookup.
        if (this.mWing != null && this.mWing.mRoot != null)
        {
            this.mWing.mRoot.SetActive(false);
        }
        for (int i = 0; i < 2; i++)
        {
            if (this.mWeapon[i] != null && this.mWeapon[i].mRoot != null)
            {
                this.mWeapon[i].mRoot.SetActive(false);
            }
        }

        mRoot.GetComponentsInChildren<Transform>(transforms);
        if (this.mWing != null && this.mWing.mRoot != null)
        {
            this.mWing.mRoot.SetActive(true);
        }
        for (int i = 0; i < 2; i++)
        {
            if (this.mWeapon[i] != null && this.mWeapon[i].mRoot != null)
            {
                this.mWeapon[i].mRoot.SetActive(true);
            }
        }

        List<Transform>.Enumerator iterTransform = transforms.GetEnumerator();
        while (iterTransform.MoveNext())
        {
            Transform t = iterTransform.Current;
            // The first transform found with each name wins. Later duplicates are ignored.
            if (!boneDic.ContainsKey(t.name))
            {
                boneDic.Add(t.name, t);
            }
        }
        // Each part adds one material and one combine entry per submesh. CombineMeshes with
        // mergeSubMeshes false keeps the submeshes separate, so materials line up with them when
        // each part mesh has one submesh. Parts without a mesh are skipped. Bones are added in
        // part order, and names not found under the root are left out.
        if (this.mCurEquip.Count > 1)
        {
            uint index = 0;
            Dictionary<string, actorpart>.ValueCollection.Enumerator iter = this.mCurEquip.Values.GetEnumerator();
            while (iter.MoveNext())
            {
                actorpart part = iter.Current;
                SkinnedMeshRenderer render = part.mPartObj.renderer as SkinnedMeshRenderer;
                if (render.sharedMesh == null)
                {
                    continue;
                }
                materials.Add(part.mMat);

                for (int m = 0; m < render.sharedMesh.subMeshCount; m++)
                {
                    CombineInstance ci = ciCache[index];
                    ci.mesh = render.sharedMesh;
                    ci.subMeshIndex = m;
                    combineInstances.Add(ci);
                    index++;
                }

                for (int i = 0; i < part.mBoneNames.content.Length; i++)
                {
                    string boneName = part.mBoneNames.content[i];
                    Transform bone = null;

                    if (boneDic.TryGetValue(boneName, out bone))
                    {
                        bones.Add(bone);
                    }
                }
            }

            Mesh rebuildedMesh = new Mesh();
            smr.sharedMesh = rebuildedMesh;

            smr.sharedMesh.CombineMeshes(combineInstances.ToArray(), false, false);
            smr.bones = bones.ToArray();
            smr.sharedMaterials = materials.ToArray();
        }
        else
        {
            // With one part, that part's mesh is assigned directly and not copied. With no parts
            // that have a mesh, the renderer gets a null mesh and empty bone and material arrays.
            Mesh rebuildedMesh = null;
            Dictionary<string, actorpart>.ValueCollection.Enumerator iter = this.mCurEquip.Values.GetEnumerator();
            while (iter.MoveNext())
            {
                actorpart part = iter.Current;
                SkinnedMeshRenderer render = part.mPartObj.renderer as SkinnedMeshRenderer;
                if (render.sharedMesh == null)
                {
                    continue;
                }
                materials.Add(part.mMat);
                rebuildedMesh = render.sharedMesh;

                for (int i = 0; i < part.mBoneNames.content.Length; i++)
                {
                    string boneName = part.mBoneNames.content[i];
                    Transform bone = null;

                    if (boneDic.TryGetValue(boneName, out bone))
                    {
                        bones.Add(bone);
                    }
                }
            }

            smr.sharedMesh = rebuildedMesh;
            smr.bones = bones.ToArray();
            smr.sharedMaterials = materials.ToArray();
        }
    }
}
