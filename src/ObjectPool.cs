/*
 * Pools hidden UILabel objects under one UIPanel GameObject, keyed by integer index, with
 * canUseIndex holding the free indices. Init fills indices 0 to capa-1. GetLabel takes the first
 * free index and grows the pool by ten when none are free. ReleaseLabel resets a label and frees
 * its index, and Clear puts every index back. Callers must keep the index returned by GetLabel in
 * order to release that label later.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool
{
		public int capa;

		public GameObject mGo;
		public class poolLabel
		{
				public int index;
				public UILabel mLabel;

				public poolLabel (int index, UILabel label)
				{
						this.index = index;
						mLabel = label;
				}
		}

		//所有的对象
		public Dictionary<int, poolLabel> pool;
		//可用对象的索引
		public List<int> canUseIndex;

		public ObjectPool ()
		{
				pool = new Dictionary<int, poolLabel> ();
				canUseIndex = new List<int> ();
				mGo = new GameObject ("ObjectPool");
				mGo.AddComponent<UIPanel> ();
				mGo.layer = baselogic.UILayer;
		}

		public ObjectPool (int capa)
		{
				if (capa < 0)
						return;
				pool = new Dictionary<int, poolLabel> (100);
				canUseIndex = new List<int> ();
				this.capa = capa;
				mGo = new GameObject ("ObjectPool");
				mGo.AddComponent<UIPanel> ();
				mGo.layer = baselogic.UILayer;
		}

		public void Init ()
		{
				// Only the int constructor sets capa, so Init must follow it; capa 5 creates and
				// frees indices 0 to 4.
				for (int i = 0; i < capa; i++) {
						AddPool (i);
						canUseIndex.Add (i);
				}
		}

		public void AddPool (int index)
		{
				// Removing first keeps Dictionary.Add from throwing on a duplicate key when an
				// index is rebuilt.
				if (pool.ContainsKey (index))
						pool.Remove (index);
				GameObject labelObj = new GameObject ("label");
				labelObj.layer = baselogic.UILayer;
				labelObj.transform.parent = mGo.transform;
				labelObj.SetActive (false);
				UILabel label = labelObj.AddComponent<UILabel> ();
				label.overflowMethod = UILabel.Overflow.ClampContent;
				label.spacingY = 4;
				label.effectStyle = UILabel.Effect.Outline;
				label.trueTypeFont = baselogic.mFontObj;
				label.fontSize = 18;
				pool.Add (index, new poolLabel (index, label));
		}

		/// <summary>
		/// 获取池中的Label
		/// </summary>
		public UILabel GetLabel (out int dicIndex)
		{
				//池中全部占完,增加池中容量
				if (canUseIndex.Count == 0) {
						// With capa 20 and nothing free, indices 20 to 29 are added and capa
						// becomes 30, so the keys stay contiguous from 0, which Clear depends on.
						for (int i = capa; i < capa + 10; i++) {
								AddPool (i);
								canUseIndex.Add (i);
						}
						capa += 10;
				}
				//获取空闲的
				int index = canUseIndex [0];
				canUseIndex.RemoveAt (0);
				// A label destroyed elsewhere compares equal to null under Unity's operator, so it
				// is rebuilt at the same index.
				if (pool [index].mLabel == null)
						AddPool (index);
				dicIndex = index;
				return pool [index].mLabel;
		}

		/// <summary>
		/// 释放Label
		/// </summary>
		public void ReleaseLabel (int i)
		{
				// A negative index stands for no label and is ignored.
				if (i < 0)
						return;
				UILabel label = pool [i].mLabel;
				if (label == null)
						return;
				label.text = null;
				label.width = 100;
				label.height = 100;
				label.depth = 0;
				Transform trans = label.transform;
				// Released labels go under uiparent.labelPool's object rather than this pool's
				// mGo; if that object is gone, the index is not freed.
				if (uiparent.labelPool.mGo == null)
						return;
				// Children added by users of the label are destroyed. Destroy is deferred, so
				// childCount stays fixed during the loop.
				for (int j = 0; j < trans.childCount; j++) {
						GameObject.Destroy (trans.GetChild (j).gameObject);
				}
				trans.parent = uiparent.labelPool.mGo.transform;
				trans.position = Vector3.one * -20;
				trans.gameObject.SetActive (false);
				canUseIndex.Add (i);
		}

		//清空label
		public void Clear ()
		{
				// The free list is rebuilt from scratch. A missing label is recreated and its
				// index listed here, while each live label is freed through ReleaseLabel.
				canUseIndex.Clear ();
				for (int i	= 0; i < capa; i++) {
						if (pool [i].mLabel == null) {
								AddPool (i);
								canUseIndex.Add (i);
						} else {
								ReleaseLabel (i);
						}
				}
		}
}
