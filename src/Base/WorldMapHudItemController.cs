/*
 * Places HUD items over tracked transforms. Each tracked Transform gets one container under the
 * HUD panel that follows it. Create adds a new item inside that container, and RemoveHudItem
 * destroys the container together with all its items.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Base
{

	public class WorldMapHudItemController : LMonoBehaviour
	{

        public static WorldMapHudItemController Instance;
        #region UI

        private GameObject hudPanel;

        private GameObject fakePlayerTip;

        #endregion

        private Dictionary<Transform, GameObject> hudDict = new Dictionary<Transform, GameObject>();

        public WorldMapHudItemController(LSharpBehavior behavior) :
            base(behavior)
        {
            Instance = this;
            hudPanel = mBehavior.GetCtrl("HudPanel");

            fakePlayerTip = mBehavior.GetCtrl("FakePlayerTip");
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        public GameObject Create(Transform anchor, string ObjName, WorldMapHUDItemType type)
        {
            // The container is made once per anchor and reused, so repeated calls add more
            // children to it rather than new containers.
            if (!hudDict.ContainsKey(anchor))
            {
                var anchorItem = NGUITools.AddChild(hudPanel, false);
                anchorItem.name = ObjName;
                FollowTarget.Add(anchor, anchorItem);
                hudDict.Add(anchor, anchorItem);
            }
            GameObject tempObj = hudDict[anchor];

            GameObject temp;
            switch (type)
            {
                case WorldMapHUDItemType.FakePlayerTip:
                    temp = fakePlayerTip;
                    fakePlayerTip.SetActive(true);
                    fakePlayerTip.SetActive(false);
                    break;
                default:
                    temp = new GameObject();
                    break;
            }
            // NGUITools.AddChild creates an instance of temp under the container. The clone is
            // activated and named after the container and the item type.
            var obj = NGUITools.AddChild(tempObj, temp);
            obj.SetActive(true);
            obj.name = tempObj.name + "_" + type;

            return obj;
        }

        /// <summary>
        /// 移除摄影机朝向Boat上的头像模版
        /// </summary>
        /// <param name="anchor"></param>
        public void RemoveHudItem(Transform anchor)
        {
            // Unknown anchors are ignored. DestroyImmediate removes the container and its items at
            // once.
            if (hudDict.ContainsKey(anchor))
            {
                GameObject go = hudDict[anchor];
                UnityEngine.Object.DestroyImmediate(go);
                hudDict.Remove(anchor);
            }
        }
	}
}
