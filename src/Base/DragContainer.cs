/*
 * Lays out child objects on an ArcGrid over a background sprite and pages through them. Callers
 * add children, then call Reposition. Reposition scales the background by child count and, one
 * frame later, lays out the grid and reports the new size through onResize. It also sets up the
 * refresh button and page indicators and shows the current page; the refresh button cycles through
 * the pages.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Base
{
    public class DragContainer : LMonoBehaviour
    {
        public ArcGrid arcGrid { get; private set; }

        private UISprite bgSpr;
        private UIButton refreshBtn;
        private int page = 0;
        private PageHitContainer pageHitContainer;

        public Action<Vector4> onResize;

        public DragContainer(LSharpBehavior behavior) : base(behavior)
        {
            bgSpr = behavior.GetSprite("DragBg");
            refreshBtn = behavior.GetBtn("RefreshBtn");
            arcGrid = behavior.GetCtrl("ArcGrid").GetComponent<ArcGrid>();
            pageHitContainer = behavior.GetCtrl("PageHitContainer").GetComponent<PageHitContainer>();
            EventDelegate.Add(refreshBtn.onClick, OnRefresh);
        }
        public void AddChild(GameObject prefab, int count)
        {
            for (int i = 0; i < count; i++)
            {
                AddChild(prefab);
            }
        }
        public void AddChild(GameObject prefab)
        {
            // Each child is a copy of prefab under the ArcGrid, switched on even if the prefab is
            // inactive.
            GameObject obj = NGUITools.AddChild(arcGrid.gameObject, prefab);
            obj.SetActive(true);
        }
        public void Reposition()
        {
            ResizeBgSize();
            StartCoroutine(WaitReposition());
        }

        IEnumerator WaitReposition()
        {
            // Waits one frame, so the grid is laid out with the background size that ResizeBgSize
            // just set.
            yield return 1;
            arcGrid.Reposition(bgSpr.width, bgSpr.height);
            if(onResize != null)
            {
                var extent = bgSpr.CalculateBounds().extents;
                // Width and height are twice the bounds' extents, which is the full background
                // size.
                onResize(new Vector4(extent.x * 2, 0, extent.y * 2, 100));
            }
            // Paging controls appear only when there is more than one page, with one indicator per
            // page.
            if (arcGrid.TotalPage > 1)
            {
                refreshBtn.gameObject.SetActive(true);
                pageHitContainer.gameObject.SetActive(true);
                pageHitContainer.Clear();
                pageHitContainer.AddChild(arcGrid.TotalPage);
                pageHitContainer.Reposition();
            }
            else
            {
                refreshBtn.gameObject.SetActive(false);
                pageHitContainer.gameObject.SetActive(false);
                pageHitContainer.Clear();
            }
            Show();            
        }

        private void OnRefresh()
        {
            // Advances and wraps around; with 3 pages, page 2 becomes 0. Only refreshBtn reaches
            // this, and it is shown only when there are several pages.
            page = (++page) % arcGrid.TotalPage;
            Show();
        }

        private void Show()
        {
            // page is zero-based here, while ArcGrid.Show and Toggle take one-based numbers.
            arcGrid.Show(page + 1);
            pageHitContainer.Toggle(page + 1);
        }


        /// <summary>
        /// Returns to the first page, drops the grid's onInit callback, destroys all children and
        /// clears the indicators.
        /// </summary>
        public void Clear()
        {
            page = 0;
            arcGrid.onInit = null;
            NGUITools.DestroyChildren(arcGrid.transform);
            pageHitContainer.Clear();
        }
        void ResizeBgSize()
        {
            bgSpr.MakePixelPerfect();
            float percent = 0;
            // With no child or one child the background is halved, with two it becomes 60%, and
            // with more it keeps full size. For example, a 300-wide sprite with two children
            // becomes FloorToInt(180) = 180.
            if (arcGrid.transform.childCount <= 1)
            {
                percent = 0.5f;
            }
            else if (arcGrid.transform.childCount <= 2)
            {
                percent = 0.6f;
            }
            else
            {
                percent = 1.0f;
            }
            bgSpr.width = Mathf.FloorToInt(bgSpr.width * percent);
            bgSpr.height = Mathf.FloorToInt(bgSpr.height * percent);
        }
    }
}
