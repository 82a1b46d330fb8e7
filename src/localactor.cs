/*
 * Drives a locally controlled actor: it moves the transform either along a pad direction or
 * through a path of waypoints, keeps a floating name label with badges and a stack of titles over
 * it, and pulls the main camera after it on every fixed step. move, moveTarget and stop set
 * mMoveState, which FixedUpdate reads, and a nonzero mFreezing counter blocks both new move
 * commands and stepping. While moving, reports to baselogic are throttled by ground-plane
 * distance: local logic and the "onMoving" event every mUnitLocal units, remote sync every
 * mUnitRemote units. hangName must build the label first, because titles, badges and the
 * cross-rank sign are all parented under mNameObject. skillLogic packs the skill id and stage
 * saved by skillAction into the shared stream and sends it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class localactor : MonoBehaviour
{
    /// <summary>
    /// Only the normalized direction of this offset is used, and CamLength sets the distance: 16.5
    /// along (0,1,-1)/√2 puts the camera about 11.67 up and 11.67 back from the look-at point.
    /// </summary>
    public static Vector3 CamOffset = new Vector3(0, 9.7f, -9.7f);
    public static float CamLength = 16.5f;
    public static float actorHeight = 0.8f;

	public enum MoveState
	{
		MOVE_NONE = 0,
		MOVE_DIRECTION,
		MOVE_TARGET,
	};
	/// <summary>
	/// Used to name the UI objects this actor creates and to address effects spawned for it.
	/// </summary>
	public long mEntityID = 0;
	public Animator mAnim;
	/// <summary>
	/// A counter rather than a flag: each freezing() adds one and each finished unFreezing removes
	/// one, and any nonzero value blocks movement.
	/// </summary>
	public uint mFreezing = 0;
	public MoveState mMoveState = MoveState.MOVE_NONE;
	public float rotateSpeed = 0.2f;
	/// <summary>
	/// Multiplied directly by speed and time, so its length scales pad movement speed.
	/// </summary>
	private Vector3 mMoveDirection = Vector3.one;
	public float mSpeed = 5.0f;
	/// <summary>
	/// Report thresholds in ground-plane units: local logic fires every 0.5 units moved, remote
	/// sync every 2.5.
	/// </summary>
	private float mUnitLocal = 0.5f;
	private float mUnitRemote = 2.5f;
	/// <summary>
	/// Last reported positions, kept with y forced to 0 so that terrain height never counts toward
	/// the distance.
	/// </summary>
	private Vector3 mLastPosLocal = Vector3.zero;
	private Vector3 mLastPosRemote = Vector3.zero;
	/// <summary>
	/// Holds boxed Vector3 waypoints from baselogic.pathFinding, and mPathIndex is the waypoint
	/// being walked to.
	/// </summary>
	private ArrayList mPathList = new ArrayList();
	public uint mSkillID = 0;
	public uint mSkillStage = 0;
	public actorbase mActor;
	private int mPathIndex = 0;
	private UILabel mNameLabel;
	private GameObject mRelationSign;
	private GameObject mBloodSign;
	private GameObject mCrossRank;
	private GameObject mNameObject;
	private GameObject mNameSlot;
	private GameObject mUnionTitle;
	/// <summary>
	/// titleeffect entries in stacking order: a newly hung "Label" is put first when the list is
	/// not empty, and the others follow by ascending pri.
	/// </summary>
	private ArrayList mTitleObj = new ArrayList();
	public static string trace;
	/// <summary>
	/// Shared by every actor and looked up only once, by the first Awake.
	/// </summary>
	public static GameObject mUIParent = null;

	/// <summary>
	/// The UI camera's AudioListener is switched off while this actor exists, and OnDestroy
	/// switches it back on.
	/// </summary>
	void Awake()
	{
		mAnim = this.GetComponent<Animator>();
		if(mUIParent == null){
			mUIParent = windowfunction.getWindowObject("sceneframe/sceneframe/namelist");
		}
		baselogic.mUICamera.GetComponent<AudioListener>().enabled = false;
	}

	// Use this for initialization
	void Start()
	{
		// Seeding both last positions here means the first report is sent only after a full
		// threshold of movement.
		mLastPosLocal = transform.position;
		mLastPosLocal.y = 0.0f;
		mLastPosRemote = transform.position;
		mLastPosRemote.y = 0.0f;
	}

	/// <summary>
	/// freezing(0) adds to the counter without a timer, so the actor stays frozen until relive
	/// zeroes it.
	/// </summary>
	public void death()
	{
		if(mAnim == null){
			return;
		}
        mMoveState = MoveState.MOVE_NONE;
		mAnim.Play("death");
		freezing(0f);
	}

	/// <summary>
	/// When the scene name list exists, the name label is reparented under it rather than under
	/// this actor, so the UI objects are destroyed here by hand.
	/// </summary>
	void OnDestroy()
	{
		if(baselogic.mUICamera != null){
			baselogic.mUICamera.GetComponent<AudioListener>().enabled = true;
		}
		if(mRelationSign != null){
			Destroy(mRelationSign);
		}
		if(mNameObject != null) {
			Destroy(mNameObject);
		}
		if(mBloodSign != null){
			Destroy(mBloodSign);
		}
		if(mCrossRank != null){
			Destroy(mCrossRank);
		}
		if(mUnionTitle != null){
			Destroy(mUnionTitle);
		}
	}

	/// <summary>
	/// Sets the counter straight to 0, dropping every pending freeze; timed unFreezing runs that
	/// finish later clamp at zero instead of wrapping.
	/// </summary>
	void relive()
	{
		if(mAnim == null){
			return;
		}
        mMoveState = MoveState.MOVE_NONE;
		mAnim.CrossFade("stand", 0.1f);
		mFreezing = 0;
	}

	public bool isFreezing()
	{
		return mFreezing != 0;
	}

	/// <summary>
	/// Text is "slot|flag": slot 2 means both slots 0 and 1, and flag 1 hangs while any other
	/// number unhangs, so "2|1" hangs slots 0 and 1. A missing '|' or a non-numeric part makes the
	/// parse throw.
	/// </summary>
	public void hangWeapon(string text)
	{
		string[] split = text.Split('|');
		int slot = int.Parse(split[0]);
		bool isHang = int.Parse(split[1]) == 1 ? true : false;
		if(slot == 2) {
			mActor.hangWeapon(0, isHang);
			mActor.hangWeapon(1, isHang);
		} else {
			mActor.hangWeapon(slot, isHang);
		}
	}

	/// <summary>
	/// The first call builds the label from the pool, but only if the model has a "slot_name"
	/// child; later calls reuse it. A null name changes nothing, and null relation or bloodLevel
	/// removes that badge.
	/// </summary>
	public void hangName(string name, Color color, string bloodLevel, string relation)
	{
		if(name == null) {
			return;
		}
		Transform aSlot = transform.FindChild("slot_name");
		if(mNameObject == null && aSlot != null) {
			mNameSlot = aSlot.gameObject;
			int labelIndex = 0;
			mNameLabel = uiparent.labelPool.GetLabel(out labelIndex);
			mNameObject = mNameLabel.gameObject;
			GameObject obj = windowfunction.getWindowObject("sceneframe/sceneframe/namelist");
			if(obj != null) {
				mNameObject.transform.SetParent(obj.transform);
			}
			actorbase.textBuilder.Length = 0;
			actorbase.textBuilder.Append(mEntityID);actorbase.textBuilder.Append("_name");
			mNameObject.name = actorbase.textBuilder.ToString();
			// Temporary only: FixedUpdate overwrites this every step with the slot's projected
			// screen position.
			mNameObject.transform.localPosition = new Vector3(0,70,0);
			mNameObject.transform.localScale = Vector3.one;
			mNameLabel.trueTypeFont = baselogic.mFontObj;
			mNameLabel.fontSize = 18;
			mNameLabel.spacingY = 4;
			mNameLabel.width = 198;
			mNameLabel.height = 66;
			mNameLabel.depth = 2;
		}
		// A model without a name slot gets no label, and so no badges either.
		if(mNameLabel == null) {
			return;
		}
		mNameLabel.text = name;
		mNameLabel.color = color;
		// Half the printed name height becomes the base of the title stack, and titles start 5
		// units above it.
		titleInitHeight = mNameLabel.printedSize.y / 2;
		if(mNameObject != null && !mNameObject.activeSelf) {
			mNameObject.SetActive(true);
		}
		if(relation != null) {
			if(mRelationSign != null) {
				// DestroyObject is deferred to the end of the frame, so the old sign may stay
				// visible alongside the new one until then.
				DestroyObject(mRelationSign);
			}
			if(aSlot != null) {
				actorbase.textBuilder.Length = 0;
				actorbase.textBuilder.Append(mEntityID);actorbase.textBuilder.Append("_sign");
				mRelationSign = new GameObject(actorbase.textBuilder.ToString());
				Transform sign = mRelationSign.transform;
				sign.parent = mNameObject.transform;
				// Places the sign 75 left of the label's left edge: a 120-wide name gives x = -60
				// - 75 = -135.
				sign.localPosition = new Vector3(-mNameLabel.printedSize.x / 2 - 75, 0, 0);
				sign.localScale = Vector3.one;
				sign.gameObject.layer = mNameObject.layer;
				UISprite sprite = mRelationSign.AddComponent<UISprite>();
				sprite.type = UIBasicSprite.Type.Sliced;
				sprite.atlas = baselogic.getAtlas("ui1");
				sprite.spriteName = relation;
				sprite.SetDimensions(30, 30);
			}
		}else{
			if(mRelationSign != null) {
				DestroyObject(mRelationSign);
			}
		}
		if(bloodLevel != null) {
			if(mBloodSign != null) {
				DestroyObject(mBloodSign);
			}
			actorbase.textBuilder.Length = 0;
			actorbase.textBuilder.Append(mEntityID);actorbase.textBuilder.Append("_blood");
			mBloodSign = new GameObject(actorbase.textBuilder.ToString());
			Transform sign = mBloodSign.transform;
			sign.parent = mNameObject.transform;
			// Sits 30 left of the left edge, inside the relation sign: a 120-wide name gives x =
			// -90.
			sign.localPosition = new Vector3(-mNameLabel.printedSize.x * 0.5f - 30, 0, 0);
			sign.localScale = Vector3.one;
			sign.gameObject.layer = mNameObject.layer;
			UISprite sprite = mBloodSign.AddComponent<UISprite>();
			sprite.type = UIBasicSprite.Type.Sliced;
			UIWidget widget = mBloodSign.GetComponent<UIWidget>();
			if(widget != null){
				widget.depth = 2;
			}
			sprite.atlas = baselogic.getAtlas("ui1");
			actorbase.textBuilder.Length = 0;
			// The sprite name is a fixed prefix followed by the bloodLevel text as given.
			actorbase.textBuilder.Append("jingjie0");actorbase.textBuilder.Append(bloodLevel);
			sprite.spriteName = actorbase.textBuilder.ToString();
			sprite.SetDimensions(50, 26);
		}else{
			if(mBloodSign != null){
				DestroyObject(mBloodSign);
			}
		}
	}

	/// <summary>
	/// Removes only the first title of this type, then re-lays all remaining titles. For "Label"
	/// the base goes back to half the name height, dropping the extra 5 that hangTitle adds. A null
	/// type throws on CompareTo.
	/// </summary>
	public void unHangTitle(string type)
	{
		if(type.CompareTo("Label") == 0 && mNameLabel != null){
			titleInitHeight = mNameLabel.printedSize.y / 2;
		}
		for (int i = 0; i < mTitleObj.Count; i++){
			titleeffect effect = (titleeffect)mTitleObj[i];
			if(effect.mType == type){
				DestroyImmediate(effect.mTitle);
				mTitleObj.RemoveAt(i);
				break;
			}
		}
		// Each title is centered at the running height plus half its own height, and labels leave
		// an extra gap of 5. With a base of 11, the first title starts at 16, so a 50-high sprite
		// is centered at 41 and the next starts at 66.
		float lastTitleHeight = titleInitHeight + 5;
		for (int i = 0; i < mTitleObj.Count; i++){
			titleeffect effect = (titleeffect)mTitleObj[i];
			effect.mTitle.transform.localPosition = new Vector3(0, lastTitleHeight + effect.mHeight * 0.5f, 0);
			lastTitleHeight += effect.mType == "Label" ? effect.mHeight + 5 : effect.mHeight;
		}
	}
	
	/// <summary>
	/// Replaces any title of the same type, builds a sprite or a text label, inserts it by
	/// priority, re-lays the stack, and can attach a cross-rank sign. When text is empty, effect
	/// must be "atlas:sprite" with an optional ":effectName".
	/// </summary>
	public void hangTitle(string type, int pri, string effect, string text, UIFont textFont, Color textColor, string crossRankName = null)
	{
		for(int i = 0; i < mTitleObj.Count; i++){
			titleeffect teffect = (titleeffect)mTitleObj[i];
			if(teffect.mType == type) {
				DestroyImmediate(teffect.mTitle);
				mTitleObj.RemoveAt(i);
				break;
			}
		}
		// Titles hang on the name label; an actor without one shows none.
		if(mNameObject == null) {
			return;
		}
		// The old title of this type is already gone at this point, even when the return above
		// leaves nothing new.
		GameObject titleEffect = new GameObject(type);
		titleEffect.layer = baselogic.UILayer;
		Transform effectTransform = titleEffect.transform;
		effectTransform.parent = mNameObject.transform;
		effectTransform.localScale = Vector3.one;
		float height = 0;
		UILabel effectLabel = null;
		if(string.IsNullOrEmpty(text)) {
			string[] split = effect.Split(':');
			UISprite sprite = titleEffect.AddComponent<UISprite>();
			sprite.atlas = baselogic.getAtlas(split[0]);
			sprite.spriteName = split[1];
			// The stored height is read after MakePixelPerfect, so the stack uses the size that
			// call leaves rather than the 50 set here.
			sprite.height = 50;
			sprite.depth = 2;
			sprite.MakePixelPerfect();
			height = sprite.height;
			if (split.Length > 2) {
                baselogic.createActorEffect(titleEffect, split[2], Vector3.zero, 0, baselogic.effShowType.DontDeal, null);
			}
		}
		else if (mNameObject != null){
			effectLabel = titleEffect.AddComponent<UILabel>();
			effectLabel.overflowMethod = UILabel.Overflow.ClampContent;
			effectLabel.width = 160;
			effectLabel.height = 44;
			if(textFont != null) {
				effectLabel.fontSize = 26;
				effectLabel.bitmapFont = textFont;
			} else {
				effectLabel.trueTypeFont = baselogic.mFontObj;
				effectLabel.fontSize = 18;
			}
			effectLabel.effectStyle = UILabel.Effect.Outline;
			effectLabel.text = text;
			effectLabel.color = textColor;
			// Label titles raise the stack base by 5 and store only half their printed height.
			titleInitHeight = mNameLabel.printedSize.y / 2 + 5;
			height = effectLabel.printedSize.y / 2;
		}
		bool newAdd = true;
		// An empty list skips the loop, so newAdd stays true and the entry is appended. Any other
		// type goes before the first entry whose pri is equal or greater: with pris [1,3], a new 2
		// lands at index 1, giving [1,2,3].
		for(int i = 0; i < mTitleObj.Count; i++){
			if(type == "Label") {
				newAdd = false;
				mTitleObj.Insert(0, new titleeffect(type, titleEffect, pri, height));
				break;	
			}
			titleeffect temp = (titleeffect)mTitleObj[i];
			if(pri > temp.mPri){
				continue;
			}else{
				newAdd = false;
				mTitleObj.Insert(i, new titleeffect(type, titleEffect, pri, height));
				break;
			}
		}
		if(newAdd){
			mTitleObj.Add(new titleeffect(type, titleEffect, pri, height));
		}
		float lastTitleHeight = titleInitHeight + 5;
		for(int i = 0; i < mTitleObj.Count; i++){
			titleeffect temp = (titleeffect)mTitleObj[i];
			// baselogic.tempVec is shared scratch; as a struct it is copied into localPosition, so
			// reusing it later is harmless.
			baselogic.tempVec.Set(0f, lastTitleHeight + temp.mHeight * 0.5f, 0);
			temp.mTitle.transform.localPosition = baselogic.tempVec;
			if(temp.mType == "Label"){
				lastTitleHeight += temp.mHeight + 5;
			}else{
				lastTitleHeight += temp.mHeight;
			}
		}
		
		// Only text titles pass a label, and hangCrossRank needs one to place anything.
		if(!string.IsNullOrEmpty(crossRankName)) {
			hangCrossRank(crossRankName, effectLabel);
		}
	}

	/// <summary>
	/// An empty crossLevel removes the sign. Otherwise an existing sign is moved under the given
	/// label and its sprite renamed, or a new sign is built; without a label nothing happens.
	/// Building a new sign reads mNameObject's layer.
	/// </summary>
	public void hangCrossRank(string crossLevel, UILabel mUnionLabel=null) 
	{
		if(!string.IsNullOrEmpty(crossLevel)) {
			if(mCrossRank!=null && mUnionLabel!=null) {
				UISprite sprite = mCrossRank.GetComponent<UISprite>();
				if(sprite!=null) {
					Transform sign = mCrossRank.transform;
					sign.parent = mUnionLabel.transform;
					sign.localPosition = new Vector3(-mUnionLabel.printedSize.x * 0.5f - 30, 0, 0);
					sprite.spriteName = crossLevel;
				}
				
			} else if(mUnionLabel != null) {
				actorbase.textBuilder.Length = 0;
				actorbase.textBuilder.Append(mEntityID);actorbase.textBuilder.Append("_crossRank");
				mCrossRank = new GameObject(actorbase.textBuilder.ToString());
				Transform sign = mCrossRank.transform;
				sign.parent = mUnionLabel.transform;
				sign.localPosition = new Vector3(-mUnionLabel.printedSize.x * 0.5f - 30, 0, 0);
				sign.localScale = Vector3.one;
				sign.gameObject.layer = mNameObject.layer;
				UISprite sprite = mCrossRank.AddComponent<UISprite>();
				sprite.type = UIBasicSprite.Type.Sliced;
				UIWidget widget = mCrossRank.GetComponent<UIWidget>();
				if(widget != null){
					widget.depth = 2;
				}
				sprite.atlas = baselogic.getAtlas("icon");
				sprite.spriteName = crossLevel;
				sprite.SetDimensions(50, 26);
			}
		} else {
			if(mCrossRank != null){
				Destroy(mCrossRank);
			}
		}
	}

	void FixedUpdate()  
	{
		//画面跟随
		if(mNameObject != null && mNameSlot != null && baselogic.mCamera != null && mUIParent != null){
			// Projects the name slot into screen space and then into pixel space under mUIParent,
			// so the label follows the model.
			Vector3	pos = baselogic.GetMainCamera().WorldToScreenPoint(mNameSlot.transform.position);		
			Vector2 p = NGUIMath.ScreenToPixels(pos, mUIParent.transform);
			mNameObject.transform.localPosition = p;
		}
		
		//行为
		if(!isFreezing()){
			if (mMoveState == MoveState.MOVE_DIRECTION) {
				// One step is direction × speed × fixed time: with a unit direction, speed 5 and
				// 0.02 s, that is 0.1 units. Height is snapped to the terrain sample plus the
				// terrain's own y.
				Vector3 p = transform.position + mMoveDirection * mSpeed * Time.fixedDeltaTime;
				p.y = baselogic.terrain.SampleHeight(p) + baselogic.terrain.GetPosition().y;
				
				// The ray starts 0.2 behind the actor and 0.5 up so that the ground is not hit;
				// any hit on the way to the step target counts as an obstacle.
				Vector3 rayorg = transform.position - mMoveDirection * 0.2f;
				Vector3 raydst = p;
				rayorg.y += 0.5f;
				raydst.y += 0.5f;
                Vector3 raydir = raydst - rayorg;
                RaycastHit raycasthit;
                if (Physics.Raycast(rayorg, raydir.normalized, out raycasthit, raydir.magnitude, -513)) {
					// The y angle of the turn from the move direction to the wall normal picks
					// which way the normal is rotated by 90°, so the actor slides along the wall
					// instead of stopping.
					float newAngle = Quaternion.FromToRotation(mMoveDirection, raycasthit.normal).eulerAngles.y;
					if(newAngle > 180){
						raydir = Quaternion.AngleAxis(90, Vector3.up) * raycasthit.normal;
					}else{
						raydir = Quaternion.AngleAxis(-90, Vector3.up) * raycasthit.normal;
					}
					raydst = raycasthit.point + raydir * mSpeed * Time.fixedDeltaTime;
					rayorg = raycasthit.point - raydir * 0.01f;
					raydir = raydst - rayorg;
					// The slide path is checked with a second ray: if that ray hits, the actor
					// stops at the hit point on the terrain, and otherwise it takes the full slide
					// step.
					if(Physics.Raycast(rayorg, raydir.normalized, out raycasthit, raydir.magnitude, -513)){
						float posy = baselogic.terrain.SampleHeight(raycasthit.point) + baselogic.terrain.GetPosition().y;
						transform.position = new Vector3(raycasthit.point.x, posy, raycasthit.point.z);
					}else{
						raydst.y = baselogic.terrain.SampleHeight(raydst) + baselogic.terrain.GetPosition().y;
						transform.position = raydst;
					}
				} else {
					transform.position = p;
				}
				
				// Forward is set opposite the movement direction. Lerp with rotateSpeed 0.2 turns
				// through 20% of the remaining angle each step.
				Quaternion targetQuat = Quaternion.LookRotation(-1.0f * mMoveDirection);
				transform.rotation = Quaternion.Lerp(transform.rotation, targetQuat, rotateSpeed);
				
				Vector3 curPos = transform.position;
				curPos.y = 0.0f;
				// Remote sync uses code 2 during movement; stop and path arrival send code 1.
				float distance = Vector3.Distance(mLastPosRemote, curPos);
				if (distance >= mUnitRemote) {
					baselogic.moveSyncFunc(2, curPos.x, curPos.z);
					mLastPosRemote = curPos;
				}
				
				float distance2 = Vector3.Distance(mLastPosLocal, curPos);
				if (distance2 >= mUnitLocal) {
					baselogic.moveLogicFunc(curPos.x, curPos.z);
					int state = baselogic.areaState((int)curPos.x, (int)curPos.z);
					baselogic.fireGlobalEvent("onMoving", curPos.x, curPos.z, state);
					mLastPosLocal = curPos;
				}
			}

			if (mMoveState == MoveState.MOVE_TARGET) {
				// mPathIndex has to be in range here; moveTarget sets it to 0 for a non-empty
				// path.
				Vector3 targetPos = (Vector3)mPathList[mPathIndex];
				targetPos.y = baselogic.terrain.SampleHeight(targetPos) + baselogic.terrain.GetPosition().y;
				Vector3 selfPos = transform.position;
				Vector3 lastPos = transform.position;

				float distance = (targetPos - selfPos).magnitude;
				// Skipped at zero distance, where LookRotation would get a zero vector. Matching y
				// keeps the turn horizontal.
				if (distance > float.Epsilon) {
					selfPos.y = targetPos.y;
					Quaternion targetQuat = Quaternion.LookRotation(-1.0f * (targetPos - selfPos));
					transform.rotation = Quaternion.Lerp(transform.rotation, targetQuat, rotateSpeed);
				}
				// t = step / distance is clamped to 1 by Lerp, so the final step lands exactly on
				// the waypoint: distance 0.05 with step 0.1 gives t = 2, which becomes 1.
				selfPos = Vector3.Lerp(selfPos, targetPos, mSpeed * Time.fixedDeltaTime / distance);
				float posy = baselogic.terrain.SampleHeight(selfPos) + baselogic.terrain.GetPosition().y;
				baselogic.tempVec.Set(selfPos.x, posy, selfPos.z);
				transform.position = baselogic.tempVec;
				
				Vector3 differenceVector = targetPos - selfPos;
				// Arrival is counted only when the step landed exactly. After the last waypoint,
				// the final position is reported with sync code 1, "onStop" fires, and the
				// animator returns to normal.
				if (differenceVector.magnitude <= float.Epsilon) {
					mPathIndex++;
					if (mPathIndex == mPathList.Count) {
						baselogic.moveLogicFunc(transform.position.x, transform.position.z);
						baselogic.moveSyncFunc(1, transform.position.x, transform.position.z);
						int state = baselogic.areaState((int)transform.position.x, (int)transform.position.z);
						baselogic.fireGlobalEvent("onStop", transform.position.x, transform.position.z, state);
						mMoveState = MoveState.MOVE_NONE;
						if(mAnim != null){
							mAnim.SetInteger("mState", (int)MathDefine.actorState.ACTOR_STATE_NORMAL);
						}
					}
				} else {
					// Between waypoints, reports are throttled as in pad movement, and the move
					// animation state is set again on each local report.
					Vector3 curPos = transform.position;
					curPos.y = 0.0f;
					float distance3 = Vector3.Distance(mLastPosRemote, curPos);
					if (distance3 >= mUnitRemote) {
						baselogic.moveSyncFunc(2, curPos.x, curPos.z);
						mLastPosRemote = curPos;
					}
					
					float distance2 = Vector3.Distance(mLastPosLocal, curPos);
					if (distance2 >= mUnitLocal) {
						baselogic.moveLogicFunc(curPos.x, curPos.z);
						if(mAnim != null){
							mAnim.SetInteger("mState", (int)MathDefine.actorState.ACTOR_STATE_MOVE);
						}
						int state = baselogic.areaState((int)curPos.x, (int)curPos.z);
						baselogic.fireGlobalEvent("onMoving", curPos.x, curPos.z, state);
						mLastPosLocal = curPos;
					}
				}
			}
		}
        // Runs on every step, even while frozen or idle: the camera sits actorHeight above the
        // actor plus the offset and looks at that same point.
        baselogic.tempVec.Set(0, actorHeight, 0);
        baselogic.mCamera.transform.position = transform.position + baselogic.tempVec + CamOffset.normalized * CamLength;
        baselogic.mCamera.transform.LookAt(transform.position + baselogic.tempVec);
	}
  
	/// <summary>
	/// Saves the skill id and stage for a later skillLogic call.
	/// </summary>
	public void skillAction(string name, uint skillID, uint skillStage)
	{
		if(mAnim == null){
			return;
		}
		mAnim.CrossFade(name, 0.2f);
		mSkillID = skillID;
		mSkillStage = skillStage;
	}

	/// <summary>
	/// Angle of forward in the XZ plane, measured from +X toward +Z in degrees: a forward of
	/// (0,0,1) gives 90.
	/// </summary>
	public float getDirection()
	{
		return Mathf.Rad2Deg * Mathf.Atan2(transform.forward.z, transform.forward.x);
	}

	/// <summary>
	/// Each enter/leave pair sets one animator bool and does nothing without an animator.
	/// </summary>
	public void enterCollect()
	{
		if(mAnim == null){
			return;
		}
		mAnim.SetBool("mCollect", true);
	}

	public void leaveCollect()
	{
		if(mAnim == null){
			return;
		}
		mAnim.SetBool("mCollect", false);
	}

	public void enterKneel()
	{
		if(mAnim == null){
			return;
		}
		mAnim.SetBool("mKneel", true);
	}

	public void leaveKneel()
	{
		if(mAnim == null){
			return;
		}
		mAnim.SetBool("mKneel", false);
	}

	public void enterBattle()
	{
		if(mAnim == null){
			return;
		}
		mAnim.SetBool("inBattle", true);
	}

	public void leaveBattle()
	{
		if(mAnim == null){
			return;
		}
		mAnim.SetBool("inBattle", false);
	}

	public void enterHold()
	{
		if(mAnim == null){
			return;
		}
		mAnim.SetBool("mHold", true);
	}

	public void leaveHold()
	{
		if(mAnim == null){
			return;
		}
		mAnim.SetBool("mHold", false);
	}

	/// <summary>
	/// Ignored while frozen. The direction applies on every FixedUpdate until stop or another
	/// command, and "onMoveByPad" fires on each call.
	/// </summary>
	public void move(Vector3 movDir)
	{
		if(mAnim == null){
			return;
		}
		if(isFreezing()){
			return;
		}
		mAnim.SetInteger("mState", (int)MathDefine.actorState.ACTOR_STATE_MOVE);
		mMoveDirection = movDir;
		mMoveState = MoveState.MOVE_DIRECTION;
		baselogic.fireGlobalEvent("onMoveByPad");
	}

	public bool isMoving()
	{
		return mMoveState != MoveState.MOVE_NONE;
	}

	/// <summary>
	/// target is in/out: on return it holds the adjusted start if no path is found, or the last
	/// waypoint otherwise. The search starts from the position moveToNoBlock picks, but the
	/// transform itself is not moved there.
	/// </summary>
	public void moveTarget(ref Vector3 target)
	{
		if(mAnim == null){
			return;
		}
		if(isFreezing()){
			return;
		}
		mMoveState = MoveState.MOVE_TARGET;
		Vector3 begin = transform.position;
		moveToNoBlock(ref begin, target);
		mPathList = baselogic.pathFinding(begin, target);
		target = begin;
		if (mPathList.Count == 0) {
			baselogic.moveLogicFunc(begin.x, begin.z);
			baselogic.moveSyncFunc(2, begin.x, begin.z);
			int state = baselogic.areaState((int)begin.x, (int)begin.z);
			baselogic.fireGlobalEvent("onMoving", begin.x, begin.z, state);
			// The state was just set to MOVE_TARGET, so stop also sends sync code 1 and "onStop"
			// after the reports above.
			stop();
		} else {
			target = (Vector3)mPathList[mPathList.Count - 1];
            mAnim.SetInteger("mState", (int)MathDefine.actorState.ACTOR_STATE_MOVE);
			mPathIndex = 0;
		}
	}

	/// <summary>
	/// (x, z) unit offsets in search order: -z, -x, +z, +x.
	/// </summary>
	private static int[,] moveToNoBlockdir = {{0,-1},{-1,0},{0,1},{1,0}};
	//避免卡到障碍后面的算法处理
	public void moveToNoBlock(ref Vector3 curPos, Vector3 target)
	{
		if(baselogic.isRuntimeBlock((int)curPos.x,(int)curPos.z)){
			int initX = (int)curPos.x,initZ = (int)curPos.z;
			curPos.y += 0.7f;
			RaycastHit raycasthit;
			for(int i = 0;i < 4;++i){
				for(int n = 1;n < 6;++n){
					int near_x = initX + n*moveToNoBlockdir[i,0];
					int near_z = initZ + n*moveToNoBlockdir[i,1];
					if(!baselogic.isRuntimeBlock(near_x,near_z)){
						baselogic.tempVec.Set(near_x, curPos.y, near_z);
						Vector3 dir = (baselogic.tempVec - curPos).normalized;
						bool res = Physics.Raycast(curPos, dir, out raycasthit, 5.0f, -513);
						if(!res){
							curPos = baselogic.tempVec;
							return;
						}
						break;
					}//if block
					
				}
			}//end for
		}//if block
	}
	
	/// <summary>
	/// Returns the live list, so changes made by the caller affect the walk in progress.
	/// </summary>
	public ArrayList getPathList()
	{
		return mPathList;
	}

	public int getPathIndex()
	{
		return mPathIndex;
	}

	/// <summary>
	/// The animator is reset even when idle, but position reports and "onStop" are sent only if a
	/// move was active.
	/// </summary>
	public void stop()
	{
		if(mAnim == null){
			return;
		}
        mAnim.SetInteger("mState", (int)MathDefine.actorState.ACTOR_STATE_NORMAL);
		if (mMoveState == MoveState.MOVE_NONE) {
			return;
		}
		baselogic.moveLogicFunc(transform.position.x, transform.position.z);
		baselogic.moveSyncFunc(1, transform.position.x, transform.position.z);
		int state = baselogic.areaState((int)transform.position.x, (int)transform.position.z);
		baselogic.fireGlobalEvent("onStop", transform.position.x, transform.position.z, state);
		mMoveState = MoveState.MOVE_NONE;
		mPathIndex = 0;
		mPathList.Clear();
	}

	/// <summary>
	/// A positive duration schedules one decrement; zero or less stays frozen until relive. Freezes
	/// of 1 s at t=0 and t=0.5 give a count of 2, then 1 at t=1, then 0 at t=1.5.
	/// </summary>
	public void freezing(float duration)
	{
		++mFreezing;
		if (duration > 0.0f) {
			StartCoroutine(unFreezing(duration));
		}
	}

	/// <summary>
	/// Without an animator this ends without decrementing. Each decrement also sets the animator to
	/// normal, even if other freezes remain.
	/// </summary>
	public IEnumerator unFreezing(float duration)
	{
		if (mAnim == null) {
			yield break;
		}
		if (duration > 0.0f) {
			yield return new WaitForSeconds(duration);
		}
		mFreezing = (uint)Mathf.Max(0, (int)mFreezing - 1);
		mAnim.SetInteger("mState", (int)MathDefine.actorState.ACTOR_STATE_NORMAL);
	}

	/// <summary>
	/// Parameter is "clip|seconds"; after a play, further calls are ignored until that many seconds
	/// pass. The seconds are parsed before the check, so bad input throws even while muted, and
	/// silentMode 1 plays at volume 0.
	/// </summary>
	public void playSound(string param)
	{
		string[] split = param.Split('|');
		string audioString = split[0];
		float timer = float.Parse(split[1]);
		if(canSound)
		{
			NGUITools.PlaySound(baselogic.getAudioClip(audioString), baselogic.silentMode==1f?0f:baselogic.soundEffectVolume);
			
			canSound = false;
			StartCoroutine(audioTimer(timer));
		}
	}

    /// <summary>
    /// Base height of the title stack, set by hangName, hangTitle and unHangTitle.
    /// </summary>
    float titleInitHeight;
	bool canSound = true;
	/// <summary>
	/// Counts down with each frame's delta time, not fixed time.
	/// </summary>
	IEnumerator audioTimer(float dur)
	{
		while(dur > 0.0f)
		{
				dur -= Time.deltaTime;
				yield return null;
		}
		canSound = true;
	}

	/// <summary>
	/// Parameter is "slot|effect|…"; only with exactly four fields is the fourth read as the
	/// duration, and otherwise the duration stays 5 seconds.
	/// </summary>
	public void sceneEffect(string param)
	{
		string[] split = param.Split('|');
		string slot = split[0];
		string effect = split[1];
		float dur = 5.0f;
		if (split.Length == 4) {
			dur = float.Parse(split[3]);
		}
        baselogic.createSceneEffect(mEntityID.ToString(), slot, effect, dur, baselogic.effShowType.Priority, null);
	}
	
	
	/// <summary>
	/// Same format as sceneEffect, but the effect is attached to this actor with no offset.
	/// </summary>
	public void actorEffect(string param)
	{
		string[] split = param.Split('|');
		string slot = split[0];
		string effect = split[1];
		float dur = 5.0f;
		if (split.Length == 4) {
			dur = float.Parse(split[3]);
		}
        baselogic.createActorEffect(mEntityID.ToString(), slot, effect, Vector3.zero, dur, baselogic.effShowType.Priority, null);
	}

	/// <summary>
	/// Clears the shared stream and writes six doubles, each preceded by an SVT_Double type byte:
	/// 2000, skill id, stage, 0, yaw in degrees, and damagePoint. The id and stage are those saved
	/// by the last skillAction.
	/// </summary>
	public void skillLogic(int damagePoint)
	{
		baselogic.stream.Clear();
		baselogic.stream.PushValue((byte)StreamValueType.SVT_Double);
		baselogic.stream.PushValue(2000d);
		baselogic.stream.PushValue((byte)StreamValueType.SVT_Double);
		baselogic.stream.PushValue((double)mSkillID);
		baselogic.stream.PushValue((byte)StreamValueType.SVT_Double);
		baselogic.stream.PushValue((double)mSkillStage);
		baselogic.stream.PushValue((byte)StreamValueType.SVT_Double);
		baselogic.stream.PushValue(0d);
		baselogic.stream.PushValue((byte)StreamValueType.SVT_Double);
		baselogic.stream.PushValue((double)transform.rotation.eulerAngles.y);
		baselogic.stream.PushValue((byte)StreamValueType.SVT_Double);
		baselogic.stream.PushValue((double)damagePoint);
		ProtocolBuffer.scriptProtocol.sScriptProto.mBuffer = baselogic.stream;
		ZalroRia.socketclient.shareSocketClient().send(ProtocolBuffer.scriptProtocol.sScriptProto);
	}
}
