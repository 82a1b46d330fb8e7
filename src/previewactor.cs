/*
 * Sets scale and UI layer for a preview object and forwards weapon hang requests to its actorbase.
 */
using System;
using UnityEngine;

/// <summary>
/// 保存以下信息
/// 载入actor信息
/// </summary>
public class previewactor : MonoBehaviour {
    public long mEntityID; // 存储的是ainm!!! 方便后期相关显示/hang
    public actorbase mActor; // 信息

    public float mScale = 1f; // 用于缩放的

    #region 相关方法
    // start method
    void Start () {
        transform.localScale = new Vector3(mScale, mScale, mScale);
        gameObject.layer = baselogic.UILayer;
    }

    void Awake()
    {
    }

    // 挂载武器的方法
    public void hangWeapon(string text) {
        string[] s = text.Split(new char[] { '|' });
        int slot = int.Parse(s[0]);
        bool bhang = int.Parse(s[1]) == 1 ? true : false;
        if (slot == 2) {
            mActor.hangWeapon(0, bhang);
            mActor.hangWeapon(1, bhang);
        } else {
            mActor.hangWeapon(slot, bhang);
        }
    }
    #endregion
}
