/*
 * Shows the guide's NPC dialog, with one speaker or two, inside the guide panel, and advances the
 * guide when a dialog box is clicked. Create reuses the controller stored in
 * GuidePanelController.Instance.dialogCtrl, or else loads the "GuideDialog" prefab under the panel
 * and stores the new controller there. Init hides the main UI, shows the background and the NPC
 * roots that fit the step type, loads models through SetNPC and types the text through SetContent.
 * A click either completes the typing or moves the current task to its next step. End, registered
 * as the current task's EndEvent, clears the shared reference, destroys the object and shows the
 * main UI again.
 */
using System;
using UnityEngine;

namespace Base
{
	public class GuideDialogController : LMonoBehaviour
	{
		/// <summary>
		/// Asset name passed to AssetBundleLoad when no dialog instance exists yet.
		/// </summary>
		const string GUI_PATH = "GuideDialog";
		private GameObject NPCLeft;
		private UILabel NPCLeftDialogContent;
		private GameObject NPCLeftModel;
		private GameObject NPCRight;
		private UILabel NPCRightDialogContent;
		private GameObject NPCRightModel;
		private GameObject NPCSingle;
		private UILabel NPCSingleDialogContent;
	
		private UIButton mNPCLeftDialog;
		private UIButton mNPCSingleDialog;
		private UIButton mNPCRightDialog;
	
		/// <summary>
		/// Typewriter of whichever label SetContent filled last; GoNextStep reads it, so SetContent
		/// must have run before a click arrives.
		/// </summary>
		private TypewriterEffect mtypewriter;
		private UIRoleController modelCtrl;
		/// <summary>
		/// Model id loaded on each side, kept so SetNPC skips reloading when consecutive steps keep
		/// the same NPC.
		/// </summary>
		private string leftNpcName;
		private string rightNpcName;
		private GuideStepData mStepData;
	
		public GuideDialogController(LSharpBehavior behavior) : base(behavior)
		{
			NPCLeft = behavior.GetCtrl("NPCLeft");
			NPCLeftDialogContent = behavior.GetLabel("NPCLeftDialogContent");
			NPCLeftModel = behavior.GetCtrl("LeftModel");


			NPCRight = behavior.GetCtrl("NPCRight");
			NPCRightDialogContent = behavior.GetLabel("NPCRightDialogContent");
			NPCRightModel = behavior.GetCtrl("RightModel");

			NPCSingle = behavior.GetCtrl("NPCSingle");
			NPCSingleDialogContent = behavior.GetLabel("NPCSingleDialogContent");
	
			mNPCLeftDialog = mBehavior.GetBtn("NPCLeftDialog");
			mNPCSingleDialog = mBehavior.GetBtn("NPCSingleDialog");
			mNPCRightDialog = mBehavior.GetBtn("NPCRightDialog");
	
			// All three boxes share one handler, so clicking whichever box is visible advances the
			// dialog.
			EventDelegate.Add(mNPCLeftDialog.onClick, GoNextStep);
			EventDelegate.Add(mNPCSingleDialog.onClick, GoNextStep);
			EventDelegate.Add(mNPCRightDialog.onClick, GoNextStep);

			// Everything starts hidden; only Init decides what becomes visible.
			InitStatus();
		}
		public void InitStatus()
		{
			NPCLeft.SetActive(false);
			NPCLeftDialogContent.gameObject.SetActive(false);
			NPCRight.SetActive(false);
			NPCRightDialogContent.gameObject.SetActive(false);
			NPCSingle.SetActive(false);
			NPCSingleDialogContent.gameObject.SetActive(false);
		}
		public static void Create(GuideStepData stepData)
		{
			// Only one dialog exists at a time: a live one is re-initialised with the new step
			// instead of loading the prefab again.
			if (GuidePanelController.Instance.dialogCtrl != null)
			{
				GuidePanelController.Instance.dialogCtrl.Init(stepData);
				return;
			}

			GameObject guideObj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
			guideObj.transform.parent = GuidePanelController.Instance.transform;
			GuideDialogController guideController = BaseBehavior.GetControllerObj<GuideDialogController>(guideObj);
			guideController.Init(stepData);
			// Stored so the next Create reuses this instance; End sets it back to null.
			GuidePanelController.Instance.dialogCtrl = guideController;

			// Reset after reparenting so the dialog sits at the panel's origin at unit scale.
			guideObj.transform.localScale = Vector3.one;
			guideObj.transform.localPosition = Vector3.zero;
		}

		public void Init(GuideStepData stepData)
		{
			// Set on every Init because the current task may have changed since the dialog was
			// created; finishing that task then runs End.
			GuideManager.Instance.TaskDataNow.EndEvent = End;
			mStepData = stepData;
			

            if (MainUIController.Instance != null)
            {
                MainUIController.Instance.SetPanelActive(false);
            }
			if (mStepData.stepType == GuideController.StepType.SingleDialog)
			{
				GuidePanelController.Instance.ShowBG();
				// Only the speaking side's root is shown; a side other than "left" or "right"
				// shows neither.
				NPCLeft.SetActive(stepData.side == Left);
				NPCRight.SetActive(stepData.side == Right);
				if (stepData.side == Left)
				{
					SetNPC(Left);
				}
				else if (stepData.side == Right)
				{
					SetNPC(Right);
				}
				SetContent(mStepData.side, mStepData.content);
			}
			else if (mStepData.stepType == GuideController.StepType.CoupleDialog)
			{
				GuidePanelController.Instance.ShowBG();
				// A couple dialog shows both NPCs, and the text still appears only on
				// stepData.side.
				NPCLeft.SetActive(true);
				NPCRight.SetActive(true);
				SetNPC(Left);
				SetNPC(Right);
				SetContent(mStepData.side, mStepData.content);
			}
		}

		/// <summary>
		/// Compared with stepData.side, so step data must use exactly these lowercase strings.
		/// </summary>
		private string Left = "left";
		private string Right = "right";
		public void SetContent(string side, string content)
		{
			NPCRightDialogContent.gameObject.SetActive(side == "right");
			NPCLeftDialogContent.gameObject.SetActive(side == "left");
			// The content field is a text key, translated here before display.
			content = LanguageManager.GetInstance().GetText(content);
			if (side == Left)
			{
				mtypewriter = NPCLeftDialogContent.gameObject.GetComponent<TypewriterEffect>();
				// Toggling off and on gives the label's components OnDisable and OnEnable calls
				// before the new text is set.
				NPCLeftDialogContent.gameObject.SetActive(false);
				NPCLeftDialogContent.gameObject.SetActive(true);
				NPCLeftDialogContent.text = content;
			}
			else if (side == Right)
			{
				mtypewriter = NPCRightDialogContent.gameObject.GetComponent<TypewriterEffect>();
				NPCRightDialogContent.gameObject.SetActive(false);
				NPCRightDialogContent.gameObject.SetActive(true);
				NPCRightDialogContent.text = content;
			}
			// Restarts the reveal from the first character for the new text.
			mtypewriter.ResetToBeginning();
		}
		public void SetNPC(string npcSide)
		{
			if (npcSide == "left")
			{
				// Same NPC as the previous step: the loaded model is kept and its animation left
				// running.
				if (leftNpcName == mStepData.npcleft.npcname)
					return;
				modelCtrl = UIRoleController.GetModelCtrl(NPCLeftModel);
				// npcname must be a numeric string; int.Parse throws FormatException otherwise.
				modelCtrl.Init(int.Parse(mStepData.npcleft.npcname));
				leftNpcName = mStepData.npcleft.npcname;
			}
			else if (npcSide == "right")
			{
				if (rightNpcName == mStepData.npcright.npcname)
					return;
				modelCtrl = UIRoleController.GetModelCtrl(NPCRightModel);
				modelCtrl.Init(int.Parse(mStepData.npcright.npcname));
				rightNpcName = mStepData.npcright.npcname;
			}
			// modelCtrl is a field, so an unknown side reapplies these settings to the last model
			// loaded.
			if (modelCtrl != null)
			{
				// Collider off so the model does not catch clicks; a loop animation named
				// "xiuxian" is then played.
				modelCtrl.SetBoxCollider(false);
				modelCtrl.PlayLoopAnim("xiuxian");
			}
		}
        public void GoNextStep()
        {
            // First click while text is still typing shows it all; the next click advances.
            if (mtypewriter.isActive)
            {
                mtypewriter.Finish();
            }
            else
            {
                // arriveStep is raised before TryGuide so the panel shows the following step.
                GuideManager.Instance.TaskDataNow.arriveStep++;
                GuidePanelController.Instance.TryGuide();
            }
        }		
		
		
		public void End()
		{
			// Cleared first so a later Create builds a fresh dialog instead of reusing this
			// destroyed one.
			GuidePanelController.Instance.dialogCtrl = null;
			if (mBehavior != null)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
            if (MainUIController.Instance != null)
            {
                MainUIController.Instance.SetPanelActive(true);
            }

        }
	}
}
