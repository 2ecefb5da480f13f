using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// The map areas that can be unlocked, as the land-unlock config lists them.
    /// </summary>
    public class UnlockAreaManager
    {
        private static UnlockAreaManager instance_ = null;

        public static UnlockAreaManager GetInstance()
        {
            if (instance_ == null)
            {
                instance_ = new UnlockAreaManager();
            }
            return instance_;
        }

        public List<int> GetConfigAllAreas()
        {
            return new List<int>(LandUnlockManager.Instance.LockAreaConfigDict.Keys);
        }
    }
}
