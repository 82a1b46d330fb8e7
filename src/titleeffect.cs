/*
 * Groups a title GameObject with a type string, an mPri integer and a height, all set by the
 * constructor.
 */
using UnityEngine;

class titleeffect
{
    public GameObject mTitle;
    public int mPri;
    public string mType;
    public float mHeight;
    
    public titleeffect(string type, GameObject o, int pri, float height)
    {
        mType = type;
        mTitle = o;
        mPri = pri;
        mHeight = height;
    }
}
