/*
 * Reuses Mesh objects through one static queue: GetMesh takes a queued mesh or makes a new one,
 * and pushMesh returns a mesh to the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// mesh对象池
//  用于寻路网格生成，因为在移动的时候要不停的生成网格，如果不用对象池会造成大量的gc消耗
public class MeshPool
{
    private static Queue<Mesh> queue = new Queue<Mesh>();

    public static Mesh GetMesh()
    {
        if (queue.Count > 0)
        {
            return queue.Dequeue();
        }
        return new Mesh();
    }

    public static void pushMesh(Mesh mesh)
    {
        queue.Enqueue(mesh);
    }
}
