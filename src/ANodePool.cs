/*
 * Keeps a queue of spare nodes for each runtime type, so ANode and RoadNode are pooled apart;
 * GetANode reuses or creates a node and resets it, and pushANode queues one.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ANodePool
{
    static Dictionary<Type, Queue<object>> poolDic = new Dictionary<Type, Queue<object>>();

    public static T GetANode<T>() where T : ANode, new()
    {
        Type type = typeof(T);
        if(!poolDic.ContainsKey(type))
        {
            poolDic.Add(type, new Queue<object>());
        }
        Queue<object> queue = poolDic[type];
        T node = null;
        if(queue.Count > 0)
        {
            node = queue.Dequeue() as T;
        }
        if (node == null)
        {
            node = new T();
        }
        // Every field is reset, and a RoadNode's links are cleared, so a reused node keeps no
        // costs, father or links from its last use.
        node.mX = 0;
        node.mY = 0;
        node.mg = 0;
        node.mh = 0;
        node.mf = 0;
        node.mFather = null;
        node.mDDAPos = Vector2.zero;
        if(node is RoadNode)
        {
            RoadNode roadNode = node as RoadNode;
            roadNode.nextList.Clear();
        }
        return node;
    }

    /// <summary>
    /// Keys by runtime type, so a RoadNode queued here comes back only through
    /// GetANode&lt;RoadNode&gt;; nothing is reset until then.
    /// </summary>
    public static void pushANode(object node)
    {
        Type type = node.GetType();
        if (!poolDic.ContainsKey(type))
        {
            poolDic.Add(type, new Queue<object>());
        }
        Queue<object> queue = poolDic[type];
        queue.Enqueue(node);
    }
}
