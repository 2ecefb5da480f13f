/*
 * Weighted random picking without repeats over lists of RollBase items, where each item's Weight
 * sets its share of every draw.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class RollBase
    {
        public float Weight { get; protected set; }
    }

    public static class RollHelper
    {
        //roll出的旧物品会被移走列表
        public static List<T> Roll<T>(List<T> rollList, int num) where T : RollBase
        {
            List<T> retList = new List<T>();

            // Sum of all weights. Each pick subtracts the chosen weight, so later draws only span
            // unpicked items.
            float weightNum = 0;
            for (int i = 0; i < rollList.Count; i++)
            {
                weightNum += rollList[i].Weight;
            }

            for (int j = 0; j < num; j++)
            {
                float random = UnityEngine.Random.Range(0, weightNum);
                int i;
                // Subtracts weights until the draw falls inside an item's band. Example: weights
                // A=1, B=3, total 4, draw 2.5. A fails and leaves 1.5, which is below 3, so B is
                // picked and the total drops to 1.
                for (i = 0; random >= 0 && i < rollList.Count; i++)
                {
                    T temp = rollList[i];
                    if (random < temp.Weight)
                    {
                        // Moving the pick to the tail keeps unpicked items in front, where the
                        // reduced total makes later draws land; the caller's list is reordered in
                        // place.
                        rollList.RemoveAt(i);
                        rollList.Add(temp);
                        weightNum -= temp.Weight;
                        retList.Add(temp);
                        break;
                    }
                    else
                    {
                        random -= temp.Weight;
                    }
                }
            }
            return retList;
        }

        //roll出的旧物品会被移走列表
        public static T RollOne<T>(List<T> rollList) where T : RollBase
        {
            var retList = Roll(rollList, 1);
            if (retList.Count > 0)
            {
                return retList[0];
            }
            return null;
        }
    }
}
