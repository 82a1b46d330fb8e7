/*
 * Static hub that ties a Unity and NGUI game client together: it loads scenes, UI layouts,
 * atlases, effects, actors, audio and materials from asset bundle files, and keeps each kind in a
 * static dictionary cache. UI input and server protocols are turned into calls to Lua functions
 * through fireEvent and fireGlobalEvent. All shared state is static, and every coroutine is
 * started on mUIRoot, so mUIRoot must be set before any load runs. Many path builders reuse the
 * single actorbase.textBuilder and read its result with ToString before the next builder resets
 * it. onLaunchClient runs first: it registers script functions, starts a worker thread that reads
 * template data, and preloads bundles before handing control to Lua. After that, createScene
 * drives _loadScene for each map, and the effect coroutine takes its requests from one shared
 * queue.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using ZalroRia;
using ProtocolBuffer;
using DG.Tweening;
using SevenZip.Compression.LZMA;
using YunvaIM;

/// <summary>
/// Has no instance members; every call goes through the static fields below, so state persists for
/// the whole process until a method clears it.
/// </summary>
public class baselogic
{
	/// <summary>
	/// hitTest casts through mCamera when it is active and otherwise through mCGCamera;
	/// GetMainCamera caches the Camera component of mCamera.
	/// </summary>
	public static GameObject mCamera = null;
	public static GameObject mCGCamera = null;
	public static GameObject mCGUICamera = null;
	public static GameObject mUICamera = null;
	public static GameObject mDemoCamera = null;

	public delegate void DealSceneObj();
	public delegate void EffectCallback(GameObject effectClone);

	/// <summary>
	/// Asset paths are relative and start with a slash; getFilePath resolves them against writePath
	/// first and Application.dataPath second. For example uiPath + "x" + assetBundle becomes
	/// "/assetbundles/ui/x.assetbundle".
	/// </summary>
	public const string uiPath = "/assetbundles/ui/";
	public const string matPath = "/assetbundles/material/";
	public const string actorPath = "/assetbundles/actor/";
	public const string scenePath = "/assetbundles/scene/";
	public const string effectInfoPath = "/assetbundles/effect/info/";
	public const string effectPrePath = "/assetbundles/effect/prefab/";
	public const string effectTexPath = "/assetbundles/effect/texture/";
	public const string aniPath = "/assetbundles/animator/";
	public const string audioPath = "/assetbundles/audio/";
	public const string assetBundle = ".assetbundle";
	public const string filePrefix = "file://";
	public const string pathPrefix = "/";
	public const string splitPrefix = "_";

	public static string localResVersion;
	public static string operUrl;

	/// <summary>
	/// A repositioning sent by the server is stored here by onProtocol and sent back in
	/// enterConfirmFunc; returnRole and returnLogin clear the flag so a stale position is not
	/// reused.
	/// </summary>
	private static bool	mUseRePos = false;
	private static float mPosX = 0.0f;
	private static float mPosY = 0.0f;
	/// <summary>
	/// Directory whose files override the bundled copies in getFilePath and getDataPath;
	/// GetWritePath produces a candidate value for it.
	/// </summary>
	public static string		writePath;
	public static string 	mUserName;
	/// <summary>
	/// Kept from loginFunc so that onConnected can build the login packet once the socket connects,
	/// and reLoginFunc can reconnect without asking for them again.
	/// </summary>
	private static string 	mPsw;
	private static string 	mAuth;
	public static string 	mIP;
	public static int		mPort;
	/// <summary>
	/// Every coroutine in this class is started on this component, so it must exist before
	/// createScene, the effect helpers or onLaunchClient are called.
	/// </summary>
	public static uiparent	mUIRoot;
	public static string	sceneName;
	public static GameObject curscene;
	public static Terrain 	terrain = null;
	public static Camera 	cam = null;
	public static TDGAAccount tdAccount;
	public static AudioSource musicList;
	public static Vector3	tempVec = new Vector3();
	/// <summary>
	/// Shared 128-byte buffer with no owner in this class; code that writes to it must finish
	/// before another caller reuses it.
	/// </summary>
	public static ByteArray stream = new ByteArray(128);
	/// <summary>
	/// Layer indices are looked up once during static initialisation; Unity returns -1 for a name
	/// that does not exist, which would then be assigned as an invalid layer.
	/// </summary>
	public static readonly int UILayer = LayerMask.NameToLayer("UI");
	public static readonly int CGLayer = LayerMask.NameToLayer("CG");
	public static readonly int CGUILayer = LayerMask.NameToLayer("uicg");
	public static readonly int SceneLayer = LayerMask.NameToLayer("scene");
	public static DealSceneObj	dealSceneObj;

	/// <summary>
	/// Filled by loadData as nested tables: template name, then boxed uint record ID, then field
	/// name, then a boxed float or string; read through getTplData.
	/// </summary>
	private static Hashtable tplData = null;
	public static Font mFontObj = null;
	public static UIFont mPTFont = null;
	public static UIFont mHXFont = null;
	public static UIFont mZMFont = null;
	public static UIFont mZYFont = null;
	public static UIFont mDDFont = null;
	public static UIFont mKFFont = null;
	public static UIFont mJJFont = null;
	public static UIFont mJXFont = null;
	public static UIFont mZLFont = null;
	public static UIFont mZL2Font = null;
	public static UIFont mBJFont = null;
	public static UIFont mHXBJFont = null;
	public static UIFont mZYBJFont = null;
	public static UIFont mZMBJFont = null;

	public static Color nameColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public static string atlasPath = "/assetbundles/atlas/";
	/// <summary>
	/// Separators used by previewActor and createActorAsync to split equipment lists, and by
	/// setActorShader to split material names.
	/// </summary>
	public static char[] sepChar = new char[] { '|' };
	public static char[] sepChar1 = new char[] { '_' };
	public static string symText = ":";
	public static bool onFocus = false;
	
	/// <summary>
	/// Cache entry for one layout bundle: the prototype and its atlas name list stay loaded after
	/// the bundle is unloaded with false, so later windows are cloned without reading the file
	/// again.
	/// </summary>
	public class uiLoad {
		public GameObject	mUIProto;
		public StringHolder	mUIAtlas;

		public uiLoad(GameObject uiProto, StringHolder uiAtlas) {
			mUIProto = uiProto;
			mUIAtlas = uiAtlas;
		}
	}

	/// <summary>
	/// One pending effect request, stored in effectQueue until loadEffectAsyncHelper reaches it at
	/// the head of the list.
	/// </summary>
	public class loadEffectQueue {
		public GameObject m_slotObj;
		public string m_name;
		public string m_effectName;
		public Vector3 m_pos;
		public Quaternion m_quat;
		public Vector3 m_scale;
		public float m_duration;
		public effShowType m_showType;
		public EffectCallback m_cb;

		public loadEffectQueue(GameObject slotObj, string name, string effectName, Vector3 pos, Quaternion quat, Vector3 scale, float duration, effShowType showType, EffectCallback cb) {
			m_slotObj = slotObj;
            m_name = name;
			m_effectName = effectName;
			m_pos = pos;
			m_quat = quat;
			m_scale = scale;
			m_duration = duration;
			m_showType = showType;
			m_cb = cb;
		}
	}

	/// <summary>
	/// Pairs an actor with its distance from the hero so that setActorLevel can sort the candidates
	/// for showing or hiding.
	/// </summary>
	public class showactor
	{
		public float mLength;
		public actorbase mActor;
		public showactor(actorbase actor, float length) {
			mActor = actor;
			mLength = length;
		}
	}

	/// <summary>
	/// _loadScene adds 1 to curLoad in four stages, so getLoadPercent moves through 0.25, 0.5 and
	/// 0.75 to 1.0; createScene resets curLoad to 0.
	/// </summary>
	public static float needLoad = 4.0f;
	public static float curLoad = 0.0f;
	public static float getLoadPercent() {
		return curLoad/needLoad;
	}
	
	public static char[] mEditorBlock = null;
	/// <summary>
	/// One char per terrain cell, stored row by row with the terrain's x size as the row width; bit
	/// 0 marks a blocked cell and bits 1 and 2 hold the area state read by areaState.
	/// </summary>
	public static string mBlock = string.Empty;

	/// <summary>
	/// The pathfinder and the result list are shared, so each call clears and refills the same
	/// ArrayList; a caller must copy the list before asking for another path.
	/// </summary>
	private static AStarPathFinding pathFinder = new AStarPathFinding();
	private static System.Collections.ArrayList pathList = new System.Collections.ArrayList();

	public static System.Collections.ArrayList pathFinding(Vector3 src, Vector3 des) {
		pathList.Clear();
		if(terrain != null) {
			// World x and z are truncated to whole cells, so a path from (12.7, 3.2) starts at
			// cell (12, 3); with no terrain loaded the list comes back empty.
			pathFinder.init((int)src.x, (int)src.z, (int)des.x, (int)des.z);
			if(pathFinder.pathFinding()) {
				pathFinder.generatepath(ref pathList);
			}
		}
		return pathList;
	}

	/// <summary>
	/// Skybox materials loaded for the current scene, keyed by resource name; _loadScene clears the
	/// cache, and the base skybox is added to it on load.
	/// </summary>
	public static Dictionary<string, Material> skyboxCache = new Dictionary<string, Material>();

	/// <summary>
	/// Counts pending night switches; the mirror effect's callback destroys its own clone if the
	/// count has already dropped to zero or below by the time the effect finishes loading.
	/// </summary>
	public static int nightCount = 0;

	/// <summary>
	/// An empty name removes the skybox. Any other name is loaded synchronously from the current
	/// scene's folder, for example scenePath + sceneName + "/" + resName + assetBundle, and the
	/// bundle is unloaded with false so the cached material stays usable.
	/// </summary>
	public static void SetSkybox(string resName) {
		if(string.IsNullOrEmpty(resName)) {
			RenderSettings.skybox = null;
			return;
		}
		Material mat = null;
		if(!skyboxCache.TryGetValue(resName, out mat)) {
			string file = scenePath + sceneName + pathPrefix + resName + assetBundle;
			AssetBundle bundle = getFileAssetBundles(file);
			mat = bundle.mainAsset as Material;
			skyboxCache.Add(resName, mat);
			bundle.Unload(false);
		}
		RenderSettings.skybox = mat;
	}

	/// <summary>
	/// Night swaps the skybox, hides the scene's "static" and "particle" children, turns off fog
	/// and places a "mirror" effect on the ground at (posX, posY); day reverses each of these
	/// steps.
	/// </summary>
	public static void ChangeToNight(bool night, float posX, float posY) {
		string resName = night ? "base_nightbox" : "base_skybox";
		SetSkybox(resName);
		Transform staticPar = curscene.transform.FindChild("static");
		if(staticPar != null) {
			staticPar.gameObject.SetActive(!night);
		}
		Transform particlePar = curscene.transform.FindChild("particle");
		if(particlePar != null) {
			particlePar.gameObject.SetActive(!night);
		}
		if(night) {
			RenderSettings.fog = false;
			nightCount++;
			Vector3 pos = new Vector3(posX, 0.0f, posY);
			// SampleHeight is measured from the terrain's origin, so the terrain's own y position
			// is added to get the world height; the same pattern is used wherever an actor is
			// placed on the ground.
			pos.y = terrain.SampleHeight(pos) + terrain.GetPosition().y;
			// Because the slot passed on is curscene, the effect helper keeps the given position
			// and skips the zero scale. The clone is named "mirror", which is how the day branch
			// finds it again.
			createSceneEffect("mirror", pos, Quaternion.identity, Vector3.zero, "mirror", 0.0f, effShowType.DontDeal,
				delegate(GameObject p) {
		            if(nightCount <= 0) {
		                UnityEngine.Object.Destroy(p);
		            }
			    }
	        );
		} else {
			RenderSettings.fog = true;
			// Finds the mirror by the clone name given above; if the effect is still queued, the
			// check on nightCount in its callback removes it instead once it loads.
			nightCount--;
			Transform mirror = curscene.transform.FindChild("mirror");
			if(mirror != null) {
				UnityEngine.Object.Destroy(mirror.gameObject);
			}
		}
	}

    /// <summary>
    /// Audio sources whose volume follows soundEffectVolume; _loadScene fills the list from the new
    /// scene, and soundSetting writes its volumes.
    /// </summary>
    public static List<AudioSource> soundEffectList = new List<AudioSource>();
    public static float musicVolume = 1.0f;
    public static float soundEffectVolume = 1.0f;
    /// <summary>
    /// Treated as on only when exactly 1; soundSetting stores the value read from or written to the
    /// settings file.
    /// </summary>
    public static float silentMode = 0.0f;
    public static void SetVolume(List<AudioSource> list, float volume) {
        int count = list.Count;
        for(int i = 0; i < count; i++) {
            list[i].volume = volume;
        }
    }
    public static void SetVolume(AudioSource audio, float volume) {
        if(audio != null) {
            audio.volume = volume;
        }
    }

	/// <summary>
	/// Audio clips attached to effect prefabs; cleared on every scene load together with the effect
	/// caches.
	/// </summary>
	public static Dictionary<string, AudioClip> audioCaches = new Dictionary<string, AudioClip>();

	public static GameObject particleParent = null;
	public static GameObject staticParent = null;
    /// <summary>
    /// Runs as a coroutine across several frames: skybox, lightmaps, scene prefab, then render
    /// settings and the block and road XML. Each stage adds 1 to curLoad and yields a frame so the
    /// progress display can update.
    /// </summary>
    public static IEnumerator _loadScene(string resName, uint sceneID) {
		// Clearing effectQueue here also stops any effect loader that is mid-yield, because it
		// checks for an empty queue after each download and unloads its bundle before leaving.
		effectQueue.Clear();
		audioCaches.Clear();
		effectCache.Clear();
		effectTexCache.Clear();
        soundEffectList.Clear();
        skyboxCache.Clear();
		WWW loadRes = null;
		//读取天空盒、光照
		if(System.IO.File.Exists(getFilePath(scenePath + resName + "/base_skybox" + assetBundle))) {
			loadRes = new WWW(filePrefix + getFilePath(scenePath + resName + "/base_skybox" + assetBundle));
			yield return loadRes;
			Material skybox = (Material)loadRes.assetBundle.mainAsset;
			loadRes.assetBundle.Unload(false);
			RenderSettings.skybox = skybox;
			skyboxCache.Add("base_skybox", skybox);
		} else {
			RenderSettings.skybox = null;
		}
		curLoad += 1.0f;
		// The lightmap bundle is requested next, but its asset is read only after the first-scene
		// effect preload, which runs while the bundle is already in memory.
		yield return new WaitForEndOfFrame();
		loadRes = new WWW(filePrefix + getFilePath(scenePath + resName + "/base_lightmap" + assetBundle));
		yield return loadRes;

		// Scene ID 0 is the first load, and only then are these prefabs read synchronously into
		// effectPreloadCache, which later scene loads leave in place.
		if(sceneID == 0) {
			// 预加载特效首场景加载的时候预加载
			string[] effectRes= {"xrjm_zs_skill", "xrjm_fs_skill", "xrjm_gjs_skill", "xrjm_lts_skill",  				//造型
		    				     "ui_item_zi", "ui_item_zi_lizi", "ui_task_huang", "ui_paomadeng", "ui_zdl",			// ui
		    					 "ui_task_xunlu", "ui_task_zidonghua", "ui_jiangli", "ui_jl_guanghuan", "ui_expup",
					             "dropmoney", "pickmoney", "dropxp", "pickxp",					        			//掉落
					             "zb_zbdl_lan", "zb_zbdl_jp3", "zb_zbdl_jp2", "zb_zbdl_zi", "zb_zbdl_lv",				// 装备掉落
					             "levelup_effect", "levelup_text",														// 升级特效
					             "guai_xuanzhong_hong", "guai_xuanzhong_lv",											// 怪物选中
					             "boss_njboss_showon", "boss_njboss_skill" 								         		// boss
			             };
			for(int i = 0; i < effectRes.Length; i ++) {
				preloadEffRes(effectRes[i]);
			}
		}

		curLoad += 1.0f;
		yield return new WaitForEndOfFrame();
		// Builds one LightmapData per far map and adds a near map only where one exists at the
		// same index; for example 3 far and 2 near maps give entries 0 and 1 both maps and entry 2
		// the far map only.
		lightmapasset lightAsset = loadRes.assetBundle.mainAsset as lightmapasset;
		loadRes.assetBundle.Unload(false);
		int countFarLight = lightAsset.lightmapFar.Length;
		int countNearLight = lightAsset.lightmapNear.Length;
		LightmapData[] lightmapDatas = new LightmapData[countFarLight];
		for(int i = 0; i < countFarLight; i++) {
			LightmapData Lightmap = new LightmapData();
			Lightmap.lightmapFar = lightAsset.lightmapFar[i] as Texture2D;
			// Without this bound check, a bundle with fewer near maps than far maps would index
			// past the end of lightmapNear.
			if(i < countNearLight)
				Lightmap.lightmapNear = lightAsset.lightmapNear[i] as Texture2D;
			lightmapDatas[i] = Lightmap;
		}
		lightAsset = null;
		LightmapSettings.lightmaps = lightmapDatas;
		
		//加载场景资源
		loadRes = new WWW(filePrefix + getFilePath(scenePath + resName + pathPrefix + resName + assetBundle));
		yield return loadRes;
		// Entity IDs 1 to 4 go to the four preload actors in array order, each paired with the
		// wing at the same index.
		if(sceneID == 0) {
			// 预加载角色骨架首场景加载的时候预加载
			string[] actorRes= { "zsh", "fsh", "gjsh", "ltsh" };
			string[] wingRes = { "zscbxr", "fscbxr", "gjscbxr", "ltscbxr" };
			for(int i = 0; i < actorRes.Length; i ++) {
				preloadActorRes((uint)(i + 1), actorRes[i], wingRes[i]);
			}
		}
		curLoad += 1.0f;
		yield return new WaitForEndOfFrame();
		GameObject scenePrefab = loadRes.assetBundle.mainAsset as GameObject;
		loadRes.assetBundle.Unload(false);
		// The instance is named "curscene" and tagged "scene"; createScene finds the previous
		// scene by that name to destroy it.
		curscene = UnityEngine.Object.Instantiate(scenePrefab) as GameObject;
		curscene.name = "curscene";
		curscene.tag ="scene";
		sceneName = resName;
		scenePrefab = null;
		// Audio sources that came with the scene start at the current effect volume and join
		// soundEffectList so later volume changes reach them.
		AudioSource[] audios = curscene.GetComponentsInChildren<AudioSource>();
        int len = audios.Length;
        for(int i = 0; i < len; i++) {
			audios[i].volume = soundEffectVolume;
            soundEffectList.Add(audios[i]);
        }

        //加载地块内容
		loadRes = new WWW(filePrefix + getFilePath(scenePath + resName + "/base_scene" + assetBundle));
		yield return loadRes;
		curLoad += 1.0f;
		yield return new WaitForEndOfFrame();
		sceneasset sceneAsset = loadRes.assetBundle.mainAsset as sceneasset;
		loadRes.assetBundle.Unload(false);
		// Render settings are overwritten only when the asset carries a settings block with need
		// set; otherwise the values from the previous scene stay.
		if(sceneAsset.rs != null && sceneAsset.rs.need) {
			RenderSettings.fog = sceneAsset.rs.fog;
			RenderSettings.fogColor = sceneAsset.rs.fogColor;
			RenderSettings.fogStartDistance = sceneAsset.rs.linearFogStart;
			RenderSettings.fogEndDistance = sceneAsset.rs.linearFogEnd;
			RenderSettings.ambientLight = sceneAsset.rs.ambientLightColor;
			RenderSettings.haloStrength = sceneAsset.rs.haloStrength;
			RenderSettings.flareStrength = sceneAsset.rs.flareStrength;
			RenderSettings.flareFadeSpeed = sceneAsset.rs.flareFadeSpeed;
		}

		//运行时地块信息读取
		terrain = Terrain.activeTerrain;
		terrain.gameObject.SetActive(false);
		// The first three bytes of the block file are read into header and thrown away, and the
		// rest is decoded with the platform's default encoding before XML parsing.
		FileStream file = File.Open(getDataPath("block_"+ resName + ".xml"), FileMode.Open, FileAccess.Read, FileShare.Read);
		byte[] header = new byte[3];
		file.Read(header, 0, 3);
		byte[] buffer = new byte[file.Length-3];
		file.Read(buffer, 0, (int)(file.Length - 3));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(System.Text.Encoding.Default.GetString(buffer));
		// If several MapData nodes exist, the last one wins; if there are none, mBlock keeps the
		// data of the previous scene.
		XmlNodeList nodeList = xmlDoc.SelectNodes("Scene/MapData");
		foreach (XmlElement record in nodeList)
        {
            mBlock = record.GetAttribute("Data");
		}

		//寻路数据读取
		XmlNode roadData = xmlDoc.SelectSingleNode("Scene/RoadData");
		// The file is closed only after both XML reads, because the parsed document does not need
		// the stream but the reads above do.
		AStarPathFinding.initRoadData(roadData);
		file.Close();
		file.Dispose();

		//读取场景预加载骨架资源 
		scenePreload(sceneID);

		// Runs after every bundle of this load has been unloaded, so prefabs dropped from the
		// cleared caches can be freed.
		Resources.UnloadUnusedAssets();
		GC.Collect();
		GC.WaitForPendingFinalizers();

		yield return null;
	}
	
	/// <summary>
	/// Maps a cell to its flat index y * width + x; for a width of 256, cell (10, 2) is index 522.
	/// Indexes outside mBlock count as blocked.
	/// </summary>
	public static bool isRuntimeBlock(int x, int y) {
		int width = (int)terrain.terrainData.size.x;
		int pos = y * width + x;
		if(pos < 0 || pos >= mBlock.Length) {
			return true;
		}
		return (mBlock[pos] & 0x01) == 0x01;
	}

	/// <summary>
	/// Scene ID to skeleton names, filled in onLaunchClient; several IDs share one list.
	/// </summary>
	private static Dictionary<uint, List<string>> scenePreSkeletons = new Dictionary<uint, List<string>>();

	/// <summary>
	/// Skeletons preloaded for the previous scene are first removed from the skeleton cache using
	/// the keys recorded last time. This scene's list is then loaded synchronously, and its keys
	/// are recorded so the next scene change can remove them.
	/// </summary>
	public static void scenePreload(uint sceneID) {
		List <string>.Enumerator iterSkeletonRemove = actorbase.sAsyncSkeletonRemove.GetEnumerator();
		while (iterSkeletonRemove.MoveNext()){
			string key = iterSkeletonRemove.Current;
			actorbase.sAsyncSkeletonCache.Remove(key);
		}
		actorbase.sAsyncSkeletonRemove.Clear();

		List<string> skeletonCache = null;
		if (scenePreSkeletons.TryGetValue (sceneID,out skeletonCache)) {
			List <string>.Enumerator iterSkeletonAdd = skeletonCache.GetEnumerator();
			while (iterSkeletonAdd.MoveNext()) {
				string skeletonFile = iterSkeletonAdd.Current;
				string key = preloadSkeleton(skeletonFile);
				actorbase.sAsyncSkeletonRemove.Add(key);
			}
		}
	}

	/// <summary>
	/// Sets the global flag and then reapplies each loaded actor's current showing state, so the
	/// flag takes effect on actors already in the scene.
	/// </summary>
	public static void actorShowing(bool showOther) {
		actorbase.sShowOther = showOther;
		foreach(actorbase iterActor in mActors.Values) {
			if(iterActor.mRoot == null) {
				iterActor.mDestroyed = true;
				continue;
			}
			iterActor.setShowing(iterActor.mShowing);
		}
	}

	/// <summary>
	/// Actors that have no root yet are marked mDestroyed instead of unloaded, since nothing has
	/// been instantiated for them; actors with a root unload their objects. Both dictionaries are
	/// emptied afterwards.
	/// </summary>
	public static void clearScene(uint sceneID)
	{
		foreach(actorbase iterActor in mActors.Values) {
			if(iterActor.mRoot == null) {
				iterActor.mDestroyed = true;
				continue;
			}
			iterActor.unloadActor();
		}
		foreach(actorbase iterPrecious in mPrecious.Values) {
			if(iterPrecious.mRoot == null) {
				iterPrecious.mDestroyed = true;
				continue;
			}
			iterPrecious.unloadActor();
		}
		actorbase.unload();
		mActors.Clear();
		mPrecious.Clear();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Destroys the old scene object, unloads every actor and precious object, resets the
	/// shown-actor counter and load progress, then starts _loadScene. A null resName only frees
	/// unused assets.
	/// </summary>
	public static void createScene(string resName, uint sceneID) {
		GameObject preScene = GameObject.Find("curscene");
		if(preScene != null) {
			GameObject.Destroy(preScene);
		}
		foreach(actorbase iterActor in mActors.Values) {
			if(iterActor.mRoot == null) {
				iterActor.mDestroyed = true;
				continue;
			}
			iterActor.unloadActor();
		}
		foreach(actorbase iterPrecious in mPrecious.Values) {
			if(iterPrecious.mRoot == null) {
				iterPrecious.mDestroyed = true;
				continue;
			}
			iterPrecious.unloadActor();
		}
		// Shared actor data is unloaded only for scene IDs above 0, so a load with ID 0 keeps it.
		if(sceneID > 0)
			actorbase.unload();
		mActors.Clear();
		mPrecious.Clear();
		curActorCount = 0;

		// Reset before the coroutine starts so getLoadPercent begins at 0 for the new load.
		curLoad = 0.0f;
		if(resName != null) {
			mUIRoot.StartCoroutine(_loadScene(resName, sceneID));
		} else {
			Resources.UnloadUnusedAssets();
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}

	public static Transform sceneFrame = null;
	/// <summary>
	/// Global event name to Lua function name, filled by setGlobalEvent and read by
	/// fireGlobalEvent.
	/// </summary>
	public static Dictionary<string, string> sGlobalEvents = new Dictionary<string, string>();
	/// <summary>
	/// Seed for generated window names, giving "SystemNamed0", "SystemNamed1" and so on.
	/// </summary>
	public static uint sWindowSeedID = 0;
	private static Dictionary<string, uiLoad> uiCache = new Dictionary<string, uiLoad>();
	/// <summary>
	/// Scratch map reset on every loadLayout call; it ensures each distinct atlas is fetched, and
	/// so referenced, once per window.
	/// </summary>
	private static Dictionary<string, UIAtlas> atlasUsed = new Dictionary<string, UIAtlas>();
	/// <summary>
	/// Scratch lists reused by several methods to avoid allocations, so these methods cannot be
	/// nested on the same list.
	/// </summary>
	private static List<UILabel> allLabels = new List<UILabel>();
	private static List<UISprite> allSprites = new List<UISprite>();
	private static List<Transform> allRects = new List<Transform>();

	/// <summary>
	/// Returns whatever the Lua function returns, or null when the object has no uievent component
	/// or no handler for the event.
	/// </summary>
	public static object fireEvent(GameObject windowObj, string eventName, params object[] arg) {
		uievent evt = windowObj.GetComponent<uievent>();
		if(evt == null) {
			return null;
		}
		if(evt.mEventSet.ContainsKey(eventName)) {
			return luahelper.callScript(evt.mEventSet[eventName], arg);
		}
		return null;
	}

	/// <summary>
	/// Unlike the overload above, the event must already be registered on the component; the
	/// dictionary indexer raises KeyNotFoundException otherwise.
	/// </summary>
	public static object fireEvent(GameObject windowObj, string eventName, ByteArray stream, params object[] arg) {
		uievent evt = windowObj.GetComponent<uievent>();
		if(evt == null) {
			return null;
		}
		return luahelper.callScript(evt.mEventSet[eventName], stream, arg);
	}

	/// <summary>
	/// Returns null without calling Lua when no function is registered for the event name.
	/// </summary>
	public static object fireGlobalEvent(string eventName, params object[] arg) {
		string funcName;
		if(!sGlobalEvents.TryGetValue(eventName, out funcName)) {
			return null;
		}
		return luahelper.callScript(funcName, arg);
	}

	public static object fireGlobalEvent(string eventName, ByteArray stream, params object[] arg) {
		string funcName;
		if(!sGlobalEvents.TryGetValue(eventName, out funcName)) {
			return null;
		}
		return luahelper.callScript(funcName, stream, arg);
	}

	/// <summary>
	/// The Lua handler receives the object's full hierarchy path followed by the drag delta.
	/// </summary>
	public static void onDragObject(GameObject obj, Vector2 delta)
    {
		String path = getUIFullPath(obj);
		baselogic.fireEvent(obj, "OnDrag", path, delta.x, delta.y);
    }

	/// <summary>
	/// Builds the path from the root down by inserting each parent's name in front; an object "b"
	/// under "w" under "root" gives "root/w/b". ToString copies the shared builder, so the result
	/// stays valid after other builders reuse it.
	/// </summary>
	public static string getUIFullPath(GameObject o) {
		String path = o.name;

		GameObject parent = o;
		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(path);
		while(parent.transform.parent != null) {
			parent = parent.transform.parent.gameObject;
			actorbase.textBuilder.Insert(0, pathPrefix);
			actorbase.textBuilder.Insert(0, parent.name);
		}
		return actorbase.textBuilder.ToString();
	}

	/// <summary>
	/// Fires OnPress with the hero's frozen-state value and facing angle, which default to 0 when
	/// there is no hero component. On release it may also fire OnClick, then plays the click sound
	/// and the push animation.
	/// </summary>
	public static void onPressObject(GameObject obj, bool state) {
		uint dir = 0;
		float delta = 0f;
		if(pad.sHeroComp != null) {
			dir = pad.sHeroComp.mFreezing;
			delta = pad.sHero.transform.rotation.eulerAngles.y;
		}
		// Converts the mouse position into the object's pixel space so Lua receives UI
		// coordinates.
		string path = baselogic.getUIFullPath(obj);
		Vector3 pos = NGUIMath.ScreenToPixels(Input.mousePosition, obj.transform);
		baselogic.fireEvent(obj, "OnPress", path, state, pos.x, pos.y, dir, delta);
		if(!state) {
			bool inScroll = false;
			// Walks up the ancestors and stops at the first scroll view or grid; inside a list, a
			// release counts as a click only if no drag started.
			for(Transform tran = obj.transform.parent; !inScroll && tran != null; tran = tran.parent) {
				if(tran.GetComponent<UIScrollView>() != null
					|| tran.GetComponent<UIGrid>() != null) {
					inScroll = true;
					// 在List中的列表，仅当点击时才触发相应的事件
					if(!UICamera.currentTouch.dragStarted) {
						baselogic.fireEvent(obj, "OnClick", path, pos.x, pos.y, dir, delta);
					}
					break;
				}
			}
			// 不在列表中，可拖拽窗口
			if(!inScroll && obj == UICamera.currentTouch.current) {
				baselogic.fireEvent(obj, "OnClick", path, pos.x, pos.y, dir, delta);
			}
		}

		if(obj == null)
		{
			return;
		}
		uievent evt = obj.GetComponent<uievent>();
		if(evt == null)
		{
			return;
		}

        // The click sound plays on press only, at zero volume when silent mode is 1.
        if(state && evt.clickAudio.Length > 0 ) {
            NGUITools.PlaySound(getAudioClip(evt.clickAudio), silentMode == 1 ? 0f : soundEffectVolume);
        }
		// On press the collider doubles while the object shrinks to 0.8, and on release it halves
		// while the object springs back. The collider returns to its original size only when each
		// press is followed by exactly one release.
		if(evt.pushAnimation)
		{
			if(state)
			{
				BoxCollider col = obj.GetComponent<BoxCollider>();
				if(col != null)
				{
					col.size = col.size * 2;
				}
				// The press shrink takes 0.1 s linearly; the release on the lines below grows back
				// over 0.5 s with an elastic ease of amplitude 8.
				Tweener tween = obj.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.1f);
				tween.SetEase(Ease.Linear);	
			}
			else
			{
				BoxCollider col = obj.GetComponent<BoxCollider>();
				if(col != null)
				{
					col.size = col.size * 0.5f;
				}
				Tweener tween = obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f);
				tween.SetEase(Ease.OutElastic, 8f);
			}
		}
	}

	/// <summary>
	/// Reports download progress to the Android activity, but only when the channel label equals
	/// the one literal checked here; for other labels the call does nothing.
	/// </summary>
	public static void downloadCDNRes(string resName, string resVersion, long totalSize, long currentSize, float speed) {
		string channelLabel = getChannelLabel();
		MonoBehaviour.print(channelLabel + "channelLabel  downloadCDNRes-------");
		if(channelLabel=="AlsaVan"){
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject joRes= jc.GetStatic<AndroidJavaObject>("currentActivity");
			joRes.Call("onGameResLoading",true,resName,resVersion,totalSize,currentSize,speed);
		}
	}

    /// <summary>
    /// actorSoundTimer lowers the cooldown by each frame's time until it is zero or less; a
    /// cooldown of 0.5 at 60 frames per second lasts about 30 frames.
    /// </summary>
    public static long actorSoundLastID = 0;
    public static float actorSoundCoolDown = 0;
    public static IEnumerator actorSoundTimer() {
        while(actorSoundCoolDown > 0) {
            actorSoundCoolDown -= Time.deltaTime;
            yield return null;
        }
    }

	public static void onSubmitObject(GameObject obj)
    {
		String path = baselogic.getUIFullPath(obj);
		baselogic.fireEvent(obj, "OnSubmit", path);
    }

	/// <summary>
	/// An empty name is ignored. "file:func" first loads the script file and then registers func,
	/// while a plain name is registered as it is. A second registration of the same event raises
	/// ArgumentException from Dictionary.Add.
	/// </summary>
	public static void setGlobalEvent(string eventName, string funcName) {
		if(funcName.Length == 0) {
			return;
		}
		string[] list = funcName.Split(':');
		if(list.Length == 1) {
			sGlobalEvents.Add(eventName, funcName);
		} else {
			luahelper.loadScript(list[0]);
			sGlobalEvents.Add(eventName, list[1]);
		}
	}

	/// <summary>
	/// Wires the NGUI listener for the named event to the static dispatchers above and records the
	/// Lua function on the uievent component. Objects with pushAnimation get the press hook even
	/// when funcName is empty.
	/// </summary>
	public static void setWindowEvent(GameObject windowObj, string eventName, string funcName) {
		uievent evt = windowObj.GetComponent<uievent>();
		if(evt == null) {
			return;
		}
		
		UIEventListener uiListener = UIEventListener.Get(windowObj);
		if(uiListener == null)
		{
			return;
		}
		if(evt.pushAnimation)
		{
			uiListener.onPress = onPressObject;
		}
		
		if(funcName.Length == 0) {
			return;
		}
		if(eventName == "OnClick") {
			evt.onClickEvent = funcName;
			uiListener.onPress = onPressObject;
		}
		if(eventName == "OnDrag") {
			evt.onDragEvent = funcName;
			uiListener.onDrag = onDragObject;
		}
		if(eventName == "OnPress") {
			evt.onPressEvent = funcName;
			uiListener.onPress = onPressObject;
		}
		if(eventName == "OnSubmit") {
			evt.onSubmitEvent = funcName;
			uiListener.onSubmit = onSubmitObject;
		}
		if(eventName == "OnUpdate") {
			evt.onUpdateEvent = funcName;
			evt.enableUpdateEvent();
		}

        // An earlier handler for the same event is replaced, not added twice.
        if(evt.mEventSet.ContainsKey(eventName)) {
            evt.mEventSet.Remove(eventName);
        }
		// Same "file:func" convention as setGlobalEvent.
		string[] list = funcName.Split(':');
		if(list.Length == 1) {
			evt.mEventSet.Add(eventName, funcName);
		} else {
			luahelper.loadScript(list[0]);
			evt.mEventSet.Add(eventName, list[1]);
		}
	}

	/// <summary>
	/// The depth is set only on the root widget; child widgets keep the depths from the layout.
	/// </summary>
	public static string createWindow(string type, string name, float posX, float posY, int depth, string parent) {
		if(name == null) {
			name = "SystemNamed" + sWindowSeedID++;
		}
		GameObject uiChild = loadLayout(type, parent, name);
		uiChild.name = name;
		uiChild.transform.localPosition = new Vector3(posX, posY, 0);	//相对于父的位置
		UIWidget widget = uiChild.GetComponent<UIWidget>();
		if(widget != null)
		{
			widget.depth = depth;
		}
		return name;
	}

	/// <summary>
	/// Releases one atlas reference per name recorded in every uidata below the window, which
	/// matches the single getAtlas call per atlas made while building it. Path entries are removed
	/// before the object is destroyed immediately, so the same path can be built again in this
	/// frame.
	/// </summary>
	public static void destroyWindow(string windowName) {
		GameObject windowObj = windowfunction.getWindowObject(windowName);
		if(windowObj != null) {
			uidata[] datas = windowObj.GetComponentsInChildren<uidata>();
			for(int i = 0; i < datas.Length; i++) {
				for(int j = 0; j < datas[i].mAtlas.Count; j++) {
					string atlasName = datas[i].mAtlas[j];
					releaseAtlas(atlasName);
				}
			}
			baselogic.removeUICache(windowObj);
			GameObject.DestroyImmediate(windowObj);
		}
	}

	/// <summary>
	/// Includes inactive children, because buildUICache may have registered them while they were
	/// active.
	/// </summary>
	public static void removeUICache(GameObject uiChild) {
		allRects.Clear();
		uiChild.GetComponentsInChildren<Transform>(true, allRects);
		List<Transform>.Enumerator iter = allRects.GetEnumerator();
		while (iter.MoveNext()){
			Transform widgetTran = iter.Current;
			// Cache keys are the hash of "/" followed by the full path; every builder and remover
			// here uses the same form.
			string path = "/"+getUIFullPath(widgetTran.gameObject);
			int hashCode = path.GetHashCode();
			windowfunction.objCache.Remove(hashCode);
		}
	}

	/// <summary>
	/// Registers only the given object and leaves an existing entry for the same hash untouched.
	/// </summary>
	public static void simpleBuildUICache(GameObject uiChild) {
        string path = "/"+getUIFullPath(uiChild.gameObject);
        int hashCode = path.GetHashCode();
        if (!windowfunction.objCache.ContainsKey(hashCode))
        {
            windowfunction.objCache.Add(hashCode, uiChild.gameObject);
        }
	}

	/// <summary>
	/// Only active children are registered, and the first object registered under a hash keeps it.
	/// </summary>
	public static void buildUICache(GameObject uiChild) {
		allRects.Clear();
		uiChild.GetComponentsInChildren<Transform>(false, allRects);
		List<Transform>.Enumerator iter = allRects.GetEnumerator();
		while (iter.MoveNext()){
			Transform widgetTran = iter.Current;
			string path = "/"+getUIFullPath(widgetTran.gameObject);
			int hashCode = path.GetHashCode();
			if(!windowfunction.objCache.ContainsKey(hashCode)) {
				windowfunction.objCache.Add(hashCode, widgetTran.gameObject);
			}
		}
	}

	/// <summary>
	/// Resolves the parent (or the container of a uiview parent), takes the prototype from uiCache
	/// or the bundle, clones it and applies the shared font. It then registers the new paths and
	/// binds atlases to sprites. A missing layout bundle reports a Lua error and returns null.
	/// </summary>
	public static GameObject loadLayout(string resName, string parent, string winName)
	{
		GameObject parentObject = null;
		if(parent != null) {
			parentObject = windowfunction.getWindowObject(parent);
		}
		if(parentObject != null && parentObject.GetComponent<uiview>() != null) {
			parentObject = parentObject.GetComponent<uiview>().getContainer();
		}
		uiLoad uiProto = null;
		if(!uiCache.TryGetValue(resName, out uiProto)) {
			actorbase.textBuilder.Length = 0;
			actorbase.textBuilder.Append(uiPath);
			actorbase.textBuilder.Append(resName);
			actorbase.textBuilder.Append(assetBundle);
			AssetBundle bundle = getFileAssetBundles(actorbase.textBuilder.ToString());
			if(bundle == null) {
				LuaInterface.LuaDLL.luaL_error(luahelper.luaModule.L, "layout - " + resName + " - 不存在");
				return null;
			}
			GameObject proto = bundle.mainAsset as GameObject;
			StringHolder atlas = bundle.Load("uiatlas", typeof(StringHolder)) as StringHolder;
			uiProto = new uiLoad(proto, atlas);
			uiCache.Add(resName, uiProto);
			bundle.Unload(false);
		}
		GameObject uiChild = NGUITools.AddChild(parentObject, uiProto.mUIProto);
		uiChild.name = winName;
		uidata info = uiChild.AddComponent<uidata>();
		info.mResName = resName;
		// The clone's local position is taken from the prototype's world position.
		uiChild.transform.localPosition = uiProto.mUIProto.transform.position;
		allLabels.Clear();
		uiChild.GetComponentsInChildren<UILabel>(false, allLabels);
		List<UILabel>.Enumerator iterLabel = allLabels.GetEnumerator();
		while (iterLabel.MoveNext()){
			UILabel label = iterLabel.Current;
			// Every active label in the window gets the shared dynamic font, replacing whatever
			// font the layout stored.
			label.trueTypeFont = mFontObj;
		}

		buildUICache(uiChild);
		allSprites.Clear();
		uiChild.GetComponentsInChildren<UISprite>(false, allSprites);
		int index = 0;
		atlasUsed.Clear();
		List<UISprite>.Enumerator iterSprite = allSprites.GetEnumerator();
		while (iterSprite.MoveNext()){
			UISprite sprite = iterSprite.Current;
			// The atlas list is matched to sprites by position, in the order
			// GetComponentsInChildren returns active sprites, and "none" entries leave that
			// sprite's atlas as it is. With ["a", "none", "a"], sprites 0 and 2 get atlas "a" and
			// sprite 1 is skipped.
			if(uiProto.mUIAtlas.content[index] == "none") {
				index++;
				continue;
			}
			string atlasName = uiProto.mUIAtlas.content[index];
			UIAtlas uiAtlas = null;
			// Each distinct atlas is fetched once per window, so for ["a", "none", "a"] one
			// reference to "a" is taken and one name is recorded for destroyWindow to release.
			if(!atlasUsed.TryGetValue(atlasName, out uiAtlas)) {
				uiAtlas = getAtlas(atlasName);
				atlasUsed.Add(atlasName, uiAtlas);
				info.mAtlas.Add(atlasName);
			}
			sprite.atlas = uiAtlas;
			index++;
		}
		// A root-level "sceneframe" layout is remembered as sceneFrame and turns on winShowAll.
		if(parent == null && resName.CompareTo("sceneframe") == 0) {
			windowfunction.winShowAll = true;
			sceneFrame = uiChild.transform;
		}
		return uiChild;
	}

	/// <summary>
	/// Loads one "node" layout, sets its position, depth and node group, attaches an optional
	/// event, and adds up to three overlay frames. Each frame is described as
	/// "name|atlas:sprite|x|y|w|h".
	/// </summary>
	public static void loadOneItemNode(string parent, string winName, float posX, float posY, int depth, string eventName, string funcName,
		int nodegroup, string bindpic, string alreadyin, string fightstat) {

		GameObject uiChild = loadLayout("node", parent, winName);
		uiChild.transform.localPosition = new Vector3(posX, posY, 0);	//相对于父的位置
		UIWidget widget = uiChild.GetComponent<UIWidget>();
		if(widget != null)
		{
			widget.depth = depth;
		}

		uinode nodeinfo = uiChild.GetComponent<uinode>();
		nodeinfo.setNodeGroup(nodegroup);
		if(!string.IsNullOrEmpty(eventName))
		{
			uiChild.AddComponent<uievent>();
			setWindowEvent(uiChild, eventName, funcName);
		}
		if(!string.IsNullOrEmpty(bindpic))
		{
			// For "f|ui1:s|10|-5|64|64" the frame is named "f", placed at (10, -5), drawn with
			// sprite "s" from atlas "ui1" at 64 by 64 pixels. Fields 2 to 5 must parse as
			// integers.
			string[] datas = bindpic.Split('|');
			string[] atlasdata = datas[1].Split(':');
			// The frame's parent is looked up by the node's full path, so the node must already be
			// registered by loadLayout.
			GameObject frame = loadLayout("frame", getUIFullPath(uiChild), datas[0]);
			frame.transform.localPosition = new Vector3(int.Parse(datas[2]), int.Parse(datas[3]), 0);
			UIWidget fwidget = frame.GetComponent<UIWidget>();
			if(fwidget != null)
			{
				// Overlays sit three depth steps above the node and start with their widget
				// disabled, hidden until something enables them.
				fwidget.depth = depth+3;
			}
			UISprite sprite = frame.GetComponent<UISprite>();
			sprite.atlas = getAtlas(atlasdata[0]);
			// getAtlas has just taken a reference; recording the name on the frame lets
			// destroyWindow release it.
			frame.GetComponent<uidata>().mAtlas.Add(atlasdata[0]);
			sprite.spriteName = atlasdata[1];
			sprite.width = int.Parse(datas[4]);
			sprite.height = int.Parse(datas[5]);
			fwidget.enabled = false;
		}
		if(!string.IsNullOrEmpty(alreadyin))
		{
			string[] datas = alreadyin.Split('|');
			string[] atlasdata = datas[1].Split(':');
			GameObject frame = loadLayout("frame", getUIFullPath(uiChild), datas[0]);
			frame.transform.localPosition = new Vector3(int.Parse(datas[2]), int.Parse(datas[3]), 0);
			UIWidget fwidget = frame.GetComponent<UIWidget>();
			if(fwidget != null)
			{
				fwidget.depth = depth+3;
			}
			UISprite sprite = frame.GetComponent<UISprite>();
			sprite.atlas = getAtlas(atlasdata[0]);
			frame.GetComponent<uidata>().mAtlas.Add(atlasdata[0]);
			sprite.spriteName = atlasdata[1];
			sprite.width = int.Parse(datas[4]);
			sprite.height = int.Parse(datas[5]);
			fwidget.enabled = false;
		}
		if(!string.IsNullOrEmpty(fightstat))
		{
			string[] datas = fightstat.Split('|');
			string[] atlasdata = datas[1].Split(':');
			GameObject frame = loadLayout("frame", getUIFullPath(uiChild), datas[0]);
			frame.transform.localPosition = new Vector3(int.Parse(datas[2]), int.Parse(datas[3]), 0);
			UIWidget fwidget = frame.GetComponent<UIWidget>();
			if(fwidget != null)
			{
				fwidget.depth = depth+3;
			}
			UISprite sprite = frame.GetComponent<UISprite>();
			sprite.atlas = getAtlas(atlasdata[0]);
			frame.GetComponent<uidata>().mAtlas.Add(atlasdata[0]);
			sprite.spriteName = atlasdata[1];
			sprite.width = int.Parse(datas[4]);
			sprite.height = int.Parse(datas[5]);
			fwidget.enabled = false;
		}
	}

	/// <summary>
	/// Creates the node at namestartindex, then clones it for each following index below createnum,
	/// laying them out on a grid with numperrow columns. Names use the 1-based index.
	/// </summary>
	public static void loadMultiItemNode(string parent, string winName, float startposX, float startposY, int depth, float offsetX, float offsetY,
		int namestartindex, int createnum, int numperrow, string eventName, string funcName, bool isbag,
		int nodegroup, string bindpic, string alreadyin, string fightstat) {

		// With numperrow 5 and offsets (80, -80), index 7 lands in row 1, column 2, at (startposX
		// + 160, startposY - 80).
		int row = namestartindex / numperrow;
		float posx = startposX + (namestartindex % numperrow) * offsetX;
		float posy = startposY + row * offsetY;
		GameObject uiChild = loadLayout("node", parent, winName + (namestartindex+1));
		uiChild.transform.localPosition = new Vector3(posx, posy, 0);	//相对于父的位置
		UIWidget widget = uiChild.GetComponent<UIWidget>();
		if(widget != null)
		{
			widget.depth = depth;
		}

		uinode nodeinfo = uiChild.GetComponent<uinode>();
		nodeinfo.setNodeGroup(nodegroup);
		if(!string.IsNullOrEmpty(eventName))
		{
			uiChild.AddComponent<uievent>();
			setWindowEvent(uiChild, eventName, funcName);
		}
		if(!string.IsNullOrEmpty(bindpic))
		{
			string[] datas = bindpic.Split('|');
			string[] atlasdata = datas[1].Split(':');
			GameObject frame = loadLayout("frame", getUIFullPath(uiChild), datas[0]);
			frame.transform.localPosition = new Vector3(int.Parse(datas[2]), int.Parse(datas[3]), 0);
			UIWidget fwidget = frame.GetComponent<UIWidget>();
			if(fwidget != null)
			{
				fwidget.depth = depth+3;
			}
			UISprite sprite = frame.GetComponent<UISprite>();
			sprite.atlas = getAtlas(atlasdata[0]);
			frame.GetComponent<uidata>().mAtlas.Add(atlasdata[0]);
			sprite.spriteName = atlasdata[1];
			sprite.width = int.Parse(datas[4]);
			sprite.height = int.Parse(datas[5]);
			fwidget.enabled = false;
		}
		if(!string.IsNullOrEmpty(alreadyin))
		{
			string[] datas = alreadyin.Split('|');
			string[] atlasdata = datas[1].Split(':');
			GameObject frame = loadLayout("frame", getUIFullPath(uiChild), datas[0]);
			frame.transform.localPosition = new Vector3(int.Parse(datas[2]), int.Parse(datas[3]), 0);
			UIWidget fwidget = frame.GetComponent<UIWidget>();
			if(fwidget != null)
			{
				fwidget.depth = depth+3;
			}
			UISprite sprite = frame.GetComponent<UISprite>();
			sprite.atlas = getAtlas(atlasdata[0]);
			frame.GetComponent<uidata>().mAtlas.Add(atlasdata[0]);
			sprite.spriteName = atlasdata[1];
			sprite.width = int.Parse(datas[4]);
			sprite.height = int.Parse(datas[5]);
			fwidget.enabled = false;
		}
		if(!string.IsNullOrEmpty(fightstat))
		{
			string[] datas = fightstat.Split('|');
			string[] atlasdata = datas[1].Split(':');
			GameObject frame = loadLayout("frame", getUIFullPath(uiChild), datas[0]);
			frame.transform.localPosition = new Vector3(int.Parse(datas[2]), int.Parse(datas[3]), 0);
			UIWidget fwidget = frame.GetComponent<UIWidget>();
			if(fwidget != null)
			{
				fwidget.depth = depth+3;
			}
			UISprite sprite = frame.GetComponent<UISprite>();
			sprite.atlas = getAtlas(atlasdata[0]);
			frame.GetComponent<uidata>().mAtlas.Add(atlasdata[0]);
			sprite.spriteName = atlasdata[1];
			sprite.width = int.Parse(datas[4]);
			sprite.height = int.Parse(datas[5]);
			fwidget.enabled = false;
		}
		
		GameObject parentObject = null;
		if(parent != null) {
			parentObject = windowfunction.getWindowObject(parent);
		}
		if(parentObject != null && parentObject.GetComponent<uiview>() != null) {
			parentObject = parentObject.GetComponent<uiview>().getContainer();
		}
		// createnum is an exclusive end index, not a count: namestartindex 0 and createnum 10 give
		// "x1" plus clones "x2" to "x10".
		for(int i = namestartindex+1; i < createnum; ++i)
		{
			row = i / numperrow;
			posx = startposX + (i % numperrow) * offsetX;
			posy = startposY + row * offsetY;
			// Clones copy the first node with its event and overlay frames, so those are not
			// rebuilt for each clone.
			GameObject nextChild = NGUITools.AddChild(parentObject, uiChild);
			nextChild.name = winName + (i+1);
			nextChild.transform.localPosition = new Vector3(posx, posy, 0);
			buildUICache(nextChild);
			// A clone carries the first node's atlas names, so it takes its own reference to each.
			uidata[] datas = nextChild.GetComponentsInChildren<uidata>();
			for(int j = 0; j < datas.Length; j++) {
				for(int k = 0; k < datas[j].mAtlas.Count; k++) {
					getAtlas(datas[j].mAtlas[k]);
				}
			}

			// Bag slots carry a "bag" tag and their 1-based slot number in data slot 0, written as
			// type byte followed by value.
			if(isbag)
			{
				uidata datainfo = nextChild.GetComponent<uidata>();
				ByteArray dataStream = new ByteArray(128);
				dataStream.PushValue((byte)VType.STRING);
				dataStream.PushValue("bag");
				dataStream.PushValue((byte)VType.NUMBER);
				dataStream.PushValue((double)(i + 1));
				datainfo.setData(0,dataStream);
			}
		}
		
		// The first node gets its bag data last, after the clones, so the clones do not copy this
		// value.
		if(isbag)
		{
			uidata datainfo = uiChild.GetComponent<uidata>();
			ByteArray dataStream = new ByteArray(128);
			dataStream.PushValue((byte)VType.STRING);
			dataStream.PushValue("bag");
			dataStream.PushValue((byte)VType.NUMBER);
			dataStream.PushValue((double)(namestartindex+1));
			datainfo.setData(0,dataStream);
		}
	}

	/// <summary>
	/// Reference-counted atlas entry. getAtlas creates it with a count of 1 for its caller, and the
	/// async preload creates it with 1 as well; that extra count keeps preloaded atlases loaded
	/// after every window using them is destroyed.
	/// </summary>
	public class atlasLoad {
		public atlasLoad(UIAtlas atlas, AssetBundle bundle) {
			mAtlas = atlas;
			mBundle = bundle;
		}
		public UIAtlas mAtlas;
		public AssetBundle mBundle;
		/// <summary>
		/// Raised by getAtlas on each cache hit and lowered by releaseAtlas; at zero the bundle is
		/// unloaded with true.
		/// </summary>
		public uint mRefCount = 1;
	}
	
	/// <summary>
	/// Prefabs loaded by preloadEffRes, which scene loads leave in place; effectCache holds prefabs
	/// loaded on demand and is cleared on every scene load.
	/// </summary>
	public static Dictionary<string, GameObject> effectPreloadCache = new Dictionary<string, GameObject>();
	public static Dictionary<string, GameObject> effectCache = new Dictionary<string, GameObject>();
	public static Dictionary<string, Texture> effectTexCache = new Dictionary<string, Texture>();
	/// <summary>
	/// Requests waiting for the single effect loader, processed from index 0.
	/// </summary>
	public static List<loadEffectQueue> effectQueue = new List<loadEffectQueue>();
	public enum effShowType {
		Always,     	// 任何情况下都显示
		CG,				// 在CG下显示
		DontDeal,       // 特效不参与特效裁剪
		Priority,       // 优先级插队播放
		Preview,        // 预览特效
		UI,
		Update,
	}
	/// <summary>
	/// Only one loader drains the queue at a time: each call enqueues its request, and only a call
	/// that finds the queue empty beforehand stays to process it. A Priority request goes to index
	/// 1, directly behind the entry being loaded.
	/// </summary>
	public static IEnumerator loadEffectAsyncHelper(GameObject slotObj, string name, string effectName, Vector3 pos, Quaternion quat, Vector3 scale,
		float duration, effShowType showType, EffectCallback cb)
	{
		if(showType == effShowType.Priority && effectQueue.Count != 0) {
			effectQueue.Insert(1, new loadEffectQueue(slotObj, name, effectName, pos, quat, scale, duration, showType, cb));
		} else {
			effectQueue.Add(new loadEffectQueue(slotObj, name, effectName, pos, quat, scale, duration, showType, cb));
		}
        // More than one entry means another coroutine is already draining the queue and will reach
        // this request.
        if(effectQueue.Count > 1) {
            yield break;
        }
        WWW effLoadRes = null;
        ParticleSystem[] pars = null;
        SkinnedMeshRenderer[] meshs = null;
        TrailRenderer[] trails = null;
        Texture tex = null;
        effectasset effectInfo = null;
        bool loadSuccess = true;
        // Each pass handles the head entry and removes it at the end, whether it succeeded or
        // failed.
        while(effectQueue.Count > 0) {
            loadEffectQueue effQueue = effectQueue[0];
			GameObject effectProto = null;
			GameObject effectClone = null;
			// A miss in both caches loads the effect info, its textures, prefab and audio; a hit
			// only clones the cached prefab.
			if(!effectPreloadCache.TryGetValue(effQueue.m_effectName, out effectProto) && !effectCache.TryGetValue(effQueue.m_effectName, out effectProto)) {
				effLoadRes = new WWW(filePrefix + getFilePath(effectInfoPath + effQueue.m_effectName + assetBundle));
				yield return effLoadRes;
				// An empty queue after a yield means a scene load cleared it, so the downloaded
				// bundle is unloaded and the loader stops.
				if(effectQueue.Count == 0) {
					effLoadRes.assetBundle.Unload(false);
					break;
				}
				// A missing info bundle drops only this entry and moves on to the next request.
				if(effLoadRes.error == null) {
					effectInfo = effLoadRes.assetBundle.mainAsset as effectasset;
					effLoadRes.assetBundle.Unload(false);
				} else {
					Debug.Log("特效 - " + effQueue.m_effectName + " - 的effectInfo加载失败");
					if(effectQueue.Count > 0) {
						effectQueue.RemoveAt(0);
						continue;
					}
				}

				//加载贴图
				for(int i = 0; i < effectInfo.parTex.Count; i++) {
					if(!effectTexCache.TryGetValue(effectInfo.parTex[i], out tex)) {
						effLoadRes = new WWW(filePrefix + getFilePath(effectTexPath + effectInfo.parTex[i] + assetBundle));
						yield return effLoadRes;
						if(effectQueue.Count == 0) {
							effLoadRes.assetBundle.Unload(false);
							break;
						}
						if(effLoadRes.error == null) {
							tex = effLoadRes.assetBundle.mainAsset as Texture;
							effectTexCache.Add(effectInfo.parTex[i], tex);
							effLoadRes.assetBundle.Unload(false);
						} else {
							Debug.Log("特效 - " + effQueue.m_effectName + " - 的粒子贴图 - " + effectInfo.parTex[i] + "加载失败");
							// The entry is dropped once its clone is made, below.
							loadSuccess = false;
							break;
						}
					}
				}
				// Mesh textures follow the same rules as particle textures.
				for(int i = 0; i < effectInfo.meshTex.Count; i++) {
					if(!effectTexCache.TryGetValue(effectInfo.meshTex[i], out tex)) {
						effLoadRes = new WWW(filePrefix + getFilePath(effectTexPath + effectInfo.meshTex[i] + assetBundle));
						yield return effLoadRes;
						if(effectQueue.Count == 0) {
							effLoadRes.assetBundle.Unload(false);
							break;
						}
						if(effLoadRes.error == null) {
							tex = effLoadRes.assetBundle.mainAsset as Texture;
							effectTexCache.Add(effectInfo.meshTex[i], tex);
							effLoadRes.assetBundle.Unload(false);
						} else {
							Debug.Log("特效 - " + effQueue.m_effectName + " - 的模型贴图 - " + effectInfo.meshTex[i] + "加载失败");
							// The entry is dropped once its clone is made, below.
							loadSuccess = false;
							break;
						}
					}
				}
				// Trail textures follow the same rules as particle textures.
				for(int i = 0; i < effectInfo.trailTex.Count; i++) {
					if(!effectTexCache.TryGetValue(effectInfo.trailTex[i], out tex)) {
						effLoadRes = new WWW(filePrefix + getFilePath(effectTexPath + effectInfo.trailTex[i] + assetBundle));
						yield return effLoadRes;
						if(effectQueue.Count == 0) {
							effLoadRes.assetBundle.Unload(false);
							break;
						}
						if(effLoadRes.error == null) {
							tex = effLoadRes.assetBundle.mainAsset as Texture;
							effectTexCache.Add(effectInfo.trailTex[i], tex);
							effLoadRes.assetBundle.Unload(false);
						} else {
							Debug.Log("特效 - " + effQueue.m_effectName + " - 的拖尾贴图 - " + effectInfo.trailTex[i] + "加载失败");
							// The entry is dropped once its clone is made, below.
							loadSuccess = false;
							break;
						}
					}
				}
				//加载模型
				effLoadRes = new WWW(filePrefix + getFilePath(effectPrePath + effQueue.m_effectName + assetBundle));
				yield return effLoadRes;
				if(effectQueue.Count == 0) {
					effLoadRes.assetBundle.Unload(false);
					break;
				}
                if(effLoadRes.error == null) {
                    effectProto = effLoadRes.assetBundle.mainAsset as GameObject;
					effLoadRes.assetBundle.Unload(false);
                } else {
					Debug.Log("特效 - " + effQueue.m_effectName + " - 的模型加载失败");
					if(effectQueue.Count > 0) {
						effectQueue.RemoveAt(0);
						continue;
					}
				}
				// Audio is optional. The clip is cached by name and placed on the prototype's
				// AudioSource, so every later clone from effectCache carries it.
				if(!String.IsNullOrEmpty(effectInfo.audio)) {
					AudioClip clip = null;
					if(!audioCaches.TryGetValue(effectInfo.audio, out clip)) {
						effLoadRes = new WWW(filePrefix + getFilePath(audioPath + effectInfo.audio + assetBundle));
						yield return effLoadRes;
						if(effectQueue.Count == 0) {
							effLoadRes.assetBundle.Unload(false);
							break;
						}
						if(effLoadRes.error == null) {
							clip = effLoadRes.assetBundle.mainAsset as AudioClip;
							audioCaches.Add(effectInfo.audio, clip);
							effLoadRes.assetBundle.Unload(false);
						} else {
							// A missing audio bundle drops the whole effect entry, not only its
							// sound.
							MonoBehaviour.print("音频 - " + effectInfo.audio + " - 加载失败");
							if(effectQueue.Count > 0) {
								effectQueue.RemoveAt(0);
								continue;
							}
						}
					}
					AudioSource audio = effectProto.GetComponent<AudioSource>();
					if(audio == null) {
						MonoBehaviour.print(effQueue.m_effectName + " - 特效没有AudioSource组件");
					} else {
						// The clip and volume are set on the prototype before cloning so the clone
						// starts with both.
						audio.clip = clip;
						// 音效设置
						audio.volume = baselogic.silentMode == 1 ? 0f : soundEffectVolume;
					}
                }

				// A clone under a slot other than the scene snaps to the slot's position and
				// rotation, and takes m_scale unless it is Vector3.zero, which keeps the prefab's
				// scale.
				effectClone = UnityEngine.Object.Instantiate(effectProto, effQueue.m_pos, effQueue.m_quat) as GameObject;
				if(effQueue.m_slotObj != null) {
					effectClone.transform.parent = effQueue.m_slotObj.transform;
					if(effQueue.m_slotObj != curscene) {
						effectClone.transform.position = effQueue.m_slotObj.transform.position;
						effectClone.transform.rotation = effQueue.m_slotObj.transform.rotation;
						if(effQueue.m_scale != Vector3.zero)
							effectClone.transform.localScale = effQueue.m_scale;
					}
				}
				effectClone.name = string.IsNullOrEmpty(effQueue.m_name) ? effQueue.m_effectName : effQueue.m_name;
                // For effects whose info is not complete, textures are assigned by position: the
                // i-th particle system, skinned mesh or trail, counting inactive ones, gets the
                // i-th name from the matching list, so the counts and order must match.
                if(!effectInfo.isComplete) {
                    pars = effectClone.GetComponentsInChildren<ParticleSystem>(true);
                    for(int i = 0; i < pars.Length; i++) {
                        if(effectTexCache.TryGetValue(effectInfo.parTex[i], out tex)) {
                            // sharedMaterial is changed, so every object using that material shows
                            // the new texture.
                            pars[i].renderer.sharedMaterial.mainTexture = tex;
                        } else {
                            loadSuccess = false;
                        }
                    }
                    meshs = effectClone.GetComponentsInChildren<SkinnedMeshRenderer>(true);
                    for(int i = 0; i < meshs.Length; i++) {
                        if(effectTexCache.TryGetValue(effectInfo.meshTex[i], out tex)) {
                            meshs[i].renderer.sharedMaterial.mainTexture = tex;
                        } else {
                            loadSuccess = false;
                        }
                    }
                    trails = effectClone.GetComponentsInChildren<TrailRenderer>(true);
                    for(int i = 0; i < trails.Length; i++) {
                        if(effectTexCache.TryGetValue(effectInfo.trailTex[i], out tex)) {
                            trails[i].renderer.sharedMaterial.mainTexture = tex;
                        } else {
                            loadSuccess = false;
                        }
                    }
                }
                // On failure the clone is destroyed and the entry dropped without caching the
                // prototype, so the next request for this effect loads it again.
                if(!loadSuccess) {
                    loadSuccess = true;
                    UnityEngine.Object.DestroyImmediate(effectClone);
					if(effectQueue.Count > 0) {
						effectQueue.RemoveAt(0);
					}
					continue;
				}
				// Since the queue is handled one entry at a time, a later request for the same
				// name finds this prototype in the cache and takes the branch below.
				effectCache.Add(effQueue.m_effectName, effectProto);
			} else {
				// 音效设置
				AudioSource audio = effectProto.GetComponent<AudioSource>();
				// The prototype's volume is refreshed on every cache hit, so each new clone
				// follows the current volume and silent mode.
				if(audio != null) {
					audio.volume = baselogic.silentMode == 1 ? 0f : soundEffectVolume;
				}
				effectClone = UnityEngine.Object.Instantiate(effectProto, effQueue.m_pos, effQueue.m_quat) as GameObject;
				if(effQueue.m_slotObj != null) {
					effectClone.transform.parent = effQueue.m_slotObj.transform;
					if(effQueue.m_slotObj != curscene) {
						effectClone.transform.position = effQueue.m_slotObj.transform.position;
						effectClone.transform.rotation = effQueue.m_slotObj.transform.rotation;
						if(effQueue.m_scale != Vector3.zero)
							effectClone.transform.localScale = effQueue.m_scale;
					}
				}
				effectClone.name = string.IsNullOrEmpty(effQueue.m_name) ? effQueue.m_effectName : effQueue.m_name;
			}
			// Preview effects move to the UI layer, and each transform takes m_scale as its local
			// scale; particle start size, speed and rotation are multiplied by scale.x, so a start
			// size of 2 at scale 0.5 becomes 1.
			if(effQueue.m_showType == effShowType.Preview) {
				Transform[] trans = effectClone.GetComponentsInChildren<Transform>();
                int len = trans.Length;
				for(int i = 0; i < len; i++) {
					trans[i].gameObject.layer = UILayer;
					trans[i].localScale = effQueue.m_scale;
					ParticleSystem par = trans[i].GetComponent<ParticleSystem>();
					if(par != null) {
						par.startSize *= effQueue.m_scale.x;
						par.startSpeed *= effQueue.m_scale.x;
						par.startRotation *= effQueue.m_scale.x;
					}
				}
			}
			// With a duration, particles stop emitting at that time and the clone is destroyed 2 s
			// later, so particles already emitted can fade out first.
			if(effQueue.m_duration > 0.0f) {
				mUIRoot.StartCoroutine(delayStopPar(effQueue.m_duration, effectClone));
				UnityEngine.Object.Destroy(effectClone, effQueue.m_duration + 2.0f);
			}
			if(effQueue.m_showType == effShowType.CG) {
				Transform[] trans = effectClone.GetComponentsInChildren<Transform>();
				for(int i = 0; i < trans.Length; i++) {
					trans[i].gameObject.layer = CGLayer;
				}
			}
			// The callback receives the clone whatever the show type; callers use it to attach
			// components or to destroy clones that are no longer wanted.
			if(effectClone != null && effQueue.m_cb != null) {
				effQueue.m_cb(effectClone);
			}
			// Without a slot the clone lives only for the callback and is destroyed right after
			// it.
			if(effQueue.m_slotObj == null && effectClone != null) {
				UnityEngine.Object.DestroyImmediate(effectClone);
			}
			if(effectQueue.Count > 0) {
				effectQueue.RemoveAt(0);
			}
		}
	}

	private static int showLevel = 0;
	public static int ShowLevel {
		get {return showLevel;}
		set {showLevel = value;}
	}
	/// <summary>
	/// Level 0 lowers a screen with more than 921600 pixels (1280 by 720) and at least 720 rows to
	/// 720 rows at the same aspect, so 1920 by 1080 becomes 1280 by 720. Other levels restore the
	/// resolution saved at start when the pixel count differs. The callback runs only when the
	/// resolution changes.
	/// </summary>
	public static void setShowLevel(int value, string callback) {
		int curHeight = Screen.height;
		int curWidth = Screen.width;

		if(value == 0) {
			if(curHeight * curWidth > 921600 && curHeight >= 720) {
				Screen.SetResolution(720 * curWidth / curHeight, 720, true);
                if(!string.IsNullOrEmpty(callback)) {
                    luahelper.callScript(callback, false);
                }
			}
		} else {
			// 从0恢复时进行恢复
			if(curHeight * curWidth != lastScreenHeight * lastScreenWidth) {
				Screen.SetResolution(lastScreenWidth, lastScreenHeight, true);
                if(!string.IsNullOrEmpty(callback)) {
                    luahelper.callScript(callback, false);
                }
			}
		}

		// The same value becomes both the display level and the actor level and is saved under
		// both setting types.
		ShowLevel = value;
		actorShowLevel = value;
		setActorLevel(value);
        saveShowLevelSetting("showLevel", value);
        saveShowLevelSetting("actorLevel", value);
	}

	public static int actorMaxCount;
	/// <summary>
	/// Maps the level to a cap on visible nearby actors: 0, 4, 6, 8, or 100 for any other value.
	/// Visible actors are then moved toward that cap using distance from the hero.
	/// </summary>
	public static void setActorLevel(int value) {
		switch(value) {
		case 0:
			actorMaxCount = 0;
			break;
		case 1:
			actorMaxCount = 4;
			break;
		case 2:
			actorMaxCount = 6;
			break;
		case 3:
			actorMaxCount = 8;
			break;
		default:
			actorMaxCount = 100;
			break;
		}
        saveShowLevelSetting("actorLevel", value);
		// Without a hero there are no distances to sort by, so the cap is stored and saved but no
		// actor is shown or hidden.
		if(pad.sHero == null) {
			return;
		}
		List<showactor> actors = new List<showactor>();
		foreach(actorbase actor in mActors.Values) {
			// Only actors in state 0 or 1 are candidates; the hero, actors without a root and
			// actors marked destroyed are skipped.
			if(actor.mShowing != 0 && actor.mShowing != 1) {
				continue;
			}
			if(actor.mRoot == null || actor.mEntityID == pad.sHeroID || actor.mDestroyed) {
				continue;
			}
			Vector3 deltaPos = actor.mRoot.transform.position - pad.sHero.transform.position;
			actors.Add(new showactor(actor, deltaPos.magnitude));
		}
		// Above the current count, hidden actors are shown nearest first; with a cap of 4, a count
		// of 2 and hidden actors at distances 3, 9, 1, 7 and 5, the loop shows those at 1 and 3 if
		// each show raises the count by one.
		if(actorMaxCount > curActorCount) {
			actors.Sort(delegate(showactor a, showactor b) {
				return a.mLength.CompareTo(b.mLength);
			});
			foreach(showactor a in actors) {
				if(a.mActor.mShowing == 0) {
					a.mActor.show();
					if(curActorCount == actorMaxCount) {
						break;
					}
				}
			}
		} else if(actorMaxCount < curActorCount) {
			// Below the current count, shown actors are hidden farthest first, stopping when the
			// count equals the cap.
			actors.Sort(delegate(showactor a, showactor b) {
				return b.mLength.CompareTo(a.mLength);
			});
			foreach(showactor a in actors) {
				if(a.mActor.mShowing == 1) {
					a.mActor.hide();
					if(curActorCount == actorMaxCount) {
						break;
					}
				}
			}
		}
	}

    /// <summary>
    /// On first run the default settings file is copied to persistent data. Each child element's
    /// volumeValue is read when the element's type attribute matches levelType, and it sets
    /// ShowLevel or actorShowLevel.
    /// </summary>
    public static void loadShowLevelSetting(string levelType) {
        if (string.IsNullOrEmpty(levelType))
        {
            Debug.Log("获取显示等级类型为空baselogic.. loadShowLevelSetting");
            return;
        }
        string fileName = "soundSetting.xml";
        XmlDocument xmlDoc = new XmlDocument(); 
        xmlDoc.XmlResolver = null;
        if (!File.Exists(Application.persistentDataPath + "/" + fileName))
        {
            File.Copy(getDataPath(fileName), Application.persistentDataPath + "/" + fileName);
        }
        string path = Application.persistentDataPath + "/" + fileName;
        // On any failure to read or parse, the default file is copied over the saved one and the
        // read is tried again.
        try {
            xmlDoc.Load(path);
            XmlNodeList employeeNodes = xmlDoc.SelectSingleNode("Employees").ChildNodes;
            foreach (XmlElement xe in employeeNodes)
            {
                XmlNodeList childList = xe.ChildNodes;
                foreach (XmlNode child in childList)
                {
                    XmlElement node = (XmlElement)child;
                    if (node.Name == "volumeValue")
                    {
                        if (levelType == "showLevel" && "showLevel" == xe.GetAttribute("type"))
                        {
                            int newShowLevel = int.Parse(node.InnerText);
                            ShowLevel = newShowLevel;
                            break;
                        }
                        else if (levelType == "actorLevel" && "actorLevel" == xe.GetAttribute("type"))
                        {
                            int newActorLevel = int.Parse(node.InnerText);
                            actorShowLevel = newActorLevel;
                            break;
                        }
                    }
                }
            }
            xmlDoc.Save(path);
        } catch (Exception) {
            try {
                File.Copy(getDataPath(fileName), Application.persistentDataPath + "/" + fileName, true);
                loadShowLevelSetting(levelType);
            } catch (Exception) {
            }
        }
    }

    /// <summary>
    /// Writes level into the volumeValue of the element whose type matches; there is no try block
    /// here, so a broken file raises its exception to the caller.
    /// </summary>
    public static void saveShowLevelSetting(string levelType, int level) {
        if(string.IsNullOrEmpty(levelType)) {
            Debug.Log("设置显示等级类型为空baselogic.. saveShowLevelSetting");
            return;
        }
        string fileName = "soundSetting.xml";
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        if(!File.Exists(Application.persistentDataPath + "/" + fileName)) {
            File.Copy(getDataPath(fileName), Application.persistentDataPath + "/" + fileName);
        }
        string path = Application.persistentDataPath + "/" + fileName;
        xmlDoc.Load(path);
        XmlNodeList employeeNodes = xmlDoc.SelectSingleNode("Employees").ChildNodes;
        foreach(XmlElement xe in employeeNodes) {
            XmlNodeList childList = xe.ChildNodes;
            foreach(XmlNode child in childList) {
                XmlElement node = (XmlElement)child;
                if(node.Name == "volumeValue") {
                    if(levelType == xe.GetAttribute("type")) {
                        node.InnerText = level.ToString();
                        break;
                    }
                }
            }
        }
        xmlDoc.Save(path);
    }

	/// <summary>
	/// Cap level used until a saved value is read; setShowLevel keeps it equal to the display
	/// level.
	/// </summary>
	public static int actorShowLevel = 2;
	public static int defaultShowLevel = 2;
	/// <summary>
	/// Device memory in GB chooses the highest level allowed: up to 0.6 gives 0, up to 1.5 gives 1,
	/// up to 3.2 gives 2, and anything above gives 3; 2 GB therefore gives 2.
	/// </summary>
	public static void setDefaultShowLevel() {
		float androidMem = GetAndroidMemory();
		if(androidMem <= 0.6f) {
			defaultShowLevel = 0;
		} else if(androidMem <= 1.5f) {
			defaultShowLevel = 1;
		} else if(androidMem <= 3.2f) {
			defaultShowLevel = 2;
		} else {
			defaultShowLevel = 3;
		}
	}

    public static int ShowLevelType = 2;
    public static int curActorCount = 0;
    public static int lastScreenHeight = 0;
    public static int lastScreenWidth = 0;
    /// <summary>
    /// The saved level is limited to the device default, and a value outside 0 to 3 is replaced by
    /// that default. Level 0 switches atlasPath to the alternate folder before any atlas is loaded.
    /// The current resolution is stored as the target that setShowLevel restores for levels above
    /// 0.
    /// </summary>
    public static void setShowlevelByStartGame() {
        loadShowLevelSetting("showLevel");
        setDefaultShowLevel();
        if (ShowLevel != 0 && ShowLevel != 1 && ShowLevel != 2 && ShowLevel != 3) {
            ShowLevel = defaultShowLevel;
        } else {
            ShowLevel = Math.Min(ShowLevel, defaultShowLevel);
        }
        if(ShowLevel == 0) {
            atlasPath = "/assetbundles/atlas_4S/";
        }
		lastScreenHeight = Screen.height;
        lastScreenWidth = Screen.width;
        setShowLevel(ShowLevel, null);
    }

	/// <summary>
	/// Reads the first line of /proc/meminfo, which lists total memory in kB, takes its first run
	/// of digits and divides by 1024 twice to get GB; "MemTotal: 2048000 kB" gives about 1.95.
	/// </summary>
	private static float GetAndroidMemory() {
		try
		{
			AndroidJavaObject fileReader =new AndroidJavaObject("java.io.FileReader","/proc/meminfo");
			AndroidJavaObject bufferReader =new AndroidJavaObject("java.io.BufferedReader", fileReader,2048);
			string res = bufferReader.Call<String>("readLine");
			bufferReader.Call("close");
			
			string resFromString=FindFloatInString(res);
			if(string.IsNullOrEmpty(resFromString))
			{
				// No digits gives 0 GB and so level 0; a Java or system exception instead gives 1
				// GB and level 1.
				return 0;
			}
			return float.Parse(resFromString)/1024.0f/1024.0f;
		}
		catch(AndroidJavaException)
		{
			return 1;
		}
		catch(SystemException)
		{
			return 1;
		}
	}

	/// <summary>
	/// Returns the first run of characters that each parse as a number on their own, which in
	/// practice are digits. A run is returned only when a non-digit follows it: "a 123 kB" gives
	/// "123", while "abc123" gives an empty string.
	/// </summary>
	private static string FindFloatInString(string mainStr)
	{
		int firstIndex = 0;
		int floatLength = 0;
		bool hasStart = false;
		float res = 0;
		for(int i=0;i<mainStr.Length;i++)
		{
			if(float.TryParse(mainStr[i].ToString(),out res))
			{
				if(!hasStart)
				{
					firstIndex=i;
				}
				floatLength+=1;
				hasStart = true;
			}
			else
			{
				if(hasStart)
				{
					return mainStr.Substring(firstIndex,floatLength);
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Shares effectTexCache with effects, so these textures are also dropped on every scene load.
	/// </summary>
	public static Texture getShaderTexture(string texName) {
		Texture tex = null;
		if(!effectTexCache.TryGetValue(texName, out tex)) {
			AssetBundle bundle = getFileAssetBundles("/assetbundles/shadertexture/" + texName + assetBundle);
			tex = bundle.mainAsset as Texture;
			effectTexCache.Add(texName, tex);
			bundle.Unload(false);
		}
		return tex;
	}

	/// <summary>
	/// Finds the slot "name/slot" and plays the effect at its current world position and rotation.
	/// The clone is parented to curscene, so it does not follow the slot afterwards; an unknown
	/// slot does nothing.
	/// </summary>
	public static void createSceneEffect(string name, string slot, string effect, float duration, effShowType showType, EffectCallback cb) {
		actorbase.textBuilder.Length = 0;
        actorbase.textBuilder.Append(name);
        actorbase.textBuilder.Append(pathPrefix);
        actorbase.textBuilder.Append(slot);
		GameObject objBone = actorbase.getSlotObject(actorbase.textBuilder.ToString());
		if(objBone == null) {
		 	return;
		}
		mUIRoot.StartCoroutine(loadEffectAsyncHelper(curscene, effect, effect, objBone.transform.position, objBone.transform.rotation, Vector3.zero, duration, showType, cb));
	}
	/// <summary>
	/// Waits dt seconds, then stops emission on every particle system below the effect, including
	/// children; the null check covers effects destroyed before the wait ends.
	/// </summary>
	public static IEnumerator delayStopPar(float dt, GameObject effect) {
		yield return new WaitForSeconds(dt);
		if(effect == null) {
			yield break;
		}
		ParticleSystem[] subPars = effect.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem subPar in subPars) {
			if(subPar != null) {
				subPar.Stop(true);
			}
		}
	}

	/// <summary>
	/// Places the effect at a fixed pose under curscene; as with every scene-parented effect, scale
	/// is not applied.
	/// </summary>
	public static void createSceneEffect(string name, Vector3 pos, Quaternion quat, Vector3 scale, string effect, float duration, effShowType showType, EffectCallback cb) {
		mUIRoot.StartCoroutine(loadEffectAsyncHelper(curscene, effect, effect, pos, quat, scale, duration, showType, cb));
	}

	/// <summary>
	/// Creates an empty holder under the parent window on the same layer, registers it in the path
	/// cache (replacing any older holder with that path) and loads the effect into it. A zero scale
	/// means the holder takes the parent's local scale.
	/// </summary>
	public static void createUIEffect(string name, string parent, string effect, Vector3 scale, float duration, effShowType showType, EffectCallback cb) {
		GameObject parentObject = windowfunction.getWindowObject(parent);
		if(parentObject == null) {
			LuaInterface.LuaDLL.luaL_error(luahelper.luaModule.L, "父物体 - " + parent + " - 没有找到");
			return;
		}
		GameObject slotObj = new GameObject(name);
        slotObj.layer = parentObject.layer;
		Transform slotTran = slotObj.transform;
		Transform tran = parentObject.transform;
		slotTran.parent = tran;
		slotTran.position = tran.position;
		slotTran.rotation = tran.rotation;
		slotTran.localScale = scale == Vector3.zero ? tran.localScale : scale;
		// The holder's hash follows the "/" + full path form, so Lua can find the holder by path
		// like any other window object.
		int hashCode = ("/" + getUIFullPath(slotObj)).GetHashCode();
		if(windowfunction.objCache.ContainsKey(hashCode)) {
			windowfunction.objCache.Remove(hashCode);
		}
		windowfunction.objCache.Add(hashCode, slotObj);
		// The parent's local scale, not the holder's, is passed on as the effect scale.
		mUIRoot.StartCoroutine(loadEffectAsyncHelper(slotObj, name, effect, slotTran.position, slotTran.rotation, parentObject.transform.localScale, duration, showType, cb));
		// The holder outlives the effect clone, which is destroyed 2 s after the duration, by one
		// more second.
		if(duration > 0.0f) {
			UnityEngine.Object.Destroy(slotObj, duration + 3.0f);
		}
	}

	/// <summary>
	/// The holder sits on the bone with unit local scale, so the effect follows the bone while it
	/// animates; a missing slot does nothing.
	/// </summary>
	public static void createActorEffect(string slot, string effect, Vector3 scale, float duration, effShowType showType, EffectCallback cb) {
		GameObject objBone = actorbase.getSlotObject(slot);
		if(objBone == null) {
			return;
		}
		GameObject effObj = new GameObject(effect);
        effObj.layer = objBone.layer;
		effObj.transform.parent = objBone.transform;
		effObj.transform.position = objBone.transform.position;
		effObj.transform.rotation = objBone.transform.rotation;
		effObj.transform.localScale = Vector3.one;
		mUIRoot.StartCoroutine(loadEffectAsyncHelper(effObj, effect, effect, objBone.transform.position, objBone.transform.rotation, scale, duration, showType, cb));
		if(duration > 0.0f) {
			UnityEngine.Object.Destroy(effObj, duration + 3.0f);
		}
	}

	/// <summary>
	/// Same as the overload above, but the holder keeps its default scale and the slot object is
	/// given directly; a null slot object raises an exception.
	/// </summary>
	public static void createActorEffect(GameObject slotObj, string effect, Vector3 scale, float duration, effShowType showType, EffectCallback cb) {
		GameObject effObj = new GameObject(effect);
        effObj.layer = slotObj.layer;
		effObj.transform.parent = slotObj.transform;
		effObj.transform.position = slotObj.transform.position;
		effObj.transform.rotation = slotObj.transform.rotation;
		mUIRoot.StartCoroutine(loadEffectAsyncHelper(effObj, effect, effect, slotObj.transform.position, slotObj.transform.rotation, scale, duration, showType, cb));
		if(duration > 0.0f) {
			UnityEngine.Object.Destroy(effObj, duration + 3.0f);
		}
	}

	/// <summary>
	/// Builds the slot key "objName/slot" and defers to the string overload.
	/// </summary>
	public static void createActorEffect(string objName, string slot, string effect, Vector3 scale, float duration, effShowType showType, EffectCallback cb) {
		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(objName);
		actorbase.textBuilder.Append(pathPrefix);
		actorbase.textBuilder.Append(slot);
		string slotName = actorbase.textBuilder.ToString();
		createActorEffect(slotName, effect, scale, duration, showType, cb);
	}

	/// <summary>
	/// Adds a second callback that attaches a UISortBehavior bound to the widget, so the effect is
	/// sorted together with that NGUI widget.
	/// </summary>
	public static void createActorEffect(UIWidget mUIWidget, string objName, string slot, string effect, Vector3 scale, float duration, effShowType showType, EffectCallback cb) {
		cb += delegate(GameObject effectClone) {
                UISortBehavior mSortBehavior = effectClone.AddComponent<UISortBehavior> ();
                mSortBehavior.RQ_Widget = mUIWidget;
           };

		createActorEffect(objName, slot, effect, scale, duration, showType, cb);
	}

	/// <summary>
	/// Casts from the active camera, the main one first and then the CG one, up to 100 units
	/// against layer mask 0x200, and returns the entity ID of a remote or demo actor that was hit,
	/// or 0.
	/// </summary>
	public static long hitTest(Vector3 pos) {
        Ray ray = new Ray();
        if(mCamera == null) {
            return 0;
        }
		if(mCamera.activeSelf) {
			Camera cam = mCamera.GetComponent<Camera>();
			ray = cam.ScreenPointToRay(pos);
		} else if(mCGCamera.activeSelf) {
			Camera cam = mCGCamera.GetComponent<Camera>();
			ray = cam.ScreenPointToRay(pos);
		}
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 100, 0x200)) {
            long entityID = 0;
            remoteactor remoteObj = hit.collider.gameObject.GetComponent<remoteactor>();
            if(remoteObj != null) {
                entityID = remoteObj.mEntityID;
            } else {
                demoactor demoObj = hit.collider.gameObject.GetComponent<demoactor>();
                if(demoObj != null) {
                    entityID = demoObj.mEntityID;
                }
            }
			return entityID;
		}
		return 0;
	}

	public static GameObject getActorObject(long entityID) {
		actorbase actor = null;
		if(mActors.TryGetValue(entityID, out actor)) {
			return actor.mRoot;
		}
		return null;
	}

	public static actorbase getActor(long entityID) {
		actorbase actor = null;
		if(mActors.TryGetValue(entityID, out actor)) {
			return actor;
		}
		return null;
	}

	/// <summary>
	/// Precious objects are looked up by the ID followed by "_baoju"; ID 12 gives "12_baoju", so
	/// only entries created with IDs of that form are found.
	/// </summary>
	public static actorbase getPrecious(uint entityID) {
		actorbase actor = null;
		if(mPrecious.TryGetValue(entityID.ToString() + "_baoju", out actor)) {
			return actor;
		}
		return null;
	}

	/// <summary>
	/// Nine preview slots; destroyPreview indexes the array without a range check, so its index
	/// must be below 9.
	/// </summary>
	private static actorbase[] preActors = new actorbase[9];
	public static actorbase getPreActor(uint index) {
		if(index >= 0 && index < 9) {
			return preActors[index];
		}
		return null;
	}

	public static void destroyPreview(uint index) {
		if(preActors[index] == null) {
			return;
		}
		actorbase actor = preActors[index];
		preActors[index] = null;
		if(actor.mRoot == null) {
			actor.mDestroyed = true;
			return;
		}
		actor.unloadActor();
	}

	/// <summary>
	/// The shown-actor counter drops only for actors in state 1 and never goes below 0.
	/// </summary>
	public static void destroyActor(long entityID) {
		actorbase actor = null;
		if(mActors.TryGetValue(entityID, out actor)) {
			if(actor.mShowing == 1) {
				curActorCount = Math.Max(0, curActorCount - 1);
			}
			mActors.Remove(entityID);
            if(actor.mRoot == null) {
                actor.mDestroyed = true;
                return;
            }
			actor.unloadActor();
		}
	}

	/// <summary>
	/// 玩家主角移动
	/// </summary>
	/// <param name='target'>
	/// 目标位置
	/// </param>
	public static void moveTarget(ref Vector3 target) {
		// Does nothing when there is no hero component.
		if(pad.sHeroComp == null) {
			return;
		}
		pad.sHeroComp.moveTarget(ref target);
	}

	/// <summary>
	/// 获取当前寻路信息
	/// </summary>
    /// <returns>集合对象</returns>
	public static System.Collections.ArrayList getPathList() {
		// Requires the hero component to exist, because it is used without a null check.
		return pad.sHeroComp.getPathList();
	}

	/// <summary>
	/// 获取当前路径点
	/// </summary>
	/// <returns>列表索引</returns>
	public static int getPathIndex() {
		return pad.sHeroComp.getPathIndex();
	}


	/// <summary>
	/// 停止当前玩家主角移动
	/// </summary>
	public static void stop() {
		if(pad.sHeroComp == null) {
			return;
		}
		pad.sHeroComp.stop();
	}

	/// <summary>
	/// 浏览器中预览模型
	/// </summary>
	/// <param name='index'>
	/// 索引
	/// </param>
	/// <param name='resName'>
	/// 主骨架资源名
	/// </param>
	/// <param name='equipRes'>
	/// 装备资源名
	/// </param>
	/// <param name='weaponRes'>
	/// 武器生资源名
	/// </param>
	/// <param name='wingRes'>
	/// 翅膀资源名
	/// </param>
	public static void previewActor(UIWidget widget, uint index, string resName, string equipRes, string weaponRes, string wingRes, float posX, float posY, float posZ, float dir, float scale, string shaderEffect,
		string callback, ByteArray stream) {
		// A new preview replaces whatever is in the slot. Equipment, weapon and wing lists are
		// split on "|" and loaded asynchronously with type and view "preview".
		destroyPreview(index);
		Vector3 pos = new Vector3(posX, posY, posZ);
		Quaternion quat = Quaternion.Euler(0.0f, dir, 0.0f);

		actorbase actor = new actorbase(resName);
		string[] equips = null;
		if(!string.IsNullOrEmpty(equipRes)) {
			equips = equipRes.Split(sepChar);
		}
		string[] weapons = null;
		if(!string.IsNullOrEmpty(weaponRes)) {
			weapons = weaponRes.Split(sepChar);
		}
		string[] wings = null;
		if(!string.IsNullOrEmpty(wingRes)) {
			wings = wingRes.Split(sepChar);
		}
		actor.mShaderEftName = shaderEffect;
		actor.mUIWidget=widget;
		preActors[index] = actor;
		actor.loadAsync(index, pos, quat, scale, "preview", "preview", equips, weapons, wings, callback, stream);
	}

	/// <summary>
	/// Builds the actor, places it on the ground and starts its async load. An entity ID already in
	/// mActors is ignored.
	/// </summary>
	public static void createActorAsync(string type, long entityID, string viewType, string actorRes, string equipRes, string weaponRes, string wingRes, float posX, float posY,
		float dir, float scale, bool inBattle, float speed, string name, Color color, string nameBlood, string nameRel, string shader, string callback, ByteArray stream) {

		actorbase actor = new actorbase(actorRes);		
		string[] equips = null;
		if(!string.IsNullOrEmpty(equipRes)) {
			equips = equipRes.Split(sepChar);
		}
		string[] weapons = null;
		if(!string.IsNullOrEmpty(weaponRes)) {
			weapons = weaponRes.Split(sepChar);
		}
		string[] wings = null;
		if(!string.IsNullOrEmpty(wingRes)) {
			wings = wingRes.Split(sepChar);
		}
		Vector3 pos = new Vector3(posX, 0.0f, posY);
		Quaternion quat = Quaternion.Euler(0.0f, dir, 0.0f);
		pos.y = terrain == null ? 0.0f : terrain.SampleHeight(pos) + terrain.GetPosition().y;

		if(mActors.ContainsKey(entityID)) {
			return;
		}
		mActors.Add(entityID, actor);
		actor.mShaderEftName = shader;
		actor.mName = name;
		actor.mColor = color;
		actor.mNameBlood = nameBlood;
		actor.mNameRel = nameRel;
		actor.mSpeed = speed;
		actor.mInBattle = inBattle;
		actor.mPos = pos;
		actor.loadAsync(entityID, pos, quat, scale, type, viewType, equips, weapons, wings, callback, stream);
		// For the local player, the camera is placed at the ground position plus actor height,
		// moved along the normalized camera offset by CamLength, and pointed back at head height.
		if(type.CompareTo(actorbase.localActor) == 0) {
			tempVec.Set(0.0f, localactor.actorHeight, 0.0f);
			mCamera.transform.position = pos + tempVec + localactor.CamOffset.normalized * localactor.CamLength;
			mCamera.transform.LookAt(pos + tempVec);
		}
	}

	/// <summary>
	/// The actor file is loaded only when it is not already cached; the skeleton file is always
	/// requested. Both keys wait as false in sPreloadWait until their coroutines set them true.
	/// Calling this twice for the same name raises ArgumentException from the Add.
	/// </summary>
	public static void preloadSkeletonAsync(string actorName) {
		actorloadcache loadCache = null;
		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(actorbase.assetActor);
		actorbase.textBuilder.Append(actorName);
		actorbase.textBuilder.Append(actorbase.actorPrefix);
		actorbase.textBuilder.Append(actorName);
		actorbase.textBuilder.Append(baselogic.assetBundle);
		string mActorFile = actorbase.textBuilder.ToString();

		if(!actorbase.sAsyncActorCache.TryGetValue(mActorFile, out loadCache)) {
			sPreloadWait.Add(mActorFile, false);
			mUIRoot.StartCoroutine(getActorFileAssetBundlesAsync( mActorFile));
		}

		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(actorbase.assetActor);
		actorbase.textBuilder.Append(actorName);
		actorbase.textBuilder.Append(pathPrefix);
		actorbase.textBuilder.Append(actorName);
		actorbase.textBuilder.Append(splitPrefix);
		actorbase.textBuilder.Append(actorbase.assetSkeleton);
		actorbase.textBuilder.Append(baselogic.assetBundle);
		string skelFile = actorbase.textBuilder.ToString();
		sPreloadWait.Add(skelFile, false);
		mUIRoot.StartCoroutine(getSkeletonFileAssetBundlesAsync(skelFile));
	}

	/// <summary>
	/// Synchronous version used by scenePreload; it returns the skeleton key so the next scene
	/// change can remove that skeleton from the cache.
	/// </summary>
	public static string preloadSkeleton(string actorName) {
		actorloadcache loadCache = null;
		AssetBundle tmpAssetBundle = null;
		GameObject tmpActorProto = null;
		actorfile actorFile = null;

		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(actorbase.assetActor);
		actorbase.textBuilder.Append(actorName);
		actorbase.textBuilder.Append(actorbase.actorPrefix);
		actorbase.textBuilder.Append(actorName);
		actorbase.textBuilder.Append(baselogic.assetBundle);
		string mActorFile = actorbase.textBuilder.ToString();

		if(!actorbase.sAsyncActorCache.TryGetValue(mActorFile, out loadCache)) {
			tmpAssetBundle = getFileAssetBundles(mActorFile);
			actorFile = tmpAssetBundle.mainAsset as actorfile;
			loadCache = new actorloadcache(actorFile, tmpAssetBundle);
			actorbase.sAsyncActorCache.Add(mActorFile, loadCache);
			tmpAssetBundle.Unload(false);
		}

		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(actorbase.assetActor);
		actorbase.textBuilder.Append(actorName);
		actorbase.textBuilder.Append(pathPrefix);
		actorbase.textBuilder.Append(actorName);
		actorbase.textBuilder.Append(splitPrefix);
		actorbase.textBuilder.Append(actorbase.assetSkeleton);
		actorbase.textBuilder.Append(baselogic.assetBundle);
		string skelFile = actorbase.textBuilder.ToString();
		tmpAssetBundle = getFileAssetBundles(skelFile);
		tmpActorProto = tmpAssetBundle.mainAsset as GameObject;
		loadCache = new actorloadcache(tmpActorProto, tmpAssetBundle);
		// Add raises an exception if the key is already cached, so each skeleton key must be
		// loaded once between removals.
		actorbase.sAsyncSkeletonCache.Add(skelFile,loadCache);
		tmpAssetBundle.Unload(false);

		return skelFile;
	}

	/// <summary>
	/// A file in writePath overrides the copy under Application.dataPath.
	/// </summary>
	public static string getFilePath(string file) {
		if(File.Exists(writePath + file)) {
			return writePath + file;
		}
		return Application.dataPath + file;
	}

	/// <summary>
	/// Reads the whole file into memory and creates the bundle synchronously; a missing file gives
	/// null. The caller must unload the bundle.
	/// </summary>
	public static AssetBundle getFileAssetBundles(string file) {
		string filePath = getFilePath(file);
		if(!File.Exists(filePath)) {
			return null;
		}
		FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		byte[] assetBytes = new byte[fileStream.Length];
		fileStream.Read(assetBytes, 0, (int)fileStream.Length);
		fileStream.Close();
		return AssetBundle.CreateFromMemoryImmediate(assetBytes);
	}

	/// <summary>
	/// Loads an atlas bundle without blocking and adds it to sAtlas with a count of 1, then marks
	/// the atlas name as done in sPreloadWait. If the file is missing the flag stays false.
	/// </summary>
	public static IEnumerator getAtlasFileAssetBundlesAsync(string file, string atlasName) {
		string filePath = getFilePath(file);
        if(!File.Exists(filePath)) {
			yield break;
		}
		FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		byte[] assetBytes = new byte[fileStream.Length];
		fileStream.Read(assetBytes, 0, (int)fileStream.Length);
		fileStream.Close();

		AssetBundleCreateRequest abCR = AssetBundle.CreateFromMemory(assetBytes);
		yield return abCR;
		GameObject atlasObject = abCR.assetBundle.mainAsset as GameObject;
		UIAtlas uiAtlas = atlasObject.GetComponent<UIAtlas>();
		sAtlas.Add(atlasName, new atlasLoad(uiAtlas, abCR.assetBundle));
		abCR.assetBundle.Unload(false);
		sPreloadWait[atlasName] = true;
		fileStream.Close();
		fileStream.Dispose();
	}

	/// <summary>
	/// Caches the actor file under its path and marks that path as done in sPreloadWait.
	/// </summary>
	public static IEnumerator getActorFileAssetBundlesAsync(string actorFile) {
		string filePath = getFilePath(actorFile);
        if(!File.Exists(filePath)) {
			yield break;
		}
		FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		byte[] assetBytes = new byte[fileStream.Length];
		fileStream.Read(assetBytes, 0, (int)fileStream.Length);
		fileStream.Close();

		AssetBundleCreateRequest abCR = AssetBundle.CreateFromMemory(assetBytes);
		yield return abCR;
		actorfile actor = abCR.assetBundle.mainAsset as actorfile;
		actorloadcache loadCache = new actorloadcache(actor, abCR.assetBundle);
		actorbase.sAsyncActorCache.Add(actorFile, loadCache);
		abCR.assetBundle.Unload(false);
		sPreloadWait[actorFile] = true;
		fileStream.Close();
		fileStream.Dispose();
	}

	/// <summary>
	/// Caches the skeleton prototype under its path and marks that path as done in sPreloadWait.
	/// </summary>
	public static IEnumerator getSkeletonFileAssetBundlesAsync(string skeletonFile) {
		string filePath = getFilePath(skeletonFile);
        if(!File.Exists(filePath)) {
			yield break;
		}
		FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		byte[] assetBytes = new byte[fileStream.Length];
		fileStream.Read(assetBytes, 0, (int)fileStream.Length);
		fileStream.Close();

		AssetBundleCreateRequest abCR = AssetBundle.CreateFromMemory(assetBytes);
		yield return abCR;
		GameObject actorProto = abCR.assetBundle.mainAsset as GameObject;
		actorloadcache loadCache = new actorloadcache(actorProto, abCR.assetBundle);
		actorbase.sAsyncSkeletonCache.Add(skeletonFile, loadCache);
		abCR.assetBundle.Unload(false);
		sPreloadWait[skeletonFile] = true;
		fileStream.Close();
		fileStream.Dispose();
	}

	/// <summary>
	/// Stores the drop prototype in dropCache under its resource name, the key createDropActor
	/// looks up.
	/// </summary>
	public static IEnumerator getDropFileAssetBundlesAsync(string dropFile, string dropRes) {
		string filePath = getFilePath(dropFile);
        if(!File.Exists(filePath)) {
			yield break;
		}
		FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		byte[] assetBytes = new byte[fileStream.Length];
		fileStream.Read(assetBytes, 0, (int)fileStream.Length);
		fileStream.Close();

		AssetBundleCreateRequest abCR = AssetBundle.CreateFromMemory(assetBytes);
		yield return abCR;
		GameObject dropProto = abCR.assetBundle.mainAsset as GameObject;
		abCR.assetBundle.Unload(false);
		// The flag is keyed by the resource name rather than the file path, matching
		// preloadDropAsync.
		dropCache.Add(dropRes, dropProto);
		sPreloadWait[dropRes] = true;
		fileStream.Close();
		fileStream.Dispose();
	}

	/// <summary>
	/// Controllers, atlases, audio clips and materials loaded on demand; apart from the
	/// reference-counted atlases, nothing in this class removes their entries.
	/// </summary>
	public static Dictionary<string, RuntimeAnimatorController> sAnimController = new Dictionary<string, RuntimeAnimatorController>();
	public static Dictionary<string, atlasLoad> sAtlas = new Dictionary<string, atlasLoad>();
	public static Dictionary<string, AudioClip> sAudioClip = new Dictionary<string, AudioClip>();
	public static Dictionary<string, Material> sMaterial = new Dictionary<string, Material>();

	/// <summary>
	/// Builds assetActor + res + "/" + res + assetBundle and starts the async load; each resource
	/// name may be preloaded once.
	/// </summary>
	public static void preloadDropAsync(string dropRes) {
		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(actorbase.assetActor);
		actorbase.textBuilder.Append(dropRes);
		actorbase.textBuilder.Append("/");
		actorbase.textBuilder.Append(dropRes);
		actorbase.textBuilder.Append(baselogic.assetBundle);
		string dropFile = actorbase.textBuilder.ToString();
		sPreloadWait.Add(dropRes, false);
		mUIRoot.StartCoroutine(getDropFileAssetBundlesAsync(dropFile, dropRes));
	}

	/// <summary>
	/// Instantiates a drop from dropCache right away, so its resource must have finished
	/// preloading. The drop is registered in mActors, which raises an exception for a duplicate ID,
	/// and its slot children are registered before the Lua callback runs.
	/// </summary>
	public static void createDropActor(string type, long entityID, string viewType, string actorRes, float posX, float posY,
	                                   float dir, float scale, string name, Color color, string callback, ByteArray stream) {
		actorbase actor = new actorbase(actorRes);
        actor.mEntityID = entityID;
        tempVec.x = posX;
        tempVec.z = posY;
        // Vector3 is a struct, so pos is a copy; its y is replaced by the ground height below, and
        // the shared tempVec is left as it is.
        Vector3 pos = tempVec;
        Quaternion quat = Quaternion.Euler(0.0f, dir, 0.0f);
        pos.y = terrain == null ? 0.0f : terrain.SampleHeight(pos) + terrain.GetPosition().y;
        mActors.Add(entityID, actor);
        actor.mName = name;
        actor.mColor = color;
        actor.isDropActor = true;
        actor.mType = type;
        actor.mViewType = viewType;
        actor.mRoot = UnityEngine.Object.Instantiate(dropCache[actorRes], pos, quat) as GameObject;
        actor.mRoot.name = entityID.ToString();
        actor.mRoot.transform.localScale = new Vector3(scale, scale, scale);
        remoteactor rActor = actor.mRoot.AddComponent<remoteactor>();
        rActor.mEntityID = entityID;
        rActor.mActor = actor;
        rActor.mViewType = viewType;
        rActor.hangName(actor.mName, actor.mColor, actor.mNameBlood, actor.mNameRel);
        actor.mRemoteActor = rActor;
        // Every direct child whose name starts with "slot" is registered as "entityID/childName",
        // replacing any older entry with that key.
        for (int i = 0; i < actor.mRoot.transform.childCount; i++) {
            Transform tran = actor.mRoot.transform.GetChild(i);
            if (tran.name.StartsWith("slot")) {
                actorbase.textBuilder.Length = 0;
                actorbase.textBuilder.Append(entityID);
                actorbase.textBuilder.Append(pathPrefix);
                actorbase.textBuilder.Append(tran.name);
                string key = actorbase.textBuilder.ToString();
                if (actorbase.sSlotCache.ContainsKey(key)) {
                    actorbase.sSlotCache.Remove(key);
                }
                actorbase.sSlotCache.Add(key, tran.gameObject);
            }
        }

		if(actor.mDropAni) {
			actor.dropAni(actor.mDropSrc, actor.mDropDes);
		}
        if (!string.IsNullOrEmpty(callback))
        {
            luahelper.callScript(callback, stream, actor.mEntityID, actor.mType, actor.mViewType);
        }
	}

	/// <summary>
	/// Builds a complete actor synchronously at (0, 100, 0) with its default equipment and, when
	/// the actor's slot info has a wing slot, the wing. The finished actor is stored in
	/// preloadCache under resName.
	/// </summary>
	public static void preloadActorRes(uint entityID, string resName, string wingRes) {
		AssetBundle tmpAssetBundle = null;
		GameObject tmpActorProto = null;
		
		actorbase actor = new actorbase(resName);
		Vector3 tmpPos = new Vector3(0.0f, 100.0f, 0.0f);
		Quaternion tmpQuat = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(actorbase.assetActor);
		actorbase.textBuilder.Append(actor.mActor);
		actorbase.textBuilder.Append(actorbase.actorPrefix);
		actorbase.textBuilder.Append(actor.mActor);
		actorbase.textBuilder.Append(baselogic.assetBundle);
		
		string mActorFile = actorbase.textBuilder.ToString();
		// 装载文件
		actorfile mActorFileObj = null;
		tmpAssetBundle = getFileAssetBundles(mActorFile);
		mActorFileObj = tmpAssetBundle.mainAsset as actorfile;
		tmpAssetBundle.Unload(false);

		actor.mSkeleton = mActorFileObj.mSkeleton;
		for (int j = 0; j < mActorFileObj.mContent.Count; j++) {
			actorequip equip = mActorFileObj.mContent[j];
			actor.mEquips.Add(equip.mEquipName, equip);
		}

		// 装载骨架
		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(actorbase.assetActor);
		actorbase.textBuilder.Append(actor.mActor);
		actorbase.textBuilder.Append(pathPrefix);
		actorbase.textBuilder.Append(actor.mSkeleton);
		string skelFile = actorbase.textBuilder.ToString();
		tmpAssetBundle = getFileAssetBundles(skelFile);
		tmpActorProto = tmpAssetBundle.mainAsset as GameObject;
		tmpAssetBundle.Unload(false);

		// Default equipment is stored by part name, so two defaults for the same part would raise
		// an exception on Add.
		for (int j = 0; j < mActorFileObj.mDefault.Count; j++) {
			string defaultEquip = mActorFileObj.mDefault[j];
			actorequip equip = actor.mEquips[defaultEquip];
			actor.mDefault.Add(equip.mPartName, defaultEquip);
		}

		actor.mRoot = UnityEngine.Object.Instantiate(tmpActorProto, tmpPos, tmpQuat) as GameObject;
		demoactor dActor = actor.mRoot.AddComponent<demoactor>();
		dActor.mEntityID = entityID;
		actor.mRoot.name = entityID.ToString();
		
		actor.mEntityID = entityID;
		actor.mViewType = "npc";
		// Set to the number of default parts loaded just below.
		actor.equipCounter = actor.mDefault.Count;
		foreach (string equipName in actor.mDefault.Values) {
			actorequip first = null;
			if (!actor.mEquips.TryGetValue(equipName, out first)) {
				continue;
			}
			string file = actorpart.getEquipFile(actor.mActor, first.mBundleName);
			tmpAssetBundle = getFileAssetBundles(file);
			actorpart tmpPart = new actorpart(first);
			tmpPart.load(tmpAssetBundle);
			actor.mCurEquip.Add(first.mPartName, tmpPart);
			tmpAssetBundle.Unload(false);
		}
		actor.rebuild();

		// The root is registered under its own name, the entity ID, and each slot child under
		// "ID/childName".
		if(actorbase.sSlotCache.ContainsKey(actor.mRoot.name)) {
			actorbase.sSlotCache.Remove(actor.mRoot.name);
		}
		actorbase.sSlotCache.Add(actor.mRoot.name, actor.mRoot);
		for (int i = 0; i < actor.mRoot.transform.childCount; i++) {
			Transform tran = actor.mRoot.transform.GetChild(i);
			if (tran.name.StartsWith("slot")) {
				actorbase.textBuilder.Length = 0;
				actorbase.textBuilder.Append(entityID);
				actorbase.textBuilder.Append(pathPrefix);
				actorbase.textBuilder.Append(tran.name);
				string key = actorbase.textBuilder.ToString();
				if (actorbase.sSlotCache.ContainsKey(key)) {
					actorbase.sSlotCache.Remove(key);
				}
				actorbase.sSlotCache.Add(key, tran.gameObject);
			}
		}

		actor.mWing = new actorbase(wingRes);
		slotinfo slot = actorslot.getSlotInfo(actor.mActor);
		string wingSlot = null;
		// The wing is built only when the actor's slot info names a "wingslot"; it is attached
		// there with identity local position and rotation and unit scale.
		if (slot.slotItem.TryGetValue("wingslot", out wingSlot)) {
            GameObject slotObj = actorbase.getSlotObject(entityID.ToString()+"/"+wingSlot);
			actorbase.textBuilder.Length = 0;
			actorbase.textBuilder.Append(actorbase.assetActor);
			actorbase.textBuilder.Append(actor.mWing.mActor);
			actorbase.textBuilder.Append(actorbase.actorPrefix);
			actorbase.textBuilder.Append(actor.mWing.mActor);
			actorbase.textBuilder.Append(baselogic.assetBundle);
			mActorFile = actorbase.textBuilder.ToString();
			
			tmpAssetBundle = getFileAssetBundles(mActorFile);
			actorfile wingFile = tmpAssetBundle.mainAsset as actorfile;
			tmpAssetBundle.Unload(false);
			
			actor.mWing.mSkeleton = wingFile.mSkeleton;
			for (int j = 0; j < wingFile.mContent.Count; j++) {
				actorequip equip = wingFile.mContent[j];
				actor.mWing.mEquips.Add(equip.mEquipName, equip);
			}
			
			actorbase.textBuilder.Length = 0;
			actorbase.textBuilder.Append(actorbase.assetActor);
			actorbase.textBuilder.Append(actor.mWing.mActor);
			actorbase.textBuilder.Append(pathPrefix);
			actorbase.textBuilder.Append(actor.mWing.mSkeleton);
			skelFile = actorbase.textBuilder.ToString();
			tmpAssetBundle = getFileAssetBundles(skelFile);
			tmpActorProto = tmpAssetBundle.mainAsset as GameObject;
			tmpAssetBundle.Unload(false);
			
			for (int j = 0; j < wingFile.mDefault.Count; j++) {
				string defaultEquip = wingFile.mDefault[j];
				actorequip equip = actor.mWing.mEquips[defaultEquip];
				string file = actorpart.getEquipFile(actor.mWing.mActor, equip.mBundleName);
				tmpAssetBundle = getFileAssetBundles(file);
				actorpart tmpPart = new actorpart(equip);
				tmpPart.load(tmpAssetBundle);
				tmpAssetBundle.Unload(false);
				actor.mWing.mCurEquip.Add(equip.mPartName, tmpPart);
				actor.mWing.mDefault.Add(equip.mPartName, defaultEquip);
			}
			
			actor.mWing.mRoot = UnityEngine.Object.Instantiate(tmpActorProto, Vector3.zero, Quaternion.identity) as GameObject;
			actor.mWing.rebuild();
			
			// The wing object is named attachPrefix + "_" + the wing's actor name.
			actorbase.textBuilder.Length = 0;
			actorbase.textBuilder.Append(actorbase.attachPrefix);
			actorbase.textBuilder.Append(splitPrefix);
			actorbase.textBuilder.Append(actor.mWing.mActor);
			actor.mWing.mRoot.name = actorbase.textBuilder.ToString();
			
			Transform tmpTran = actor.mWing.mRoot.transform;
			tmpTran.transform.parent = slotObj.transform;
			tmpTran.transform.localScale = Vector3.one;
			tmpTran.transform.localPosition = Vector3.zero;
			tmpTran.localRotation = Quaternion.identity;
		} 
		preloadCache.Add(resName, actor);
	}

	/// <summary>
	/// Loads only the prefab, not the effect info or textures, into the preload cache; effects
	/// preloaded this way take the cache-hit branch of the effect loader and keep the textures
	/// baked into the prefab. A missing bundle is skipped.
	/// </summary>
	public static void preloadEffRes(string effectName) {
		if(effectPreloadCache.ContainsKey(effectName)) {
			return;
		}
		AssetBundle bundle = getFileAssetBundles(effectPrePath + effectName + assetBundle);
		if(bundle == null) {
			return;
		}
		GameObject effectProto = bundle.mainAsset as GameObject;
		bundle.Unload(false);
		effectPreloadCache.Add(effectName, effectProto);
	}

	public static void GetShakePoint(Animator anim, Transform point, bool isFixed, float range, float frequency, float duration) {
		mUIRoot.StartCoroutine(ShakeCamera(anim, point, isFixed, range, frequency, duration));
	}

	/// <summary>
	/// Disables the animator while shaking and moves the camera to a random offset along its up and
	/// right axes every 1/frequency seconds; frequency 20 gives a step every 0.05 s.
	/// </summary>
	public static IEnumerator ShakeCamera(Animator anim, Transform camTrans, bool isFixed, float range, float frequency, float duration) {
		if(anim != null) {
			anim.enabled = false;
		}
		float startTime = Time.time;
		Vector3 origin = camTrans.position;
		Vector3 originUp = camTrans.up;
		Vector3 originRight = camTrans.right;
		while(Time.time - startTime < duration) {
			// Fixed mode offsets from the start position along the start axes and restores that
			// position at the end. The other mode adds each offset to the current position, so the
			// camera drifts and is not restored.
			if(isFixed) {
				camTrans.position = origin + UnityEngine.Random.Range(-range, range) * originUp + UnityEngine.Random.Range(-range, range) * originRight;
			} else {
				camTrans.position = camTrans.position + UnityEngine.Random.Range(-range, range) * camTrans.up + UnityEngine.Random.Range(-range, range) * camTrans.right;
			}
			yield return new WaitForSeconds(1.0f / frequency);
		}
		if(isFixed) {
			camTrans.position = origin;
		}
		if(anim != null) {
			anim.enabled = true;
		}
	}

	/// <summary>
	/// Only shown, loaded actors with a shader effect name are changed. "default" rebuilds the
	/// actor's original materials and reinitialises preview sorting. Any other name swaps each
	/// material's shader through actorshader.
	/// </summary>
	public static void setActorShader(actorbase actor) {
		if(actor.mShowing == 0) {
			return;
		}
		if(string.IsNullOrEmpty(actor.mShaderEftName)) {
			return;
		}
		if(actor.mRoot == null) {
			return;
		}
		if(actor.mShaderEftName == "default") {
			actor.rebuild();
			if(actor.mType == actorbase.previewActor) {
				UISortBehavior sortBehavior = actor.mRoot.GetComponent<UISortBehavior>();
				if(sortBehavior != null) {
					sortBehavior.Init();
				}
			}
			return;
		}
		SkinnedMeshRenderer render = actor.mRoot.renderer as SkinnedMeshRenderer;
		for(int i = 0; i < render.materials.Length; i++) {
			Material mat = render.materials[i];
			// Material names must have at least three parts separated by "_". "a_b_c" with effect
			// "e" gives actor name + "_c_e" as the shader key.
			string[] nameParts = mat.name.Split(sepChar1);
			actorbase.textBuilder.Length = 0;
			actorbase.textBuilder.Append(actor.mActor);
			actorbase.textBuilder.Append(sepChar1);
			actorbase.textBuilder.Append(nameParts[2]);
			actorbase.textBuilder.Append(sepChar1);
			actorbase.textBuilder.Append(actor.mShaderEftName);
			string shaderName = actorbase.textBuilder.ToString();
			actorshader.setMatShader(mat, shaderName);
		}
	}

	/// <summary>
	/// Precious objects keyed by their ID string; createPrecious replaces an existing entry with
	/// the same ID.
	/// </summary>
	private static Dictionary<string, actorbase> mPrecious = new Dictionary<string, actorbase>();
	public static Dictionary<string, actorbase> preloadCache = new Dictionary<string, actorbase>();
	public static Dictionary<string, GameObject> dropCache = new Dictionary<string, GameObject>();
	public static Dictionary<string, List<GameObject>> actorObjCache = new Dictionary<string, List<GameObject>>();
	public static void createPrecious(uint actorID, string preciousID, string resName, float posX, float posY, float posZ,
	                                  float scale, string effectSlot, string effect, string guirenEffect, string type) {
		// Objects of type "actor" need their owner to exist in mActors, otherwise nothing is
		// created.
		if(type == "actor" && getActor(actorID) == null) {
			return;
		}
		actorbase precious = null;
		if(mPrecious.TryGetValue(preciousID, out precious)) {
			if(precious.mRoot != null) {
				precious.unloadActor();
			} else {
				precious.mDestroyed = true;
			}
			mPrecious.Remove(preciousID);
		}
		actorbase actor = new actorbase(resName);
		mPrecious.Add(preciousID, actor);
		actor.loadPrecious(actorID, preciousID, type,posX, posY, posZ, scale, effectSlot, effect, guirenEffect);
	}

	/// <summary>
	/// Objects still loading are marked destroyed, and loaded ones are unloaded and lose their root
	/// reference.
	/// </summary>
	public static void destroyPrecious(string preciousID) {
		actorbase precious = null;
		if(!mPrecious.TryGetValue(preciousID, out precious)) {
			return;
		}
		mPrecious.Remove(preciousID);
		if(precious.mRoot == null) {
			precious.mDestroyed = true;
			return;
		}
		precious.unloadActor();
		precious.mRoot = null;
	}

	/// <summary>
	/// Replaces the "star" child under the object's slot with a new holder and loads the effect
	/// into it. Preview holders go to the UI layer with sorting tied to the widget, and other
	/// holders copy the slot's layer.
	/// </summary>
	public static void createPreciousEffect(UIWidget mUIWidget,string preciousID, string slot, string effect, float scale, effShowType showType) {
		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(preciousID.ToString());
		actorbase.textBuilder.Append(pathPrefix);
		actorbase.textBuilder.Append(slot);
		GameObject slotObj = actorbase.getSlotObject(actorbase.textBuilder.ToString());
		if (slotObj == null) {
			return;
		}

		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(preciousID.ToString());
		actorbase.textBuilder.Append(pathPrefix);
		actorbase.textBuilder.Append(slot);
		actorbase.textBuilder.Append("/star");
		GameObject starObj = actorbase.getSlotObject(actorbase.textBuilder.ToString());
		if (starObj != null) {
			starObj.SetActive(false);
			GameObject.Destroy(starObj);
		}

		GameObject starParent = new GameObject("star");

		if(showType == effShowType.Preview){
			starParent.layer = UILayer;
            UISortBehavior mSortBehavior = starParent.AddComponent<UISortBehavior>();
            mSortBehavior.RQ_Widget = mUIWidget;
		}
		else{
			starParent.layer = slotObj.layer;
		}
		Transform tran = starParent.transform;
		tran.parent = slotObj.transform;
		tran.position = slotObj.transform.position;
		tran.rotation = slotObj.transform.rotation;

        EffectCallback cb = delegate(GameObject p) {
            if(mUIWidget!=null){
                UISortBehavior mSortBehavior = p.AddComponent<UISortBehavior> ();
                mSortBehavior.RQ_Widget = mUIWidget;
            }

  			// Unity's overloaded == treats a destroyed slot as null, so a clone arriving after its
  			// slot is gone is destroyed. A scale of 0 makes the clone copy the slot's local scale.
  			if(slotObj != null && scale == 0.0f) {
                p.transform.localScale = slotObj.transform.localScale;
            } else if(slotObj == null && p != null) {
                UnityEngine.Object.Destroy(p);
            }
        };
		
		mUIRoot.StartCoroutine(loadEffectAsyncHelper(starParent, effect, effect, tran.position, tran.rotation, new Vector3(scale, scale, scale), 0.0f, showType, cb));
	}

	/// <summary>
	/// A missing bundle returns null without caching, so the next call tries the file again.
	/// </summary>
	public static RuntimeAnimatorController getController(string animName) {
		if(sAnimController.ContainsKey(animName)) {
            return sAnimController[animName];
		}
		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(aniPath);
		actorbase.textBuilder.Append(animName);
		actorbase.textBuilder.Append(assetBundle);
		AssetBundle bundle = getFileAssetBundles(actorbase.textBuilder.ToString());
		if(bundle == null) {
			return null;
		}
		RuntimeAnimatorController ctrl = bundle.mainAsset as RuntimeAnimatorController;
		sAnimController.Add(animName, ctrl);
		bundle.Unload(false);
		return ctrl;
	}

	/// <summary>
	/// Uses atlasPath at call time, so the show-level setting must be applied first.
	/// </summary>
	public static void preloadAtlasAsync(string atlasName) {
		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(atlasPath);
		actorbase.textBuilder.Append(atlasName);
		actorbase.textBuilder.Append(assetBundle);
		string atlasFile = actorbase.textBuilder.ToString();
		sPreloadWait.Add(atlasName, false);
		mUIRoot.StartCoroutine(getAtlasFileAssetBundlesAsync(atlasFile, atlasName));
	}

	/// <summary>
	/// Unknown names are ignored. When the count reaches zero the entry is removed and the bundle
	/// unloaded with true, which also destroys the atlas assets loaded from it.
	/// </summary>
	public static void releaseAtlas(string atlasName) {
        baselogic.atlasLoad load = null;
		if(sAtlas.TryGetValue(atlasName, out load)) {
			if(--load.mRefCount == 0) {
				sAtlas.Remove(atlasName);
				load.mBundle.Unload(true);
			}
		}
	}

	/// <summary>
	/// Each call takes one reference that must be returned with releaseAtlas; an empty name returns
	/// null without taking one. A new bundle is kept open so the last release can unload it
	/// together with its assets.
	/// </summary>
	public static UIAtlas getAtlas(string atlasName) {
		if(atlasName.Length == 0) {
			return null;
		}
		atlasLoad atlas = null;
		if(sAtlas.TryGetValue(atlasName, out atlas)) {
			atlas.mRefCount++;
			return atlas.mAtlas;
		}
		actorbase.textBuilder.Length = 0;
		actorbase.textBuilder.Append(atlasPath);
		actorbase.textBuilder.Append(atlasName);
		actorbase.textBuilder.Append(assetBundle);
		AssetBundle bundle = getFileAssetBundles(actorbase.textBuilder.ToString());
		if(bundle == null) {
			LuaInterface.LuaDLL.luaL_error(luahelper.luaModule.L, "图集 - " + atlasName + " - 没有找到");
			return null;
		}
		GameObject proto = bundle.mainAsset as GameObject;
		UIAtlas uiAtlas = proto.GetComponent<UIAtlas>();
		sAtlas.Add(atlasName, new atlasLoad(uiAtlas, bundle));
		return uiAtlas;
	}

	/// <summary>
	/// Missing clips report a Lua error and are not cached.
	/// </summary>
	public static AudioClip getAudioClip(string audioName) {
        if(sAudioClip.ContainsKey(audioName)) {
            return sAudioClip[audioName];
        }
        actorbase.textBuilder.Length = 0;
        actorbase.textBuilder.Append(audioPath);
        actorbase.textBuilder.Append(audioName);
        actorbase.textBuilder.Append(assetBundle);
		AssetBundle bundle = getFileAssetBundles(actorbase.textBuilder.ToString());
		if(bundle == null) {
			LuaInterface.LuaDLL.luaL_error(luahelper.luaModule.L, "音效 - " + audioName + " - 没有找到");
			return null;
		}
		AudioClip clip = (AudioClip)bundle.mainAsset;
		sAudioClip.Add(audioName, clip);
		bundle.Unload(false);
		return clip;
	}

	/// <summary>
	/// Materials are cached by name after the first load; a missing bundle returns null without
	/// caching.
	/// </summary>
	public static Material getMaterial(string materialName) {
        if(sMaterial.ContainsKey(materialName)) {
            return sMaterial[materialName];
        }
        actorbase.textBuilder.Length = 0;
        actorbase.textBuilder.Append(matPath);
        actorbase.textBuilder.Append(materialName);
        actorbase.textBuilder.Append(assetBundle);
		AssetBundle bundle = getFileAssetBundles(actorbase.textBuilder.ToString());
		if(bundle == null) {
			return null;
		}
		Material mat = (Material)bundle.mainAsset;
		sMaterial.Add(materialName, mat);
		bundle.Unload(false);
		return mat;
	}

	/// <summary>
	/// Angles for the damage numbers of successive hits on other entities, cycling 70, 65, 60, 55;
	/// each hit moves 80 pixels along the current angle, so 70 degrees gives about (27.4, 75.2).
	/// </summary>
	private static float[] degree = {70, 65, 60, 55};
	private static int degreeIndex = 0;
	/// <summary>
	/// Waits, then returns the pooled label with this index.
	/// </summary>
	public static IEnumerator ReleaseLabel(int index, float duration)
	{
		yield return new WaitForSeconds(duration);
		uiparent.labelPool.ReleaseLabel(index);
	}

	/// <summary>
	/// Prefix keys that pick the bitmap font for floating numbers.
	/// </summary>
	public static string textValRoot = "valRoot";
	public static string fontPT = "pt";
	public static string fontBJ = "bj";
	public static string fontHXBJ = "hxbj";
	public static string fontZYBJ = "zybj";
	public static string fontZMBJ = "zmbj";
	public static string fontHX = "hx";
	public static string fontZY = "zy";
	public static string fontZM = "zm";
	public static string fontDD = "dd";
	public static string fontKF = "kf";
	public static string fontJJ = "jj";
	public static string fontJX = "jx";

	/// <summary>
	/// Single letters joined to the number; how they look depends on the chosen bitmap font.
	/// </summary>
	public static string textBA = "BA";
	public static string textA = "A";
	public static string textB = "B";
	public static string textC = "C";
	public static string textD = "D";
	public static string textE = "E";
	public static string textF = "F";
	public static string textG = "G";
	public static string textH = "H";
	public static string textI = "I";
	public static string textJ = "J";
	public static string textK = "K";
	public static string textL = "L";
	public static string textM = "M";
	public static string textN = "N";
	public static string textO = "O";
	public static string textP = "P";
	public static string textQ = "Q";
	public static string textR = "R";
	public static string textS = "S";
	public static string textT = "T";
	public static string textU = "U";
	public static string textV = "V";

	/// <summary>
	/// Creates a floating label under parent at pos and picks its font from prefix. The text is a
	/// leading letter, the value and an optional trailing letter, so prefix "pt", value 350 and
	/// adornType 2 give "A350D". The label is destroyed after 2.5 s.
	/// </summary>
	public static void textEffect(long entityID, uint value, GameObject parent, Vector3 pos, string prefix, uint defResult, uint aniType, uint adornType) {
		GameObject root = new GameObject();
		root.name = textValRoot;
		root.layer = UILayer;
		root.transform.parent = parent.transform;
		root.transform.localPosition = pos;
		root.transform.localScale = Vector3.one;
		UILabel label = root.AddComponent<UILabel>();
		label.overflowMethod = UILabel.Overflow.ClampContent;
		label.fontSize = 32;
		label.width = 1000;
		label.height = 50;
		if(prefix == fontPT) {
			label.bitmapFont = mPTFont;
			label.text = textA + value;
		} else if(prefix == fontBJ){
			label.bitmapFont = mBJFont;
			label.text = textBA + value;
		} else if(prefix == fontHXBJ){
			label.bitmapFont = mHXBJFont;
			label.text = textBA + value;
		} else if(prefix == fontZYBJ){
			label.bitmapFont = mZYBJFont;
			label.text = textBA + value;
		} else if(prefix == fontZMBJ){
			label.bitmapFont = mZMBJFont;
			label.text = textBA + value;
		} else if(prefix == fontHX){
			label.bitmapFont = mHXFont;
			label.text = textBA + value;
		} else if(prefix == fontZY) {
			label.bitmapFont = mZYFont;
			label.text = textBA + value;
		} else if(prefix == fontZM) {
			label.bitmapFont = mZMFont;
			label.text = textBA + value;
		} else if(prefix == fontDD) {
			label.bitmapFont = mDDFont;
			label.text = textBA + value;
		} else if(prefix == fontKF) {
			label.bitmapFont = mKFFont;
			label.text = textBA + value;
		} else if(prefix == fontJJ) {
			label.bitmapFont = mJJFont;
			label.text = textBA + value;
		} else if(prefix == fontJX) {
			label.bitmapFont = mJXFont;
			label.text = textBA + value;
		}

		// adornType 1 to 20 appends letters C to V in order, and any other value adds nothing.
		if(adornType == 1) {
			label.text = label.text + textC;
		} else if (adornType == 2) {
			label.text = label.text + textD;
		} else if (adornType == 3) {
			label.text = label.text + textE;
		} else if (adornType == 4) {
			label.text = label.text + textF;
		} else if (adornType == 5) {
			label.text = label.text + textG;
		} else if (adornType == 6) {
			label.text = label.text + textH;
		} else if (adornType == 7) {
			label.text = label.text + textI;
		} else if (adornType == 8) {
			label.text = label.text + textJ;
		} else if (adornType == 9) {
			label.text = label.text + textK;
		} else if (adornType == 10) {
			label.text = label.text + textL;
		} else if (adornType == 11) {
			label.text = label.text + textM;
		} else if (adornType == 12) {
			label.text = label.text + textN;
		} else if (adornType == 13) {
			label.text = label.text + textO;
		} else if (adornType == 14) {
			label.text = label.text + textP;
		} else if (adornType == 15) {
			label.text = label.text + textQ;
		} else if (adornType == 16) {
			label.text = label.text + textR;
		} else if (adornType == 17) {
			label.text = label.text + textS;
		} else if (adornType == 18) {
			label.text = label.text + textT;
		} else if (adornType == 19) {
			label.text = label.text + textU;
		} else if (adornType == 20) {
			label.text = label.text + textV;
		}
		UnityEngine.Object.Destroy (root, 2.5f);  //手动销毁

		if (root == null)
		{
			return;
		}
		// Numbers on other entities fly out diagonally, to the right when pos.x is positive and
		// otherwise mirrored left.
		if(entityID != pad.sHeroID) {
			float deltaX = Mathf.Cos (Mathf.Deg2Rad * degree[degreeIndex]) * 80;
			float deltaY = Mathf.Sin (Mathf.Deg2Rad * degree[degreeIndex]) * 80;
			degreeIndex++;
			if(degreeIndex == 4) {
				degreeIndex = 0;
			}
			if(pos.x > 0) {
				textShakeEffect(root, deltaX, deltaY);
			} else {
				textShakeEffect(root, -deltaX, deltaY);
			}
		}
		// The hero's numbers rise straight up when defResult is 0 and otherwise bounce 60 pixels
		// upward.
		if(entityID == pad.sHeroID) {
            if(defResult == 0) {
                textNormalEffect(root);
            } else {
                textShakeEffect(root, 0, 60f);
            }
		}
	}	

	/// <summary>
	/// Moves up 60 pixels relative to the start over 1 s while alpha falls from 1 to 0 over the
	/// same second.
	/// </summary>
	public static void textNormalEffect(GameObject o) {
		tempVec.x = 0;
		tempVec.y = 60;
		o.transform.localScale = Vector3.one;
		Tweener move = o.transform.DOLocalMove(tempVec, 1.0f, false);
		move.SetRelative();
		move.SetEase(Ease.OutQuad);
		UIWidget uiWidget = o.GetComponent<UIWidget> ();
		Tweener fade = DOTween.To ((x) => {
			uiWidget.alpha = x;
		}, 1f, 0f, 1f);
		fade.SetEase(Ease.OutQuad);
	}

	/// <summary>
	/// Sequence: move by delta in 0.1 s, collapse to scale 0 in 0.01 s, bounce back to 1 in 0.9 s,
	/// then travel twice the delta over 1.5 s. A separate fade waits 1 s and then fades over 1.5 s,
	/// ending at 2.5 s.
	/// </summary>
	public static void textShakeEffect(GameObject o, float deltaX, float deltaY) {
		tempVec.x = deltaX;
		tempVec.y = deltaY;
		Sequence tween = DOTween.Sequence();
		Tweener move = o.transform.DOLocalMove(tempVec, 0.1f, false);
		move.SetRelative();
		move.SetEase(Ease.InQuad);
		tween.Append(move);
		Tweener shaking = o.transform.DOScale(Vector3.zero, 0.01f);
		shaking.SetEase(Ease.Linear);
		tween.Append(shaking);
		Tweener shake2 = o.transform.DOScale(Vector3.one, 0.9f);
		shake2.SetEase(Ease.OutBounce);
		tween.Append(shake2);
		// tempVec is reused for the second move; the first tween already holds its own copy
		// because Vector3 is passed by value.
		tempVec.x = deltaX * 2.0f;
		tempVec.y = deltaY * 2.0f;
		Tweener fly = o.transform.DOLocalMove (tempVec, 1.5f, false);
		fly.SetRelative ();
		fly.SetEase(Ease.OutQuad);
		tween.Append(fly);
		Sequence fadeOut = DOTween.Sequence();
		fadeOut.AppendInterval(1.0f);
		UIWidget uiWidget = o.GetComponent<UIWidget> ();
		Tweener fade = DOTween.To ((x) => {
			uiWidget.alpha = x;
		}, 1f, 0f, 1.5f);
		fade.SetEase(Ease.OutQuad);
		fadeOut.Append (fade);
	}

	/// <summary>
	/// Loaded and loading actors keyed by entity ID; drops and preload actors are registered here
	/// too.
	/// </summary>
	private static Dictionary<long, actorbase> mActors = new Dictionary<long, actorbase>();

	/// <summary>
	/// For an actor whose root is not loaded yet, the title type, priority, effect, text and colour
	/// are stored on the actor instead; the font and cross-rank name are not stored. The hero is
	/// handled by its pad component and everyone else by the remote actor.
	/// </summary>
	public static void hangTitle(long entityID, string type, int pri, string effect, string text, UIFont textFont, Color textColor, string crossRankName = null) {
		// 头顶称号状态缓存
		actorbase actor = getActor(entityID);
		if(actor == null) {
			return;
		}
		if(actor.mRoot == null) {
			actor.mHangTitleType = type;
			actor.mHangTitlePri = pri;
			actor.mHangTitleEffect = effect;
			actor.mHangTitleText = text;
			actor.mHangTitleColor = textColor;
			return;
		}
		if(entityID == pad.sHeroID) {
			pad.sHeroComp.hangTitle(type, pri, effect, text, textFont, textColor, crossRankName);
		} else {
			actor.mRemoteActor.hangTitle(type, pri, effect, text, textFont, textColor, crossRankName);
		}
	}

	public static void unHangTitle(long entityID, string type, bool unhangCrossRank = false) {
		actorbase actor = getActor(entityID);
		if(actor == null) {
			return;
		}
		// For an actor not loaded yet, clearing the stored type removes the pending title.
		if(actor.mRoot == null) {
			actor.mHangTitleType = null;
			return;
		}
		localactor player = actor.mRoot.GetComponent<localactor>();
		if(player != null) {
			player.unHangTitle(type);
			if(unhangCrossRank) {
				player.hangCrossRank(null, null);
			}
		} else {
			remoteactor remote = actor.mRoot.GetComponent<remoteactor>();
			remote.unHangTitle(type);
			if(unhangCrossRank) {
				remote.hangCrossRank(null, null);
			}
		}
	}
	
	/// <summary>
	/// Returns bits 1 and 2 of the cell, so a cell value of 0x05 gives (0x05 &amp; 0x06) &gt;&gt; 1
	/// = 2; cells outside the terrain give 0.
	/// </summary>
	public static int areaState(int posX, int posY) {
		int width = (int)terrain.terrainData.size.x;
		// The map's depth is the terrain's z size (size.y is its height).
		int height = (int)terrain.terrainData.size.z;
		if(posX >= width || posX < 0 || posY >= height || posY < 0) {
			return 0;
		}
		return (mBlock[posY * width + posX] & 0x06) >> 1;
	}

	/// <summary>
	/// Ignored for missing or unloaded actors.
	/// </summary>
	public static void hangHPBar(long entityID, float percent, int stage) {
		actorbase actor = getActor(entityID);
		if(actor == null || actor.mRoot == null) {
			return;
		}
		actor.mRemoteActor.hangHPBar(percent, stage);
	}

	public static void IncHPHangHPBar(long entityID, float percent, int stage) {
		actorbase actor = getActor(entityID);
		if(actor == null || actor.mRoot == null) {
			return;
		}
		actor.mRemoteActor.IncHPHangHPBar(percent, stage);
	}

	/// <summary>
	/// Cached on first use, so mCamera must be set before the first call.
	/// </summary>
	public static Camera GetMainCamera() {
		if(cam == null) {
			cam = mCamera.GetComponent<Camera>();
		}
		return cam;
	}

	/// <summary>
	/// Finds the hit slot "entityID/slot" and projects it to screen and then to pixels under the UI
	/// parent, moving it 40 pixels left. It picks a font from aniType, hitType and whether the
	/// target is the hero, and hands the result to textEffect.
	/// </summary>
	public static void battleTextEffect(long entityID, string slot, uint value, uint hitType, uint defResult, uint aniType, uint adornType) {
		actorbase.textBuilder.Length = 0;
        actorbase.textBuilder.Append(entityID);
        actorbase.textBuilder.Append(pathPrefix);
        actorbase.textBuilder.Append(slot);
        string key = actorbase.textBuilder.ToString();
		GameObject headObj = actorbase.getSlotObject(key);
		if(headObj == null) {
			return;
		}
		GameObject ownerObj = localactor.mUIParent;
		Vector3 headPos = GetMainCamera().WorldToScreenPoint(headObj.transform.position);
		Vector2 realPos = NGUIMath.ScreenToPixels(headPos, ownerObj.transform);
		// 战斗文字整体往左偏挪
		string prefix = fontPT;
		realPos.x -= 40;

		// aniType 0 and 3 choose by hitType, aniType 1 always uses fontJX, and any other aniType
		// keeps fontPT.
		if(aniType == 0 || aniType == 3) {
			if(pad.sHeroID == entityID) {
				if(hitType == 0) {
					prefix = fontBJ;
				} else if(hitType == 1) {
					prefix = fontZYBJ;
				} else if(hitType == 2) {
					prefix = fontHXBJ;
				} else if(hitType == 3) {
					prefix = fontZMBJ;
				}
			} else {
				if(hitType == 0) {
					prefix = fontPT;
				} else if(hitType == 1) {
					prefix = fontZY;
				} else if(hitType == 2) {
					prefix = fontHX;
				} else if(hitType == 3) {
					prefix = fontZM;
				} else if(hitType == 4) {
					prefix = fontDD;
				} else if(hitType == 5) {
					prefix = fontKF;
				} else if(hitType == 6) {
					prefix = fontJJ;
				}
			}
		} else if(aniType == 1) {
			prefix = fontJX;
		}

		textEffect(entityID, value, ownerObj, realPos, prefix, defResult, aniType, adornType);
	}



	/// <summary>
	/// Returns a boxed float or string, or null when the table, template, record or field is
	/// missing; showError only controls the log lines. Record keys are boxed uint values, which is
	/// why tempID is a uint.
	/// </summary>
	public static object getTplData(string tplName, uint tempID, string fieldName, bool showError = true) {
		if(tplData == null) {
			return null;
		}
		if(!tplData.ContainsKey(tplName)) {
			if(showError) {
				MonoBehaviour.print("模板类型[" + tplName + "]没有找到");
			}
			return null;
		}
		Hashtable tpl = (Hashtable)tplData[tplName];
		if(!tpl.ContainsKey(tempID)) {
			if(showError) {
				MonoBehaviour.print("模板类型[" + tplName + "]模板[ID=" + tempID + "]没有找到");
			}
			return null;
		}
		Hashtable fieldsData = (Hashtable)tpl[tempID];
		if(!fieldsData.ContainsKey(fieldName)) {
			if(showError) {
				MonoBehaviour.print("模板类型[" + tplName + "]模板[ID=" + tempID + "]模版字段[" + fieldName + "]没有找到");
			}
			return null;
		}
		return fieldsData[fieldName];
	}

	/// <summary>
	/// One decoder and one property buffer shared by every call, so decompression must not run on
	/// two threads at once.
	/// </summary>
	private static SevenZip.Compression.LZMA.Decoder coder = new SevenZip.Compression.LZMA.Decoder();
	private static byte[] properties = new byte[5];
	
	/// <summary>
	/// Reads the 5-byte LZMA properties header from src and decodes the rest into a stream with
	/// room for length bytes. The returned stream's position is at its end, so readers must rewind
	/// it.
	/// </summary>
	public static MemoryStream LZMADecompress(Stream src, int length) {
		MemoryStream outStream = new MemoryStream(length);
		src.Read(properties, 0, 5);
		coder.SetDecoderProperties(properties);
		coder.Code(src, outStream, src.Length, length, null);
		return outStream;
	}

	/// <summary>
	/// A copy under writePath + "/StreamingAssets/" overrides the bundled one.
	/// </summary>
	public static String getDataPath(String fileName) {
		String subPath ="/StreamingAssets/";
		if(File.Exists(writePath + subPath + fileName)) {
			return writePath + subPath + fileName;
		}
		return getStreamingAssetsDataPath(fileName);
	}

	public static String getStreamingAssetsDataPath(String fileName) {
		// Builds a path into the application package's StreamingAssets folder from
		// Application.dataPath.
		String subPath = Application.dataPath + "!/assets/StreamingAssets/";
		return subPath + fileName;
	}
	
	public static void setSelectRole(uint selectRoleIndex) {
		mSelectRoleIndex=selectRoleIndex;
	}
	
	public static uint getSelectRole() {
		return mSelectRoleIndex;
	}
	
	public static uint mSelectRoleIndex=0;
	
	/// <summary>
	/// Resets the selected role to 0 and then takes the value from the first entry whose address
	/// and user name match the current login.
	/// </summary>
	public static void loadAccountInfo()
	{
		string fileName="accountInfo.xml";
        XmlDocument xmlDoc = new XmlDocument(); 
        xmlDoc.XmlResolver = null;
		if(!File.Exists(Application.persistentDataPath + "/" + fileName))
		{
			File.Copy(getDataPath(fileName),Application.persistentDataPath + "/" + fileName);
		}
		mSelectRoleIndex = 0;
		string path = Application.persistentDataPath + "/" + fileName;
		xmlDoc.Load(path);
		XmlNode root = xmlDoc.SelectSingleNode("root");
        XmlNodeList ipNodes = root.SelectNodes("ip");
        foreach (XmlElement xe in ipNodes)
        {
			string ip = xe.GetAttribute("address");
			string username = xe.GetAttribute("username");
			if(ip==mIP && username == mUserName)
			{
				mSelectRoleIndex = uint.Parse(xe.GetAttribute("selectRole"));
				break;
			}
        }
	}
	
	/// <summary>
	/// Updates the matching entry, or appends a new one when this address and user name have none.
	/// </summary>
	public static void saveAccountInfo()
	{
		string fileName="accountInfo.xml";
        XmlDocument xmlDoc = new XmlDocument(); 
        xmlDoc.XmlResolver = null;
		if(!File.Exists(Application.persistentDataPath + "/" + fileName))
		{
			File.Copy(getDataPath(fileName),Application.persistentDataPath + "/" + fileName);
		}
		string path = Application.persistentDataPath + "/" + fileName;
		xmlDoc.Load(path);
		XmlNode root = xmlDoc.SelectSingleNode("root");
        XmlNodeList ipNodes = root.SelectNodes("ip");
		bool entryFound = false;
        foreach (XmlElement xe in ipNodes)
        {
        	string ip = xe.GetAttribute("address");
        	string username = xe.GetAttribute("username");
        	if(ip == mIP && username == mUserName)
        	{
        		entryFound = true;
        		xe.SetAttribute("selectRole",mSelectRoleIndex.ToString());
        		break;
        	}
        }
		
		if(!entryFound)
		{
			XmlElement node = xmlDoc.CreateElement("ip");
			root.AppendChild(node);
			node.SetAttribute("address",mIP);
			node.SetAttribute("username",mUserName);
			node.SetAttribute("selectRole",mSelectRoleIndex.ToString());
		}

        xmlDoc.Save(path);
	}

    /// <summary>
    /// The type "none" reads music, effect and silent mode from the file and applies them. Any
    /// other type writes the given value for that type and applies it. The settings file is copied
    /// from the defaults on first use.
    /// </summary>
    public static void soundSetting(string soundType, float mSoundVolume) {
        string fileName = "soundSetting.xml";
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        if (!File.Exists(Application.persistentDataPath + "/" + fileName))
        {
            File.Copy(getDataPath(fileName), Application.persistentDataPath + "/" + fileName);
        }
        string path = Application.persistentDataPath + "/" + fileName;
        try {
            xmlDoc.Load(path);
            XmlNodeList employeeNodes = xmlDoc.SelectSingleNode("Employees").ChildNodes;
            float musicValue = 0;
            float effectValue = 0;
            float silentModeValue = 0;
            foreach (XmlElement xe in employeeNodes)
            {
                XmlNodeList childList = xe.ChildNodes;
                if (soundType != "none")
                {
                    foreach (XmlNode child in childList)
                    {
                        XmlElement node = (XmlElement)child;
                        if (node.Name == "volumeValue")
                        {
                            // Music and effect writes update the stored volume and the live
                            // sources, keeping them at 0 while silent mode is 1.
                            if (soundType == xe.GetAttribute("type") && soundType == "music")
                            {
                                node.InnerText = mSoundVolume.ToString();
                                // In silent mode musicVolume and the music sources are kept at 0.
                                musicVolume = silentMode == 1 ? 0f : mSoundVolume;
                                baselogic.SetVolume(baselogic.musicList, musicVolume);
                                break;
                            }
                            else if (soundType == xe.GetAttribute("type") && soundType == "effect")
                            {
                                node.InnerText = mSoundVolume.ToString();
                                baselogic.soundEffectVolume = mSoundVolume;
                                baselogic.SetVolume(baselogic.soundEffectList, silentMode == 1 ? 0f : mSoundVolume);
                                break;
                            }
                            else if (soundType == xe.GetAttribute("type") && soundType == "silentMode")
                            {
                                // Only the flag is stored; volumes of sources already playing are
                                // not changed here.
                                node.InnerText = mSoundVolume.ToString();
                                baselogic.silentMode = mSoundVolume;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // The block after this loop runs once per element, so it may apply a partial
                    // set of values; after the last element all three values are known.
                    foreach (XmlNode child in childList)
                    {
                        XmlElement node = (XmlElement)child;
                        if (node.Name == "volumeValue")
                        {
                            float soundValue = float.Parse(node.InnerText);
                            if ("music" == xe.GetAttribute("type"))
                            {
                                musicValue = soundValue;
                                break;
                            }
                            else if ("effect" == xe.GetAttribute("type"))
                            {
                                effectValue = soundValue;
                                break;
                            }
                            else if ("silentMode" == xe.GetAttribute("type"))
                            {
                                silentModeValue = soundValue;
                                break;
                            }
                        }
                    }
                    //音效和音乐初始化 
                    if (silentModeValue == 0)
                    {
                        musicVolume = musicValue;
                        baselogic.soundEffectVolume = effectValue;
                        baselogic.SetVolume(baselogic.musicList, musicValue);
                        baselogic.SetVolume(baselogic.soundEffectList, effectValue);
                    }
                    else
                    {
                        // In silent mode every source is muted, but musicVolume and
                        // soundEffectVolume keep their previous values.
                        baselogic.SetVolume(baselogic.musicList, 0);
                        baselogic.SetVolume(baselogic.soundEffectList, 0);
                    }
                    baselogic.silentMode = silentModeValue;
                }
            }
            xmlDoc.Save(path);
        } catch (SystemException) {
            // On failure the default file is copied back and the call retried.
            try {
                File.Copy(getDataPath(fileName), Application.persistentDataPath + "/" + fileName, true);
                soundSetting(soundType, mSoundVolume);
            } catch (SystemException) {
            }
        }
    }

	/// <summary>
	/// Set by the worker thread once template loading ends; onLaunchClient blocks on it before
	/// handing control to Lua.
	/// </summary>
	private static ManualResetEvent sLoadDataEvent = new ManualResetEvent(false);
	/// <summary>
	/// Preload key to done flag: false when a load starts, true when its coroutine finishes.
	/// </summary>
	private static Dictionary<string, bool> sPreloadWait = new Dictionary<string, bool>();
	
	/// <summary>
	/// Runs on a worker thread. It opens the data file for the Lua readers, asks Lua for the number
	/// of templates, calls loadTpl that many times, then closes the file and signals the event.
	/// </summary>
	public static void loadDataAsync(object arg) {
		string path = (string)arg;
		systemfunction.dataFile = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		int counter = Convert.ToInt32((double)luahelper.callScript("loadData"));
		for(int i = 0; i < counter; ++i)
		{
			luahelper.callScript("loadTpl");
		}
		// 关闭data.client字节流对象
		systemfunction.dataFile.Close();
		systemfunction.dataFile.Dispose();
		systemfunction.dataFile = null;
		sLoadDataEvent.Set();
	}

	/// <summary>
	/// Startup coroutine. It registers script function tables and loads the entry script, then
	/// starts the data thread. It applies show level and sound settings and registers protocols,
	/// then preloads atlases, skeletons, weapons and drops while updating the progress bar. Finally
	/// it waits for the atlases and the data thread before calling onInitSystem.
	/// </summary>
	public static IEnumerator onLaunchClient(UIProgressBar bar) {
		systemfunction.registerFunc();
		windowfunction.registerFunc();
		buttonfunction.registerFunc();
		framefunction.registerFunc();
		staticfunction.registerFunc();
		editfunction.registerFunc();
		nodefunction.registerFunc();
		progressfunction.registerFunc();
		richstaticfunction.registerFunc();
		checkfunction.registerFunc();
		viewfunction.registerFunc();
		luckyfunction.registerFunc();
		luahelper.loadScript("entry");

		string dataPath = getDataPath("data.client");
		ParameterizedThreadStart threadEntry = new ParameterizedThreadStart(loadDataAsync);
		Thread thread = new Thread(threadEntry);
		thread.Start(dataPath);
		
		string[] actorFiles = { "zs", "fs", "gjs", "lts" };
		string[] weaponFiles = { "zsweapon1", "fsweapon1", "gjsweapon1", "ltsweapon1", "zsweapon2", "fsweapon2", "gjsweapon2", "ltsweapon2",
		"zsweapon3", "fsweapon3", "gjsweapon3", "ltsweapon3", "zsweapon4", "fsweapon4", "gjsweapon4", "ltsweapon4",
		"zsweapon5", "fsweapon5", "gjsweapon5", "ltsweapon5", "zsweapon6", "fsweapon6", "gjsweapon6", "ltsweapon6",
		"zsweapon7", "fsweapon7", "gjsweapon7", "ltsweapon7", "zsweapon8", "fsweapon8", "gjsweapon8", "ltsweapon8" };
		string[] atlasFiles = { "ui1", "ui4", "icon", "skillicon", "task", "bsx_xinshouyindao" };
		string[] dropFiles = { "ddjb", "dropbs", "dropcjq", "dropdj", "dropfbsp", "dropfz", "dropgj", "dropgwkp", "dropkz",
		"dropsq", "dropss", "dropst", "droptk", "droptybg", "droptydj", "dropxp", "dropxz", "dropyf", "dropym", "xdjb" };
		int skeletonNum=actorFiles.Length;
		int weaponNum=weaponFiles.Length;
		int atlasNum=atlasFiles.Length;
		int dropNum = dropFiles.Length;
		// This local counter hides the static curLoad used by scene loading and counts only
		// startup progress.
		int curLoad = 0;
		// Runs before the atlas preloads below, so atlasPath already points at the folder chosen
		// by the show level.
		setShowlevelByStartGame();
        soundSetting("none", 0f);
		registerProtocol();
		//预加载骨架场景
		List<string> sceneID1000 = new List<string>();
		// Each list is shared by three scene IDs, for example 1000, 1020 and 1030.
		sceneID1000.Add ("pyyz");
		sceneID1000.Add ("pyx");
		sceneID1000.Add ("pyl");
		sceneID1000.Add ("pytj");
		sceneID1000.Add ("ll");
		sceneID1000.Add ("xgcbl");
		sceneID1000.Add ("lxgsjgcglz");
		sceneID1000.Add ("aplawgsbgj");
		sceneID1000.Add ("fsjnds");
		sceneID1000.Add ("dzsjs");
		sceneID1000.Add ("lr");
		sceneID1000.Add ("rxlh");
		sceneID1000.Add ("cgnjboss");
		sceneID1000.Add ("aplawgsb");
		sceneID1000.Add ("hty");
		sceneID1000.Add ("ltsnpc");
		sceneID1000.Add ("zsnpc");
		sceneID1000.Add ("gjsnpc");
		sceneID1000.Add ("fsnpc");
		scenePreSkeletons.Add (1000, sceneID1000);
		scenePreSkeletons.Add (1020, sceneID1000);
		scenePreSkeletons.Add (1030, sceneID1000);
		
		List<string> sceneID1001 = new List<string>();
		sceneID1001.Add ("cysrj");
		sceneID1001.Add ("pyb");
		sceneID1001.Add ("cydjl");
		sceneID1001.Add ("cyklb");
		sceneID1001.Add ("cytlz");
		sceneID1001.Add ("jtjx");
		sceneID1001.Add ("ltsnpc");
		sceneID1001.Add ("fsnpc");
		sceneID1001.Add ("lr");
		sceneID1001.Add ("slasyn");
		sceneID1001.Add ("eb");
		sceneID1001.Add ("cwzlcj");
		scenePreSkeletons.Add (1001, sceneID1001);
		scenePreSkeletons.Add (1021, sceneID1001);
		scenePreSkeletons.Add (1031, sceneID1001);
		
		List<string> sceneID1002 = new List<string>();
		sceneID1002.Add ("lz1");
		sceneID1002.Add ("xgcbl");
		sceneID1002.Add ("lz2");
		sceneID1002.Add ("byxgcbl");
		sceneID1002.Add ("lz3");
		sceneID1002.Add ("lz4");
		sceneID1002.Add ("cwzlcj");
		sceneID1002.Add ("cwzltj");
		sceneID1002.Add ("wldr");
		sceneID1002.Add ("slasyn");
		sceneID1002.Add ("fsnpc");
		scenePreSkeletons.Add (1002, sceneID1002);
		scenePreSkeletons.Add (1022, sceneID1002);
		scenePreSkeletons.Add (1032, sceneID1002);
		
		List<string> sceneID1003 = new List<string>();
		sceneID1003.Add ("sj");
		sceneID1003.Add ("zn");
		sceneID1003.Add ("zssc");
		sceneID1003.Add ("zsws");
		sceneID1003.Add ("tgsw");
		sceneID1003.Add ("ys");
		sceneID1003.Add ("hms");
		sceneID1003.Add ("dzsjs");
		sceneID1003.Add ("gjsnpc");
		sceneID1003.Add ("ltsnpc");
		sceneID1003.Add ("fh");
		sceneID1003.Add ("fsnpc");
		sceneID1003.Add ("zsnpc");
		sceneID1003.Add ("hjys");
		sceneID1003.Add ("lxgsjgcglz");
		scenePreSkeletons.Add (1003, sceneID1003);
		scenePreSkeletons.Add (1023, sceneID1003);
		scenePreSkeletons.Add (1033, sceneID1003);
		
		List<string> sceneID1004 = new List<string>();
		sceneID1004.Add ("shbc");
		sceneID1004.Add ("xm");
		sceneID1004.Add ("bysj");
		sceneID1004.Add ("sbm");
		sceneID1004.Add ("fjg");
		sceneID1004.Add ("byxl");
		sceneID1004.Add ("fbcx");
		sceneID1004.Add ("fbshbc");
		sceneID1004.Add ("bxzz");
		sceneID1004.Add ("dzsjs");
		sceneID1004.Add ("zsnpc");
		sceneID1004.Add ("fsjnds");
		sceneID1004.Add ("dsqdxnh");
		sceneID1004.Add ("cgbyxl");
		sceneID1004.Add ("fsnpc");
		sceneID1004.Add ("ysfy");
		scenePreSkeletons.Add (1004, sceneID1004);
		scenePreSkeletons.Add (1024, sceneID1004);
		scenePreSkeletons.Add (1034, sceneID1004);
		
		List<string> sceneID1005 = new List<string>();
		sceneID1005.Add ("xdnj");
		sceneID1005.Add ("jdyh");
		sceneID1005.Add ("csakycg");
		sceneID1005.Add ("lxr");
		sceneID1005.Add ("ry");
		sceneID1005.Add ("shydz");
		sceneID1005.Add ("xrsw");
		sceneID1005.Add ("xdwz");
		sceneID1005.Add ("cgzzsrm");
		sceneID1005.Add ("cwzlcj");
		sceneID1005.Add ("slasyn");
		scenePreSkeletons.Add (1005, sceneID1005);
		scenePreSkeletons.Add (1025, sceneID1005);
		scenePreSkeletons.Add (1035, sceneID1005);
		
		List<string> sceneID1006 = new List<string>();
		sceneID1006.Add ("jjl");
		sceneID1006.Add ("etekls");
		sceneID1006.Add ("xlwrz");
		sceneID1006.Add ("jdswl");
		sceneID1006.Add ("klbzs");
		sceneID1006.Add ("hach");
		sceneID1006.Add ("haphz");
		sceneID1006.Add ("wldr");
		sceneID1006.Add ("eb");
		sceneID1006.Add ("zsnpc");
		sceneID1006.Add ("fsjnds");
		sceneID1006.Add ("ltsnpc");
		sceneID1006.Add ("fsnpc");
		scenePreSkeletons.Add (1006, sceneID1006);
		scenePreSkeletons.Add (1026, sceneID1006);
		scenePreSkeletons.Add (1036, sceneID1006);
		
		List<string> sceneID1010 = new List<string>();
		sceneID1010.Add ("zzezzs");
		sceneID1010.Add ("klbzs");
		sceneID1010.Add ("etekls");
		sceneID1010.Add ("hach");
		sceneID1010.Add ("gjsnpc");
		scenePreSkeletons.Add (1010, sceneID1010);
		
		List<string> sceneID1011 = new List<string>();
		sceneID1011.Add ("jdswl");
		sceneID1011.Add ("fjg");
		sceneID1011.Add ("zzxzzh");
		sceneID1011.Add ("shywgy");
		sceneID1011.Add ("gjsnpc");
		scenePreSkeletons.Add (1011, sceneID1011);
		
		List<string> sceneID1012 = new List<string>();
		sceneID1012.Add ("zzsrm");
		sceneID1012.Add ("tgsw");
		sceneID1012.Add ("xlwrz");
		sceneID1012.Add ("dyemtl");
		sceneID1012.Add ("gjsnpc");
		scenePreSkeletons.Add (1012, sceneID1012);
		
		// 4 + 32 + 6 + 20 + 30 + 50 = 142; the steps below add 30 + 6 + 4 + 32 + 20 = 92, about 65
		// %, before the bar is set to 1.
		int totalLoad=skeletonNum+weaponNum+atlasNum+dropNum+30+50;

		actorshader.loadShaderParam("shaderactor.txt");
		curLoad+=10;
		bar.value = (float)curLoad/totalLoad;

		actorshader.loadShaderParam("shaderweapon.txt");
		curLoad+=10;
		bar.value = (float)curLoad/totalLoad;

		actorshader.loadShaderParam("shadermonster.txt");
		curLoad+=10;
		bar.value = (float)curLoad/totalLoad;

		yield return null;
		// These start async loads and return at once; the progress counts requests, not finished
		// loads.
		for(int i = 0; i < atlasFiles.Length; i++)
		{
			preloadAtlasAsync(atlasFiles[i]);
		}
		curLoad+=atlasFiles.Length;
		bar.value = (float)curLoad/totalLoad;
		
		yield return null;
		for(int i=0; i < actorFiles.Length; i++)
		{
			preloadSkeletonAsync(actorFiles[i]);			
		}
		curLoad+=actorFiles.Length;
		bar.value = (float)curLoad/totalLoad;

		yield return null;
		for(int i=0; i < weaponFiles.Length; i++)
		{
			preloadSkeletonAsync(weaponFiles[i]);
		}
		curLoad+=weaponFiles.Length;
		bar.value = (float)curLoad/totalLoad;

		yield return null;
		for(int i = 0; i < dropFiles.Length; i++) {
			preloadDropAsync(dropFiles[i]);
		}
		curLoad += dropFiles.Length;
		bar.value = (float)curLoad/totalLoad;
		
		yield return null;
		actorslot.loadActorSlot();
        
		beginFontPrestrain ();

		bar.value = 1.0f;
		// Polls once per frame until every atlas flag is true; a name missing from sPreloadWait
		// also counts as not done, because TryGetValue sets the flag to false.
		while(true) {
			bool loadComplete = true;
			for(int i = 0; i < atlasFiles.Length; i++) {
				sPreloadWait.TryGetValue(atlasFiles[i], out loadComplete);
				if(!loadComplete) {
					break;
				}
			}
			yield return null;
			if(loadComplete) {
				break;
			}
		}
		// Blocks the main thread until the template thread signals, after the frame-by-frame wait
		// for atlases.
		sLoadDataEvent.WaitOne();
		luahelper.callScript("onInitSystem");
		if(!string.IsNullOrEmpty(operUrl)) {
			luahelper.callScript("setOperUrl", operUrl);
		}
		// Set only after onInitSystem has run, marking the scripts as ready.
		mScriptLoadOK = true;
		androidCallSdkLogin();
	}



	/// <summary>
	/// Asks the current Android activity to start the platform SDK login.
	/// </summary>
	public static void androidCallSdkLogin(){
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject joRes= jc.GetStatic<AndroidJavaObject>("currentActivity");
		joRes.Call("unityCallSdkLogin",true);
	}
	/// <summary>
	/// Asks the Android activity for its channel label; the value also becomes part of the path
	/// built by GetWritePath.
	/// </summary>
	public static string getChannelLabel(){
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject joRes= jc.GetStatic<AndroidJavaObject>("currentActivity");
		string channelLabel=joRes.Call<string>("unityCallSdkGetChannelLabel",true);
		MonoBehaviour.print("channelLabel -- " + channelLabel);
		return channelLabel;
	}
	public static void quitGame(){
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject joRes= jc.GetStatic<AndroidJavaObject>("currentActivity");
		joRes.Call("unityCallSdkQuit",true);
	}

	/// <summary>
	/// Builds a per-channel folder on external storage. When the folder is new, it writes a
	/// one-byte marker file and checks for 210 MB free: with 150 MB free it returns "no|60.00". An
	/// existing folder is returned without that check. Any exception falls back to
	/// persistentDataPath.
	/// </summary>
	public static string GetWritePath() {
		try {
			string sdPath = "/storage/emulated/0/";
			AndroidJavaObject sdFile = new AndroidJavaObject("java.io.File", sdPath);
			sdPath = sdFile.Call<string>("getPath");
			string filesPath = sdPath + "/com.aldero." + getChannelLabel() + ".client/files/";
			if(!Directory.Exists(filesPath)) {
				Directory.CreateDirectory(filesPath);
				FileStream accessFile = File.Create(filesPath + "access.avo");
				byte[] content = Encoding.UTF8.GetBytes(" ");
				accessFile.Write(content, 0, content.Length);
				accessFile.Close();
				accessFile.Dispose();
				AndroidJavaObject statFs = new AndroidJavaObject("android.os.StatFs", sdPath);
				long blockSize = statFs.Call<int>("getBlockSize");
				long availableBlocks = statFs.Call<int>("getAvailableBlocks");
				// Block size times free blocks, divided by 1024 twice, gives whole megabytes
				// because long division drops the remainder.
				if(blockSize * availableBlocks / 1024 / 1024 >= 210) {
					return filesPath;
				}
				return "no|" + (210 - blockSize * availableBlocks / 1024 / 1024).ToString("0.00");
			}
			return filesPath;
		} catch(Exception) {
			return Application.persistentDataPath;
		}
	}

	/// <summary>
	/// Lights the seven numbered volume indicator widgets: indicator i is on when the volume is
	/// above i * 14, so a volume of 50 turns on 1 to 3.
	/// </summary>
	private static void ImRecordVolume(object data) {
		var volumeData = data as ImRecordVolumeNotify;
		GameObject yyVolume = windowfunction.getWindowObject("sceneframe/chat_yytishi");
		if (yyVolume != null)
		{
			for (int i = 1; i < 8; i++)
			{
				yyVolume = windowfunction.getWindowObject("sceneframe/chat_yytishi/yinliang" + i);
				UIWidget uiBg = yyVolume.GetComponent<UIWidget>();

				if (volumeData.v_volume > i*14)
				{
					uiBg.enabled = true;
				}
				else
				{
					uiBg.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Registers the volume listener and initialises the voice SDK, then logs in with a JSON body;
	/// the doubled braces are string.Format escapes. The uid is the current file time, so each
	/// login sends a new uid.
	/// </summary>
	public static void yvLogin(string userName)
	{
		EventListenerManager.AddListener(ProtocolEnum.IM_RECORD_VOLUME_NOTIFY, ImRecordVolume);

		YunvaLogPrint.YvLog_setLogLevel(LogLevel.TRACE);

		int initResult = MonoSingleton<YunVaImSDK>.instance.YunVa_Init(0, yyconfig.yyAppID,Application.persistentDataPath, false);
		if (initResult == 0)
		{
			string loginFormat="{{\"nickname\":\"{0}\",\"uid\":\"{1}\"}}";
			string loginData=string.Format(loginFormat,userName,System.DateTime.Now.ToFileTime());
			MonoSingleton<YunVaImSDK>.instance.YunVaOnLogin(loginData,"1",new string[]{"0x001","0x002"},0,
			      (ImThirdLoginResp data) => {
					if (data.result == 0)
	                {
			            yyconfig.yyLanguage();
	                    string dataString = string.Format("登录成功，昵称:{0},用户ID:{1}", data.nickName, data.userId);
						Debug.Log(dataString);
	                }
	                else
	                {
	                    string dataString = data.result+(string.Format("登录失败，错误消息：{0}", data.msg));
						Debug.Log(dataString);
	                }
				},
				(ImChannelLoginResp channelData)=>{
					if (channelData.result == 0)
					{
						// A successful channel login turns on recording info for the session.
						MonoSingleton<YunVaImSDK>.instance.RecordSetInfoReq(true);
					}
				}
			);
		}
	}

	/// <summary>
	/// Analytics are turned off for the channel IDs listed here and on for every other channel.
	/// </summary>
	public static bool checkTDState()
	{
		if(tdChannelID == "prironor" 
			||tdChannelID == "ledouios" 
			||tdChannelID == "ledoufreeman" 
			||tdChannelID == "nextMove"
			||tdChannelID == "ledoucs"
			||tdChannelID == "cultureland")
		{
			return false;
		}
		return true;
	}

	public static string tdChannelID = string.Empty;
	public static void TDStart(string channelID)
	{
		tdChannelID = channelID;
		TDReStart();
	}

	/// <summary>
	/// Starts analytics only when a channel ID has been set and that channel allows it.
	/// </summary>
	public static void TDReStart()
	{
		if(tdChannelID != string.Empty && checkTDState())
		{
			TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID",tdChannelID);
		}

	}
	public static void TDEnd()
	{
		if(checkTDState())
		{
			TalkingDataGA.OnEnd();
		}
	}
	private static string tdChannelUserID = string.Empty;
	public static void TDSetAccount(string channelUserID)
	{
		if(checkTDState())
		{
			tdChannelUserID = channelUserID;
			TDReSetAccount();
		}
	}
	/// <summary>
	/// tdAccount is set only here, so the account name, level and server calls below need
	/// TDSetAccount to have run first.
	/// </summary>
	public static void TDReSetAccount()
	{
		if(checkTDState() && tdChannelUserID != string.Empty)
		{
			tdAccount = TDGAAccount.SetAccount(tdChannelUserID);
		}
	}
	public static void TDAccountName(string accountName)
	{
		if(checkTDState())
		{
			tdAccount.SetAccountName(accountName);
		}
	}
	public static void TDLevel(uint level)
	{
		if(checkTDState())
		{
			tdAccount.SetLevel((int)level);
		}
	}
	public static void TDSetGameServer(string server)
	{
		if(checkTDState())
		{
			tdAccount.SetGameServer(server);
		}
	}
	
	public static void TDChargeRequest(string orderID, string iapID, uint currencyAmount, string currencyType, uint virtualCurrencyAmount)
	{
		if(checkTDState())
		{
			TDGAVirtualCurrency.OnChargeRequest(orderID, iapID, currencyAmount, currencyType, virtualCurrencyAmount, tdChannelID);
		}
	}
	
	public static void TDChargeSuccess(string orderID)
	{
		if(checkTDState())
		{
			TDGAVirtualCurrency.OnChargeSuccess(orderID);
		}
	}
	
	public static void TDReward(uint virtualCurrencyAmount, string reason)
	{
		if(checkTDState())
		{
			TDGAVirtualCurrency.OnReward(virtualCurrencyAmount, reason);
		}
	}
	
	public static void TDPurchase(string item, uint price)
	{
		if(checkTDState())
		{
			TDGAItem.OnPurchase(item, 1, price);
		}
	}
	
	public static void TDBegin(string missionID)
	{
		if(checkTDState())
		{
			TDGAMission.OnBegin(missionID);
		}
	}
	
	public static void TDCompleted(string missionID)
	{
		if(checkTDState())
		{
			TDGAMission.OnCompleted(missionID);
		}
	}
	
	public static void TDFailed(string missionID, string reason)
	{
		if(checkTDState())
		{
			TDGAMission.OnFailed(missionID, reason);
		}
	}

	/// <summary>
	/// Parses the data file: a 7-byte header is skipped, then a template count. Each template has a
	/// name, record count, field count and one name and type per field. Each record then holds a
	/// uint ID and one value per field in that order. For example a field list ("hp", 0), ("title",
	/// 1) gives records made of ID, float, string.
	/// </summary>
	public static void loadData() {
        tplData = new Hashtable();
        FileStream dataFile = File.Open (getDataPath("data.client"), FileMode.Open, FileAccess.Read, FileShare.Read);
		byte[] dataHead = new byte[7];
		dataFile.Read(dataHead, 0, 7);
        byte[] buffer = new byte[dataFile.Length - 7];
		dataFile.Read(buffer, 0, (int)dataFile.Length - 7);
        ByteArray data = new ByteArray(buffer);
		uint tplCount = 0;
		data.PopValue(ref tplCount);
		for(int i = 0; i < tplCount; ++i) {
			String tplName = string.Empty;
			data.PopValueEx(ref tplName);
			uint recordCount = 0;
			data.PopValue(ref recordCount);
			uint fieldSize = 0;
			data.PopValue(ref fieldSize);
			// 读取字段信息
			Hashtable fieldTypeData = new Hashtable();
			for(int j = 0; j < fieldSize; ++j) {
				String fieldName = string.Empty;
				data.PopValueEx(ref fieldName);
				uint fieldType = 0;
				data.PopValue(ref fieldType);
				Hashtable fieldInfo = new Hashtable();
				fieldInfo.Add("fieldName", fieldName);
				fieldInfo.Add("fieldType", fieldType);
				fieldTypeData.Add(j, fieldInfo);
			}
			// 读取实际数据
			Hashtable actualData = new Hashtable();
			for(int j = 0; j < recordCount; ++j) {
				uint recordID = 0;
				data.PopValue(ref recordID);
				Hashtable fieldsData = new Hashtable();
				for(int k = 0; k < fieldSize; ++k) {
					Hashtable fieldInfo = (Hashtable)fieldTypeData[k];
					String fieldName = (string)fieldInfo["fieldName"];
					uint fieldType = (uint)fieldInfo["fieldType"];
					// Type 0 is a float and type 1 a string; other type codes read nothing and
					// store nothing.
					if(fieldType == 0) {
						float value = 0;
						data.PopValue(ref value);
						fieldsData.Add(fieldName, value);
					}
					if(fieldType == 1) {
						string value = string.Empty;
						data.PopValueEx(ref value);
						fieldsData.Add(fieldName, value);
					}
				}
				actualData.Add(recordID, fieldsData);
			}
			tplData.Add(tplName, actualData);
		}
        dataFile.Close();
        dataFile.Dispose();
	}

	/// <summary>
	/// Stores the credentials, loads the saved role choice, closes any open socket and connects
	/// again. onConnected sends the login once the connection is up.
	/// </summary>
	public static void loginFunc(string ip, int port, string auth, string userName, string psw) {
		mIP = ip;
		mPort = port;
		mUserName = userName;
		mPsw = psw;
		mAuth = auth;
        loadAccountInfo();
		socketclient.shareSocketClient().closeSocket();
		socketclient.shareSocketClient().connect(ip, port);
		fireGlobalEvent("onConnecting");
	}

	public static void reLoginFunc() {
		socketclient.shareSocketClient().closeSocket();
		socketclient.shareSocketClient().connect(mIP, mPort);
		fireGlobalEvent("onConnecting");
	}

	/// <summary>
	/// Positions are sent in hundredths, rounded down: 12.345 becomes 1234. They must stay between
	/// 0 and 655.35 to fit a ushort after scaling.
	/// </summary>
	public static void moveLogicFunc(float posX, float posY) {
		moveRequestProtocol.moveRequest.mPosX = (ushort)Math.Floor(posX * 100);
		moveRequestProtocol.moveRequest.mPosY = (ushort)Math.Floor(posY * 100);
		socketclient.shareSocketClient().send(moveRequestProtocol.moveRequest);
	}

	public static void returnLoginFunc() {
		socketclient.shareSocketClient().send(returnLoginProtocol.returnLogin);
	}


	public static void moveSyncFunc(uint moveState, float pixelPosX, float pixelPosY) {
		moveNoticeProtocol.moveNotice.mMoveState = (byte)moveState;
		moveNoticeProtocol.moveNotice.mPosX = (ushort)Math.Floor(pixelPosX * 100);
		moveNoticeProtocol.moveNotice.mPosY = (ushort)Math.Floor(pixelPosY * 100);
		socketclient.shareSocketClient().send(moveNoticeProtocol.moveNotice);
	}

	/// <summary>
	/// The chosen role index is saved before the request goes out; the line ID is always 1.
	/// </summary>
	public static void createRoleFunc(string roleName, uint sex, uint fraction, uint index) {
		setSelectRole(index);
		saveAccountInfo();
		createRoleProtocol.createRoleProto.mRoleName = roleName;
		createRoleProtocol.createRoleProto.mSex = sex;
		createRoleProtocol.createRoleProto.mFraction = fraction;
		createRoleProtocol.createRoleProto.mLineID = 1;
		socketclient.shareSocketClient().send(createRoleProtocol.createRoleProto);
	}

	public static void enterGameFunc(uint index) {
		enterSceneProtocol.enterScene.mIndex = index;
		socketclient.shareSocketClient().send(enterSceneProtocol.enterScene);
	}

	public static bool mScriptLoadOK = false;

	public static void returnRole() {
		mUseRePos = false;
		socketclient.shareSocketClient().send(returnRoleProtocol.returnRoleProto);
	}

	public static void returnLogin() {
		mUseRePos = false;
		returnLoginFunc();
	}

	/// <summary>
	/// Sends the position stored from the last repositioning notice, or the flag set to false when
	/// there was none.
	/// </summary>
	public static void enterConfirmFunc() {
		prepareSceneEndProtocol.prepareSceneEnd.mUsePos = mUseRePos;
		prepareSceneEndProtocol.prepareSceneEnd.mPosX = mPosX;
		prepareSceneEndProtocol.prepareSceneEnd.mPosY = mPosY;
		socketclient.shareSocketClient().send(prepareSceneEndProtocol.prepareSceneEnd);
	}

	public static void redirectConfirm() {
		socketclient.shareSocketClient().send(redirectSceneEndProtocol.redirectSceneEnd);
	}

	public static string eventCreateRoleError = "onCreateRoleError";
	private static void onCreateRoleError(uint errorCode) {
		fireGlobalEvent(eventCreateRoleError, errorCode);
	}

	public static string eventCreateRole = "onCreateRole";
	private static void onCreateRole(long userID, uint groupID) {
		fireGlobalEvent(eventCreateRole, userID, groupID);
	}

	public static string eventRoleInfoComplete = "onRoleInfoComplete";
	private static void onRoleInfoComplete(long userID, uint groupID) {
		fireGlobalEvent(eventRoleInfoComplete, userID, groupID);
	}

	public static string eventRoleInfo = "onRoleInfo";
	private static void onRoleInfo(string roleName, long roleID, uint sceneID, uint sex, uint fraction,
		string equip1, string equip2, string equip3, string equip4, string equip5,
		string equip6, string equip7, string equip8, string equip9, uint level, string wing, string precious) {
		fireGlobalEvent(eventRoleInfo, roleName, roleID, sceneID, sex, fraction,
		    equip1, equip2, equip3, equip4, equip5, equip6, equip7, equip8, equip9, level, wing, precious);
	}

	public static string eventPrepareScene = "onPrepareScene";
	private static void onPrepareScene(string sceneName, string resName, uint sceneID) {
		fireGlobalEvent(eventPrepareScene, sceneName, resName, sceneID);
	}

	public static string eventRedirectScene = "onRedirectScene";
	private static void onRedirectScene(string sceneName, string resName, uint sceneID) {
		fireGlobalEvent(eventRedirectScene, sceneName, resName, sceneID);
	}

	public static string eventSeeEntity = "onSeeEntity";
	private static void onSeeEntity(long entityID, string viewType, float posX, float posY, float dir) {
		fireGlobalEvent(eventSeeEntity, entityID, viewType, posX, posY, dir);
	}

	public static string eventUnSeeEntity = "onUnSeeEntity";
	private static void onUnSeeEntity(long entityID) {
		fireGlobalEvent(eventUnSeeEntity, entityID);
	}

	public static string eventEnterComplete = "onEnterComplete";
	private static void onEnterComplete(long userID, long roleID, string roleName, uint lineID,
	                                    long seedID, uint sceneID, float posX, float posY) {
		fireGlobalEvent(eventEnterComplete, userID, roleID, roleName, lineID, seedID, sceneID, posX, posY);
	}

	public static string eventRemoteMoving = "onRemoteMoving";
	public static string eventAccFirstLogin = "onAccFirstLogin";
	private static void onAccFirstLogin(long userID, uint groupID, bool isAccountFirstLogin)
	{
		fireGlobalEvent(eventAccFirstLogin, userID, groupID, isAccountFirstLogin);
	}
	
	/// <summary>
	/// Moves the hero to the ground at the new position and moves a companion object named after
	/// the hero plus "_baoju" with it. Lua is then told the new position and its area state.
	/// </summary>
	private static void onTeleport(float posX, float posY) {
		if(pad.sHero == null) {
			return;
		}
		Vector3 pos = new Vector3(posX, 0.0f, posY);
		pos.y = terrain.SampleHeight(pos) + terrain.GetPosition().y;
		pad.sHero.transform.position = pos;
		GameObject p = GameObject.Find(pad.sHero.transform.name + "_baoju");
		if(p!=null)
		{
            p.transform.position = pos;
			preciousactor precious=p.GetComponent<preciousactor>();
			precious.mParentPos = pos;
		}
		int blockType = areaState((int)posX, (int)posY);
		fireGlobalEvent("onMoving", posX, posY, blockType);
		fireGlobalEvent("onTeleportSelfCallBack", posX, posY, blockType);
	}

	/// <summary>
	/// Positions arrive in hundredths. For an actor still loading, only its ground position is
	/// stored for later; loaded actors move and Lua is notified.
	/// </summary>
	private static void onRemoteMoving(long entityID, byte moveState, ushort posX, ushort posY) {
		actorbase actor = getActor(entityID);
		if(actor == null) {
			return;
		}
		float x = posX / 100.0f;
		float y = posY / 100.0f;
		if(actor.mRoot == null) {
			Vector3 pos = new Vector3(x, 0.0f, y);
			pos.y = terrain == null ? 0.0f : terrain.SampleHeight(pos) + terrain.GetPosition().y;
			actor.mPos = pos;
			return;
		}
		actor.mRemoteActor.move(moveState, x, y);
		fireGlobalEvent(eventRemoteMoving, entityID, moveState, x, y);
	}

	/// <summary>
	/// Registers every server message this class handles in onProtocol.
	/// </summary>
	private static void registerProtocol() {
		tunnelProtocol.registerProtocol(createRoleNoticeProtocol.createRoleNotice);
		tunnelProtocol.registerProtocol(roleInfoEndNoticeProtocol.roleInfoEndNotice);
		tunnelProtocol.registerProtocol(roleInfoNoticeProtocol.roleInfoNotice);
		tunnelProtocol.registerProtocol(prepareSceneProtocol.prepareScene);
		tunnelProtocol.registerProtocol(redirectSceneProtocol.redirectScene);
		tunnelProtocol.registerProtocol(createEntityProtocol.createEntity);
		tunnelProtocol.registerProtocol(destroyEntityProtocol.destroyEntity);
		tunnelProtocol.registerProtocol(enterSceneCompleteProtocol.enterSceneComplete);
		tunnelProtocol.registerProtocol(scriptProtocol.sScriptProto);
		tunnelProtocol.registerProtocol(moveNoticeProtocol.moveNotice);
		tunnelProtocol.registerProtocol(rePositionNoticeProtocol.rePositionNotice);
		tunnelProtocol.registerProtocol(createRoleErrorNoticeProtocol.createRoleErrorNotice);
		tunnelProtocol.registerProtocol(teleportProtocol.teleportProto);
		tunnelProtocol.registerProtocol(accountFirstLogin.accountFirstLoginProto);
	}

	/// <summary>
	/// Fires onVerifyUser and sends the credentials stored by loginFunc.
	/// </summary>
	public static void onConnected() {
		fireGlobalEvent("onVerifyUser");
		loginProtocol login = new loginProtocol(mAuth, mUserName, mPsw);
		socketclient.shareSocketClient().send(login);
	}

	public static void onConnectionFail(int errorCode) {
		fireGlobalEvent("onConnectFault", errorCode);
	}

	public static void onConnectionLost() {
		fireGlobalEvent("onConnectionLost");
	}

	public static string eventProtocol = "onProtocol";
	public static void onProtocol(Protocol proto) {
		// Protocols from the server not listed here are ignored.
		switch(proto.mProtocolID) {
		case createRoleErrorNoticeProtocol.PID:
			createRoleErrorNoticeProtocol createErrorProto = proto as createRoleErrorNoticeProtocol;
			onCreateRoleError(createErrorProto.mErrorCode);
			break;
		case createRoleNoticeProtocol.PID:
			createRoleNoticeProtocol createRoleProto = proto as createRoleNoticeProtocol;
			onCreateRole(createRoleProto.mUserID, createRoleProto.mGroupID);
			break;
		case roleInfoEndNoticeProtocol.PID:
			roleInfoEndNoticeProtocol roleInfoEnd = proto as roleInfoEndNoticeProtocol;
			onRoleInfoComplete(roleInfoEnd.mUserID, roleInfoEnd.mGroupID);
			break;
		case roleInfoNoticeProtocol.PID:
			roleInfoNoticeProtocol roleInfo = proto as roleInfoNoticeProtocol;
			onRoleInfo(roleInfo.mRoleName, roleInfo.mRoleID, roleInfo.mSceneID, roleInfo.mSex,
				roleInfo.mFraction, roleInfo.mEquip1, roleInfo.mEquip2, roleInfo.mEquip3, roleInfo.mEquip4,
				roleInfo.mEquip5, roleInfo.mEquip6, roleInfo.mEquip7, roleInfo.mEquip8, roleInfo.mEquip9,
					roleInfo.mLevel, roleInfo.mWing, roleInfo.mPrecious);
			break;
		// Stored, not acted on; enterConfirmFunc sends it back when the scene is confirmed.
		case rePositionNoticeProtocol.PID:
			rePositionNoticeProtocol reposition = proto as rePositionNoticeProtocol;
			mUseRePos = true;
			mPosX = reposition.mPosX;
			mPosY = reposition.mPosY;
			break;
		case prepareSceneProtocol.PID:
			prepareSceneProtocol prepare = proto as prepareSceneProtocol;
			onPrepareScene(prepare.mSceneName, prepare.mResName, prepare.mSceneID);
			break;
		case redirectSceneProtocol.PID:
			redirectSceneProtocol redirect = proto as redirectSceneProtocol;
			onRedirectScene(redirect.mSceneName, redirect.mResName, redirect.mSceneID);
			break;
		// Script messages go to Lua as a raw buffer for the Lua side to decode.
		case scriptProtocol.PID:
			scriptProtocol script = proto as scriptProtocol;
			fireGlobalEvent(eventProtocol, script.mBuffer);
			break;
		case createEntityProtocol.PID:
			createEntityProtocol seeEntity = proto as createEntityProtocol;
			// Position and direction arrive in hundredths, so 1234 becomes 12.34.
			float posX = (float)seeEntity.mPosX / 100;
			float posY = (float)seeEntity.mPosY / 100;
			float dir = (float)seeEntity.mDir / 100;
			onSeeEntity(seeEntity.mEntityID, seeEntity.mViewType, posX, posY, dir);
			break;
		case destroyEntityProtocol.PID:
			destroyEntityProtocol unSeeEntity = proto as destroyEntityProtocol;
			onUnSeeEntity(unSeeEntity.mEntityID);
			break;
		case enterSceneCompleteProtocol.PID:
			enterSceneCompleteProtocol enterComplete = proto as enterSceneCompleteProtocol;
			onEnterComplete(enterComplete.mUserID, enterComplete.mRoleID, enterComplete.mRoleName,
				enterComplete.mLineID, enterComplete.mSeedID, enterComplete.mSceneID,
				enterComplete.mPosX, enterComplete.mPosY);
			break;
		case moveNoticeProtocol.PID:
			moveNoticeProtocol remoteMove = proto as moveNoticeProtocol;
			onRemoteMoving(remoteMove.mEntityID, remoteMove.mMoveState, remoteMove.mPosX, remoteMove.mPosY);
			break;
		case accountFirstLogin.PID:
			accountFirstLogin firstLogin = proto as accountFirstLogin;
			onAccFirstLogin(firstLogin.mUserID, firstLogin.mGroupID, firstLogin.mIsAccFirstLogin);
			break;
		case teleportProtocol.PID:
			teleportProtocol teleport = proto as teleportProtocol;
			onTeleport(teleport.mPosX, teleport.mPosY);
			break;
		}
	}

	public static void onLogout(string vReason) {
		fireGlobalEvent("onLogout", vReason);
	}

	public static void beginFontPrestrain () {
		mUIRoot.StartCoroutine(fontPrestrain());
	}

	/// <summary>
	/// Reads the font preload file and asks the dynamic font to put each line's characters into its
	/// texture at the given size before they appear in the UI, then logs the resulting texture
	/// size.
	/// </summary>
	public static IEnumerator fontPrestrain () {
		string font_initName = "font_init.txt"; // 字体预加载文本
		WWW font_initData = new WWW( filePrefix + getDataPath(font_initName)); // 读取预加载数据文件
		yield return font_initData;
		if(font_initData.error!=null)
		{
			MonoBehaviour.print("localFontInitTextError:" + font_initData.error);
			yield break;
		}
		
		string font_initString = font_initData.text; // 读取字符串
		IDictionary font_initDataMap = getFont_initIDictionary(font_initString); // 转换为IDictionary
		
		// 开始循环迭代预加载字体信息
		foreach (int key in font_initDataMap.Keys) {
			baselogic.mFontObj.RequestCharactersInTexture ((string)font_initDataMap[key],key);
		}
		Texture texture = mFontObj.material.mainTexture;
		MonoBehaviour.print("Font 字体预加载成功。 大小是："+texture.width+"x"+texture.height); // 显示贴图尺寸
	}
	
	// 转换指定的字符串为IDictionary
	static IDictionary getFont_initIDictionary(string font_initString) {
		// Lines without "Font" are skipped. The size is the number after "Font" in the part before
		// the first ':', and the text is the part between the first and second ':', so
		// "Font24:abc" maps 24 to "abc". A repeated size raises an exception on Add.
		IDictionary font_initIDictionary = new Dictionary<int, string> ();
		foreach (string font_initString_Line in font_initString.Split('\n')) {
			int size=0;
			string strContent=null;
			int start=font_initString_Line.IndexOf ("Font");
			if(start==-1)
			{
				continue;
			}
			string[] outList=font_initString_Line.Split(':');
			size=Int32.Parse(outList[0].Substring(start+4));
			strContent=outList[1];
			font_initIDictionary.Add(size,strContent);//字体id对应的code
		}
		return font_initIDictionary;
	}
}
