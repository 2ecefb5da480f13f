/*
 * Throttles clicks on the UIButton on the same object. Start moves the button's existing onClick
 * delegates into a private list and puts OnClickEvent in their place. OnClickEvent replays those
 * delegates only when at least Interval seconds have passed since the last accepted click.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 　　只需挂载到UIButton同一物体的Component上，即实现按钮点击间隔控制，
/// </summary>
public class UIButtonInterval : MonoBehaviour
{
  public float Interval = 1f;

  private float lastClickTime;
  private UIButton button;

  private List<EventDelegate> onClick;

  void Start()
  {
    button = GetComponent<UIButton>();
    if (button == null)
    {
      BJDebug.LogCG("Please add UIButton to Component!");
      return;
    }
    onClick = button.onClick;
    button.onClick = new List<EventDelegate>();
    EventDelegate.Add(button.onClick, OnClickEvent);
  }

  void OnClickEvent()
  {
    // lastClickTime starts at 0, so any click made before Time.time reaches Interval is dropped.
    if (Time.time - lastClickTime >= Interval)
    {
      lastClickTime = Time.time;
      EventDelegate.Execute(onClick);
    }
  }
}
