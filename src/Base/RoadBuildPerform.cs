/*
 * Decides which piece models a road-like building displays, based on which linkable buildings
 * touch it. AddPerform attaches the subclass chosen by the connect type to the model child. Init
 * scans the cells around the footprint into rangeBuildList, refreshes, and subscribes to
 * road_build_move so later moves adjust the list. Each refresh hides all pieces, lets the subclass
 * show pieces for the occupied directions through ShowItem and CreateItem, then destroys the
 * pieces left hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Base;
using UnityEngine;

namespace Base
{
    public class RoadBuildPerform : LMonoBehaviour
    {
        /// <summary>
        /// Fixed direction order Back, Forward, Left, Right; the list handed to SetPerform keeps
        /// this order.
        /// </summary>
        private static List<BuildDirection> checkDirection;
        private static Dictionary<BuildDirection, Vector3> dirToV3;

        /// <summary>
        /// Neighbouring buildings whose config id is in this building's LinkList; only these count
        /// as connections.
        /// </summary>
        private List<Building> rangeBuildList = new List<Building>();
        /// <summary>
        /// Piece objects keyed by the name they were created under. ShowItem reuses an entry, and
        /// DestroyUselessItem drops the hidden ones.
        /// </summary>
        protected Dictionary<string, GameObject> itemObjDic = new Dictionary<string, GameObject>();
        public Building build;
        private bool isAddListener;
        /// <summary>
        /// Building ids already accepted during a scan, so a building met at several border cells
        /// is added once.
        /// </summary>
        private List<int> _idList = new List<int>();

        static RoadBuildPerform()
        {
            List<BuildDirection> list = new List<BuildDirection>();
            list.Add(BuildDirection.Back);
            list.Add(BuildDirection.Forward);
            list.Add(BuildDirection.Left);
            list.Add(BuildDirection.Right);
            checkDirection = list;

            Dictionary<BuildDirection, Vector3> d = new Dictionary<BuildDirection, Vector3>();
            d.Add(BuildDirection.Left, new Vector3(-1, 0, 0));
            d.Add(BuildDirection.Right, new Vector3(1, 0, 0));
            d.Add(BuildDirection.Forward, new Vector3(0, 0, 1));
            d.Add(BuildDirection.Back, new Vector3(0, 0, -1));
            dirToV3 = d;
        }

        public RoadBuildPerform(LSharpBehavior behavior) : base(behavior)
        {
        }

        public static RoadBuildPerform AddPerform(Building build)
        {
            string perfrom;
            switch (build.config.ConnectType) {
                case RoadConnectType.StoneRoad:
                    perfrom = "StoneRoadBuildPerform";
                    break;
                case RoadConnectType.Mow:
                    perfrom = "MowBuildPerform";
                    break;
                case RoadConnectType.Fences:
                    perfrom = "FencesBuildPerform";
                    break;
                case RoadConnectType.Wall:
                    perfrom = "WallBuildPerform";
                    break;
                default:
                    perfrom = "RoadBuildPerform";
                    break;
            }
            // The perform script goes on the model_ani child, so pieces are parented under the
            // model. SetBuild runs before the perform is returned.
            GameObject go = UIHelper.FindChildDeep(build.gameObject, "model_ani");
            LSharpHelper.AddLSharp<LSharpBehavior>(go, perfrom, false);
            LSharpHelper.GetLSharp<RoadBuildPerform>(go).SetBuild(build);
            return LSharpHelper.GetLSharp<RoadBuildPerform>(go);
        }

        virtual protected void SetBuild(Building b)
        {
            build = b;
        }

        public void Init()
        {
            InitRangeBuild();
            RefreshPerform();
            // In visit mode no listener is added, so moves are not tracked after Init. The flag
            // keeps repeated Init calls from subscribing twice.
            if (!GlobalConfig.isVisitModel && !isAddListener) {
                isAddListener = true;
                EventNotificationCenter.GetInstance().AddListener<Building, bool>("road_build_move", CheckBuilding);
            }
        }

        public void Clear()
        {
            if (isAddListener) {
                EventNotificationCenter.GetInstance().RemoveListener<Building, bool>("road_build_move", CheckBuilding);
            }
        }

        private void InitRangeBuild()
        {
            _idList.Clear();
            rangeBuildList.Clear();
            float width = 0;
            // Walks the ring of cells just outside the footprint. First come rows z-1 and z+Size.z
            // for x from Position.x to Position.x+Size.x inclusive, then columns x-1 and x+Size.x.
            // For a 1x1 building at (5,5), the first loop checks (5,4), (5,6), (6,4) and (6,6).
            while (width <= build.simObject.Size.x) { 
                CheckPosition(build.simObject.Position.x+width, build.simObject.Position.z-1);
                CheckPosition(build.simObject.Position.x+width, build.simObject.Position.z+build.simObject.Size.z); 
                width+=1;
            }

            float height = 0;
            while (height <= build.simObject.Size.z) {
                CheckPosition(build.simObject.Position.x-1, build.simObject.Position.z+height);
                CheckPosition(build.simObject.Position.x+build.simObject.Size.x, build.simObject.Position.z+height);
                height+=1;
            }
            
            for (int i = 0; i < _idList.Count; i++)
            {
                 rangeBuildList.Add(BuildingManager.Instance.GetBuildingByID(_idList[i]));
            }
        }

        private void CheckPosition(float x, float y)
        {
            MapNodeItem item = MapNodeManager.Instance.GetNodeItemByPos(new Vector2(x, y));
            // A node counts when its status is set and its owner id is above zero. The owning
            // building must also exist, not be listed yet, and have its config id in LinkList.
            if (item != null && item.Status && item.UserId > 0) {
                Building tmpBuild = BuildingManager.Instance.GetBuildingByID(item.UserId);
                if (tmpBuild != null && !_idList.Contains(item.UserId)) {
                    if (build.config.LinkList.Contains(tmpBuild.config.Id) ) {
                        _idList.Add(item.UserId);
                    }
                }
            }
        }

        /// <summary>
        /// 检测d当前隔壁是否有发生变化的 以此进行表现层调整
        /// </summary>
        private void CheckBuilding(Building moveBuild, bool isRemove)
        {
            if (build == null) {
                return;
            }
            if (!build.config.LinkList.Contains(moveBuild.config.Id)) {
                return;
            }
            // The building itself moved, so its whole neighbourhood may differ and is rescanned
            // rather than patched.
            if (moveBuild == build && !isRemove) {
                InitRangeBuild();
                RefreshPerform();
            } else {
                // Rough closeness test on squared lengths. Positions (0,0,0) and (1,0,0) with
                // sizes (1,0,1) each give distance 1 and range 8, so the mover counts as near.
                float distance = Vector3.SqrMagnitude(build.simObject.Position - moveBuild.simObject.Position);
                float range = Vector3.SqrMagnitude(build.simObject.Size + moveBuild.simObject.Size);
                if (range >= distance) {
                    if (isRemove) {
                        rangeBuildList.Remove(moveBuild);
                    } else {
                        AddRangeBuild(moveBuild);
                    }
                    RefreshPerform();
                } else if (rangeBuildList.Contains(moveBuild)) {
                    rangeBuildList.Remove(moveBuild);
                    RefreshPerform();
                }
            }
        }

        private void AddRangeBuild(Building moveBuild)
        {
            if (!rangeBuildList.Contains(moveBuild)) {
                rangeBuildList.Add(moveBuild);
            }
        }

        private void CollectNear(List<BuildDirection> checkList)
        {
            List<BuildDirection> roadList = new List<BuildDirection>();
            if (checkList != null) {
                for (int i = 0; i < checkList.Count; i++) {
                    // Each direction tests only the cell one step from Position, the footprint's
                    // origin corner. Only buildings already in rangeBuildList match.
                    Vector3 pos = build.simObject.Position + dirToV3[checkList[i]];
                    Building b = GetRangeBuildByPos(pos);
                    if (b != null) {
                        roadList.Add(checkList[i]);
                    }
                }
            }
            // Order matters: hide everything, let SetPerform reactivate or create what is needed,
            // then destroy whatever is still hidden.
            HideItem();
            SetPerform(roadList);
            DestroyUselessItem();
        }

        private void RefreshPerform()
        {
            CollectNear(checkDirection);
        }

        public void Reset()
        {
            // A null list gives SetPerform no directions, so each subclass shows its look for a
            // building with no neighbours.
            CollectNear(null);
        }

        private Building GetRangeBuildByPos(Vector3 pos)
        {
            MapNodeItem item = MapNodeManager.Instance.GetNodeItemByPos(pos);
            Building b = null;
            if (item != null) {
                b = rangeBuildList.Find(delegate(Building build) {
                    return build.ID == item.UserId;
                });
            }
            return b;
        }

        protected bool IsReverse(List<BuildDirection> dirList)
        {
            // True when Left and Right are both present or both absent. For two directions this
            // means an opposite pair, a straight run; an empty list also gives true.
            bool left = dirList.Contains(BuildDirection.Left);
            bool right = dirList.Contains(BuildDirection.Right);
            return left == right;
        }

        protected void HideItem()
        {
            foreach (GameObject go in itemObjDic.Values) {
                go.SetActive(false);
            }
        }

        protected void ShowItem(string itemName)
        {
            if (itemObjDic.ContainsKey(itemName)) {
                itemObjDic[itemName].SetActive(true);
            } else {
                CreateItem(itemName);
            }
        }

        virtual protected void CreateItem(string itemName)
        {
        }

        protected void CreateItem(string fromName, string toName, float euler, float xScale = 1, float yScale = 1)
        {
            // Assets are named building_{config id}_{fromName}, and the object is stored under
            // toName, so one asset can serve several pieces. Dictionary.Add throws on a duplicate
            // name, which ShowItem avoids by creating only absent names.
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(string.Format("building_{0}_{1}", build.config.Id, fromName)) as GameObject;
            if (go == null) {
                return;
            }
            go.name = toName;
            UIHelper.ResetTransform(go, this.gameObject, true);
            go.transform.localEulerAngles = new Vector3(0, 0, euler);
            go.transform.localScale = new Vector3(xScale, yScale, 1);
            itemObjDic.Add(toName, go);
        }

        private void DestroyUselessItem()
        {
            // Keys are copied first so entries can be removed while looping.
            List<string> keys = new List<string>(itemObjDic.Keys);
            for (int i = keys.Count - 1; i >= 0; i--) {
                if (!itemObjDic[keys[i]].activeSelf) {
                    GameObject.DestroyImmediate(itemObjDic[keys[i]]);
                    itemObjDic.Remove(keys[i]);
                }
            }
        }

        virtual protected void SetPerform(List<BuildDirection> dirList)
        {
        }
    }
}
