/*
 * A Unity component at the root of the UI that boots the client and then drives input and
 * background requests each frame. Start finds and parks the cameras, loads the fonts and shows the
 * resupdateframe layout, taking them from the app package on first run or from the write path once
 * that bundle has been stored there. Update watches screen size, pumps the socket, turns
 * one-finger taps into entity hit tests and two-finger pinches into camera distance, and passes
 * any finished HTTP result to Lua. openUrl hands a URL to a worker thread; the worker and Update
 * share the lock and the static result fields. The power-saving methods record the system
 * brightness before dimming and restore it on leaving.
 */
using System;
using System.Net;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;
using LuaInterface;
using ZalroRia;

public class uiparent : MonoBehaviour
{
	/// <summary>
	/// Brightness to restore on leaving low-brightness mode; it is read at Start and again on each
	/// real entry into low brightness.
	/// </summary>
	private float sysBrightness=0.5f;
	public static ObjectPool labelPool;

	/// <summary>
	/// Finger distance from the previous two-finger frame; 0 means there is no earlier sample yet.
	/// </summary>
	private float mPreDist=0;
	
	/// <summary>
	/// Screen size last seen; both 0 means it has not been sampled, which Update fills on its first
	/// frame.
	/// </summary>
	private int lastScreenHeight;
	private int lastScreenWidth;

	/// <summary>
	/// Screen size sampled in the current frame.
	/// </summary>
	private int tScreenHeight;
	private int tScreenWidth;

	//当前是否在低亮度模式
	private bool isLowBrightness=false;

	//当前是否点中屏幕
	private bool onTouch=false;


	/// <summary>
	/// Each named prefab must be in the bundle: if Load returns null, or an object that is not a
	/// GameObject, the cast yields null and the GetComponent call throws, so later fonts stay
	/// unset.
	/// </summary>
	private void loadFnt(AssetBundle fontBundle)
	{
		GameObject fontObj1 = fontBundle.Load ("bjFnt") as GameObject;
		baselogic.mBJFont = fontObj1.GetComponent<UIFont>();
		
		GameObject fontObj2 = fontBundle.Load ("hxbjFnt") as GameObject;
		baselogic.mHXBJFont = fontObj2.GetComponent<UIFont>();
		
		GameObject fontObj3 = fontBundle.Load ("zybjFnt") as GameObject;
		baselogic.mZYBJFont = fontObj3.GetComponent<UIFont>();
		
		GameObject fontObj4 = fontBundle.Load ("zmbjFnt") as GameObject;
		baselogic.mZMBJFont = fontObj4.GetComponent<UIFont>();
		
		GameObject fontObj5 = fontBundle.Load ("ptFnt") as GameObject;
		baselogic.mPTFont = fontObj5.GetComponent<UIFont>();
		
		GameObject fontObj6 = fontBundle.Load ("hxFnt") as GameObject;
		baselogic.mHXFont = fontObj6.GetComponent<UIFont>();
		
		GameObject fontObj7 = fontBundle.Load ("zmFnt") as GameObject;
		baselogic.mZMFont = fontObj7.GetComponent<UIFont>();
		
		GameObject fontObj8 = fontBundle.Load ("zyFnt") as GameObject;
		baselogic.mZYFont = fontObj8.GetComponent<UIFont>();
		
		GameObject fontObj9 = fontBundle.Load ("ddFnt") as GameObject;
		baselogic.mDDFont = fontObj9.GetComponent<UIFont>();

		GameObject fontObj10 = fontBundle.Load ("kfFnt") as GameObject;
		baselogic.mKFFont = fontObj10.GetComponent<UIFont>();

		GameObject fontObj11 = fontBundle.Load ("jjFnt") as GameObject;
		baselogic.mJJFont = fontObj11.GetComponent<UIFont>();

		GameObject fontObj12 = fontBundle.Load ("jxFnt") as GameObject;
		baselogic.mJXFont = fontObj12.GetComponent<UIFont>();

		GameObject fontObj13 = fontBundle.Load ("zlFnt") as GameObject;
		baselogic.mZLFont = fontObj13.GetComponent<UIFont>();

		GameObject fontObj14 = fontBundle.Load ("zl2Fnt") as GameObject;
		baselogic.mZL2Font = fontObj14.GetComponent<UIFont>();
	}



	/// <summary>
	/// Runs as a coroutine so the package reads through WWW can be awaited in order: atlas, then
	/// fonts, then layout.
	/// </summary>
	IEnumerator Start()
	{
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		baselogic.mUIRoot = this;
		baselogic.mCGCamera = GameObject.Find ("cgCamera");
		baselogic.mCamera = GameObject.Find ("MainCamera");
        baselogic.mCGUICamera = GameObject.Find("cguiCamera");
		baselogic.mUICamera = GameObject.Find ("uiCamera");
		baselogic.mDemoCamera = GameObject.Find ("DemoCamera");
		// These objects must already exist in the scene, since Find returns null and SetActive
		// would then throw.
		baselogic.mCGUICamera.SetActive (false);
		baselogic.mCamera.SetActive (false);
		baselogic.mCGCamera.SetActive (false);

		//写路径
		baselogic.writePath = baselogic.GetWritePath ();
		sysBrightness = ApiDLL.GetBrightness ();

		// The bundle's presence in the write path selects the source; without it, everything is
		// read from inside the package via a jar: URL.
		if (!File.Exists (baselogic.writePath + "/assetbundles/ui/resupdateframe.assetbundle"))
		{
			WWW loadRes = new WWW ("jar:file:///" + Application.dataPath
			                       + "!/assets" + baselogic.atlasPath + "updateui.assetbundle");
			yield return loadRes;
			UIAtlas uiAtlas = null;
			if(loadRes.error == null)
			{
				GameObject atlasObject = (GameObject) loadRes.assetBundle.mainAsset;
				uiAtlas = atlasObject.GetComponent<UIAtlas>();
	        	baselogic.sAtlas.Add("updateui", new baselogic.atlasLoad(uiAtlas, loadRes.assetBundle));
				// Unload(false) drops the bundle data but keeps loaded assets, so the atlas stored
				// in sAtlas stays usable.
				loadRes.assetBundle.Unload(false);
			}
			else
			{
				Debug.Log("图集 - updateui - 没有找到");
				// Ends Start early, so fonts, pool and layout are never loaded.
				yield break;
			}

			loadRes = new WWW ("jar:file:///" + Application.dataPath
				+ "!/assets/assetbundles/ui/font.assetbundle");
			yield return loadRes;
			if(loadRes.error == null)
			{
				// This font becomes the trueTypeFont of every active label that loadLayout
				// creates.
				baselogic.mFontObj = loadRes.assetBundle.Load("WRHT") as Font;		
				loadFnt(loadRes.assetBundle);	
				loadRes.assetBundle.Unload(false);
			}
			else
			{
				Debug.Log("字体  - 没有找到");
				yield break;
			}

			//更新资源
			labelPool = new ObjectPool(100);
			labelPool.Init();
			// No parent is given, and the atlas loaded above is applied to every active sprite of
			// the layout.
			base.StartCoroutine(loadLayout("resupdateframe", null, "resupdateframe", uiAtlas));
		}
		else
		{
			AssetBundle fontBundle = baselogic.getFileAssetBundles("/assetbundles/ui/font.assetbundle");
			baselogic.mFontObj = fontBundle.Load("WRHT") as Font;		
			loadFnt(fontBundle);	
			fontBundle.Unload(false);

			labelPool = new ObjectPool(100);
			labelPool.Init();	
			// Only this branch hides the pool object.
			labelPool.mGo.SetActive(false);
			baselogic.loadLayout("resupdateframe", null, "resupdateframe");
			yield return null;
		}
	}

	/// <summary>
	/// Loads the bundle "/assetbundles/ui/&lt;resName&gt;.assetbundle" from the package, e.g.
	/// resName "resupdateframe" gives ".../assetbundles/ui/resupdateframe.assetbundle". A copy is
	/// added under the parent window, or under its uiview container if it has one, named winName,
	/// tagged with resName, and restyled with the shared font and the given atlas.
	/// </summary>
	public IEnumerator loadLayout(string resName, string parent, string winName, UIAtlas atlas)
	{
		GameObject parentObj = null;
		if (parent != null)
		{
			parentObj = windowfunction.getWindowObject(parent);
		}
		if (parentObj != null && parentObj.GetComponent<uiview>() != null)
		{
			parentObj = parentObj.GetComponent<uiview>().getContainer();
		}

		baselogic.uiLoad load = null;
		// textBuilder is a shared static builder, so its length is cleared before the path is
		// built.
		actorbase.textBuilder.Length=0;
		actorbase.textBuilder.Append("/assetbundles/ui/");
		actorbase.textBuilder.Append(resName);
		actorbase.textBuilder.Append(".assetbundle");
		WWW loadRes = new WWW("jar:file:///" + Application.dataPath
										      + "!/assets" + actorbase.textBuilder.ToString());
		yield return loadRes;
		AssetBundle uiBundle = loadRes.assetBundle;
		// A missing bundle only logs and stops; nothing is added to the scene.
		if (uiBundle == null)
		{
			Debug.Log("layout - " + resName + " - 不存在");
			yield break;
		}

		GameObject uiProto = (GameObject) uiBundle.mainAsset;
		StringHolder holder = uiBundle.Load("uiatlas", typeof(StringHolder)) as StringHolder;

		// Unloaded only after mainAsset and the holder were taken, so both stay valid.
		uiBundle.Unload(false);

		//加载布局信息
		load = new baselogic.uiLoad(uiProto, holder);
		
		//加载布局GameObject
		GameObject uiChild = NGUITools.AddChild(parentObj, load.mUIProto);
		uiChild.name = winName;
		uidata data =  uiChild.AddComponent<uidata>();
		data.mResName = resName;
		
		// The prototype's world position becomes the child's local position.
		uiChild.transform.localPosition = load.mUIProto.transform.position;
		
		//修改所有Label的字体
		foreach(UILabel label in uiChild.GetComponentsInChildren<UILabel>(false))
		{
			label.trueTypeFont = baselogic.mFontObj;
		}
		
		//修改所有Sprite的图集 
		UISprite[] allSprites = uiChild.GetComponentsInChildren<UISprite>(false);
		int index=0;
		foreach(UISprite sprite in allSprites)
		{
			sprite.atlas = atlas;
			index++;
		}
	}

	void OnDestroy()
	{
		baselogic.TDEnd ();
	}
	
	void OnApplicationQuit() 
	{
		socketclient.shareSocketClient ().closeSocket ();
		OnLeavePowerSaving ();
	}
	
	/// <summary>
	/// Lua is told only once scripts are loaded; power saving is then left, restoring brightness,
	/// 30 fps and volume.
	/// </summary>
	void OnApplicationPause()
	{
		if (baselogic.mScriptLoadOK)
		{
			luahelper.callScript("onApplicationPause");
		}
		OnLeavePowerSaving ();
	}

	void OnApplicationFocus(bool hasFocus)
	{
		// Tracking sessions are restarted or ended only when focus actually changes.
		if (baselogic.onFocus != hasFocus)
		{
			if (hasFocus)
			{
				baselogic.TDReStart();
                baselogic.TDReSetAccount();
			}
			else
			{
				baselogic.TDEnd();
			}
		}
		baselogic.onFocus = hasFocus;
	}

	void Update()
	{
		if (lastScreenHeight==0 && lastScreenWidth==0)
		{
			lastScreenHeight = Screen.height;
			lastScreenWidth = Screen.width;
		}

		tScreenHeight = Screen.height;
		tScreenWidth = Screen.width;
		// A resize calls the Lua function once with false and stores the new size, so it fires
		// only once per change.
		if (tScreenHeight!=lastScreenHeight || tScreenWidth!=lastScreenWidth)
		{
			luahelper.callScript("setShowLevelCallBack", false);
			lastScreenHeight = Screen.height;
			lastScreenWidth = Screen.width;
		}

		socketclient.shareSocketClient().Update();
		systemfunction.onUpdate();

		if (Input.touchCount == 1)
		{
			// onTouchBegin fires even over UI; the hit test and onTouchEntity run only for touches
			// off the UI.
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				BeginTouch();
				//GUI被点击
				if (UICamera.isOverUI)
				{
				    // Returning here also skips Escape handling, pinch and HTTP delivery for this
				    // frame.
				    return;
				}

				long id = baselogic.hitTest(Input.GetTouch(0).position);
				baselogic.fireGlobalEvent("onTouchEntity", id);
			}
		}
		else
		{
			if (Input.touchCount == 0)
			{
				// onTouchEnd fires only after every finger is lifted and a touch had begun.
				if (onTouch) EndTouch();
			}
		}
		
		if (Input.GetKeyDown(KeyCode.Escape) && baselogic.mScriptLoadOK)
		{
			baselogic.quitGame ();
		}

		// Pinch zoom: the change in distance divided by 10 is added to CamLength, clamped to [10,
		// 20]. With fingers moving from 300 to 250 pixels apart, (300-250)/10 = 5 is added, so
		// bringing fingers together raises CamLength.
		if (baselogic.onFocus && Input.touchCount == 2)
		{
			BeginTouch();
			//GUI被点击
			if (UICamera.isOverUI)
			{
				return;
			}
			Vector2 pos0 = Input.GetTouch(0).position;
			Vector2 pos1 = Input.GetTouch(1).position;
			float distance = (pos0-pos1).magnitude;
			if (mPreDist==0)
			{
				mPreDist = distance;
			}
			if (mPreDist!=distance)
			{
				localactor.CamLength = Mathf.Max(10f, localactor.CamLength + (mPreDist-distance)/10);
				localactor.CamLength = Mathf.Min(20f, localactor.CamLength);
			}
			mPreDist = distance;
		}
		else
		{
			// Reset so the next pinch starts from its own first distance instead of jumping.
			mPreDist = 0;
		}

		bool lockTaken = false;
		try
		{
			// A zero timeout keeps the main thread from blocking; if the worker holds the lock,
			// delivery waits for a later frame.
			lockTaken = Monitor.TryEnter(mLockHttp, 0);
			if (lockTaken && mOpenResult != null)
			{
				if (mOpenCallback != null)
				{
					// The callback gets the body or error text plus the success flag, and is
					// cleared so each result is delivered once.
					luahelper.callScript(mOpenCallback, mOpenResult, mOpenBool);
					mOpenCallback = null;
				}
				mOpenResult = null;
			}
		}
		catch (UnityException e)
		{
			Debug.Log(e.Message);
		}
		finally
		{
			if (lockTaken) Monitor.Exit(mLockHttp);
		}
	}

	/// <summary>
	/// Lock shared by the worker thread and Update around mOpenResult and mOpenBool.
	/// </summary>
	private static UnityEngine.Object mLockHttp = new UnityEngine.Object();
	private static string mOpenResult = null;
	private static bool mOpenBool=false;
	public static string mOpenCallback = null;
	public static string mOpenURL = null;

	/// <summary>
	/// Runs on a worker thread and reads the static URL. A GET with a 5-second timeout stores the
	/// body and true; a response other than OK stores empty text with true; an exception stores its
	/// message with false.
	/// </summary>
	private static void QueryOpenUrlThread()
    {    	
    	if (!string.IsNullOrEmpty(mOpenURL))
		{
			string result = string.Empty;
			HttpWebRequest myrq = (HttpWebRequest)HttpWebRequest.CreateDefault(new System.Uri(mOpenURL));
			try
			{
				myrq.Method = "GET";
				myrq.Timeout = 5000;
				myrq.KeepAlive = false;
				HttpWebResponse rp = (HttpWebResponse)myrq.GetResponse();
				if (rp.StatusCode == HttpStatusCode.OK)
				{
					using (StreamReader sr = new StreamReader(rp.GetResponseStream()))
					{
						result = sr.ReadToEnd();
					}
				}
				myrq.Abort();
				rp.Close();

				Monitor.Enter (mLockHttp);
				mOpenBool = true;
				mOpenResult = result;
				Monitor.Exit (mLockHttp);
				return;
			}
			catch (Exception e)
			{
				Debug.Log(e);
				myrq.Abort();

				Monitor.Enter (mLockHttp);
				mOpenBool = false;
				mOpenResult = e.Message;
				Monitor.Exit (mLockHttp);
				return;
			}
		}
    }

    /// <summary>
    /// A second call before the first thread finishes overwrites the shared URL and callback.
    /// </summary>
    public static void openUrl(string vURL, string vCallback)
    {
		mOpenURL = vURL;
		mOpenCallback = vCallback;
		Thread openUrlThread = new Thread(new ThreadStart(QueryOpenUrlThread));
    	openUrlThread.Start();
    }

    //进入省电模式
	public void OnEnterPowerSaving()
	{
		print ("进入省电模式");
		OnEnterLowBrightness ();
		Application.targetFrameRate = 15;
		AudioListener.volume = 0;
	}
	
	//离开省电模式
	public void OnLeavePowerSaving()
	{
		print ("离开省电模式");
		OnLeaveLowBrightness ();
		Application.targetFrameRate = 30;
		AudioListener.volume = 1;
	}

	//进入低亮度模式
	public void OnEnterLowBrightness()
	{
		print ("进入低亮度模式");
		// The guard keeps a repeated entry from recording the dimmed 0.02 as the brightness to
		// restore.
		if (!isLowBrightness)
		{
			isLowBrightness = true;
			sysBrightness = ApiDLL.GetBrightness ();
			ApiDLL.SetBrightness (0.02f);
		}
	}
	
	//离开低亮度模式
	public void OnLeaveLowBrightness()
	{
		print ("离开低亮度模式");
		// Always restores the stored brightness, even when low-brightness mode was not entered.
		isLowBrightness = false;
		ApiDLL.SetBrightness (sysBrightness);
	}

	void BeginTouch()
	{
		baselogic.fireGlobalEvent ("onTouchBegin");
		onTouch = true;
	}

	void EndTouch()
	{
		baselogic.fireGlobalEvent ("onTouchEnd");
		onTouch = false;
	}

	public void Exit()
	{
		// Calls unityCallOnPause on the current Android activity, then ends the process through
		// Lua os.exit(0).
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("unityCallOnPause");
		luahelper.luaModule.DoString ("os.exit(0)", "exit");
	}
}
