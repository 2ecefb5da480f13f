/*
 * Shows a guide arrow in the 3D scene for the current guide step and waits for the player to
 * select the object it points at. Create reuses the controller registered on GuidePanelController
 * or builds one from a prefab. Init then reads the step's JSON content, picks a target by the
 * task's condition type, attaches the arrow to it, moves the camera there and starts the Next
 * coroutine. Next polls the selection every 0.1 seconds; on a match it hides the arrow, advances
 * the task's arriveStep and asks the panel for the next step. End, wired as the task's EndEvent,
 * unregisters the controller and ends its UI component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class Guide3DPointController : LMonoBehaviour
    {
        private const string GUI_PATH = "Guide3DPoint";

        /// <summary>
        /// Scaled by OnCameraViewSizeEvent whenever MultiTouch reports a new camera view size.
        /// </summary>
        private GameObject mGuidePoint;
        /// <summary>
        /// Positioned from the step's x, y, z values in Init and hidden by Next once the step is
        /// done.
        /// </summary>
        private GameObject mGuidePointParent;
        /// <summary>
        /// Attached to the chosen target through FollowTarget.Add in each branch of Init that finds
        /// one.
        /// </summary>
        private GameObject mGuide3DPoint;
        private GameObject mGuide2DPoint;
        private GameObject mGuide2DBg;
        private UILabel mContent;
        private GuideStepData mStepData;

        /// <summary>
        /// Set from outside this class; only Next reads it, for openland steps, and it clears the
        /// field after a match on the step's targetId.
        /// </summary>
        public GameObject guideTarget=null;

        /// <summary>
        /// Candidate buildings for the current step; Next treats a selection of any of them as
        /// completion, not only the first one the arrow follows.
        /// </summary>
        private List<Building> list;

        /// <summary>
        /// Handle to the running Next coroutine, kept so a repeated Init stops the old poll before
        /// starting a new one; otherwise two loops could each advance arriveStep.
        /// </summary>
        private Coroutine cor = null;

        /// <summary>
        /// Target for crossguide and openland steps, which point at a scene object rather than a
        /// building; Next compares the selection with its parent.
        /// </summary>
        private GameObject model;

        public Guide3DPointController(LSharpBehavior behavior) : base(behavior)
        {
            // Looks up the prefab's child controls by name; the camera subscription below is
            // removed again in OnDestroy.
            mGuidePoint = mBehavior.GetCtrl("GuidePoint");
            mGuidePointParent = mBehavior.GetCtrl("GuidePointParent");
            mGuide3DPoint = mBehavior.GetCtrl("3DPoint");
            mGuide2DPoint = mBehavior.GetCtrl("2DPoint");
            mGuide2DBg = mBehavior.GetCtrl("Bg");
            mContent = mBehavior.GetLabel("DialogContent");

            MultiTouch.Instance.OnCameraViewSizeEvent += OnCameraViewSizeEvent;
        }

        public void OnCameraViewSizeEvent(float scale)
        {
            // Takes 70% plus 30% of the camera scale: scale 0 gives 0.7, scale 1 gives 1.0 and
            // scale 2 gives 1.3, so the pointer grows more slowly than the view.
            float localScale = scale * 0.3f + 0.7f;
            mGuidePoint.transform.localScale = new Vector3(localScale, localScale, localScale);
        }

        public static void Create(GuideStepData stepData)
        {
            // Only one controller is kept: an existing registered one is re-initialised instead of
            // a second prefab instance being created.
            if (GuidePanelController.Instance.guide3DPoint != null)
            {
                GuidePanelController.Instance.guide3DPoint.Init(stepData);
            }
            else
            {
                // Parented under the guide panel and registered afterwards, so later Create calls
                // find it until End clears the registration.
                GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
                obj.transform.parent = GuidePanelController.Instance.transform;

                Guide3DPointController ctrl = obj.GetControllerObj<Guide3DPointController>();
                ctrl.Init(stepData);

                GuidePanelController.Instance.guide3DPoint = ctrl;
            }
        }

        public void Init(GuideStepData stepData)
        {
            mStepData = stepData;
            // Clearing both targets first keeps Next from matching a selection against the
            // previous step's objects when the controller is reused.
            list = null;
            model = null;

            // Assignment replaces any earlier EndEvent handler, so ending the task tears this
            // controller down.
            GuideManager.Instance.TaskDataNow.EndEvent = this.End;

            // The step content is JSON with a content text key and x, y, z position values.
            JsonValue root = JsonUtility.ToObjectFromJS(stepData.content);

            mGuidePointParent.SetActive(true);
            // An empty content key hides both the dialog label and its background, leaving only
            // the arrow.
            mContent.gameObject.SetActive(!(string.IsNullOrEmpty((root.Get("content").ToString()))));
            mGuide2DBg.SetActive(!(string.IsNullOrEmpty((root.Get("content").ToString()))));

            mContent.text = LanguageManager.GetInstance().GetText(root.Get("content").ToString());
            mGuidePointParent.transform.localPosition = new Vector3(root.Get("x").GetFloat(), root.Get("y").GetFloat(), root.Get("z").GetFloat());

            GuidePanelController.Instance.HideBG();

            if (MultiTouch.Instance.Reg != null)
            {
                // Releases the MultiTouchItem on the object currently held in Reg before the guide
                // takes over.
                MultiTouch.Instance.Reg.GetComponent<MultiTouchItem>().OnRelease(null);
            }

            if (MainUIController.Instance != null)
            {
                // Turns off the main UI's colliders while the 3D step runs.
                MainUIController.Instance.ToggleCollider(false);
            }

            // Only Scene3DArrow steps choose a target; for other step types the text and position
            // are set but no coroutine starts.
            if (stepData.stepType == GuideController.StepType.Scene3DArrow)
            {
                // The branches below share one pattern: find candidates, update their 3D status
                // through Switch3DBuildStatus, point at the first, centre the camera on it and
                // start Next, or end the guide with SendGuideEnd(false) when nothing is found.
                if (GuideManager.Instance.TaskDataNow.conditionType == "farmcollect" ||
                    GuideManager.Instance.TaskDataNow.conditionType == "speedproduct")
                {
                    // Collect and speed-up steps target buildings of the step's targetId whose
                    // production is in the Finish state.
                    list = BuildingManager.Instance.GetProductState(stepData.targetId, ProductionState.Finish);

                    GuidePanelController.Instance.Switch3DBuildStatus(list, false);

                    if (list != null && list.Count > 0)
                    {
                        MultiTouch.Instance.enableDragWhenGuide = true;

                        FollowTarget.Add(list[0].transform, mGuide3DPoint);

                        MultiTouch.Instance.cameraMove.StopCameraMove();
                        MultiTouch.Instance.cameraMove.MoveCameraToMiddle(list[0].transform);

                        if (cor != null)
                        {
                            StopCoroutine(cor);
                            cor = null;
                        }

                        cor = StartCoroutine(Next());
                    }
                    else
                    {
                        //invalid step
                        GuideManager.Instance.SendGuideEnd(false);
                    }
                }
                else if (GuideManager.Instance.TaskDataNow.conditionType == "farmseed")
                {
                    // Seeding steps target idle buildings of the step's targetId.
                    list = BuildingManager.Instance.GetProductState(stepData.targetId, ProductionState.Idle);

                    GuidePanelController.Instance.Switch3DBuildStatus(list, false);

                    mGuidePointParent.SetActive(true);

                    if (list != null && list.Count > 0)
                    {
                        MultiTouch.Instance.enableDragWhenGuide = true;

                        FollowTarget.Add(list[0].transform, mGuide3DPoint);

                        MultiTouch.Instance.cameraMove.StopCameraMove();
                        MultiTouch.Instance.cameraMove.MoveCameraToMiddle(list[0].transform);

                        if (cor != null)
                        {
                            StopCoroutine(cor);
                            cor = null;
                        }

                        cor = StartCoroutine(Next());
                    }
                    else
                    {
                        //invalid step
                        GuideManager.Instance.SendGuideEnd(false);
                    }
                }
                else if (GuideManager.Instance.TaskDataNow.conditionType == "buildproduct")
                {
                    list = BuildingManager.Instance.GetProductState(stepData.targetId, ProductionState.Idle);

                    if (list != null && list.Count > 0)
                    {
                        // Unlike the branches above, the build status is switched only when a
                        // building was found.
                        GuidePanelController.Instance.Switch3DBuildStatus(list, false);

                        MultiTouch.Instance.enableDragWhenGuide = true;

                        FollowTarget.Add(list[0].transform, mGuide3DPoint);

                        MultiTouch.Instance.cameraMove.StopCameraMove();
                        MultiTouch.Instance.cameraMove.MoveCameraToMiddle(list[0].transform);

                        if (cor != null)
                        {
                            StopCoroutine(cor);
                            cor = null;
                        }

                        cor = StartCoroutine(Next());
                    }
                    else
                    {
                        //invalid step
                        GuideManager.Instance.SendGuideEnd(false);
                    }
                }
                else if (GuideManager.Instance.TaskDataNow.conditionType == "diamondcollect")
                {
                    // When GuideManager's loop check passes, the step is ended and the panel tries
                    // the next guide at once instead of pointing at anything.
                    if (GuideManager.Instance.LoopStatusCheck())
                    {
                        GuideManager.Instance.SendGuideEnd(false);
                        GuidePanelController.Instance.TryGuide();
                        return;
                    }

                    list = BuildingManager.Instance.GetBuildingsByConfigId(stepData.targetId);

                    GuidePanelController.Instance.Switch3DBuildStatus(list, false);

                    if (list != null && list.Count > 0)
                    {
                        MultiTouch.Instance.enableDragWhenGuide = true;

                        FollowTarget.Add(list[0].transform, mGuide3DPoint);

                        MultiTouch.Instance.cameraMove.StopCameraMove();
                        MultiTouch.Instance.cameraMove.MoveCameraToMiddle(list[0].transform);

                        if (cor != null)
                        {
                            StopCoroutine(cor);
                            cor = null;
                        }

                        cor = StartCoroutine(Next());
                    }
                    else
                    {
                        //invalid step
                        GuideManager.Instance.SendGuideEnd(false);
                    }
                }
                else if (GuideManager.Instance.TaskDataNow.conditionType == "diamondbuild")
                {
                    list = BuildingManager.Instance.GetBuildingsByConfigId(stepData.targetId);

                    GuidePanelController.Instance.Switch3DBuildStatus(list, false);

                    // Also ends the step when the first building's data already has CreateFlag
                    // set.
                    if (list != null && list.Count > 0 && !list[0].data.CreateFlag)
                    {
                        MultiTouch.Instance.enableDragWhenGuide = true;

                        FollowTarget.Add(list[0].transform, mGuide3DPoint);

                        MultiTouch.Instance.cameraMove.StopCameraMove();
                        MultiTouch.Instance.cameraMove.MoveCameraToMiddle(list[0].transform);

                        if (cor != null)
                        {
                            StopCoroutine(cor);
                            cor = null;
                        }

                        cor = StartCoroutine(Next());
                    }
                    else
                    {
                        //invalid step
                        GuideManager.Instance.SendGuideEnd(false);
                    }
                }
                else if (GuideManager.Instance.TaskDataNow.conditionType == "functionguide" ||
                        GuideManager.Instance.TaskDataNow.conditionType == "visitSceneGuide")
                {
                    // For visitSceneGuide, an existing scene object named by the task's configid
                    // ends the step at once.
                    if(GuideManager.Instance.TaskDataNow.conditionType == "visitSceneGuide")
                    {
                        var temp = GameObject.Find(GuideManager.Instance.TaskDataNow.conditionContent.Get("configid").GetString());

                        if(temp != null)
                        {
                            GuideManager.Instance.SendGuideEnd(false);
                            return;
                        }
                    }

                    list = BuildingManager.Instance.GetBuildingsByConfigId(stepData.targetId);

                    GuidePanelController.Instance.Switch3DBuildStatus(list, false);

                    if (list != null && list.Count > 0)
                    {
                        MultiTouch.Instance.enableDragWhenGuide = true;

                        FollowTarget.Add(list[0].transform, mGuide3DPoint);

                        // Dragging stays off while the camera travels; CameraMoveFinish turns it
                        // back on and removes itself from moveFinishDel.
                        MultiTouch.Instance.cameraMove.DisableDragMove();
                        MultiTouch.Instance.cameraMove.StopCameraMove();
                        MultiTouch.Instance.cameraMove.moveFinishDel += CameraMoveFinish;
                        MultiTouch.Instance.cameraMove.MoveCameraToMiddle(list[0].transform);

                        if (cor != null)
                        {
                            StopCoroutine(cor);
                            cor = null;
                        }

                        cor = StartCoroutine(Next());
                    }
                    else
                    {
                        //invalid step
                        GuideManager.Instance.SendGuideEnd(false);
                    }
                }
                else if (GuideManager.Instance.TaskDataNow.conditionType == "crossguide")
                {
                    // Points at a scene object named Model without moving the camera; Next
                    // completes the step when the model's parent is selected.
                    model = GameObject.Find("Model");

                    if (model != null)
                    {
                        MultiTouch.Instance.enableDragWhenGuide = true;

                        FollowTarget.Add(model.transform, mGuide3DPoint);

                        if (cor != null)
                        {
                            StopCoroutine(cor);
                            cor = null;
                        }

                        cor = StartCoroutine(Next());
                    }
                    else
                    {
                        //invalid step
                        GuideManager.Instance.SendGuideEnd(false);
                    }
                }
                else if (GuideManager.Instance.TaskDataNow.conditionType == "openland")
                {
                    // The flag is found by a fixed scene path built from the targetId; for
                    // example, targetId 5 looks up .../islandSlide/5/Flag.
                    model = GameObject.Find("Scene Root/IslandOnMerge/islandSlide/" + stepData.targetId + "/Flag");

                    if (model != null)
                    {
                        MultiTouch.Instance.enableDragWhenGuide = true;

                        FollowTarget.Add(model.transform, mGuide3DPoint);

                        MultiTouch.Instance.cameraMove.DisableDragMove();
                        MultiTouch.Instance.cameraMove.StopCameraMove();
                        MultiTouch.Instance.cameraMove.moveFinishDel += CameraMoveFinish;
                        MultiTouch.Instance.cameraMove.MoveCameraToMiddle(model.transform);

                        if (cor != null)
                        {
                            StopCoroutine(cor);
                            cor = null;
                        }

                        cor = StartCoroutine(Next());
                    }
                    else
                    {
                        //invalid step
                        GuideManager.Instance.SendGuideEnd(false);
                    }
                }
                else if(GuideManager.Instance.TaskDataNow.conditionType == "farmSpeed") {

                    // Keeps only Full buildings whose remaining CountDown still costs diamonds; a
                    // building whose GetDiamondNumByTime result is 0 is dropped, and if none
                    // remain the step ends.
                    List<Building> fullList = BuildingManager.Instance.GetProductState(stepData.targetId, ProductionState.Full);
                    list = new List<Building>();
                    foreach(var temp in fullList)
                    {
                        ProductionBuildingData tempData=(ProductionBuildingData)temp.data;
                        int time = TimeCostManager.Instance.GetDiamondNumByTime(TimeCostType.Produce, tempData.CountDown);

                        if(time!=0)
                        {
                            list.Add(temp);
                        }
                    }
                    GuidePanelController.Instance.Switch3DBuildStatus(list, false);

                    if (list != null && list.Count > 0)
                    {
                        MultiTouch.Instance.enableDragWhenGuide = true;

                        FollowTarget.Add(list[0].transform, mGuide3DPoint);

                        MultiTouch.Instance.cameraMove.StopCameraMove();
                        MultiTouch.Instance.cameraMove.MoveCameraToMiddle(list[0].transform);

                        if (cor != null)
                        {
                            StopCoroutine(cor);
                            cor = null;
                        }

                        cor = StartCoroutine(Next());
                    }
                    else
                    {
                        //invalid step
                        GuideManager.Instance.SendGuideEnd(false);
                    }
                }
            }
        }

        IEnumerator Next()
        {
            // Flips to false once the player has selected the target; the loop then runs the
            // completion block and exits.
            bool status = true;

            while (true)
            {
                if (MultiTouch.Instance.Reg != null)
                {
                    if (list != null)
                    {
                        // Any building in the candidate list counts, not only the one the arrow is
                        // attached to.
                        foreach (Building build in list)
                        {
                            if (build.gameObject == MultiTouch.Instance.Reg)
                            {
                                status = false;
                            }
                        }
                    }

                    // The selection is compared with the model's parent object; the openland name
                    // check runs only when that comparison fails.
                    if (model != null && MultiTouch.Instance.Reg == model.transform.parent.gameObject)
                    {
                        status = false;
                    }
                    else if (GuideManager.Instance.TaskDataNow.conditionType == "openland" && guideTarget!=null)
                    {
                        // Matches by name, so the selected openland object must be named with the
                        // step's targetId as a string; guideTarget is cleared so it cannot
                        // complete a later step.
                        if (guideTarget.name == mStepData.targetId.ToString())
                        {
                            status = false;
                            guideTarget = null;
                        }
                    }
                }

                if (!status)
                {
                    mGuidePointParent.SetActive(false);
                    mContent.gameObject.SetActive(false);
                    mGuide2DBg.SetActive(false);
                    // Advancing arriveStep before TryGuide makes the panel move on to the next
                    // step of the same task.
                    GuideManager.Instance.TaskDataNow.arriveStep++;
                    GuidePanelController.Instance.TryGuide();
                    break;
                }

                // Polls ten times a second rather than every frame.
                yield return new WaitForSeconds(0.1f);
            }
        }

        public void SetContent(string side, string content)
        {
        }

        public override void OnDestroy()
        {
            // Runs End first so the panel drops its reference, then removes both subscriptions,
            // each behind a null check.
            End();

            if (GuideManager.Instance.TaskDataNow != null)
            {
                GuideManager.Instance.TaskDataNow.EndEvent -= End;
            }

            if (MultiTouch.Instance != null)
            {
                MultiTouch.Instance.OnCameraViewSizeEvent -= OnCameraViewSizeEvent;
            }
        }

        //------------------------------------------> 本脚本结束
        public void End()
        {
            if (GuidePanelController.Instance != null)
            {
                // Clearing the registration makes the next Create instantiate a fresh prefab.
                GuidePanelController.Instance.guide3DPoint = null;
            }

            // Ends the UIComponent on this object when one is attached.
            if (gameObject != null && GetComponent<UIComponent>() != null)
            {
                GetComponent<UIComponent>().End();
            }
        }

        public void CameraMoveFinish()
        {
            // Hooked up only by the functionguide, visitSceneGuide and openland branches, which
            // disabled dragging before their camera move.
            MultiTouch.Instance.cameraMove.EnableDragMove();
            MultiTouch.Instance.cameraMove.moveFinishDel -= CameraMoveFinish;
        }
    }
}
