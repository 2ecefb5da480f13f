/*
 * Controls the Active building type. It creates the building's data and click effect, and adds a
 * gift-box 3D tip except in visit mode. A tap opens the active panel. On start it plays a looping
 * animation and sets the trunk skin to snowy or normal, depending on whether the Christmas event
 * is open. OnStart must run before ChangeMat, because ChangeMat shows or hides the child object
 * that OnStart looks up.
 */
using UnityEngine;

namespace Base
{
    //活动建筑
    public class ActiveBuilding : BuildingDefinition
    {
        private const string TIP_PATH = "Res/precached/3DModel/buildingtip/gift/giftbox";
        private const string EFFECT_PATH = "UI/Texture/Building/";

        /// <summary>
        /// This child object is shown only with the Christmas skin. It stays null until OnStart has
        /// found it.
        /// </summary>
        private GameObject skinCtrl;

        public ActiveBuilding(LSharpBehavior behavior) : base(behavior)
        {
            typeId = (int) BuildingType.Active;
        }

        public override BuildingData OnAwake(Building build, BuildingInfo info)
        {
            return new ActiveBuildingData(build, info);
        }

        public override void OnStart(Building build)
        {
            base.OnStart(build);
            build.PlayLoopAnimation("xiaoxi");
            skinCtrl = build.Model.transform.Find("model_ani").Find("rongshu").Find("dashu").Find("shizhengting002").gameObject;
            ChangeMat();
        }

        public override void OnTap(Building build)
        {
            ActivePanelController.Create(1);
            (build.effect as ActiveBuildEffect).PlayClickEffect();
            build.PlayClickAnimation();
            base.OnTap(build);
        }

        public override BuildingEffect BindingEffect(Building building)
        {
            return new ActiveBuildEffect(building);
        }

        public override BuildingTip AddTip(Building build)
        {
            // In visit mode no tip is created, and callers get null.
            if(GlobalConfig.isVisitModel)
                return null;
            GameObject target = BuildingTip.Create3DTip(build.TopAnchor, TIP_PATH);
            LSharpHelper.AddLSharp<LSharpBehavior>(target, "ActiveBuildTip", true);
            return LSharpHelper.GetLSharp<ActiveBuildTip>(target);
        }

        public void ChangeMat()
        {
            // The texture is set on the loaded material asset itself, so every renderer that
            // shares this material shows the new skin.
            Material mat = Resources.Load("UI/Texture/Building/rongshu_mat", typeof(Material)) as Material;
            if (GameConfigValuesManager.Instance.IsChristmasOpen())
            {
                skinCtrl.SetActive(true);
                Texture2D snowSkin = Resources.Load("UI/Texture/Building/ShuGanXue", typeof(Texture2D)) as Texture2D;
                mat.mainTexture = snowSkin;
                // The snow effect goes on the model of the first Active-type building that
                // BuildingManager returns, since ChangeMat takes no building argument.
                EffectHelper.Create("dashu_xiaxue", BuildingManager.Instance.GetBuildingsByType((int)BuildingType.Active)[0].Model.transform);
            }
            else
            {
                skinCtrl.SetActive(false);
                Texture2D normalSkin = Resources.Load("UI/Texture/Building/ShuGan", typeof(Texture2D)) as Texture2D;
                mat.mainTexture = normalSkin;
            }
        }
    }
}
