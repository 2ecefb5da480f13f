/*
 * Shows a single mow piece for a road-like building: a corner piece when the neighbours form
 * exactly one corner, otherwise the center piece. Pieces are loaded under their own names with no
 * rotation.
 */
using System;
using System.Collections.Generic;
using Base;
using UnityEngine;

namespace Base
{
    public class MowBuildPerform : RoadBuildPerform
    {
        private const string CENTER_OBJECT = "Center";
        private const string FORWARD_LEFT_OBJECT = "F_L";
        private const string FORWARD_RIGHT_OBJECT = "F_R";
        private const string BACK_LEFT_OBJECT = "B_L";
        private const string BACK_RIGHT_OBJECT = "B_R";

        public MowBuildPerform(LSharpBehavior behavior) : base(behavior)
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
            // Two arms that are not an opposite pair make a corner, so the pair holds one of
            // Left/Right and one of Forward/Back, and two flags pick the piece. For example,
            // {Forward, Right} gives forward true and left false, so F_R is shown.
            if (dirList.Count != 2 || IsReverse(dirList)) {
                ShowItem(CENTER_OBJECT);
            } else {
                bool left = dirList.Contains(BuildDirection.Left);
                bool forward = dirList.Contains(BuildDirection.Forward);
                if (forward && left) {
                    ShowItem(FORWARD_LEFT_OBJECT);
                } else if (forward && !left) {
                    ShowItem(FORWARD_RIGHT_OBJECT);
                } else if (!forward && left) {
                    ShowItem(BACK_LEFT_OBJECT);
                } else {
                    ShowItem(BACK_RIGHT_OBJECT);
                }
            }
        }

        protected override void CreateItem(string itemName)
        {
            CreateItem(itemName, itemName, 0);
        }
    }
}
