/*
 * Unity data containers for scenes. lightmapasset and modelasset are ScriptableObject assets,
 * while sceneobject and rendersettings are serializable records for one placed object and for the
 * scene's render settings. sceneasset gathers them into one render settings record, a flat object
 * list, a 70 by 70 grid of object lists and a further list named needs. None of these types has
 * methods; they only hold data.
 */
using UnityEngine;
using System.Collections.Generic;

//纹理图集信息存储资源
public class lightmapasset : ScriptableObject
{
    public Texture2D[] lightmapFar;
    public Texture2D[] lightmapNear;
}

//模型依附资源
public class modelasset : ScriptableObject
{
    //模型属性
    public string mName;
    public Vector3 mPos;
    public Vector3 mRotate;
    public Vector3 mScale;
    public string mMeshName;
    //中文材质名
    public List<string> mMatName;
}

//场景同步
[System.Serializable]
public class sceneobject
{
    //模型属性
    public string mType;
    public string mName;
    public Vector3 mPos;
    public Vector3 mRotate;
    public Vector3 mScale;
    public string mMeshName;
    //中文材质名
    public List<string> mMatName;
    //碰撞属性
    public string mColType;
    //BoxCollider
    public Vector3 mCenter;
    public Vector3 mSize;
    //CapsuleCollider
    public float mRadius;
    public float mHeight;
    public int mDirection;

    //光照纹理索引
    public int mLightIndex;
    public Vector4 mLightOffset; //tilling offset

    //音效
    public string mAudioClip;
    public float mMinDistance;
    public float mMaxDistance;
}

[System.Serializable]
public class rendersettings
{
    public bool need = false;
    public bool fog;
    public Color fogColor;
    public float fogDensity;
    public float linearFogStart;
    public float linearFogEnd;

    public float flareStrength;
    public float flareFadeSpeed;

    public Color ambientLightColor;

    public float haloStrength;

    public bool filter;
}

public class sceneasset : ScriptableObject
{
    public rendersettings rs = null;

    public List<sceneobject> objs = new List<sceneobject>();

    /// <summary>
    /// Creates 4900 null list slots. Unity does not serialize multidimensional arrays, so this grid
    /// is not saved with the asset and starts with null slots on each load.
    /// </summary>
    public List<sceneobject>[,] posList = new List<sceneobject>[70, 70];

    public List<sceneobject> needs = new List<sceneobject>();
}
