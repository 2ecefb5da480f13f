/*
 * Button sound kinds; None is 4, not 0, so the default is Normal_Click.
 */
using UnityEngine;

public enum BtnSoundType
{
    Normal_Click = 0, Toggle_Click = 1, Cancel_Click = 2, Confirm_Click = 3, None = 4
}
