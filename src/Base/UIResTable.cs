/*
 * Lays out the children of a root transform as a fanned stack. Each child gets a horizontal
 * position, a scale and a draw depth from its sibling index. The first child is the largest, sits
 * in the center and is drawn on top.
 */
using UnityEngine;

namespace Base
{
    public class UIResTable
    {
        private const int Max_Depth = 50;
        private const int Offset_Depth = 2;

        public UIResTable(Transform trans)
        {
            transform = trans;
        }

        /// <summary>
        /// 资源表根节点
        /// </summary>
        public Transform transform { get; private set; }

        /// <summary>
        /// 资源表重新排列
        /// </summary>
        public void Reposition()
        {
            Transform childTrans = null;
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                childTrans = transform.GetChild(i);
                childTrans.localPosition = GetPosByIndex(i);
                childTrans.localScale = GetScale(i);
                // Depth falls by 2 per index from 50 (50, 48, 46 and so on), and only index 0 is
                // flagged as first.
                LSharpHelper.GetLSharp<ResFlyItem>(childTrans.gameObject).SetDepth(Max_Depth - Offset_Depth * i, i == 0);
            }
        }

        /// <summary>
        /// 获取缩放度
        /// </summary>
        private Vector3 GetScale(int index)
        {
            Vector3 scale = Vector3.one;
            // Index 0 stays at full size, indices 1 and 2 use 0.9, and later indices use 0.85.
            if (index == 1 || index == 2) // 第二层
            {
                scale = new Vector3(0.9f, 0.9f, 1);
            }
            else if (index > 2)
            {
                scale = new Vector3(0.85f, 0.85f, 1);
            }
            return scale;
        }

        /// <summary>
        /// 根据资源下标获取其排列坐标
        /// </summary>
        private Vector3 GetPosByIndex(int index)
        {
            // Only x is used, scaled by 50, so indices 0 to 5 land at 0, -50, 50, -100, 0 and 100.
            return new Vector3(GetPos(index).x * 50, 0, 0);
        }

        /// <summary>
        /// 获取原坐标的坐标
        /// </summary>
        private Vector2 GetPos(int index)
        {
            // Treats the index as a slot in a triangle whose row n holds n slots, and returns the
            // slot's centered column (step 2) and its row. Index 3 becomes 4; subtracting 1 leaves
            // 3, which does not fit row 2; subtracting 2 leaves 1, which fits row 3, giving (-2,
            // 2).
            int layers = 1;
            index++;
            while (true)
            {
                if ((float)index / layers <= 1)
                {
                    return new Vector2(-(layers - 1) + 2 * (index - 1), layers - 1);
                }
                else
                {
                    index -= layers;
                    layers++;
                }
            }
        }
    }
}
