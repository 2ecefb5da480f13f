using UnityEngine;

namespace Base
{
    /// <summary>
    /// Shows or hides the armature (the animated model) held by the children of an object.
    /// </summary>
    public class ArmatureSetActive : LMonoBehaviour
    {
        public ArmatureSetActive(LSharpBehavior behavior) : base(behavior)
        {
        }

        public void Set(bool isActive)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(isActive);
            }
        }
    }
}
