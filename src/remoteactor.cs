/*
 * Drives a scene actor's on-screen presentation from outside calls: animator parameters and
 * states, movement toward one target or along a queued path, and NGUI overlays (name label,
 * relation and level icons, stacked titles, a three-layer HP bar, a timed speech bubble). Callers
 * set goals through move, pushPath, hangName, hangHPBar, talk and hangTitle. FixedUpdate then
 * projects the name and HP-bar slots into UI space on each physics step and advances the movement.
 * Most overlays hang under the shared UI parent or the name label rather than under the actor, so
 * OnDestroy removes them by hand and returns the name label to uiparent.labelPool.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class remoteactor : MonoBehaviour
{
	/// <summary>
	/// Full state paths, hashed lazily in behit and compared with the current layer-0 state; only
	/// these three states let a hit reaction start.
	/// </summary>
	public static string stateStand = "Base Layer.stand";
	public static string stateStandBy = "Base Layer.standby";
	public static string stateWounded = "Base Layer.wounded";
	
	/// <summary>
	/// Passed to Animator.Play in behit, so it must name a state in the controller.
	/// </summary>
	public static string triggerWounded = "wounded";
	public static string triggerTalk = "talk";
	
	/// <summary>
	/// State names played by death and relive.
	/// </summary>
	public static string actionDeath = "death";
	public static string actionStand = "stand";
	
	/// <summary>
	/// Animator parameter names: inBattle and mHold are bools, mState is an integer that receives
	/// actorState values.
	/// </summary>
	public static string inBattle = "inBattle";
	public static string inHold = "mHold";
	public static string inState = "mState";

	/// <summary>
	/// Sprite names in the "ui1" atlas, one per HP bar stage; the front bar uses index (stage-1)%4
	/// and the back bar (stage-2)%4.
	/// </summary>
	private static string[] mHpName = {"monsterhp1", "monsterhp2", "monsterhp3", "monsterhp4"};
	
    public long mEntityID;
	
    /// <summary>
    /// mTarget is a ground-plane point with y kept at 0, and mDirection is the unit vector toward
    /// it, fixed when move is called.
    /// </summary>
    private Vector3 mTarget;
    private Vector3 mDirection;
	private Animator mAnim;
    /// <summary>
    /// State passed to move; FixedUpdate ends a direct move on arrival only while this is
    /// ACTOR_STATE_NORMAL.
    /// </summary>
    private int mState = (int)MathDefine.actorState.ACTOR_STATE_NORMAL;
    public string mViewType = string.Empty;
	
    private bool mIsDeath = false;
    public float rotateSpeed = 0.2f;
    public float mSpeed = 5.0f;
	
	/// <summary>
	/// Fill amount and visibility flag for the HP bar; once hangHPBar sets the flag, FixedUpdate
	/// keeps repositioning the bar pieces.
	/// </summary>
	private float mHPBarValue = 0.0f;
	private bool mHPBarShow = false;
	
	public bool mIsMoving;
	
    private GameObject mRelationSign;
    private GameObject mBackSprite;
    private GameObject mBloodSign;
	private GameObject mHPBar;
	private GameObject mHPBarBack;
	private GameObject mHPBarUnder;
	private GameObject mHPBarSlot;
    private GameObject mNameObject;
    private GameObject mNameSlot;
    private GameObject mUnionTitle;
    private GameObject mCrossRank;
	private GameObject mLookAt = null;
	private GameObject mSelectEffect;
	
    /// <summary>
    /// titleeffect entries, with the "Label" title first and the rest in ascending priority; the
    /// layout loops stack them upward in list order.
    /// </summary>
    private System.Collections.ArrayList mTitleObj = new System.Collections.ArrayList();
    private UILabel mNameLabel;
	private UILabel mTalkLabel;
    private GameObject mTalkFrame;
	/// <summary>
	/// Seconds left before the speech bubble is removed; talkFrame resets it to 3 and FixedUpdate
	/// counts it down.
	/// </summary>
	private float mTalkTick = 3f;
	/// <summary>
	/// Zero-based sprite index currently shown on the front bar, compared so that sprites are
	/// swapped only when the stage changes.
	/// </summary>
	private int mHpBarStage = 0;
	/// <summary>
	/// Path state: mInPathing stays true while queued PathNodes remain, and mPathIndex points at
	/// the node being approached.
	/// </summary>
	private bool mInPathing = false;
	private int mPathIndex = 0;
	private ArrayList mPathList = new ArrayList();
	/// <summary>
	/// Slot returned by labelPool.GetLabel in hangName; it stays -1 until a label is taken and is
	/// handed back in OnDestroy.
	/// </summary>
	private int poolIndex = -1;
	public actorbase mActor;
	/// <summary>
	/// Hash caches shared by all instances; 0 means the hash has not been computed yet.
	/// </summary>
	private static int standHash = 0;
	private static int standByHash = 0;
	private static int woundedHash = 0;
	
	/// <summary>
	/// Cleared while a sound's cooldown runs, so playSound drops overlapping requests.
	/// </summary>
	private bool canSound = true;
	
	public bool isFreezing = false;  
	/// <summary>
	/// Yaw captured in Start, which lookToDir restores.
	/// </summary>
	public float initDir;
	
	private void Start()
	{
		initDir = gameObject.transform.eulerAngles.y;
	}
	
    void Awake()
	{		
		// The UI parent is static and shared, so only the first actor to wake looks it up.
		if ( null == localactor.mUIParent )
	    {
			localactor.mUIParent = windowfunction.getWindowObject("sceneframe/sceneframe/namelist");
		}
  
		// Flattened to the ground plane, so an idle actor's target is its own spot.
		mTarget = gameObject.transform.position;
		mTarget.y = 0;
        mState = (int)MathDefine.actorState.ACTOR_STATE_NORMAL;
		
        mDirection = gameObject.transform.forward;
        mAnim = GetComponent<Animator>();
    }
	
	// Actor销毁时
	void OnDestroy()
	{		
		// These overlays live outside the actor's hierarchy and would outlive it otherwise; the
		// name label is pooled, so it is released to the pool instead of destroyed.
		if ( null != mRelationSign )
		{
		  Destroy(mRelationSign);
		}
		if (null != mNameObject)
		{
            uiparent.labelPool.ReleaseLabel(poolIndex);
		}
        if (null != mHPBar)
        {
            Destroy(mHPBar);
        }
		if ( null != mHPBarBack )
		{
		  Destroy(mHPBarBack);
		}
		if ( null != mHPBarUnder )
		{
		  Destroy(mHPBarUnder);
		}
		
		if ( null != mUnionTitle)
		{
		    Destroy(mUnionTitle);
		}
		if ( null != mCrossRank)
		{
		    Destroy(mCrossRank);
		}
		if ( null != mTalkFrame)
		{
			 Destroy(mTalkFrame);
		}
		
		if ( null != mBloodSign)
		{
			Destroy(mBloodSign);
		}
		
		if (mBackSprite != null)
		{
		    Destroy(mBackSprite);
		}
	}
	
	public void death()
	{
		// The flag is set before the animator check, so FixedUpdate and move stop even for an
		// actor without an Animator.
		mIsDeath = true;
		
		if (mAnim == null)
			return;
 
		mAnim.Play(remoteactor.actionDeath);
	}
	
	// 期望：仅死亡的时候调用
	private void relive()
	{
		// Clears the death flag so movement resumes, plays the stand state and hides the three bar
		// sprites; a later hangHPBar call on an existing bar makes the front and frame visible
		// again.
		mIsDeath = false;
		
		if (mAnim == null)
			return;
 
		mAnim.Play(remoteactor.actionStand);

		if ( null != mHPBar )
		  mHPBar.SetActive(false);
		if ( null != mHPBarBack )
		  mHPBarBack.SetActive(false);
		if ( null != mHPBarUnder )
		  mHPBarUnder.SetActive(false);
	}
	
	/// <summary>
	/// 被击动作表现接口
	/// </summary>
	public void behit()
	{			
		if (mAnim == null)
			return;
		// User and mirror actors never play the hit reaction.
		if(mViewType=="user")
			return;
		if(mViewType=="mirror")
			return;
		
		bool doHit = false;
       	AnimatorStateInfo currInfo = mAnim.GetCurrentAnimatorStateInfo(0);
         
		// 暂时这种方式比较好
		if (standHash == 0)
		{
			standHash = Animator.StringToHash(remoteactor.stateStand);
		}
		if (standByHash == 0)
		{
			standByHash = Animator.StringToHash(remoteactor.stateStandBy);
		}
		if (woundedHash == 0)
		{
			woundedHash = Animator.StringToHash(remoteactor.stateWounded);
		}
		
		// A hit interrupts only idle or wounded states, so skills and movement run on; wounded is
		// included so repeated hits restart the reaction.
		if (currInfo.nameHash == standHash)
		{
			doHit = true;
		}
		else if (currInfo.nameHash == standByHash)
		{
			doHit = true;
		}
		else if (currInfo.nameHash == woundedHash)
		{
			doHit = true;
		}

		if (doHit)
		{
            mAnim.Play(remoteactor.triggerWounded);
		}
	}
	
	public void freezing(float duration)
	{
		isFreezing = true;
    }

	// 恢复初始角度
	public void lookToDir()
	{
		// Only yaw is reset; any x and z tilt is kept.
		Vector3 initEuler = gameObject.transform.eulerAngles;
		initEuler.y = initDir;
		gameObject.transform.eulerAngles = initEuler;
	}
	
	public void lookAt(GameObject o)
	{
		// FixedUpdate turns toward this object only while the actor is neither pathing nor moving;
		// null stops the turning.
		mLookAt = o;
	}
	
	public void enterCollect()
	{	
		if (mAnim == null)
			return;
 
        // Animator bool parameters are named inline here rather than through the static fields.
        mAnim.SetBool("mCollect", true);
	}
	
	public void leaveCollect()
	{	
		if (mAnim == null)
			return;
 
        mAnim.SetBool("mCollect", false);
	}
	
	public void enterKneel()
	{	
		if (mAnim == null)
			return;
 
        mAnim.SetBool("mKneel", true);
	}
	
	public void leaveKneel()
	{	
		if (mAnim == null)
			return;
 
        mAnim.SetBool("mKneel", false);
	}
	
	public void enterBattle()
	{		
		if (mAnim == null)
			return;
 
        mAnim.SetBool(remoteactor.inBattle, true);
	}
	
	public void leaveBattle()
	{	
		if (mAnim == null)
			return;
 
        mAnim.SetBool(remoteactor.inBattle, false);
	}
	
	public void enterHold()
	{		
		if (mAnim == null)
			return;
 
        mAnim.SetBool(remoteactor.inHold, true);
	}
	
	public void leaveHold()
	{	
		if (mAnim == null)
			return;
 
        mAnim.SetBool(remoteactor.inHold, false);
	}
	
	public void SetWallState(int state)
	{
		if (mAnim == null)
			return;
			
		mAnim.SetInteger("wallState", state);
	}
	
	public void skillAction(string name)
	{		
		if (mAnim == null)
			return;
 
        // Jumps straight to the named state with no crossfade; the name must exist in the
        // controller.
        mAnim.Play(name);
	}
	
	// 摄像机震动
	public void shakeCamera(float duration)
	{
		// A zero duration is raised to 1 second; the other shake arguments are fixed.
		baselogic.GetShakePoint(null, baselogic.mCamera.transform, false, 0.2f, 100, (duration == 0f) ? 1f : duration);
	}
	
	public void skillLogic(int damagePoint)
	{

	}
	
	public void playSound(string param)
	{	
		// param is "clip|seconds", and both fields must exist and parse. While a cooldown runs the
		// request is dropped, not queued; e.g. "hit|0.5" plays clip hit and blocks other sounds
		// for 0.5 s. Silent mode plays at volume 0.
		string[] split = param.Split('|');
		string name = split[0];
		
		float duration = float.Parse(split[1]);
		
		if (canSound)
		{
			NGUITools.PlaySound(baselogic.getAudioClip(name), baselogic.silentMode == 1 ? 0f : baselogic.soundEffectVolume);
		    canSound = false;
		    StartCoroutine(audioTimer(duration));
		}
	}
	
	private IEnumerator audioTimer(float dur)
	{
        // Counts down scaled frame time; a duration of 0 or less re-enables sound at once without
        // waiting a frame.
        while (dur > 0)
		{
			dur -= Time.deltaTime;
			yield return null;
		}
		canSound = true;
	}
	
	public void sceneEffect(string param)
	{
		// Hidden actors spawn no effect. param is "slot|effect|…|duration": the third field is not
		// read, and the duration is parsed only when there are exactly four fields, otherwise 5 s
		// is used.
		if (mActor.mShowing == 0)
			return;

		string[] split = param.Split('|');
		string slot = split[0];
		string effect = split[1];
		
		float duration = 5f;
		if (split.Length == 4)
			duration = float.Parse(split[3]);
		
		// Entity IDs from 101 to 199 use the Update show type; all others use DontDeal.
		baselogic.effShowType type = (mEntityID > 100 && mEntityID < 200) ? baselogic.effShowType.Update : baselogic.effShowType.DontDeal;
		baselogic.createSceneEffect(mEntityID.ToString(), slot, effect, duration, type, null);
	}
	
	public void actorEffect(string param)
	{
		if (mActor.mShowing == 0)
			return;
		
		string[] split = param.Split('|');
		string slot = split[0];
		string effect = split[1];
		
		float duration = 5f;
		if (split.Length == 4)
			duration = float.Parse(split[3]);
		
		baselogic.effShowType type = (mEntityID > 100 && mEntityID < 200) ? baselogic.effShowType.Update : baselogic.effShowType.DontDeal;
		// Same format and rules as sceneEffect, but the effect is attached to the actor's slot
		// with a zero offset.
		baselogic.createActorEffect(mEntityID.ToString(), slot, effect, Vector3.zero, duration, type, null);
	}
	
	public void unHangTitle(string type)
	{
		// For "Label" the stack base is recomputed from half the name label's printed height
		// before restacking.
		if (0 == type.CompareTo("Label") && mNameLabel != null)
		{
			titleInitHeight = mNameLabel.printedSize.y/2;
		}
		
		// Removes only the first title of the given type.
		for (int index = 0; index < mTitleObj.Count; index++)
		{
		    titleeffect effect = (titleeffect)mTitleObj[index];
		    if ( effect.mType == type)
		    {
		      DestroyImmediate(effect.mTitle); 
		      mTitleObj.RemoveAt(index);
		      break;
		    }
		}	
		
		// Each title is centred half its height above the running height; labels add a 5 px gap.
		// E.g. base 14 and a 22 px label: the label centre sits at 19+11=30 and the next title
		// starts at 19+22+5=46.
		float height = titleInitHeight + 5;
		for (int index = 0; index < mTitleObj.Count; index++)
		{
		    titleeffect effect = (titleeffect)mTitleObj[index];
		    baselogic.tempVec.Set(0, height + effect.mHeight * 0.5f, 0);
		    effect.mTitle.transform.localPosition = baselogic.tempVec;	
		    height += effect.mType == "Label" ? effect.mHeight + 5 : effect.mHeight;
		}	
	}
	
	// 选中目标
	public void select(string effect, float scale)
	{		
		// Another select is ignored while an effect is held. The callback stores the clone, and
		// for scale > 0 a second delegate sets the start size of the first child ParticleSystem.
		if (mSelectEffect != null)
			return;
		
		baselogic.EffectCallback callBack = delegate(GameObject effectClone)
		{
			mSelectEffect = effectClone;
		};
		
		if (scale > 0)
		{
			callBack += delegate(GameObject effectClone)
		    {
				ParticleSystem system = effectClone.GetComponentInChildren<ParticleSystem>();
				
				if (system != null)
				{
			        system.startSize = scale;
				}
	        };
		}
    
		baselogic.createActorEffect(mEntityID.ToString(), "slot_selecteffect", effect, Vector3.zero, 0f, baselogic.effShowType.DontDeal, callBack);
	}
	
	// 取消选中
	public void unSelect()
	{		
		if (mSelectEffect == null)
			return;
		
		// After destruction Unity's overloaded equality makes mSelectEffect compare equal to null,
		// so a later select can create a new effect.
		DestroyObject(mSelectEffect);
	}
	
	/// <summary>
	/// Height above the name label's centre where the title stack begins; set by hangName,
	/// hangTitle and unHangTitle.
	/// </summary>
	private float titleInitHeight;
	public void hangTitle(string type, int pri, string effect, string text, UIFont textFont, Color textColor, string crossRankName = null)
	{
		// Any existing title of the same type is replaced.
		for (int index = 0; index < mTitleObj.Count; index++)
		{
		    titleeffect tempEffect = (titleeffect)mTitleObj[index];
		    if (tempEffect.mType == type)
		    {
		      DestroyImmediate(tempEffect.mTitle); 
		      mTitleObj.RemoveAt(index);
		      break;
		    }
		}	
		
		// Titles hang on the name label; an actor without one shows none.
		if (mNameObject == null)
			return;
		
		GameObject obj = new GameObject(type);
		obj.layer = baselogic.UILayer;
		
		Transform trans = obj.transform;
		trans.parent = mNameObject.transform;
		trans.localScale = Vector3.one;
		
		float height = 0f;
		UILabel mUnionLabel = null;
		if (string.IsNullOrEmpty(text))
		{
			// With no text, effect is "atlas:sprite" with an optional ":effect" third field that
			// attaches a particle effect to the title.
			string[] split = effect.Split(':');
			
		    UISprite sprite = obj.AddComponent<UISprite>();
		    sprite.atlas = baselogic.getAtlas(split[0]);
		    sprite.spriteName = split[1];
		    sprite.height = 50;
		    sprite.depth = 1;
		    sprite.MakePixelPerfect();
		    
		    // Read after MakePixelPerfect, so the stack uses the sprite's resulting height rather
		    // than the 50 set above.
		    height = sprite.height;
		    if (split.Length > 2)
				baselogic.createActorEffect(obj, split[2], Vector3.zero, 0f, baselogic.effShowType.DontDeal, null);
		}
		else
		{
			if (mNameObject != null)
			{
				mUnionLabel = obj.AddComponent<UILabel>();
				mUnionLabel.overflowMethod = UILabel.Overflow.ClampContent;
				mUnionLabel.width = 160;
    	        mUnionLabel.height = 44;

				if (textFont != null)
				{
					mUnionLabel.fontSize = 26;
    	            mUnionLabel.bitmapFont = textFont;
				}
				else
				{
    	            mUnionLabel.trueTypeFont = baselogic.mFontObj;
    	            mUnionLabel.fontSize = 18;
				}
				
				mUnionLabel.effectStyle = UILabel.Effect.Outline;
				mUnionLabel.text = text;
				mUnionLabel.color = textColor;
				// Label titles count as half their printed height in the stack.
				titleInitHeight = mNameLabel.printedSize.y/2 + 5;
				height = mUnionLabel.printedSize.y/2;
			}
		}
		
		// "Label" always goes to the front; other types are inserted before the first entry whose
		// priority is at least theirs, so ties put the newest first. E.g. priorities [1,3] and a
		// new 2 give [1,2,3]. An empty list skips the loop and appends.
		bool bPush = true;
		for (int index = 0; index < mTitleObj.Count; index++)
		{
			if (type == "Label")
			{
				bPush = false;
		        mTitleObj.Insert(0, new titleeffect(type, obj, pri, height));
		        break;
			}
			
		    titleeffect tempEffect = (titleeffect)mTitleObj[index];		
		    if (pri <= tempEffect.mPri)
		    {	
		    	bPush = false;
		        mTitleObj.Insert(index, new titleeffect(type, obj, pri, height));
		        break;
		    }
		}
		
		if (bPush)
			mTitleObj.Add(new titleeffect(type, obj, pri, height));
		  
		// Restacks every title with the same layout rule as unHangTitle.
		height = titleInitHeight + 5;
		for (int index = 0; index < mTitleObj.Count; index++)
		{
		    titleeffect tempEffect = (titleeffect)mTitleObj[index];
		    baselogic.tempVec.Set(0, height + tempEffect.mHeight / 2, 0);
		    tempEffect.mTitle.transform.localPosition = baselogic.tempVec;	

			if (tempEffect.mType == "Label")
		        height += tempEffect.mHeight + 5;
			else
				height += tempEffect.mHeight;
		}	
		
		// The rank icon attaches to the label made by this call, so it only appears with text
		// titles.
		if (!string.IsNullOrEmpty(crossRankName))
			hangCrossRank(crossRankName, mUnionLabel);
	}
	
	/// <summary>
	/// A non-empty name reuses an existing icon (moved under the new label and its sprite changed)
	/// or creates one when a label is given; it is placed 30 px left of the label's left edge, e.g.
	/// a 100 px label puts it at x=-80. An existing icon with no label is left alone. A null or
	/// empty name destroys the icon.
	/// </summary>
	public void hangCrossRank(string crossLevel, UILabel mUnionLabel = null)
	{		
		if (!string.IsNullOrEmpty(crossLevel))
		{
			if ((mCrossRank != null) && (mUnionLabel != null))
			{
				UISprite sprite = mCrossRank.GetComponent<UISprite>();
				if (sprite != null)
				{
					Transform trans = mCrossRank.transform;
		            trans.parent = mUnionLabel.transform;
		            trans.localPosition = new Vector3(-mUnionLabel.printedSize.x * 0.5f - 30, 0, 0);
					sprite.spriteName = crossLevel;
				}
			}
			else if (mUnionLabel != null)
			{
				// textBuilder is a shared static scratch buffer, cleared before each use.
				actorbase.textBuilder.Length = 0;
		        actorbase.textBuilder.Append(mEntityID);
		        actorbase.textBuilder.Append("_crossRank");
		        mCrossRank = new GameObject(actorbase.textBuilder.ToString());
  
		        Transform trans = mCrossRank.transform;
		        trans.parent = mUnionLabel.transform;
		        trans.localPosition = new Vector3(-mUnionLabel.printedSize.x * 0.5f - 30, 0, 0);
		        trans.localScale = Vector3.one;
		        trans.gameObject.layer = mNameObject.layer;

		        UISprite sprite = mCrossRank.AddComponent<UISprite>();
		        sprite.type = UIBasicSprite.Type.Sliced;
				
				UIWidget widget = mCrossRank.GetComponent<UIWidget>();
                if (widget != null)
                {
                    widget.depth = 2;
                }
				
		        sprite.atlas = baselogic.getAtlas("icon");
		        sprite.spriteName = crossLevel;
		        sprite.SetDimensions(50, 26);
			}
			
		}
		else if (mCrossRank != null)
		{
			Destroy(mCrossRank);
		}
	}
	
	// 增量含气血
	public void IncHPHangHPBar(float percent, int stage)
	{
		// Updates only a bar that exists and is visible, so a change never makes a hidden bar
		// appear.
		if (mHPBar != null && mHPBar.activeSelf)
		    hangHPBar(percent, stage);
	}
	
	/// <summary>
	/// The first call with a slot builds the front, back and frame sprites; later calls swap
	/// sprites on stage changes. A later call with percent &lt;= 0 and stage 0 hides all three and
	/// returns. Without a "slot_hpbar" child nothing is drawn.
	/// </summary>
	public void hangHPBar(float percent, int stage)
	{
		mHPBarShow = true;
		mHPBarValue = percent;
		
		if (mHPBarSlot == null)
		{
			Transform trans = transform.FindChild("slot_hpbar");
			if (trans != null)
				mHPBarSlot = trans.gameObject;
		}
		
		// Stage 0 stays 0; positive stages cycle through four sprites: 1→0, 2→1, 4→3, 5→0.
		int currStage = stage;
		if (currStage > 0)
		{
			currStage = (stage - 1) % 4;
		}

		if (mHPBarSlot != null)
		{
			if (mHPBar == null)
			{
				mHPBar = NGUITools.AddChild(localactor.mUIParent);
				mHPBar.name = "hpbar";
				
				UISprite sprite = mHPBar.AddComponent<UISprite>();
				sprite.atlas = baselogic.getAtlas("ui1");
				sprite.spriteName = remoteactor.mHpName[currStage];
				sprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;
    			sprite.type = UIBasicSprite.Type.Filled;
				sprite.MakePixelPerfect();
				
				// Parked at this position until FixedUpdate moves it over the slot.
				mHPBar.transform.localPosition = new Vector3(5000,5000,5000);
			    
			    mHpBarStage = currStage;
				
				mHPBarBack = NGUITools.AddChild(localactor.mUIParent);
				mHPBarBack.name = "hpbarback";
				
				UISprite spriteBack = mHPBarBack.AddComponent<UISprite>();
				spriteBack.fillDirection = UIBasicSprite.FillDirection.Horizontal;
    			spriteBack.type = UIBasicSprite.Type.Filled;
				mHPBarBack.transform.localPosition = new Vector3(5000,5000,5000);
				
				// From stage 2 on, the back bar shows the previous stage's sprite, e.g. stage 5
				// shows index (5-2)%4=3 behind the index 0 front.
				if (stage > 1)
				{
					spriteBack.atlas = baselogic.getAtlas("ui1");
	                spriteBack.spriteName = remoteactor.mHpName[(stage - 2) % 4];
				    // Depth order: front on top, back one below, frame two below.
				    spriteBack.depth = sprite.depth - 1;
					spriteBack.MakePixelPerfect();
				}
				else
				{
					mHPBarBack.SetActive(false);
				}
				
				mHPBarUnder = NGUITools.AddChild(localactor.mUIParent);
				mHPBarUnder.name = "hpbarunder";		
				
				UISprite spriteUnder = mHPBarUnder.AddComponent<UISprite>();
				spriteUnder.fillDirection = UIBasicSprite.FillDirection.Horizontal;
    			spriteUnder.type = UIBasicSprite.Type.Filled;
				spriteUnder.atlas = baselogic.getAtlas("ui1");
	            spriteUnder.spriteName = "hpbarframe";
				spriteUnder.depth = sprite.depth - 2;
				spriteUnder.MakePixelPerfect();
							
				mHPBarUnder.transform.localPosition = new Vector3(5000,5000,5000);				
			}
			else
			{
				if (percent <= 0f && stage == 0)
				{
					mHPBar.SetActive(false);
				    mHPBarUnder.SetActive(false);
					mHPBarBack.SetActive(false);
					return;
				}
				
				if (!mHPBarUnder.activeSelf)
                    mHPBarUnder.SetActive(true);
				
				if (!mHPBar.activeSelf)
                    mHPBar.SetActive(true);
				
				// Compares the wrapped index, so going from stage 1 to 5 (both index 0) swaps
				// nothing.
				if (currStage != mHpBarStage)
				{
					if (stage > 1)
					{
						if (!mHPBarBack.activeSelf)
                            mHPBarBack.SetActive(true);
						
					    UISprite spriteBack = mHPBarBack.GetComponent<UISprite>();
	                    spriteBack.atlas = baselogic.getAtlas("ui1");
	                    spriteBack.spriteName = remoteactor.mHpName[(stage - 2) % 4];
						spriteBack.MakePixelPerfect();
				    }
					else
					{
						mHPBarBack.SetActive(false);
					}

					
					UISprite sprite = mHPBar.GetComponent<UISprite>();
				    sprite.atlas = baselogic.getAtlas("ui1");
				    sprite.spriteName = remoteactor.mHpName[currStage];
					sprite.MakePixelPerfect();
					
					mHpBarStage = currStage;
				}
			}
			
			UISprite frontSprite = mHPBar.GetComponent<UISprite>();
			// Fill is applied on every call, including the one that creates the bar.
			frontSprite.fillAmount = mHPBarValue;
		}
	}
		
	public void hangWeapon(string text)
	{
		// text is "slot|visible"; slot 2 applies to weapons 0 and 1, and only a second field of 1
		// shows them.
		string[] split = text.Split('|');
  
		int slot = int.Parse(split[0]);
		bool visible = int.Parse(split[1]) == 1 ? true : false;
		
		if (slot == 2)
		{
			mActor.hangWeapon(0, visible);
			mActor.hangWeapon(1, visible);
		}
		else
		{
			mActor.hangWeapon(slot, visible);
		}
	}
	
	public void talkFrame(string text, string layer)
	{
		// Each call tears down any bubble and builds a new one, restarting the 3-second timer.
		mTalkTick = 3;
		UISprite background = null;
		if (mTalkFrame != null)
		{
			DestroyImmediate(mTalkFrame);
			mTalkFrame = null;
		}
		
		if (mTalkLabel != null)
		{
			DestroyImmediate(mTalkLabel);
			mTalkLabel = null;
		}
		
		if (mTalkFrame == null)
		{
			mTalkFrame = NGUITools.AddChild(localactor.mUIParent);
			mTalkFrame.name = "talkframe";
			if (!string.IsNullOrEmpty(layer))
				mTalkFrame.layer = LayerMask.NameToLayer(layer);
			
			// Kept hidden until FixedUpdate first positions it.
			mTalkFrame.SetActive(false);
			
			background = mTalkFrame.AddComponent<UISprite>();
	        background.atlas = baselogic.getAtlas("ui1");
			background.spriteName = "talkframe";
			background.type = UIBasicSprite.Type.Sliced;
		}
		
		if (mTalkLabel == null)
		{
			GameObject talkLabelObj = NGUITools.AddChild(mTalkFrame);
			talkLabelObj.name = "talk";
			mTalkLabel = talkLabelObj.AddComponent<UILabel>();
			if (!string.IsNullOrEmpty(layer))
				mTalkFrame.layer = LayerMask.NameToLayer(layer);

			mTalkLabel.overflowMethod = UILabel.Overflow.ClampContent;
		    mTalkLabel.trueTypeFont = baselogic.mFontObj;
		    mTalkLabel.fontSize = 18;
			
			if (null != mTalkLabel)
			{		    
		      // The two characters "/n" in the text become real line breaks.
		      mTalkLabel.text = text.Replace("/n", "\n");
		      mTalkLabel.width = 0;
		      mTalkLabel.height = 0;
		      mTalkLabel.depth = 1;
		      mTalkLabel.MakePixelPerfect();
		      
		      // The frame is the label's printed size plus 6 px wide and 22 px tall, with the
		      // label raised 8 px; e.g. a 100x20 label gives a 106x42 frame.
		      background.width = (int) (mTalkLabel.printedSize.x) + 6;
		      background.height = (int) (mTalkLabel.printedSize.y) + 6 + 16;
		      baselogic.tempVec.Set(0, 8, 0);
		      mTalkLabel.transform.localPosition = baselogic.tempVec;
			}
		}
	}
	
	public void talk(string text, string layer)
	{
		// Wrapper over talkFrame with the same arguments.
		talkFrame(text, layer);
	}
	
	/// <summary>
	/// 挂接姓名
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="nameColor">Name color.</param>
	/// <param name="bloodLevel">Blood level.</param>
	/// <param name="relation">Relation.</param>
	public void hangName(string name, Color nameColor, string bloodLevel, string relation)
	{
		// A null name returns before the icons are touched. The label is built once and only if a
		// "slot_name" child exists; later calls just change text and colour. A null relation or
		// bloodLevel removes that icon.
		if (name == null)
			return;
			
		string newName = name.Replace("/n", "\n");
		Transform nameSlot = transform.FindChild("slot_name");
		if (null == mNameObject && null != nameSlot)
		{
			mNameSlot = nameSlot.gameObject;
			
            mNameLabel = uiparent.labelPool.GetLabel(out poolIndex);
            mNameObject = mNameLabel.gameObject;
			
			var nameListUI = windowfunction.getWindowObject("sceneframe/sceneframe/namelist");
			if (nameListUI != null)
                mNameObject.transform.SetParent(nameListUI.transform);

		    mNameObject.name = mEntityID + "_name";
		    mNameObject.transform.localScale = Vector3.one;
		      
	        mNameLabel.trueTypeFont = baselogic.mFontObj;
		    mNameLabel.fontSize = 18;
			mNameLabel.spacingY = 4;
		    mNameLabel.width = 252;
		    mNameLabel.height = 66;
		    
		    if(mViewType=="user")
		    {
			   mNameLabel.depth = 1;
		    } 
		}
		 
		if (null != mNameLabel)
		{
		    mNameLabel.text = newName;
		    mNameLabel.color = nameColor;
		    // Titles start 5 px above the top half of the printed name.
		    titleInitHeight = mNameLabel.printedSize.y/2 + 5;
			
			// Drop NPCs get a background 10 px wider and 5 px taller than the text, at depth -100
			// so it draws behind the name.
			if (mViewType == "dropnpc")
			{
				if (mBackSprite != null)
					DestroyObject(mBackSprite);
				mBackSprite = new GameObject("Background");
                Transform trans = mBackSprite.transform;
                trans.parent = mNameObject.transform;
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
                trans.gameObject.layer = mNameObject.layer;
				
				UISprite sprite = mBackSprite.AddComponent<UISprite>();
				sprite.type = UIBasicSprite.Type.Sliced;
				sprite.atlas = baselogic.getAtlas("ui1");
				sprite.spriteName = "nodeframe";
                sprite.SetDimensions((int)mNameLabel.printedSize.x + 10, (int)mNameLabel.printedSize.y + 5);
                sprite.depth = -100;
			}
		}
		
		// 关系图标
		if (relation != null)
		{
			if (mRelationSign != null)
			{
				DestroyObject(mRelationSign);
			}
			
			if (null != nameSlot)
		    {
                mRelationSign = new GameObject(mEntityID + "_sign");
                Transform trans = mRelationSign.transform;
                trans.parent = mNameObject.transform;
                // Placed 75 px left of the label's left edge; the level icon uses 30 px, e.g. a
                // 120 px name puts them at x=-135 and x=-90.
                baselogic.tempVec.Set(-mNameLabel.printedSize.x * 0.5f - 75, 0, 0);
                trans.localPosition = baselogic.tempVec;
                trans.localScale = Vector3.one;
                trans.gameObject.layer = mNameObject.layer;

                UISprite sprite = mRelationSign.AddComponent<UISprite>();
                sprite.type = UIBasicSprite.Type.Sliced;
                sprite.atlas = baselogic.getAtlas("ui1");
                sprite.spriteName = relation;
                sprite.SetDimensions(30, 30);
			}
		}
		else
		{
			if (mRelationSign != null)
			{
				DestroyObject(mRelationSign);
			}
		}
		
		// 境界
		if (bloodLevel != null)
		{
			if (mBloodSign != null)
			{
				DestroyObject(mBloodSign);
			}
			
			if (null != nameSlot)
		    {
                mBloodSign = new GameObject(mEntityID + "_blood");
                Transform trans = mBloodSign.transform;
                trans.parent = mNameObject.transform;
                baselogic.tempVec.Set(-mNameLabel.printedSize.x * 0.5f - 30, 0, 0);
                trans.localPosition = baselogic.tempVec;
                trans.localScale = Vector3.one;
                trans.gameObject.layer = mNameObject.layer;

                UISprite sprite = mBloodSign.AddComponent<UISprite>();
                sprite.type = UIBasicSprite.Type.Sliced;
				
				UIWidget widget = mBloodSign.GetComponent<UIWidget>();
                if (widget != null)
                {
                    widget.depth = 2;
                }
				
				sprite.atlas = baselogic.getAtlas("ui1");
                // The sprite name is the fixed prefix followed by bloodLevel as given.
                sprite.spriteName = "jingjie0" + bloodLevel;
                sprite.SetDimensions(50, 26);
			}
		}
		else
		{
			if (mBloodSign != null)
			{
				DestroyObject(mBloodSign);
			}
		}
	}
	
	/// <summary>
	/// Overlays are positioned first for every actor. Drop NPCs, "dujie" actors and dead actors
	/// then stop. An active path takes precedence over direct movement and returns early; with
	/// neither, the actor turns toward mLookAt.
	/// </summary>
	void FixedUpdate()
	{
		// 商店NPC不挂接姓名
		if (mNameObject != null && mNameSlot != null && baselogic.mCamera != null && localactor.mUIParent != null)
		{
	        // Projects the world slot to screen space, then into the UI parent's pixel space.
	        Vector3 ui_head_position = baselogic.GetMainCamera().WorldToScreenPoint(mNameSlot.transform.position);
			Vector2 uiPosition = NGUIMath.ScreenToPixels(ui_head_position, localactor.mUIParent.transform);
			mNameObject.transform.localPosition = uiPosition;
			
			if (!mNameObject.activeSelf)
				mNameObject.SetActive(true);
		}
		
		if (mTalkFrame != null && mNameSlot != null && baselogic.mCamera != null && localactor.mUIParent != null)
		{
			Vector3 ui_head_position = baselogic.GetMainCamera().WorldToScreenPoint(mNameSlot.transform.position);
			Vector3 uiPosition = NGUIMath.ScreenToPixels(ui_head_position, localactor.mUIParent.transform);
		    // 22 matches the frame's extra height (6+16), so the bubble's bottom sits one name
		    // height above the anchor; e.g. name and talk heights of 20 give an offset of 20+21=41
		    // for a 42 px frame.
		    baselogic.tempVec.Set(0,mNameLabel.printedSize.y + (mTalkLabel.printedSize.y + 22) * 0.5f,0);
			mTalkFrame.transform.localPosition = uiPosition + baselogic.tempVec;
			
			if (!mTalkFrame.activeSelf)
				mTalkFrame.SetActive(true);
			
			// Timed in fixed steps; destroying the frame also removes the label under it, so both
			// references are cleared.
			mTalkTick = Mathf.Max(0, mTalkTick - Time.fixedDeltaTime);
		    if (mTalkTick == 0f)
		  	{
		      Destroy(mTalkFrame);
			  
			  mTalkFrame = null;
			  mTalkLabel = null;
			}
		}
		
		// HPBar
		if (mHPBarShow && mHPBarSlot != null && baselogic.mCamera != null && localactor.mUIParent != null)
		{
			// All three bar pieces share one projected position.
			Vector3 ui_head_position = baselogic.GetMainCamera().WorldToScreenPoint(mHPBarSlot.transform.position);
			
			if (mHPBar != null && mHPBarSlot != null)
			{
				Vector2 uiPosition = NGUIMath.ScreenToPixels(ui_head_position, localactor.mUIParent.transform);
				mHPBar.transform.localPosition = uiPosition;
			}

			if (mHPBarBack != null && mHPBarSlot != null)
			{
				Vector2 uiPosition = NGUIMath.ScreenToPixels(ui_head_position, localactor.mUIParent.transform);
				mHPBarBack.transform.localPosition = uiPosition;
			} 
			
			if (mHPBarUnder != null && mHPBarSlot != null)
			{
				Vector2 uiPosition = NGUIMath.ScreenToPixels(ui_head_position, localactor.mUIParent.transform);
				mHPBarUnder.transform.localPosition = uiPosition;
			} 
		}
		 
		if (mViewType == "dropnpc" || mViewType == "dujie")
			return;
		
		if (mIsDeath)
			return;
		
		if (mInPathing)
		{
			// Each node sets the battle flag, moveState and speed while it is approached.
			PathNode pathNode = (PathNode)mPathList[mPathIndex];
			mAnim.SetBool(remoteactor.inBattle, pathNode.mInBattle);
			mAnim.SetInteger("moveState", pathNode.moveState);
			mSpeed = pathNode.mSpeed;

			Vector3 currPos = gameObject.transform.position;
			// A node with y 0 is followed in the flat plane and snapped to the terrain; a node
			// with another height from the 3D pushPath overload is approached in a straight line
			// in space.
			if (pathNode.mTarget.y == 0.0f)
				currPos.y = 0.0f;
			mDirection = (pathNode.mTarget - currPos).normalized;
			
			float distance = (pathNode.mTarget - currPos).magnitude;
			if (distance >= 0.00001f)
			{
		        // The model faces its negative forward axis; each step covers rotateSpeed of the
		        // remaining turn, so 0.2 covers 20%.
		        gameObject.transform.rotation = Quaternion.Lerp(gameObject.transform.rotation, Quaternion.LookRotation(-mDirection), rotateSpeed);
			}

			// The step is clamped to the remaining distance; with speed 5 and a 0.02 s step it
			// moves 0.1, and a node 0.05 away is reached exactly.
			Vector3 tempPos = currPos + Mathf.Min(distance, mSpeed * Time.fixedDeltaTime) * mDirection;
			
			if (pathNode.mTarget.y == 0.0f)
			{
			    float height = 0.0f;
                if (baselogic.terrain != null)
                {
                    height = baselogic.terrain.SampleHeight(tempPos) + baselogic.terrain.GetPosition().y;
					tempPos.y = height;
                }
			}

			// Uses the distance before this step, so the index advances on the step that reaches
			// the node.
			if (distance <= mSpeed * Time.fixedDeltaTime)
		  	{
				mPathIndex++;
				// The list is not cleared; the index stays at Count, so the next pushPath appends
				// a node exactly at that index and pathing resumes there.
				if (mPathIndex == mPathList.Count)
				{
				    mInPathing = false;
		 
		            mAnim.SetInteger(remoteactor.inState, (int)MathDefine.actorState.ACTOR_STATE_NORMAL);
				}
			}
			
            gameObject.transform.position = tempPos;
			
			return;
		}
		
		// 移动
		if (mIsMoving)
		{
			// Direct movement runs in the flat plane and takes its height from the terrain, or 0
			// without one.
			Vector3 currPos = gameObject.transform.position;
			currPos.y = 0.0f;
			
			float distance = (mTarget - currPos).magnitude;
			if (distance >= 0.00001f)
			{
		        gameObject.transform.rotation = Quaternion.Lerp(gameObject.transform.rotation, Quaternion.LookRotation(-mDirection), rotateSpeed);
			}
			
			Vector3 tempPos = currPos + Mathf.Min(distance, mSpeed * Time.fixedDeltaTime) * mDirection;
			float height = 0.0f;
			
			if (baselogic.terrain != null)
			{
                height = baselogic.terrain.SampleHeight(tempPos) + baselogic.terrain.GetPosition().y;
			}
			
			// In other states the actor stays at the target with mIsMoving true, since the clamped
			// step there is 0.
			if (mState == (int)MathDefine.actorState.ACTOR_STATE_NORMAL && distance <= mSpeed * Time.fixedDeltaTime)
		  	{
		 
		        mAnim.SetInteger(remoteactor.inState, (int)MathDefine.actorState.ACTOR_STATE_NORMAL);
				
				mIsMoving = false;
			}
			
			tempPos.y = height;
            gameObject.transform.position = tempPos;
		}
		else
		{
			if (mLookAt != null)
			{
				Vector3 direction = mLookAt.transform.position - gameObject.transform.position;
				direction.y = 0;
				// The gap is flattened, and the actor turns only when it is not at the target's
				// spot.
				if (direction.magnitude > 0.00001f)
		           gameObject.transform.rotation = Quaternion.Lerp(gameObject.transform.rotation, Quaternion.LookRotation(-direction), rotateSpeed);
			}
		}
	}
	
	public void pushPath(float posX, float posY, bool inBattle, float speed)
	{		
        // Appends a ground-following node; an active path keeps its index, so the node runs after
        // those already queued.
        mAnim.SetInteger(remoteactor.inState, (int)MathDefine.actorState.ACTOR_STATE_MOVE);
		
		mInPathing = true;
		
		mPathList.Add(new PathNode(posX, posY, inBattle, speed));
	}
	
	public void pushPath(float posX, float height, float posY, int state, float speed)
	{		
        mAnim.SetInteger(remoteactor.inState, (int)MathDefine.actorState.ACTOR_STATE_MOVE);
		
		mInPathing = true;
		
		// Height is set after construction; a height of 0 behaves as a ground-following node.
		PathNode node = new PathNode(posX, posY, state, speed);
		node.mTarget.y = height;
		
		mPathList.Add(node);
	}
	
	public bool isMoving()
	{
		return mIsMoving;
	}
	
	public void move(uint state, float posX, float posY)
	{
		// Ignored while dead. The direction is fixed here and not recomputed per step.
		if (mIsDeath)
			return;
		
		mState = (int)state;
		mIsMoving = true;
        mAnim.SetInteger(remoteactor.inState, (int)MathDefine.actorState.ACTOR_STATE_MOVE);
		
		mTarget.Set(posX, 0, posY);
		
		Vector3 currPosition = gameObject.transform.position;
		currPosition.y = 0.0f;
		mDirection = (mTarget - currPosition).normalized;
	}
	
	public void stop()
	{
		// Ends direct movement only; a queued path keeps running.
		mState = (int)MathDefine.actorState.ACTOR_STATE_NORMAL;
        mAnim.SetInteger(remoteactor.inState, (int)MathDefine.actorState.ACTOR_STATE_NORMAL);
		
	    mIsMoving = false;
		mTarget = gameObject.transform.position;
	}
	
	public void setPosition(Vector3 newPos)
	{
        // Moves the actor instantly; mTarget and mDirection are unchanged, so an active move
        // continues from here along the old direction.
        gameObject.transform.position = newPos;
	}
}
