/*
 * Node types for A* search: each holds a cell, costs g, h and f, a father link for tracing the
 * path back, and a float position from straight-line walks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/** A星网格节点 */
public class ANode
{
    public int mX = 0;
    public int mY = 0;

    public int mg = 0;
    public int mh = 0;
    public int mf = 0;

    public ANode mFather;
    public Vector2 mDDAPos = Vector2.zero;
    public override bool Equals(object vObj)
    {
        ANode node = vObj as ANode;
        return mX == node.mX && mY == node.mY; 
    }
}

// 路点节点，因为路点是一个平面结构，所以他主要用向四周的路径的引用
// 网格的A*寻路象是小蚂蚁在爬行，路点寻路象是一个有序的集合
public class RoadNode : ANode
{
    public List<RoadNode> nextList = new List<RoadNode>();
}

// 按f值升序排序
class ANodeSort : IComparer
{
    int IComparer.Compare(object a, object b)
    {
        // Negative when a has the lower f, so sorting with this gives ascending f.
        return ((ANode)a).mf - ((ANode)b).mf;
    }
}
