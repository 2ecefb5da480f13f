/*
 * Adjusts one flag cell. SetValue shifts the icon sideways by adding posX to its current x
 * position, so repeated calls add up. SetAngle sets the background's z rotation to its starting
 * angle minus the given angle: a starting z of 30 gives a base of -330, and an angle of 10 then
 * gives -340, which is the same as 20 degrees.
 */
using UnityEngine;

namespace Base
{
    public class ExpFlagItem : LMonoBehaviour
    {
        UISprite Icon;
        GameObject Bg;
        float localAngle;

        public ExpFlagItem(LSharpBehavior behavior) : base(behavior)
        {
            Icon = behavior.GetSprite("Icon");
            Bg = behavior.GetCtrl("Bg");
            localAngle = Bg.transform.localEulerAngles.z - 360;
        }

        public void SetValue(float posX)
        {
            Icon.transform.localPosition += new Vector3(posX, 0, 0);
        }

        /// <summary>
        /// 设置方向
        /// </summary>
        public void SetAngle(float angle)
        {
            Bg.transform.localRotation = Quaternion.Euler(0, 0, localAngle - angle);
        }
    }
}
