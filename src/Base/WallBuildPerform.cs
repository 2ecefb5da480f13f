/*
 * Shows one wall piece for a road-like building, chosen by how many linked neighbours it has and
 * turned about z to face them. Four neighbours give the cross and three give the fork. A corner
 * pair gives the 2_F piece. Every other case, including none, one or an opposite pair, gives the
 * straight piece.
 */
using System;
using System.Collections.Generic;
using Base;
using UnityEngine;

namespace Base
{
    public class WallBuildPerform : RoadBuildPerform
    {
        private const string LINE = "2";

        private const string FENCES = "2_F";

        private const string FORK = "3";

        private const string CROSS = "4";

        public WallBuildPerform(LSharpBehavior behavior) : base(behavior)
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
            if (dirList.Count == 4) {
                ShowItem(CROSS);
            } else if (dirList.Count == 3) {
                ShowItem(FORK);
                // With three arms exactly one is missing, and it sets the turn: no Back gives 0,
                // no Left 90, no Forward 180, no Right 270.
                if (!dirList.Contains(BuildDirection.Back)) {
                    itemObjDic[FORK].transform.localEulerAngles = Vector3.zero;
                } else if (!dirList.Contains(BuildDirection.Left)) {
                    itemObjDic[FORK].transform.localEulerAngles = new Vector3(0, 0, 90);
                } else if (!dirList.Contains(BuildDirection.Forward)) {
                    itemObjDic[FORK].transform.localEulerAngles = new Vector3(0, 0, 180);
                } else if (!dirList.Contains(BuildDirection.Right)) {
                    itemObjDic[FORK].transform.localEulerAngles = new Vector3(0, 0, 270);
                }
            } else if (dirList.Count == 2 && !IsReverse(dirList)) {
                ShowItem(FENCES);
                if (dirList.Contains(BuildDirection.Left)) {
                    // Corner turns: Left with Forward is 0, Left with Back -90, Right with Forward
                    // 90, Right with Back 180.
                    itemObjDic[FENCES].transform.localEulerAngles = new Vector3(0, 0, (dirList.Contains(BuildDirection.Forward)) ? 0 : -90);
                } else {
                    itemObjDic[FENCES].transform.localEulerAngles = new Vector3(0, 0, (dirList.Contains(BuildDirection.Forward)) ? 90 : 180);
                }
            } else {
                ShowItem(LINE);
                // The straight piece lies along x at 0 and is turned 90 for any Forward or Back
                // arm; with no neighbours it stays at 0.
                if (dirList.Contains(BuildDirection.Forward) || dirList.Contains(BuildDirection.Back)) {
                    itemObjDic[LINE].transform.localEulerAngles = new Vector3(0, 0, 90);
                } else {
                    itemObjDic[LINE].transform.localEulerAngles = Vector3.zero;
                }
            }
        }

        protected override void CreateItem(string itemName)
        {
            // Pieces load unrotated under their own names. SetPerform sets the turn on each
            // refresh, including for a reused piece.
            CreateItem(itemName, itemName, 0);
        }
    }
}
