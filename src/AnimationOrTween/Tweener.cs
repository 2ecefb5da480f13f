using UnityEngine;

namespace AnimationOrTween
{
    /// <summary>
    /// Values match the sign of the play direction: -1 reverse, 1 forward, 0 toggle.
    /// </summary>
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    /// <summary>
    /// Tween's play condition.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// The sign shows after which direction the object is disabled; 0 means never.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }

    /// <summary>
    /// Tween's play condition.
    /// </summary>

    public enum EnableCondition
    {
        /// <summary>
        /// DoNothing is 0, the value of an unset field.
        /// </summary>
        DoNothing = 0,
        EnableThenPlay = 1,
        IgnoreDisabledState = 2,
    }

    /// <summary>
    /// Tween's source event trigger that will initiate the tweening.
    /// </summary>

    public enum Trigger
    {
        /// <summary>
        /// Values follow declared order from 0; adding a member in the middle changes those saved
        /// after it.
        /// </summary>
        OnClick,				// Left mouse button, touch event
        OnHover,
        OnPress,
        /// <summary>
        /// OnHoverTrue plays only when hover starts, and OnHoverFalse only when it ends.
        /// </summary>
        OnHoverTrue,			// Tween direction is always toggled to forward
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }
}
