/*
 * Represents one entry in the main-task list. MainTaskController's grid initializes it with a line
 * id, and the entry shows a status badge and icon and animates into place. Clicking a new line
 * plays its talk dialog, requests the task and then opens it through MainTaskController.Create.
 * Clicking an accepted line opens its detail panel. PlayGetAnim lifts a completed entry away,
 * destroys it and starts the reward tween.
 */
#region using

using Base;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using UnityEngine;

#endregion

namespace Base
{
public class MainTaskItem : LMonoBehaviour
{
    private const float animTime = 0.35f;
    private UISprite statusIcon;
	private MainTaskIconController icon;
    private int lineId;
    private MainTaskInfo info;
    /// <summary>
    /// This is how far a completed entry rises before it is destroyed.
    /// </summary>
    private Vector3 getOffset = new Vector3(0, 120, 0);
    private Transform animTrans;
    /// <summary>
    /// While true, clicks are ignored until the entry's tween has finished.
    /// </summary>
    private bool isInAnim;
    
	public MainTaskItem(LSharpBehavior behavior) : base(behavior)
	{
		statusIcon = mBehavior.GetSprite("Status");
        icon = LSharpHelper.GetLSharp<MainTaskIconController>(mBehavior.GetCtrl("TaskIcon"));
        animTrans = mBehavior.GetCtrl("Anim").transform;

        EventDelegate.Add(GetComponent<UIButton>().onClick, OnItemClick);
    }

    public void Init(int id)
    {
        lineId = id;
        if (MainTaskManager.Instance.IsNewTask(lineId))
        {
            // A line that is new has no manager info yet, so a fresh MainTaskInfo is built from
            // its line id just for display.
            info = new MainTaskInfo(lineId);
        }
        else
        {
            info = MainTaskManager.Instance.GetInfo(lineId);
        }

        GetComponent<BoxCollider>().enabled = true;

        SetStatus();
        SetIcon();

        // Tweens from an earlier Init are stopped so a recycled cell does not keep animating.
        HOTween.Kill(transform);
        HOTween.Kill(animTrans);
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        // isInAnim is reset only past the active check, so an inactive entry keeps its previous
        // value.
        isInAnim = false;
        if (MainTaskController.Instance.IsNew(id))
        {
            // An id missing from the previous order pops in, scaling from 0.1 to 1 over 0.35 s.
            animTrans.localScale = Vector3.one * 0.1f;
            isInAnim = true;
            HOTween.To(animTrans, animTime, new TweenParms()
                .Prop("localScale", Vector3.one)
                .Ease(EaseType.EaseOutSine)
                .OnComplete(() =>
                {
                    animTrans.localScale = Vector3.one;
                    isInAnim = false;
                }));
        }
        else
        {
            animTrans.localScale = Vector3.one;
            Vector3 position = MainTaskController.Instance.GetOldPosition(id);
            if (position != transform.localPosition)
            {
                isInAnim = true;
                // HOTween.From starts the entry at its old slot and slides it to its current
                // position. The tween is skipped when the slot has not changed.
                HOTween.From(transform, animTime, new TweenParms()
                    .Prop("localPosition", position)
                    .Ease(EaseType.EaseOutSine)
                    .OnComplete(() =>
                    {
                        isInAnim = false;
                    }));
            }
        }
    }

    private void OnItemClick()
    {
        if (isInAnim)
        {
            return;
        }

        if (MainTaskManager.Instance.IsNewTask(lineId))
        {
            NpcDialogController.CreateDialog(info.Config.TalkId, () =>
            {
                MainTaskManager.Instance.RequestTask(lineId, () =>
                {
                    // Once the request succeeds, Create with this line id opens the list and the
                    // new task's details.
                    MainTaskController.Create(lineId);
                });
            });
        }
        else
        {
            MainTaskInfoController.Create(info);
        }
    }

    private void SetStatus()
    {
        // The badge is checked in this order: new first, then complete, otherwise hidden.
        if (MainTaskManager.Instance.IsNewTask(lineId))
        {
            statusIcon.gameObject.SetActive(true);
            statusIcon.spriteName = "main_task_new";
        }
        else if (info.IsComplete())
        {
            statusIcon.gameObject.SetActive(true);
            statusIcon.spriteName = "main_task_complete";
        }
        else
        {
            statusIcon.gameObject.SetActive(false);
        }
    }

    private void SetIcon()
	{
		var config = info.Config;
		icon.Init(config.Icon);
	}

    public void PlayGetAnim(RewardInfo rewardInfo)
    {
        // Moving the entry up one level keeps its world position, so the tween starts from where
        // it was drawn.
        transform.parent = transform.parent.parent;
        HOTween.To(transform, animTime, new TweenParms()
            .Prop("localPosition", transform.localPosition + getOffset)
            .Ease(EaseType.EaseOutSine)
            .OnComplete(()=> {
                // Unity delays Destroy until the end of the frame, so the transform is still valid
                // on the next line.
                UnityEngine.Object.Destroy(gameObject);
                TweenPanelController.Instance.Init(rewardInfo,transform, null);
            }));
    }
}
}
