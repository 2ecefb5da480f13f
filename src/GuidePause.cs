/*
 * A component, added on demand, that marks whether a UI object is ready. A null object, or one
 * without the component, counts as ready. When IsDone switches from false to true,
 * "ui_init_complete" is broadcast through EventNotificationCenter.
 */
using UnityEngine;

public class GuidePause : MonoBehaviour
{
    public bool isDone = false;
    public int Index = -1;
    public static GuidePause AddReadyComponent(GameObject go)
    {
        GuidePause pause = go.GetComponent<GuidePause>();
        if (pause)
            return pause;
        return go.AddComponent<GuidePause>();
    }
    //判断单个UI是否准备好
    public static bool IsUIReady(GameObject go)
    {
        if (go == null)
        {
            Debug.Log("ui ready with null gameObject");
            return true;
        }

        GuidePause pause = go.GetComponent<GuidePause>();
        if (pause == null)
        {
            return true;
        }
        return pause.IsDone;
    }

    public static void SetReady(GameObject go, bool isReady)
    {
        // The component is added if absent, so passing false makes a previously ready object count
        // as not ready.
        GuidePause pause = AddReadyComponent(go);
        pause.IsDone = isReady;
    }

    public bool IsDone
    {
        get { return this.isDone; }
        set
        {
            // Only the false-to-true transition broadcasts. Setting true again is silent, and
            // writing the isDone field directly skips the broadcast.
            if (this.isDone == false && value)
            {
                //代表ui加载完成了
                EventNotificationCenter.GetInstance().Broadcast("ui_init_complete");
            }
            this.isDone = value;
        }
    }
}
