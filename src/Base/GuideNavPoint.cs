/*
 * Describes a guide navigation target read from JSON and resolves it to scene objects. Fetch
 * searches a parent's hierarchy for the first transform named Name. Normal points keep that
 * object. Rebuild points map each direct child to consecutive ids starting at Id, so Id 100 with
 * three children gives 100, 101 and 102, read back with GetObjById.
 */
using System.Collections.Generic;
using UnityEngine;
using Base;

namespace Base
{
    public class GuideNavPoint
    {
        public enum PointNavType
        {
            Point_normal = 0,
            Point_rebuild = 1,
            Point_build = 2,
            Point_delay = 3,
            Point_farmseed = 4,
            Point_buildproduce = 5,
        }

        public int Id;
        public string Name;
        public string Panel;
        public int PointType;
        public GameObject Obj;
        //rebuild   得到list对应的gameobj，固定是rebuildpos或者buildpos里面的child
        public Dictionary<int, GameObject> ObjDict;

        public GuideNavPoint(JsonValue json)
        {
            Id = json.Get("id").GetInt();
            Name = json.Get("name").GetString();
            Panel = json.Get("panel").GetString();
            PointType = json.Get("type").GetInt();
            // Only rebuild points get a dictionary; GetObjById depends on it.
            if (PointType == (int)PointNavType.Point_rebuild)
            {
                ObjDict = new Dictionary<int, GameObject>();
            }
         }

         public void Fetch(GameObject parent)
         {
            Transform target = null;

            // The parent argument converts to true here, so inactive objects are searched and the
            // parent itself can match.
            Transform[] trs = parent.GetComponentsInChildren<Transform>(parent);
            foreach (Transform tr in trs)
            {
               if (tr.name == Name) 
               {
                  target = tr;
                  break;
               }
            }

            // With no match, Obj or ObjDict keep whatever an earlier Fetch set.
            if (target != null)
            {
                GameObject targetObj = target.gameObject;
                if (PointType != (int)PointNavType.Point_rebuild)
                {
                    Obj = targetObj;
                }
                else
                {
                    // Cleared so repeated Fetch calls don't make Add throw on duplicate ids.
                    ObjDict.Clear();
                    int startid = Id;
                    
                    foreach (Transform rebuildpos in targetObj.transform)
                    {
                        ObjDict.Add(startid, rebuildpos.gameObject);
                        startid++;
                    }
                }
            }
         }

        public GameObject GetObjById(int id)
        {
            if (ObjDict.ContainsKey(id))
            {
                return ObjDict[id];
            }
            return null;
        }
    }
}
