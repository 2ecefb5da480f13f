/*
 * Hosts a ship model under its anchor, loaded by ship id, together with per-ship "run" and "idle"
 * effect objects placed under named children of the "effect" node. CreateShip is idempotent for
 * the current id. Otherwise it destroys the old model and effects, then builds new ones, unless
 * the id is 0, which means no ship. PlayAnimation drives the model's Animation and, except for
 * "click", turns on the matching effect child. IsWorld makes "run" select a "run_world" child
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class ShipModelController : LMonoBehaviour
    {
        private const string OBJ_PATH = "ship_model";

        public bool IsWorld = false;

        private int ShipId;

        /// <summary>
        /// Maps each child of the "effect" node, by name, to its object. DestroyOld and CreateNew
        /// index "run" and "idle" directly, so those children must exist.
        /// </summary>
        private Dictionary<string, GameObject> effects = new Dictionary<string, GameObject>();


        public ShipModelController(LSharpBehavior behavior) : base(behavior)
        {
            ShipAnchor = mBehavior.GetCtrl("model_anchor");

            Transform effectTrans = mBehavior.GetCtrl("effect").transform;
            Transform runTrans = mBehavior.GetCtrl("run").transform;
            Transform idleTrans = mBehavior.GetCtrl("idle").transform;

            for (int i = 0; i < effectTrans.childCount; i++)
            {
                GameObject obj = effectTrans.GetChild(i).gameObject;
                effects.Add(obj.name, obj);
            }
        }


        public static ShipModelController Create(GameObject anchor, bool isWorld = false)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(OBJ_PATH);

            UIHelper.ResetTransform(obj, anchor, true);

            ShipModelController ctrl = (ShipModelController)LSharpHelper.AddLSharp<LSharpBehavior>(obj, "ShipModelController", true).GetController();

            ctrl.IsWorld = isWorld;

            return ctrl;
        }


        public GameObject ShipAnchor { get; private set; }

        public GameObject ActiveShip { get; private set; }


        public void CreateConstruct(int id)
        {
            CreateShip(id);
        }

        public void CreateShip(int id)
        {
            gameObject.SetActive(true);

            // The object is activated before this check, so a repeated id still makes a hidden
            // model visible again.
            if (this.ShipId == id)
            {
                return;
            }

            ShipId = id;

            DestroyOld();

            // Id 0 clears the ship and leaves no model; ActiveShip may still reference the
            // destroyed object.
            if (id == 0)
            {
                return;
            }

            CreateNew();
        }

        private void DestroyOld()
        {
            if (ActiveShip != null)
            {
                Object.DestroyImmediate(ActiveShip);
            }
            NGUITools.DestroyChildren(effects["run"].transform);
            NGUITools.DestroyChildren(effects["idle"].transform);
        }

        private void CreateNew()
        {
            ActiveShip = AssetBundleLoad.Instance.CreateGameObject(GlobalFormat.ShipModelName(ShipId));

            UIHelper.ResetTransform(ActiveShip, ShipAnchor, true);

            PlayAnimation("idle");

           // The effect asset names are built from the id, so ship 3 loads "ship_3_run" and
           // "ship_3_idle".
           GameObject runEffect = AssetBundleLoad.Instance.CreateGameObject(string.Format("ship_{0}_run", ShipId));

            UIHelper.ResetTransform(runEffect, effects["run"], true);

            GameObject idleEffect = AssetBundleLoad.Instance.CreateGameObject(string.Format("ship_{0}_idle", ShipId));

            UIHelper.ResetTransform(idleEffect, effects["idle"], true);
        }


        public void PlayAnimation(string animName)
        {
            if (ActiveShip == null)
            {
                return;
            }

            Animation ani = ActiveShip.GetComponentInChildren<Animation>();

            if (ani != null)
            {
                // "click" is a one-shot animation that falls back to idle and does not change the
                // active effect.
                if (animName.Equals("click"))
                {
                    ani.Stop();

                    ani.Play(animName);
                    ani.PlayQueued("idle");
                }
                else
                {
                    ani.Stop();

                    ani.Play(animName);

                    SetEffectActive(animName);
                }
            }
        }

        private void SetEffectActive(string effectName)
        {
            // In world mode the run animation activates the "run_world" effect child rather than
            // "run".
            if (IsWorld && effectName.Equals("run"))
            {
                effectName = effectName + "_world";
            }

            // Exactly the child whose name matches is enabled, and every other child is disabled.
            foreach (string name in effects.Keys)
            {
                effects[name].SetActive(name.Equals(effectName));
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // The model and its effects are removed and ShipId is reset, so the next CreateShip
            // rebuilds it.
            DestroyOld();
            ShipId = 0;
            ActiveShip = null;
        }
    }
}
