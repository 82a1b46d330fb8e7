/*
 * Loads slot mappings from slotactor.txt into the static mSlotInfo table and answers lookups from
 * it. A "name:value" line starts a new slotinfo stored under that value, and each following
 * "key:value" line adds to its slotItem until the next name line. getSlotInfo returns null for any
 * name not loaded, including when the file was missing.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class slotinfo
{
    public Dictionary<string,string> slotItem = new Dictionary<string,string>();
}
public class actorslot
{
	public actorslot()
	{
	}

    //所有的骨架信息
    public static Dictionary<string, slotinfo> mSlotInfo = new Dictionary<string, slotinfo>();

    public static slotinfo getSlotInfo(string name)
    {
        slotinfo info = null;
        mSlotInfo.TryGetValue(name, out info);
        return info;
    }

    public static void loadActorSlot()
    {
        string destPath = baselogic.getDataPath("slotactor.txt");

        if (!File.Exists(destPath))
        {
            Debug.Log("slotactor - 没有找到");
            return;
        }

        string s = File.ReadAllText(destPath);

        slotinfo boneinfo = null;

        string[] linestr = s.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < linestr.Length; i++)
        {
            string[] temp = linestr[i].Split(':');
            string key = temp[0];
            string value = temp[1];

            if (key == "name")
            {
                boneinfo = new slotinfo();
                mSlotInfo.Add(value, boneinfo);
            }
            else
            {
                // Each key line must follow a name line; a key repeated within one block, or a
                // repeated block name, throws on Add.
                boneinfo.slotItem.Add(key, value);
            }
        }
    }

}
