/*
 * Singleton registry of activity tip sources, filled by AddTips without duplicates; IsTip reports
 * whether any has Tips set and RefreshTips calls Refresh on each. Instance is whichever object was
 * built last.
 */
using System;
using System.Collections.Generic;

namespace Base
{
    public class ActivePlanManager:LMonoBehaviour
    {
        private List<IActiveTips> tipsList = new List<IActiveTips>();

        public ActivePlanManager(LSharpBehavior behavior):base(behavior)
        {
            Instance = this;
        }

        public static ActivePlanManager Instance { get; private set; }

        public void AddTips(IActiveTips activeTips)
        {
            if(!tipsList.Contains(activeTips))
            {
                tipsList.Add(activeTips);
            }
        }

        public bool IsTip()
        {
            bool result = false;
            // Stops at the first true; an empty list gives false.
            foreach(var activeTips in tipsList)
            {
                result = activeTips.Tips;
                if(result)
                {
                    break;
                }
            }

            return result;
        }

        public void RefreshTips()
        {
            foreach(var activeTips in tipsList)
            {
                activeTips.Refresh();
            }
        }
    }
}
