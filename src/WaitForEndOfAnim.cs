/*
 * Coroutine yield instruction that keeps waiting while the given AnimationState stays enabled.
 */
using UnityEngine;

public class WaitForEndOfAnim : CustomYieldInstruction
{
    private AnimationState m_animState;
    public override bool keepWaiting
    {
        get
        {
            return m_animState.enabled;
        }
    }

    public WaitForEndOfAnim(AnimationState animState)
    {
        m_animState = animState;
    }
}
