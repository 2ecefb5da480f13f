/*
 * Runs the onClick delegate list over and over while the object is held longer than a set time,
 * working alongside a UIButton on the same GameObject. OnPress stores the press time in real time,
 * so it is unaffected by timeScale. Each frame, Update compares the elapsed time with the hold
 * time and calls OnClick once it is exceeded. Releasing the press or starting a drag resets the
 * timestamp to zero, which means no press is being timed. The static current field blocks re-entry
 * while the list is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple repeating button that repeatedly fires events while held down instead of a single time.
/// </summary>
/// <remarks>
/// 长按计时器， 需要和UIButton在同一gameobject上
/// 长按超过指定时间后会调用onClick调用列表
/// 仅用于 相同点击事件 但需要长时间触发的事件
/// </remarks>
[RequireComponent(typeof(UIButton))]
public class UIRepeatButton : MonoBehaviour
{
    /// <summary>
    /// Zero means no press is being timed; Update and OnClick compare it against float.Epsilon.
    /// </summary>
    private float _lastPress;                        //最近按下时间

    private bool _dragStarted;                       //本次按下是否开始了拖动

    public static UIRepeatButton current;    //当前按下的button

    public List<EventDelegate> onClick = new List<EventDelegate>();

    public EventDelegate.Callback onLongPressFinish;                //长按结束事件

    private float _longPressDuration = 2f;            //长按时间

    private UIButton mBtn;

    public bool isOnlyTriggleOnce;  //长按后是否只触发一次onClick，如果不是，则长按期间每帧都会被调用
    #region --- 对外属性方法

    public float longPressDuration
    {
        // Write-only; Update, OnPress and OnDragStart read the backing field.
        set { _longPressDuration = value; }
    }


    public bool isEnabled
    {
        get
        {
            // Lazily caches the UIButton that RequireComponent guarantees.
            if (mBtn == null)
            {
                mBtn = GetComponent<UIButton>();
            }
            return mBtn.isEnabled;
        }

        set
        {
            if (mBtn == null)
            {
                mBtn = GetComponent<UIButton>();
            }
            mBtn.isEnabled = value;
        }
    }

    #endregion


    // Update is called once per frame
    void Update()
    {
        // Example: with a press at 10.0 and the default 2, every frame from 12.0 onward calls
        // OnClick until the timestamp is cleared.
        if (Math.Abs(_lastPress) > float.Epsilon && (Time.realtimeSinceStartup - _lastPress) > _longPressDuration)
        {
            OnClick();
            if (isOnlyTriggleOnce)
            {
                _lastPress = 0;
            }
        }
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            _lastPress = Time.realtimeSinceStartup;
            _dragStarted = false;
        }
        else
        {
            // Release fires onLongPressFinish only when the hold outlasted the hold time and no
            // early drag happened.
            if (!_dragStarted && Time.realtimeSinceStartup - _lastPress > _longPressDuration && onLongPressFinish != null)
            {
                onLongPressFinish();
            }
            _lastPress = 0;
        }
    }

    void OnDragStart()
    {
        // A drag that starts before the hold time marks this press as a drag; timing stops in
        // either case.
        _dragStarted = Time.realtimeSinceStartup - _lastPress <= _longPressDuration;
        _lastPress = 0;
    }


    protected virtual void OnClick()
    {
        if (current == null)
        {
            if (isEnabled)
            {

                // While Execute runs, current is set, so a nested OnClick on any instance returns
                // early.
                current = this;
                EventDelegate.Execute(onClick);

                // When called with no press being timed, onLongPressFinish also runs after the
                // list.
                if(Math.Abs(_lastPress) < float.Epsilon && onLongPressFinish != null)
                {
                    onLongPressFinish();
                }

                current = null;
            }
        }
    }

    
}
