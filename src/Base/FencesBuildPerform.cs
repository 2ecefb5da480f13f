/*
 * Builds the fence look of a road-like building from its linked neighbours. RoadBuildPerform hands
 * SetPerform the list of neighbouring directions. SetPerform shows one arm piece per direction,
 * plus a center post unless the list is exactly one opposite pair. Pieces not yet made are created
 * through CreateItem.
 */
using System;
using System.Collections.Generic;
using Base;
using UnityEngine;

namespace Base
{
    public class FencesBuildPerform : RoadBuildPerform
    {
        private const string CENTER_OBJECT = "Center";
        private const string FENCES_DIR_OBJECT = "Fences";
        private const string LEFT_OBJECT = "Left";
        private const string FORWARD_OBJECT = "Forward";
        private const string RIGHT_OBJECT = "Right";
        private const string BACK_OBJECT = "Back";

        public FencesBuildPerform(LSharpBehavior behavior) : base(behavior)
        {
            NGUITools.DestroyChildren(transform);
        }

        protected override void SetBuild(Building b)
        {
            base.SetBuild(b);
            (build.bd as RoadBuilding).AddPerform(this);
        }

        protected override void SetPerform(List<BuildDirection> dirList)
        {
            for (int i = 0; i < dirList.Count; i++) {
                ShowItem(dirList[i].ToString());
            }
            // With {Left, Right} or {Forward, Back}, IsReverse is true and the straight run gets
            // no post. One, three or four arms, or a corner such as {Left, Forward}, keep the
            // post.
            if (dirList.Count != 2 || !IsReverse(dirList)) {
                ShowItem(CENTER_OBJECT);
            }
        }

        protected override void CreateItem(string itemName)
        {
            string fromName = CENTER_OBJECT;
            float euler = 90;
            // The post comes from the Center asset at 90 degrees. Every arm comes from the one
            // Fences asset, turned about z for its direction and stored under the direction's
            // name, so one asset yields up to four separate pieces.
            if (!itemName.Equals(CENTER_OBJECT)) {
                fromName = FENCES_DIR_OBJECT;
                switch (itemName) {
                    case LEFT_OBJECT:
                        euler = 90;
                        break;
                    case FORWARD_OBJECT:
                        euler = 180;
                        break;
                    case RIGHT_OBJECT:
                        euler = 270;
                        break;
                    case BACK_OBJECT:
                        euler = 0;
                        break;
                }
            }
            CreateItem(fromName, itemName, euler);
        }
    }
}
