/*
 * Describes and loads actor equipment. An actorequip names an equipment's bundle, material and
 * part, and actorpart uses it to load a material, a renderer object and a bone-name list from an
 * AssetBundle. actorloadcache reference-counts a cached object together with its bundle.
 * getEquipFile builds a path in a StringBuilder shared through actorbase, so each call overwrites
 * the previous contents.
 */
using UnityEngine;

public class StringHolder : ScriptableObject
{
		public string[] content;
}

[System.Serializable]
public class actorequip
{
		public string mEquipName;
		public string mBundleName;
		public string mMatName;
		public string mPartName;

		public actorequip (string equipName, string bundle, string mat, string part)
		{
				mEquipName = equipName;
				mBundleName = bundle;
				mMatName = mat;
				mPartName = part;
		}
}

public class actorpart
{
		public Material mMat;
		public StringHolder mBoneNames;
		public GameObject mPartObj;
		public actorequip mEquip;

		public actorpart (actorequip equip)
		{
				mEquip = equip;
		}

		public void load (AssetBundle bundle)
		{
				// Only the material uses the equipment's own name; the object and bone list use
				// fixed actorbase names, so every bundle must hold assets under those names, and a
				// missing or mistyped asset gives null through the as cast.
				mMat = bundle.Load (mEquip.mMatName, typeof(Material)) as Material;
				mPartObj = bundle.Load (actorbase.rendererObject, typeof(GameObject)) as GameObject;
				mBoneNames = bundle.Load (actorbase.boneNames, typeof(StringHolder)) as StringHolder;
		}

		public static string getEquipFile (string actorName, string equipName)
		{
				// Setting Length to zero empties the shared builder; actor "hero" and equip
				// "sword" give assetActor followed by "hero/sword".
				actorbase.textBuilder.Length = 0;
				actorbase.textBuilder.Append (actorbase.assetActor);
				actorbase.textBuilder.Append (actorName);
				actorbase.textBuilder.Append ("/");
				actorbase.textBuilder.Append (equipName);
				return actorbase.textBuilder.ToString ();
		}
}

public class actorloadcache
{
		/// <summary>
		/// Starts at 1 because the creator is the first user; each load adds one and each unload
		/// removes one.
		/// </summary>
		public uint mRefCounter = 1;
		public object mCache;
		public AssetBundle mBundle;

		public actorloadcache (object cache, AssetBundle bundle = null)
		{
				mCache = cache;
				mBundle = bundle;
		}

		public void load ()
		{
				mRefCounter++;
		}

		public bool unload ()
		{
				mRefCounter--;
				// At zero, Unload(true) also destroys the objects loaded from the bundle, and
				// returning true tells the caller the entry can be dropped.
				if (mRefCounter == 0) {
						if (mBundle != null) {
								mBundle.Unload (true);
						}
						return true;
				}
				return false;
		}
}
