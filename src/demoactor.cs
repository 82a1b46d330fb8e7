/*
 * Drives a Unity character's presentation: it plays or cross-fades Animator states, spawns scene
 * and actor effects, toggles weapon hanging and walks the character toward a target point. Callers
 * pass effect and weapon parameters as "|"-separated text, and effect and script requests go to
 * baselogic and luahelper keyed by mEntityID. Movement is a small state machine: moveTarget sets
 * MOVE_TARGET, FixedUpdate advances the character each physics tick, and arrival or stopMove
 * returns it to MOVE_NONE with the "stand" animation.
 */
using UnityEngine;
using System;

/// <summary>
/// 英雄控制器;
/// 增加了移动功能
/// </summary>
public class demoactor : MonoBehaviour
{
    #region 成员变量;
    #region 公共属性;
    /// <summary>
    /// 实体实例ID;
    /// </summary>
    public long mEntityID;

    /// <summary>
    /// 动画状态机控制器;
    /// </summary>
    Animator mAnim;

    /// <summary>
    /// 移动状态;
    /// </summary>
    MoveState mMoveState = MoveState.MOVE_NONE;

    /// <summary>
    /// Actor对象组件;
    /// </summary>
    public actorbase mActor;
    #endregion 公共属性;
    #region 逻辑变量;
    /// <summary>
    /// 目标位置;
    /// </summary>
    Vector3 mTargetPos = new Vector3();
    #endregion 逻辑变量;
    #region 编辑变量;
    /// <summary>
    /// 角色高度;
    /// </summary>
    public float actorHeight = 0.8f;

    /// <summary>
    /// 转身速度;
    /// </summary>
    public float rotateSpeed = 0.5f;

    /// <summary>
    /// 角色移动速度;
    /// </summary>
    public float mSpeed = 5f;
    #endregion 编辑变量;
    #endregion 成员变量;

    #region 初始化函数;
    void Awake ()
    {
        // Cached here, so every animation and movement method depends on Awake having run first.
        mAnim = GetComponent<Animator> ();
    }

	void Start ()
    {
	}
    #endregion 初始化函数;

    #region 动作表现函数;
    /// <summary>
    /// 播放技能表现
    /// </summary>
    public void skillAction(string name)
    {
        mAnim.Play(name);
    }

    /// <summary>
    /// 动作淡入淡出
    /// </summary>
    public void fadeAction(string name, float fadetime)
    {
        mAnim.CrossFade(name, fadetime);
    }

    public void callScript(string funcName)
    {
        // The entity ID goes with the function name so the script side knows which actor made the
        // call.
        luahelper.callScript(funcName, mEntityID);
    }

    public void sceneEffect(string param)
    {
        // The format is "slot|effect|x|showTime". The third field is ignored, and showTime
        // stays 5 unless there are exactly four fields.
        string[] tempTable = param.Split('|');
        string slot = tempTable[0];
        string effect = tempTable[1];
        float showTime = 5;
        if (tempTable.Length == 4)
            showTime = float.Parse(tempTable[3]);

        baselogic.createSceneEffect(mEntityID.ToString(), slot, effect, showTime, baselogic.effShowType.DontDeal, null);
    }

    public void actorEffect(string param)
    {
        string[] tempTable = param.Split('|');
        string slot = tempTable[0];
        string effect = tempTable[1];
        float showTime = 5;
        if (tempTable.Length == 4)
            showTime = float.Parse(tempTable[3]);

        // Every child under the "slot_skill1" transform is destroyed before the new effect is
        // created, so effects on that slot do not pile up.
        Transform eff = gameObject.transform.FindChild("slot_skill1");
        for (int i = 0; i < eff.childCount; ++i)
        {
            Destroy(eff.GetChild(i).gameObject, 0f);
        }

        baselogic.createActorEffect(mEntityID.ToString(), slot, effect, Vector3.zero, showTime, baselogic.effShowType.DontDeal, null);
    }

    public void hangWeapon(string text)
    {
        string[] tempTable = text.Split('|');
        int hangIndex = int.Parse(tempTable[0]);
        // The second field counts as true only when it parses to exactly 1; any other integer
        // unhangs.
        bool bHang = int.Parse(tempTable[1]) == 1 ? true : false;

        // Index 2 applies the same state to slots 0 and 1 together, so "2|1" hangs both weapons.
        if (hangIndex == 2)
        {
            mActor.hangWeapon(0, bHang);
            mActor.hangWeapon(1, bHang);
        }
        else
        {
            mActor.hangWeapon(hangIndex, bHang);
        }
    }
    #endregion 动作表现函数;

    #region 移动表现函数;
    /// <summary>
    /// 移动状态枚举
    /// </summary>
    enum MoveState
    {
        MOVE_NONE = 0,
        MOVE_DIRECTION = 1,
        MOVE_TARGET = 2,
    }

    void FixedUpdate()
    {
        if (mMoveState == MoveState.MOVE_TARGET)
        {
            // Without terrain the height cannot be sampled, so the character stays where it is and
            // keeps MOVE_TARGET.
            if (baselogic.terrain == null) return;

            Vector3 targetPos = mTargetPos;
            // Distance and the lerp work on the ground plane, with y set to 0, while height comes
            // from the terrain below.
            Vector3 pos = new Vector3(transform.position.x, 0, transform.position.z);
            float dis = (targetPos - pos).magnitude;

            //计算目标角度
            Quaternion targetRotate = Quaternion.LookRotation(-1 * (targetPos - pos));

            //转向目标
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotate, rotateSpeed);      

            // The lerp fraction turns a fixed step length into a share of the remaining distance.
            // With mSpeed 5 and fixedDeltaTime 0.02 the step is 0.1; at distance 3 the fraction is
            // about 0.033. Vector3.Lerp clamps the fraction to 1, so the last step lands on the
            // target.
            pos = Vector3.Lerp(pos, mTargetPos, (mSpeed * Time.fixedDeltaTime) / dis);
            // SampleHeight gives height relative to the terrain, so the terrain's own world y is
            // added.
            float height = baselogic.terrain.SampleHeight(pos) + baselogic.terrain.GetPosition().y;

            transform.position = new Vector3(pos.x, height, pos.z);
            Vector3 dif = targetPos - pos;
            // Arrival needs the full vector difference, including y, to reach about zero.
            if (dif.magnitude <= float.Epsilon)
            {
                mMoveState = MoveState.MOVE_NONE;
                mAnim.CrossFade("stand", 0.1f);
            }
        }
    }

    /// <summary>
    /// 移动到目的地;
    /// </summary>
    public void moveTarget(Vector3 target)
    {
        mMoveState = MoveState.MOVE_TARGET;
        mAnim.Play("run");
        // The target is read on the next FixedUpdate, so setting it after the state change is
        // enough.
        mTargetPos = target;
    }

    /// <summary>
    /// 停止移动;
    /// </summary>
    public void stopMove()
    {
        // Resetting the target to the current position keeps an old destination from lingering.
        mTargetPos = transform.position;
        mMoveState = MoveState.MOVE_NONE;
        mAnim.CrossFade("stand", 0.1f);
    }

    /// <summary>
    /// 指定位置
    /// </summary>
    public void setPosition(Vector3 newPos)
    {
        transform.position = newPos;
    }

    /// <summary>
    /// 指定朝向
    /// </summary>
    public void setRotate(Quaternion newRotate)
    {
        transform.rotation = newRotate;
    }
    #endregion 移动表现函数;
}
