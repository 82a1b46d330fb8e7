/*
 * Moves a companion object around a parent GameObject and steers its attack effects, all from
 * FixedUpdate. Each tick first moves queued effects toward their enemies. It then runs a two-state
 * machine. In MOVE_NONE the companion plays timed actions chosen at random: idling, orbiting the
 * parent's remembered position, or walking to a point near the parent and back. In MOVE_FOLLOW it
 * steps toward the parent at a speed that ramps up until it is back within about mRotateRadius,
 * then settles into a short follow-stand. mParent must be assigned before Start, which reads its
 * position.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// 代表显示某个灵宠角色时的数据
/// </summary>
public class preciousactor : MonoBehaviour {

    public string mPreciousID;  // 灵宠的id
    public Animator mAnim; // 动画组件
    public GameObject mParent; // 对应的父物体，需要靠近这个父物体
    public GameObject mEnemy; // 敌对目标
    /// <summary>
    /// Only "preview" is tested in the shown code; it stops all movement and effect handling.
    /// </summary>
    public string mParentType; // 父物体的类型 “battle” “preview” “player”
    /// <summary>
    /// Set in Start and again when a stand action begins; it is the centre of the stand orbit and
    /// is not refreshed while following.
    /// </summary>
    public Vector3 mParentPos; // father的坐标

    #region 在场景中的相关数据
    /// <summary>
    /// Start point of a walk; the companion heads back here after reaching mDesPos2.
    /// </summary>
    private Vector3 mDesPos1; // 随机点
    /// <summary>
    /// Walk destination near the parent; setting its x to 0 marks the outbound leg as done.
    /// </summary>
    private Vector3 mDesPos2; // target-preciousActor

    /// <summary>
    /// Seconds left in the current action; while positive, walking and the choice of a new action
    /// are skipped.
    /// </summary>
    private float mActionTime; // 动作时间
    private string mActionState; // 行为状态

    private float mWalkGap = 0.2f; // 目标偏移
    /// <summary>
    /// Added to the parent's height when orbiting or following.
    /// </summary>
    private float mPosYGap = 1f; // 高度偏移
    private MoveState mMoveState; // 移动状态

    public float mMoveSpeed = 0.5f; // 移动速度
    public float mRotateSpeed = 3f; // 旋转速度
    public float mRotateRadius = 1.5f; // 旋转半径，这个数据需要从外部传入

    /// <summary>
    /// Holds boxed AttackEffect values that FixedUpdate moves toward their enemies.
    /// </summary>
    private ArrayList mEffectList = new ArrayList(); // 需要移动的特效链表
    private float mEffectMoveSpeed = 8; // 特效移动速度
    private struct AttackEffect {
        public GameObject mEffect;
        public GameObject mEnemy;
    }
    #endregion

    // 缩放大小
    public float mScale = 1f;

    private enum MoveState {
        MOVE_NONE,
        MOVE_FOLLOW
    }

    #region 相关方法

    // Use this for initialization 方法
    void Awake () {
        mAnim = GetComponent<Animator>();
    }
    
    // Use for start method
    void Start () {
        // 记录坐标数据
        mParentPos = mParent.transform.position;
        mMoveState = MoveState.MOVE_NONE;

        // Applied once in Start, so mScale must be set before the first frame.
        transform.localScale = new Vector3(mScale, mScale, mScale);
    }

    /// <summary>
    /// 相关动画方法
    /// </summary>
    private void stand() {
        mAnim.CrossFade("stand", 0.1f);
    }

    private void idle() {
        mAnim.CrossFade("idle", 0.1f);
    }

    private void targetAttack() {
        mAnim.CrossFade("targetAttack", 0.1f);
    }

    private void rangeAttack() {
        mAnim.CrossFade("rangeAttack", 0.1f);
    }

    /// <summary>
    /// 更新特效移动以及跟随父物体的移动
    /// </summary>
    void FixedUpdate () {
        if (mParentType == "preview") {
            // 不移动
            return;
        }
        if (mParent == null) {
            return;
        }
        if (mEffectList.Count > 0) {
            // Iterates backward so RemoveAt does not skip the following entry.
            for (int i = mEffectList.Count - 1; i >= 0; i--) {
                AttackEffect tEffect = (AttackEffect)mEffectList[i];
                if (tEffect.mEffect == null || tEffect.mEnemy == null) {
                    mEffectList.RemoveAt(i);
                    Destroy(tEffect.mEffect);
                    continue;
                }
                Vector3 dir = tEffect.mEnemy.transform.position - tEffect.mEffect.transform.position;
                // Effects within 0.3 of their target are destroyed, as are those whose target is
                // gone.
                if (dir.magnitude < 0.3) {
                    mEffectList.RemoveAt(i);
                    Destroy(tEffect.mEffect);
                } else {
                    // Moves mEffectMoveSpeed units per second, e.g. 8 × 0.02 = 0.16 units in a
                    // 0.02 s step.
                    tEffect.mEffect.transform.position += dir.normalized * Time.smoothDeltaTime * mEffectMoveSpeed;
                }
            }
        }

        Vector3 curPosition = this.transform.position; // 当前位置
        // Own position at the parent's height, so the horizontal radius checks below ignore the
        // height offset.
        Vector3 levelPosition = this.transform.position;
        levelPosition.y = mParent.transform.position.y;
        // 看当前状态
        if (mMoveState == MoveState.MOVE_NONE) {
            // Full 3D distance beyond radius + 1.5 (3 units with the default radius) cancels any
            // action and starts following.
            if ((this.transform.position-mParent.transform.position).magnitude > mRotateRadius +1.5f) {
                mActionTime = 0;
                mMoveState = MoveState.MOVE_FOLLOW;
                return;
            }
            // 有行为状态的情况
            if (mActionTime>0) {
                mActionTime = mActionTime - Time.smoothDeltaTime;
                // action的状态
                if (mActionState == "stand") {
                    // 站立状态
                    float degree = mRotateSpeed * Time.smoothDeltaTime*20;
                    // 首先获得逆方向旋转多少度后的位置
                    Vector3 srcDir = curPosition - mParentPos;
                    srcDir.y = 0;
                    srcDir.Normalize();
                    Vector3 tempDir = Quaternion.AngleAxis(degree, Vector3.up) * srcDir;
                    // Snaps onto the circle of mRotateRadius around mParentPos, mPosYGap above it.
                    Vector3 tempPos = tempDir * mRotateRadius + mParentPos;
                    tempPos.y = mParentPos.y + mPosYGap;
                    this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.LookRotation(this.transform.position - tempPos), Time.smoothDeltaTime * mRotateSpeed * 2);
                    this.transform.position = tempPos;
                } else if (mActionState == "followstand") {
                    if (Vector3.Magnitude(levelPosition - mParent.transform.position) > mRotateRadius + 0.1) {
                        mActionTime = 0;
                        mMoveState = MoveState.MOVE_FOLLOW;
                    }
                   
                    // The timer is also decremented above, so in this state it runs down twice per
                    // tick.
                    mActionTime = mActionTime - Time.smoothDeltaTime;
                }
            } else {
                // action没有的情况
                if (mActionState == "walk") {
                    // Outbound leg: steps mMoveSpeed units per second toward mDesPos2 until within
                    // 0.111.
                    if ((curPosition - mDesPos2).magnitude > 0.111f && mDesPos2.x != 0) {
                        this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.LookRotation(curPosition - mDesPos2), Time.smoothDeltaTime * mRotateSpeed * 2);
                        this.transform.position = curPosition - (curPosition - mDesPos2).normalized * mMoveSpeed * Time.smoothDeltaTime;
                    } else {
                        if ((curPosition - mDesPos2).magnitude < 0.12f && mDesPos2.x != 0) {
                            mDesPos2.x = 0;
                        }
                        // Within 0.08 of the start point the walk ends, and the next tick with no
                        // time left chooses a new action.
                        if ((curPosition - mDesPos1).magnitude < 0.08f) {
                            mActionState = string.Empty;
                        }
                        Vector3 temp = curPosition - mDesPos1;
                        // Skips the turn and step when already at mDesPos1, where the direction
                        // would be zero.
                        if (temp.magnitude > float.Epsilon) {
                            this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.LookRotation(curPosition - mDesPos1), Time.smoothDeltaTime * mRotateSpeed * 2);
                            this.transform.position = curPosition + (mDesPos1 - curPosition).normalized * mMoveSpeed * Time.smoothDeltaTime;
                        }
                    }
                   
                } else {
                    if (Vector3.Magnitude(levelPosition - mParent.transform.position) > mRotateRadius +0.1) {
                        mMoveState = MoveState.MOVE_FOLLOW;
                        return;
                    }
                    // Integer division gives a delay of 0, 1, 2 or 3 seconds, e.g. 7300 / 2500 =
                    // 2; a chosen walk only starts once this runs out.
                    mActionTime = UnityEngine.Random.Range(0, 10000) / 2500;
                    // Roughly 10% idle, 60% walk attempt, 30% stand orbit.
                    int roll = UnityEngine.Random.Range(0, 10000);
                    if (roll < 1000) {
                        mActionState = "idle";
                        idle();
                    } else if (roll < 7000) {
                        // Up to five random points are tried; if none passes the angle test, the
                        // action state is left as it was.
                        for (int i = 0; i < 5; i++) {
                            // 站立or 奔跑状态
                            mDesPos1 = this.transform.position;
                            // Offset per axis lies in [-(R - gap), R - gap), e.g. ±1.3 with radius
                            // 1.5 and gap 0.2.
                            mDesPos2.x = (UnityEngine.Random.Range(0, 10000) - 5000) / 5000f * (mRotateRadius - mWalkGap);
                            mDesPos2.z = (UnityEngine.Random.Range(0, 10000) - 5000) / 5000f * (mRotateRadius - mWalkGap);
                            mDesPos2.y = 0;
                            Vector3 toParent = mParent.transform.position - mDesPos1;
                            Vector3 toWalkPoint = (mParent.transform.position + mDesPos2) - mDesPos1;
                            toWalkPoint.y = toParent.y;
                            // Accepts the point only if the angle between the way to the parent
                            // and the way to the point exceeds tan(0.2) × 180, about 36.5 degrees.
                            if (Vector3.Angle(toParent, toWalkPoint) / 180f > Mathf.Tan(0.2f)) {
                                // Pushes the point a further mWalkGap outward along the offset
                                // from the parent, at the companion's own height.
                                mDesPos2 = mParent.transform.position + mDesPos2.normalized * mWalkGap + mDesPos2;
                                mDesPos2.y = this.transform.position.y;
                                mActionState = "walk";
                                stand();
                                break;
                            }
                        }
                    } else {
                        // Fixes the orbit centre where the parent stands now.
                        mParentPos = mParent.transform.position;
                        mActionState = "stand";
                        stand();
                    }
                }
            }
        } else {
            Vector3 targetPos = mParent.transform.position;
            Vector3 targetDir = targetPos - curPosition;
            targetDir.Normalize();
            // Each step moves mMoveSpeed × dt toward the parent: with gap d - R = 2.5 and speed
            // 0.5, time = 5 s and the step is 2.5 / (5 / 0.02) = 0.01.
            if (Vector3.Magnitude(targetPos - levelPosition) > mRotateRadius+0.1) {
                if (mActionState == "following") {
                    float time2 = (Vector3.Magnitude((levelPosition - targetPos)) - mRotateRadius) / mMoveSpeed;
                    // If the remaining gap would be covered within one step, it lands exactly at
                    // radius distance instead of overshooting.
                    if (time2 > Time.smoothDeltaTime) {
                        targetDir = curPosition + targetDir * ((Vector3.Magnitude(levelPosition - targetPos)) - mRotateRadius) / (time2 / Time.smoothDeltaTime);
                    }
                    else {
                        targetDir = curPosition + targetDir * (Vector3.Magnitude(levelPosition - targetPos) - mRotateRadius);
                    }
                    targetDir.y = targetPos.y + mPosYGap;
                    this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.LookRotation(this.transform.position - targetDir), Time.smoothDeltaTime * mRotateSpeed * 2);
                    this.transform.position = targetDir;
                }
                else {
                    float time = (Vector3.Magnitude(levelPosition - targetPos) - mRotateRadius) / mMoveSpeed;
                    targetDir = curPosition + targetDir * (Vector3.Magnitude(levelPosition - targetPos) - mRotateRadius) / (time / Time.smoothDeltaTime);
                    targetDir.y = targetPos.y + mPosYGap;
                    this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.LookRotation(this.transform.position - targetDir), Time.smoothDeltaTime * mRotateSpeed * 2);
                    this.transform.position = targetDir;
                }
                // Speed grows by 10 per second while following, capped at 10.
                mMoveSpeed = Mathf.Min(mMoveSpeed + Time.smoothDeltaTime * 10, 10);
            } else if (Vector3.Magnitude(targetPos - levelPosition) > mRotateRadius + 0.01) {
                float time = (Vector3.Magnitude(levelPosition - targetPos) - mRotateRadius) / mMoveSpeed;
                if (time > Time.smoothDeltaTime) {
                    targetDir = curPosition + targetDir * (Vector3.Magnitude(levelPosition - targetPos) - mRotateRadius) /( time / Time.smoothDeltaTime);
                } else {
                    targetDir = curPosition + targetDir * (Vector3.Magnitude(levelPosition - targetPos) - mRotateRadius);
                }
                targetDir.y = targetPos.y + mPosYGap;
                this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.LookRotation(this.transform.position - targetDir), Time.smoothDeltaTime * mRotateSpeed * 2);
                this.transform.position = targetDir;
                if (mActionState != "following") {
                    mActionState = "following";
                }
                mMoveSpeed = Mathf.Min(mMoveSpeed + Time.smoothDeltaTime * 10, 10);
            } else {
                // Arrived: a 2 s follow-stand begins and the speed returns to 0.5.
                mMoveState = MoveState.MOVE_NONE;
                mActionState = "followstand";
                mActionTime = 2;
                mMoveSpeed = 0.5f;
            }
        }
    }
    #endregion
}
