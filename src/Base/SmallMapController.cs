/*
 * Builds the minimap panel for the ocean the player was last in. The constructor registers the map
 * object for each ocean, trade and glory marker templates keyed by corner suffix, and a scale per
 * ocean; then it calls Init and hides the templates. Init shows only the current ocean's map.
 * Under each child named <Head>_<id>_<corner> it clones the matching template and attaches a trade
 * or glory controller with that id. It also moves the ship marker to the ship's scaled position.
 * Only Pacific is registered, so Init needs LastOcean to be Pacific.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class SmallMapController : LMonoBehaviour
    {
        private const string GUI_PATH = "SmallMapPanel";
        private const string TRADE_HEAD = "Trade";
        private const string GLORY_HEAD = "Glory";
        private const string TL_TAIL = "TL";
        private const string TR_TAIL = "TR";
        private const string BL_TAIL = "BL";
        private const string BR_TAIL = "BR";

        private Transform shipObj;
        private PlayerIconController iconCtrl;
        private Dictionary<OceanType, GameObject> oceanDic;
        private Dictionary<string, GameObject> tradeItemDic;
        private Dictionary<string, GameObject> gloryItemDic;
        private Dictionary<OceanType, float> oceanScaleDic;

        public SmallMapController(LSharpBehavior behavior) : base(behavior)
        {

            oceanDic = new Dictionary<OceanType, GameObject>();
            tradeItemDic = new Dictionary<string, GameObject>();
            gloryItemDic = new Dictionary<string, GameObject>();
            oceanScaleDic = new Dictionary<OceanType, float>();

            shipObj = mBehavior.GetCtrl("Ship").transform;
            iconCtrl = LSharpHelper.GetLSharp<PlayerIconController>(mBehavior.GetCtrl("PlayerIcon"));
            iconCtrl.Set(PlayerInfo.GetInstance().GetGpId(), PlayerInfo.GetInstance().GetIcon());
            // Every ocean passed to Init needs an entry both here and in oceanScaleDic.
            oceanDic.Add(OceanType.Pacific, mBehavior.GetCtrl("Pacific"));

            tradeItemDic.Add(TL_TAIL, mBehavior.GetCtrl("Trade_TL"));
            tradeItemDic.Add(TR_TAIL, mBehavior.GetCtrl("Trade_TR"));

            gloryItemDic.Add(TR_TAIL, mBehavior.GetCtrl("Glory_TR"));
            gloryItemDic.Add(BR_TAIL, mBehavior.GetCtrl("Glory_BR"));
            gloryItemDic.Add(BL_TAIL, mBehavior.GetCtrl("Glory_BL"));

            oceanScaleDic.Add(OceanType.Pacific, 4.4f);

            // Templates are hidden only after Init has cloned them.
            Init(WorldMapManager.Instance.LastOcean);

            foreach(GameObject obj in tradeItemDic.Values)
            {
                obj.SetActive(false);
            }

            foreach (GameObject obj in gloryItemDic.Values)
            {
                obj.SetActive(false);
            }
        }

        public static void Create()
        {
            AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }

        private void Init(OceanType ocean)
        {
            foreach (OceanType key in oceanDic.Keys)
            {
                oceanDic[key].SetActive(key == ocean);
            }

            Transform p = oceanDic[ocean].transform;
            for (int i = 0, len = p.childCount; i < len; i++)
            {
                // Example: "Trade_5_TL" clones the TL trade template under that child and
                // initialises it with island id 5.
                string[] arr = p.GetChild(i).name.Split('_');
                if (arr.Length != 3) continue;

                if (arr[0].Equals(TRADE_HEAD))
                {
                    // The corner suffix must be a key of the template dictionary: trade has only
                    // TL and TR, glory only TR, BR and BL.
                    GameObject obj = NGUITools.AddChild(p.GetChild(i).gameObject, tradeItemDic[arr[2]]);
                    LSharpBehavior lsb = LSharpHelper.AddLSharp<LSharpBehavior>(obj, "SmallMapTradeController");
                    ((SmallMapTradeController)lsb.GetController()).Init(int.Parse(arr[1]));
                }
                else if (arr[0].Equals(GLORY_HEAD)) 
                {
                    GameObject obj = NGUITools.AddChild(p.GetChild(i).gameObject, gloryItemDic[arr[2]]);
                    LSharpBehavior lsb = LSharpHelper.AddLSharp<LSharpBehavior>(obj, "SmallMapGloryController");
                    ((SmallMapGloryController)lsb.GetController()).Init(int.Parse(arr[1]));
                }
            }
            // The ship marker is reparented onto the shown map so its local position uses map
            // coordinates.
            shipObj.parent = p;
            // The ship's x and z become map x and y, scaled per ocean. Example: ship at (10,0,-5)
            // with scale 4.4 gives (44,-22,0).
            shipObj.localPosition = new Vector3(ShipMoveController.Instance.transform.localPosition.x, ShipMoveController.Instance.transform.localPosition.z) * oceanScaleDic[ocean];
        }
    }
}
