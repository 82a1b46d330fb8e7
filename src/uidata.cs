using UnityEngine;
using System.Collections.Generic;
using ProtocolBuffer;

/// <summary>
/// Per-window data: the layout it was made from, the atlases it took (released by
/// destroyWindow), and the user data that scripts store by integer key.
/// </summary>
public class uidata : MonoBehaviour
{
	public string mResName;
	public List<string> mAtlas = new List<string>();
	private Dictionary<int, ByteArray> mData = new Dictionary<int, ByteArray>();

	public void setData(int key, ByteArray data)
	{
		mData[key] = data;
	}

	public ByteArray getData(int key)
	{
		ByteArray data = null;
		mData.TryGetValue(key, out data);
		return data;
	}

	public void removeData(int key)
	{
		mData.Remove(key);
	}
}
