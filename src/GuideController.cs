/*
 * Holds tutorial-guide state as a scene singleton and defines the enums for step kinds, dialog
 * placement, start conditions, completion actions and task kinds. The static predicates classify
 * task kinds. G_Battle and G_Battle_Loop count as battle, and G_Loop and G_Battle_Loop count as
 * loop, so G_Battle_Loop passes both tests. Instance is the object whose Awake ran last, and it is
 * null before any has run.
 */
using UnityEngine;

public class GuideController : MonoBehaviour
{
    public enum WeakGuideStepType
    {
        normal = 0,
        manual = 1
    }

    /// <summary>
    /// StepType values start at 1, so a zero value matches no member.
    /// </summary>
    public enum StepType
    {
        CoupleDialog = 1,
        SingleDialog = 2,
        UIGuide = 3,
        SceneGuide = 4,
        Scene3DArrow = 5,
        DialogAndGuide = 6,
    }

    public enum DialogPos
    {
        left,
        right,
        center,
    }

    public enum PointType
    {
        normal,
        building
    }

    public enum GuideStart
    {
        G_No,
        G_Wait_Init,
        G_Wait_UI,
        G_Wait_Unit
    }

    public enum GuideComplete
    {
        // 进行下一步
        G_Next_Step,
        // 结束引导直接结束
        G_Exit,
        // 暂停引导
        G_Pause,
        // 等待下一个界面
        G_Wait_UI,
        // 完成当前任务
        G_Complete_Task,
    }
    public enum TaskType
    {
        G_Strong,
        G_Weak,
        G_Battle,
        G_Loop,
        G_Battle_Loop,
        G_Upgrade,           // 升级引导 点就跳转相应界面
        G_PanelGuide,
        G_CallPanel,
        G_ShowGuide,     // 显示界面 等待地塊或者按鈕失活 用於靜態引導中的強引導
    }

    private static GuideController mInstance;

    public static GuideController Instance { get { return mInstance; } }

    public int NetProtocolNow = -1;

    public bool isGuide = false;

    public bool isWeakGuide = false;

    /// <summary>
    /// Read and written only through IsGuiding and SetIsGuiding. It is independent of the public
    /// isGuide flag.
    /// </summary>
    private bool mIsGuiding = false;

    void Awake()
    {
        // A later instance replaces an earlier one, and nothing in this class clears the
        // reference.
        mInstance = this;
    }

    public bool IsGuiding()
    {
        return mIsGuiding;
    }

    public void SetIsGuiding(bool isGuiding)
    {
        mIsGuiding = isGuiding;
    }
    public static bool IsBattleType(TaskType taskType)
    {
        if (taskType == TaskType.G_Battle || taskType == TaskType.G_Battle_Loop)
            return true;
        return false;
    }

    public static bool IsPanelGuide(TaskType taskType)
    {
        if (taskType == TaskType.G_PanelGuide)
            return true;
        return false;
    }

    public static bool IsLoopType(TaskType taskType)
    {
        if (taskType == TaskType.G_Loop || taskType == TaskType.G_Battle_Loop)
        {
            return true;
        }
        return false;
    }

    public static bool IsCallPanelGuide(TaskType taskType)
    {
        if (taskType == TaskType.G_CallPanel)
            return true;
        return false;
    }

    public static bool IsWeakType(TaskType taskType)
    {
        return taskType == TaskType.G_Weak;
    }
}
