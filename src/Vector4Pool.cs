/*
 * Recycles Vector4 values through a static queue: GetV4 overwrites a queued entry's four
 * components, or builds a new one when the queue is empty, and pushV4 queues one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 4元素向量池，用于寻路用于记录线的坐标
public class Vector4Pool
{
    private static Queue<Vector4> queue = new Queue<Vector4>();

    public static Vector4 GetV4(float x, float y, float z ,float w)
    {
        if(queue.Count > 0)
        {
            Vector4 ret = queue.Dequeue();
            ret.x = x;
            ret.y = y;
            ret.z = z;
            ret.w = w;
            return ret;
        }
        return new Vector4(x, y, z, w);
    }

    public static void pushV4(Vector4 v4)
    {
        queue.Enqueue(v4);
    }
}
