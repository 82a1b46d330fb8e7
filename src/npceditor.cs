/*
 * Unity component holding an NPC's ID, type, AI type and destroy flag, all set at once by setInfo;
 * it has no per-frame behaviour.
 */
using UnityEngine;

public class npceditor : MonoBehaviour
{
    public uint     mNpcID;
    public string   NpcType;
    public string   AIType;
    public bool     IsDestroy;

    public void setInfo(uint npcID, string npcType, string aiType, bool destroy)
    {
        mNpcID = npcID;
        NpcType = npcType;
        AIType = aiType;
        IsDestroy = destroy;
    }

    void Start()
    {

    }

    void FixedUpdate()
    {

    }
}
