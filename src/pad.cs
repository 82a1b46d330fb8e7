/*
 * On-screen drag pad that steers the hero. A press moves the pad and its base to the touch point
 * and fades them in. A drag moves the pad up to Range from that center and stores a ground-plane
 * direction. Releasing stops the hero and lets the pad ease back. FixedUpdate feeds the direction
 * to sHeroComp while dragging, runs the glide and fade, and does nothing while the static state
 * flag is false.
 */
using UnityEngine;
using System;
using ProtocolBuffer;
using DG.Tweening;

public class pad : MonoBehaviour
{
    public static bool state = true;
    /// <summary>
    /// True from drag end until the pad has eased to within 0.1 of mCenter.
    /// </summary>
    bool mIsReturn = false;
    bool mInUse = false;
    Vector3 mMovDir;
    public float Range = 30;

    public static localactor sHeroComp = null;
    public static GameObject sHero = null;
    public static Int64 sHeroID;  // HeroID为64位    

    public UISprite uiSprite;
    public UISprite uiSpriteBack;

    Vector3 mCenter;
    Vector3 mOrigin;
    public GameObject mPadMove;
    /// <summary>
    /// 0 means no fade, 1 means fading in toward alpha 1, and 2 means fading out toward 0.5;
    /// FixedUpdate resets it to 0 on reaching the target.
    /// </summary>
    int mFadeState = 0;

    void Start()
    {
        UIEventListener.Get(gameObject).onDragStart = onDragStart;
        UIEventListener.Get(gameObject).onDrag      = onDrag;
        UIEventListener.Get(gameObject).onDragEnd   = onDragEnd;
        UIEventListener.Get(gameObject).onPress     = onPress;

        mOrigin = transform.localPosition;
        uiSprite = GetComponent<UISprite>();
        uiSpriteBack = mPadMove.GetComponent<UISprite>();
        uiSprite.alpha = 0.5f;
        uiSpriteBack.alpha = 0.5f;
    }

    void onPress(GameObject pad, bool pressed)
    {
        if (pressed)
        {
            // mOrigin is refreshed only while the pad is not gliding back, so a press during the
            // glide keeps the earlier rest spot.
            if (!mIsReturn && mOrigin != transform.localPosition)
            {
                mOrigin = transform.localPosition;
            }
            baselogic.fireGlobalEvent("onPressPadDown");
            mFadeState = 1;
            mCenter = NGUIMath.ScreenToPixels(UICamera.currentTouch.pos, pad.transform.parent);
        }
        else
        {
            mFadeState = 2;
            mCenter = mOrigin;
        }
        transform.localPosition = mCenter;
        mPadMove.transform.localPosition = mCenter;
    }

    void onDragStart(GameObject pad)
    {
        mIsReturn = false;
        mInUse = true;
    }

    void onDrag(GameObject pad, Vector2 delta)
    {
        // totalDelta is the drag distance since the press, so the pad tracks the finger relative
        // to the press point.
        Vector3 centerPos = mCenter + (Vector3)UICamera.currentTouch.totalDelta;

        mMovDir = centerPos - mCenter;
        float len = mMovDir.magnitude;
        mMovDir.Normalize();
        transform.localPosition = centerPos;
        // With Range 30, a drag of (40, 30) has length 50, so the pad is placed at mCenter + (24,
        // 18).
        if (len > Range)
        {
            transform.localPosition = mCenter + mMovDir * Range;
        }

        // Screen Y becomes world Z and Y is zeroed, so an upward drag gives the direction (0, 0,
        // 1).
        mMovDir.z = mMovDir.y;
        mMovDir.y = 0;
    }

    void onDragEnd(GameObject pad)
    {
        mIsReturn = true;
        mInUse = false;

        if (sHeroComp != null)
        {
            sHeroComp.stop();
        }
    }

    void FixedUpdate()
    {
        if (!state)
        {
            return;
        }

        if (mInUse && sHeroComp != null)
        {
            sHeroComp.move(mMovDir);
        }

        if (mIsReturn)
        {
            // Each tick closes a fixed fraction of the remaining gap, for example 20% with a 0.02
            // step, so the pad slows as it nears mCenter.
            transform.localPosition = Vector3.Lerp(transform.localPosition, mCenter, Time.deltaTime * 10);
            if ((transform.localPosition - mCenter).magnitude < 0.1f)
            {
                mIsReturn = false;
            }
        }

        if (mFadeState == 1)
        {
            // Alpha changes by 1 per second, so a fade between 0.5 and 1 takes about half a
            // second; the clamp lets the exact-equality check be reached.
            uiSprite.alpha = Mathf.Min(1, uiSprite.alpha + Time.deltaTime * 1);
            uiSpriteBack.alpha = Mathf.Min(1, uiSpriteBack.alpha + Time.deltaTime * 1);
            if (uiSprite.alpha == 1)
            {
                mFadeState = 0;
            }
        }
        if (mFadeState == 2)
        {
            uiSprite.alpha = Mathf.Max(0.5f, uiSprite.alpha - Time.deltaTime * 1);
            uiSpriteBack.alpha = Mathf.Max(0.5f, uiSpriteBack.alpha - Time.deltaTime * 1);
            if (uiSprite.alpha == 0.5f)
            {
                mFadeState = 0;
            }
        }
    }
}
