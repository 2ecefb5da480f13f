/*
 * Moves an animal model along HOTween paths taken from child objects named "Path_<number>",
 * playing a looping animation while it moves and a one-shot animation between segments. The
 * constructor gathers and sorts the path children, loads the display model under "AnimalTrans",
 * optionally makes it tappable, and then starts movement. With one path the animal loops it
 * forever. With several, PlayLoop tweens one segment and its completion calls NextStepCountDown,
 * which plays the one-shot animation a set number of times and then moves index on, wrapping to
 * the first path. A tap pauses the tween, plays the click animation and resumes through Play.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Path;
using UnityEngine;

namespace Base
{
    public class SceneAnimal : LMonoBehaviour
    {
        private Transform animal;
        private MultiTouchItem touchItem;

        private AnimController animCtrl;

        private List<ScenePathData> datas;
        private Tweener tweener;

        /// <summary>
        /// index is the current entry in datas; times counts one-shot plays done at the end of that
        /// path.
        /// </summary>
        private int index;
        private int times;

        private Vector3 lastPosition;

        public SceneAnimal(LSharpBehavior behavior)
            : base(behavior)
        {
            datas = new List<ScenePathData>();
            
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform tf = transform.GetChild(i);
                if (!tf.name.StartsWith("Path_"))
                    continue;
                datas.Add(tf.GetComponent<ScenePathData>());
            }

            // Paths are ordered by the number after the underscore, so Path_2 comes before Path_10
            // whatever the child order.
            datas.Sort(delegate(ScenePathData x, ScenePathData y)
                {
                    int xInt = GetHoPathIndex(x.name);
                    int yInt = GetHoPathIndex(y.name);
                    return xInt - yInt;
                }
            );

            animal = transform.FindChild("AnimalTrans");

            string model = mBehavior.GetString("Model");
            if (!string.IsNullOrEmpty(model))
            {
                GameObject animalModel = AssetBundleLoad.Instance.CreateGameObject(model);
                // Removes the loaded model's SimObject, BoxCollider and child script so the model
                // serves only as a visual under this controller.
                DestroyAnimalScrpit(animalModel);
                UIHelper.ResetTransform(animalModel, animal.gameObject, true);
            }

            if (mBehavior.GetBool("Click"))
            {
                touchItem = animal.gameObject.AddComponent<MultiTouchItem>();
                touchItem.OnTapEvent += OnTap;
            }

            // Built after the model is parented, so it can find that model's Animation.
            animCtrl = new AnimController(mBehavior, animal.GetComponentInChildren<Animation>());
            Init();
        }

        private void DestroyAnimalScrpit(GameObject obj)
        {
            SimObject sim = obj.GetComponent<SimObject>();
            if (sim != null)
            {
                UnityEngine.Object.Destroy(sim);
            }

            BoxCollider box = obj.GetComponent<BoxCollider>();
            if (box != null)
            {
                UnityEngine.Object.Destroy(box);
            }

            LSharpBehavior lscript = obj.GetComponentInChildren<LSharpBehavior>();
            if (lscript != null)
            {
                UnityEngine.Object.Destroy(lscript);
            }
        }

        private static int GetHoPathIndex(string name)
        {
            // Takes the text after the first underscore up to any next one, so "Path_3" gives 3; a
            // non-numeric part makes int.Parse throw.
            string nameSplit = name.Split('_')[1];
            int index = int.Parse(nameSplit);
            return index;
        }

        private void Init()
        {
            if (datas.Count == 0)
                return;
            animal.transform.localPosition = datas[0].transform.localPosition;
            if (datas.Count == 1)
            {
                ScenePathData data = datas[0];
                animCtrl.PlayLoopImmediate(data.animName);
                HOPath hoPath = data.GetComponent<HOPath>();
                if (hoPath != null)
                {
                    // Loops(-1) repeats endlessly. This case tweens world "position", whereas the
                    // multi-path case tweens "localPosition".
                    tweener = HOTween.To(animal, data.speed,
                        new TweenParms().Prop("position", hoPath.MakePlugVector3Path(), hoPath.IsRelative).
                            Loops(-1).OnUpdate(UpdateModelLookAt).Ease(data.easeType).SpeedBased()
                    );
                }
            }
            else
            {
                PlayLoop();
            }
        }

        private void PlayLoop()
        {
            ScenePathData data = datas[index];

            HOPath hoPath = data.GetComponent<HOPath>();
            if (hoPath != null)
            {
                animCtrl.PlayLoopImmediate(data.animName);
                tweener = HOTween.To(animal, data.speed,
                    new TweenParms().Prop("localPosition", hoPath.MakePlugVector3Path(), hoPath.IsRelative).OnUpdate(UpdateModelLookAt).
                        Ease(data.easeType).SpeedBased().OnComplete(delegate()
                                                                      {
                                                                          NextStepCountDown(data);
                                                                      })
                );
            }
            else
            {
                // A path without an HOPath only plays its one-shot animations before moving on.
                NextStepCountDown(data);
            }
        }

        private void NextStepCountDown(ScenePathData data)
        {
            // With nextLoopTimes 2, times goes 0 to 1 to 2 across two one-shot plays, then this
            // check passes, times resets and the next path starts; with 0 it advances at once.
            if (times >= data.nextLoopTimes)
            {
                times = 0;
                index++;
                index %= datas.Count;
                PlayLoop();
            }
            else
            {
                times++;

                animCtrl.PlayOnceImmediate(data.nextAnimName, delegate()
                    {
                        NextStepCountDown(data);
                    });
            }
        }

        private void OnTap(Gesture gesture)
        {
            Pause();
            animCtrl.PlayClick(Play);
        }

        private void Pause()
        {
            if (tweener != null)
            {
                tweener.Pause();
            }
        }

        private void Play()
        {
            if (tweener != null)
            {
                // Restores the current path's loop animation, which the click animation replaced.
                animCtrl.PlayLoopImmediate(datas[index].animName);
                tweener.Play();
            }
            else if (datas.Count > 0)
            {
                // With no tween, because paths lack an HOPath, the count-down resumes for the
                // current path.
                NextStepCountDown(datas[index]);
            }
        }

        private void UpdateModelLookAt()
        {
            if (animal == null)
            {
                return;
            }
            // Aims at position plus the last step's movement, so the model faces the way it is
            // heading.
            animal.LookAt(animal.transform.position * 2 - lastPosition);
            lastPosition = animal.transform.position;
        }
    }
}
