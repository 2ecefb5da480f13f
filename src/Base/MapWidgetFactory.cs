/*
 * Creates map widgets from asset-bundle prefabs, either one at a time or in batches. Each path
 * loads a prefab named from type and config id and parents it. It then adds a MultiTouchItem and
 * the LSharp behavior for the type, sets the SimObject size, creates the bottom anchor and hands
 * the object to a callback that resets it from saved or new data. New buildings are also selected
 * and started with OnCreate. The factory records the last two created buildings so that
 * GetNextSuitablePos can propose the next spot along the row they form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BJFramework;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 地图模型工厂
    /// </summary>
    public class MapWidgetFactory
    {
        private static MapWidgetFactory mInstance;
        public Building LastPreCreateBuilding;
        public Building LastCreateBuilding;
        /// <summary>
        /// Config ids whose widgets, in visit mode, are positioned by CreateTotal but get no touch
        /// item or controller.
        /// </summary>
        private readonly int[] cannotTapConfig = new int[]
        {
            1000, 1001, 1002, 1003, 1004, 1005, 1006, 1007, 1008,
            2001, 2002, 2003, 2004, 2005, 2006, 2007,
            3000, 3001, 3002, 3012, 3013, 3014, 3015,
            5000, 5001, 8000, 8001, 14000, 16000
        };

        /// <summary>
        /// Batch size for CreateTotal: at most this many are instantiated per pass.
        /// </summary>
        private int createCountEveryTime = 20;

        ///单例
        public static MapWidgetFactory Instance
        {
            get
            {
                // Created lazily on first access.
                if (mInstance == null)
                    mInstance = new MapWidgetFactory();
                return mInstance;
            }
        }

        /// <summary>
        /// 创建对象
        /// </summary>
        public IEnumerator Create(MapWidgetType type, GameObject parent, MapWidgetInfo info, Vector3 size, SystemDelegate.GoDelegate goDel = null)
        {
            // The object is reset from the saved info according to its type; goDel runs only when
            // an object was created, and other types get no Reset.
            yield return CreateInit(type, parent, info.ConfigId, size, delegate(GameObject obj)
            {
                if (obj != null)
                {
                    // 设置数据
                    if (type == MapWidgetType.Building)
                    {
                        BaseBehavior.GetControllerObj<Building>(obj).Reset(info);
                    }
                    else if (type == MapWidgetType.Obstacle)
                    {
                        BaseBehavior.GetControllerObj<Obstacle>(obj).Reset(info);
                    }
                    else if (type == MapWidgetType.Animal)
                    {
                        BaseBehavior.GetControllerObj<Animal>(obj).Reset(info);
                    }
                    if (goDel != null)
                    {
                        goDel(obj);
                    }
                }
            });
        }

        /// <summary>
        /// Synchronous counterpart of Create(int, Vector3, Vector3) for a newly placed building;
        /// unlike it, it also sets MultiTouch.CanTap to false after OnCreate.
        /// </summary>
        public void CreateMainThread(int configId, Vector3 size, Vector3 buildPos)
        {
            CreateInitMainThread(MapWidgetType.Building, SceneController.Instance.BuildingContainer, configId, size, delegate(GameObject obj)
            {
                Building controller = null;
                if (obj != null)
                {
                    // 设置数据
                    controller = BaseBehavior.GetControllerObj<Building>(obj);
                    controller.Reset(configId, buildPos);
                }

                if (controller != null)
                {
                    // Selects the new building so that CanBeDrag lets it be dragged at once.
                    MultiTouch.Instance.Reg = controller.gameObject;
                    if (CreateBuildingPanelController.Instance != null)
                    {
                        CreateBuildingPanelController.Instance.SetActive(false);
                    }
                    controller.OnCreate();
                    MultiTouch.Instance.CanTap = false;
                }
            });
        }
        public void CreateInitMainThread(MapWidgetType type, GameObject parent, int configId, Vector3 size, SystemDelegate.GoDelegate del)
        {
            var ObjName = GlobalFormat.MapWidgetFormat(type, configId);
            //根据 json 加载 prefab
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(ObjName);
            if (go != null)
            {
                go.name = ObjName;
                UIHelper.ResetTransform(go, parent);
                // MapWidget.Init looks up the MultiTouchItem to wire its events, so the item goes
                // on before the behavior.
                go.AddComponent<MultiTouchItem>();
                LSharpBehavior behavior;
                behavior = LSharpHelper.AddLSharp<LSharpBehavior>(go, type.ToString());

                // Size is set before CreateBottomAnchor, whose position is computed from it.
                go.GetComponent<SimObject>().Size = size;

                (behavior.GetController() as MapWidget).CreateBottomAnchor();
                
            }
            else
            {
                BJDebug.LogCG(ObjName + " model NO Found.");
            }

            if (del != null)
            {
                del(go);
            }
        }

        /// <summary>
        /// 创建建筑
        /// </summary>
        /// <returns>The create.</returns>
        /// <param name="configId">Config identifier.</param>
        public IEnumerator Create(int configId, Vector3 size, Vector3 buildPos)
        {
            yield return CreateInit(MapWidgetType.Building, SceneController.Instance.BuildingContainer, configId, size, delegate(GameObject obj)
            {
                Building controller = null;
                if (obj != null)
                {
                    // 设置数据
                    controller = BaseBehavior.GetControllerObj<Building>(obj);
                    controller.Reset(configId, buildPos);
                }

                if (controller != null)
                {
                    MultiTouch.Instance.Reg = controller.gameObject;
                    if (CreateBuildingPanelController.Instance != null)
                    {
                        CreateBuildingPanelController.Instance.SetActive(false);
                    }
                    controller.OnCreate();
                }
            });
        }

        public IEnumerator CreateInit(MapWidgetType type, GameObject parent, int configId, Vector3 size, SystemDelegate.GoDelegate del)
        {
            var ObjName = GlobalFormat.MapWidgetFormat(type, configId);
            //根据 json 加载 prefab
			yield return BJABManager.GetInstance().StartCoroutine(AssetBundleLoad.Instance.CreateGameObjectAsync(ObjName)); 
			// Instantiated only after the asynchronous load above has finished; unlike the
			// synchronous path, a missing model is not logged.
			GameObject go = AssetBundleLoad.Instance.CreateGameObject(ObjName);
            if (go != null)
            {
                go.name = ObjName;
                UIHelper.ResetTransform(go, parent);
                go.AddComponent<MultiTouchItem>();
                LSharpBehavior behavior;
                behavior = LSharpHelper.AddLSharp<LSharpBehavior>(go, type.ToString());

                go.GetComponent<SimObject>().Size = size;

                (behavior.GetController() as MapWidget).CreateBottomAnchor();
            }

            if (del != null)
            {
                del(go);
            }
        }


        /// <summary>
        /// Tracks the last two buildings created; LastPreCreateBuilding is kept only when the new
        /// one shares the config and sits one footprint from the last.
        /// </summary>
        public void SetLastCreateBuilding(Building b)
        {
            if (LastCreateBuilding != null)
            {
                if (LastCreateBuilding.config.Id != b.config.Id)
                {
                    LastPreCreateBuilding = null;
                }
                else
                {
                    // Both offsets are compared with Size.x: last at x 10, new at x 12 and Size.x
                    // 2 give isXEqual, so the older building is kept and the pair marks a row.
                    bool isXEqual = Mathf.Abs(LastCreateBuilding.simObject.Position.x - b.simObject.Position.x)
                        .Equals(b.simObject.Size.x);
                    bool isZEqual = Mathf.Abs(LastCreateBuilding.simObject.Position.z - b.simObject.Position.z)
                        .Equals(b.simObject.Size.x);
                    if (isXEqual || (isZEqual))
                    {
                        LastPreCreateBuilding = LastCreateBuilding;
                    }
                    else
                    {
                        LastPreCreateBuilding = null;
                    }
                }
            }
            // Becomes the newest in every case, whatever the comparison gave.
            LastCreateBuilding = b;
        }

        public List<Vector3> GetNextSuitablePos(SimObject simObject)
        {
            List<Vector3> result = new List<Vector3>();
            List<Vector3> buildablePosList = MapNodeManager.Instance.TryGetBuildablePos(simObject.Position,
           simObject.Size);
            // No row in progress: return at most the first buildable position, or an empty list.
            if (LastPreCreateBuilding == null)
            {
                if (buildablePosList.Count != 0)
                {
                    result.Add(buildablePosList[0]);
                }
                return result;
            }
            else
            {
                Vector3 possiblePos = Vector3.zero;
                Vector3 lastPrePos = LastPreCreateBuilding.simObject.Position;
                Vector3 lastPos = LastCreateBuilding.simObject.Position;
                // Same x: the row runs along z, so step one Size.x further in the direction of
                // travel; lastPre z 4, last z 6 and Size.x 2 give z 8.
                if (lastPrePos.x.Equals(lastPos.x))
                {
                    possiblePos.x = lastPos.x;
                    if (lastPos.z > lastPrePos.z)
                    {
                        possiblePos.z = lastPos.z + simObject.Size.x;
                    }
                    else
                    {
                        possiblePos.z = lastPos.z - simObject.Size.x;
                    }
                }
                else if (lastPrePos.z.Equals(lastPos.z))
                {
                    // Same z: the row runs along x, stepping by Size.z.
                    possiblePos.z = lastPos.z;
                    if (lastPos.x > lastPrePos.x)
                    {
                        possiblePos.x = lastPos.x + simObject.Size.z;
                    }
                    else
                    {
                        possiblePos.x = lastPos.x - simObject.Size.z;
                    }
                }
                // If neither coordinate matched, possiblePos is still zero on every axis; y is
                // zero in all cases.
                MapNodeItem item = MapNodeManager.Instance.GetNodeItemByPos(possiblePos);
                // The candidate is used only if its node's build position is among the buildable
                // ones.
                if (item != null && buildablePosList.Contains(item.BuildPos))
                {
                    result.Add(item.BuildPos);
                    return result;
                }
            }
            // Otherwise the whole buildable list is returned, not just its first entry as in the
            // branch above.
            return buildablePosList;
        }








        /// <summary>
        /// Every entry is built from the prefab of info[0].ConfigId, so the list must hold one
        /// config and at least one entry.
        /// </summary>
        public IEnumerator CreateTotal(MapWidgetType type, GameObject parent, List<MapWidgetInfo> info, Vector3 size, SystemDelegate.GoDelegate goDel = null)
        {
            var cannotTapConfigList = new List<int>(cannotTapConfig);
            var configId = info[0].ConfigId;
            var ObjName = GlobalFormat.MapWidgetFormat(type, configId);
            //根据 json 加载 prefab
			yield return BJABManager.GetInstance().StartCoroutine(AssetBundleLoad.Instance.CreateGameObjectAsync(ObjName));
            // The prefab is loaded once and instantiated for each entry.
            GameObject preGo = AssetBundleLoad.Instance.LoadObject<GameObject>(ObjName , ".prefab");
            List<MapWidgetInfo> next = new List<MapWidgetInfo>();
            for(int i = 0; i < info.Count; ++i)
            {
                // Entries past the first createCountEveryTime are deferred: 45 entries run as 20,
                // then 20, then 5 across the nested calls.
                if (i < createCountEveryTime)
                {
                    GameObject go = UnityEngine.Object.Instantiate(preGo);
                    if (go != null)
                    {
                        go.transform.parent = parent.transform;
                        var goSim = go.GetComponent<SimObject>();
                        goSim.Size = size;
                        goSim.Position = info[i].Position;
                        goSim.Euler = info[i].Euler;

                        if (GlobalConfig.isVisitModel && cannotTapConfigList.Contains(configId))
                        {
                            // In visit mode these configs stop here: the object is positioned but
                            // gets no touch item, controller, Reset or goDel.
                            continue;
                        }
                        go.AddComponent<MultiTouchItem>();
                        LSharpBehavior behavior = LSharpHelper.AddLSharp<LSharpBehavior>(go, type.ToString());
                        (behavior.GetController() as MapWidget).CreateBottomAnchor();
                        if (go != null)
                        {
                            // 设置数据
                            if (type == MapWidgetType.Building)
                            {
                                BaseBehavior.GetControllerObj<Building>(go).Reset(info[i]);
                            }
                            else if (type == MapWidgetType.Obstacle)
                            {
                                BaseBehavior.GetControllerObj<Obstacle>(go).Reset(info[i]);
                            }
                            else if (type == MapWidgetType.Animal)
                            {
                                BaseBehavior.GetControllerObj<Animal>(go).Reset(info[i]);
                            }
                            if (goDel != null)
                            {
                                goDel(go);
                            }
                        }
                    }

                }
                else
                {
                    next.Add(info[i]);
                }
            }

            if (next.Count != 0)
            {
                // The remainder is handled by a nested run, which this coroutine waits for.
                yield return CreateTotal(type, parent, next, size, goDel);
            }
        }
    }
}
