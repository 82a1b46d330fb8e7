/*
 * ScriptableObject asset holding actorequip entries, a skeleton string and the part names added by
 * default.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using DG.Tweening;
using UnityEngine;

public class actorfile : ScriptableObject
{
    public List<actorequip> mContent;
    public string mSkeleton;         //骨架
    public List<string> mDefault;    //默认添加部件
    public actorfile()
    {
    }


}
