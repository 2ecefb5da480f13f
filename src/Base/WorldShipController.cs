/*
 * Presents the ship list as a book with two ships per page, the left at index pageIndex*2 and the
 * right at pageIndex*2+1, and turns pages with rotation tweens. Each side has a visible ship panel
 * and a hidden temp copy. A flip swaps the two references, loads the new page into the visible
 * panel and rotates the old and new halves in sequence. turnPageAllow blocks clicks until a flip
 * completes. On creation a coroutine starts at page 2 and flips back to page 0 quickly, then
 * removes the animation mask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

namespace Base
{
	public class WorldShipController:LMonoBehaviour
	{		
		protected const string GUI_PATH = "WorldShipPanel";

		public static WorldShipController Instance;
		
		private GameObject infoObj;
		private GameObject lBtn, rBtn;

		private UIGridEx pageHitGrid;

		private GameObject lShip, lTemp;
		private GameObject rShip, rTemp;

		//当前页码
		private int pageIndex;

		//预制数据
		private List<int >  shipIdList = new List<int>();
		//中间角度
		protected Vector3 medianAngle = new Vector3(0, 90, 0);
		//左右翻转时间
		protected float duration = 0.3f;
		private bool turnPageAllow = true;
		private int normalDepth;

		public WorldShipController (LSharpBehavior behavior):base(behavior)
		{
			Instance = this;

			GameObject defObj = mBehavior.GetCtrl ("ShipPrefab");

			GameObject obj = null;

			// Both anchors get a copy of the ship prefab named ShipScrpit, the name GetPageCtr
			// searches for under each ship panel.
			obj = NGUITools.AddChild(mBehavior.GetCtrl("C_L_Anchor"), defObj);
			obj.name = "ShipScrpit";

			obj = NGUITools.AddChild(mBehavior.GetCtrl("C_R_Anchor"), defObj);
			obj.name = "ShipScrpit";

			defObj.SetActive(false);

			//获取主ship
			lShip = mBehavior.GetCtrl("C_L");
			//UI面板临时缓冲ship
			lTemp = NGUITools.AddChild(lShip.transform.parent.gameObject, lShip);
			lTemp.name = "L_Temp";

			lShip.SetActive(true);
			lTemp.SetActive(false);

			infoObj = NGUITools.AddChild(lShip.transform.parent.gameObject, lShip);
			infoObj.SetActive(false);

			rShip = mBehavior.GetCtrl("C_R");
			rTemp = NGUITools.AddChild(rShip.transform.parent.gameObject, rShip);
			rTemp.name = "R_Temp";

			rShip.SetActive(true);
			rTemp.SetActive(false);

			//获取左右切换按钮
			lBtn = mBehavior.GetCtrl("L_Btn");
			rBtn = mBehavior.GetCtrl("R_Btn");

			//注册event回调
			EventDelegate.Add(mBehavior.GetBtn("L_Btn").onClick, OnLeftClick);

			EventDelegate.Add(mBehavior.GetBtn("C_L_Btn").onClick, OnLeftClick);

			EventDelegate.Add(mBehavior.GetBtn("R_Btn").onClick, OnRightClick);

			EventDelegate.Add(mBehavior.GetBtn("C_R_Btn").onClick, OnRightClick);

			pageHitGrid = mBehavior.GetChildComponent<UIGridEx>("PageHitGrid");
			pageHitGrid.onInitializeItem = OnInitializePageHit;

			// This is the depth of the visible panel, and flips put the temp panel one above or
			// one below it.
			normalDepth = lShip.GetComponent<UIPanel>().depth;

			shipIdList = ShipyardManager.Instance.GetIdList();

			StartCoroutine (_PlayStartAnim ());
		}
		
		public static void Create()
		{
			AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
		}

		public override void OnDestroy() {
			base.OnDestroy();
			Instance = null;
		}

		IEnumerator _PlayStartAnim() {
			// Flips run at half the usual duration during the intro, and the loop waits for each
			// flip's completion callback, so starting from page 2 it makes two flips. With fewer
			// than five ships, the later slots on page 2 are simply hidden.
			duration = 0.15f;

			pageIndex = 2;
			PageBtnActive();
			InitCurPage();

			while (pageIndex > 0) {
				OnLeftClick();
				while (!turnPageAllow)
					yield return null;
			}

			duration = 0.3f;

			Object.Destroy(mBehavior.GetCtrl("AnimMaskPanel"));
		}

		private void OnInitializePageHit(GameObject obj, int index){
			var spr = obj.GetComponent<UISprite>();
			spr.spriteName = index == pageIndex ? "page_selected" : "page_normal"; 
			spr.MakePixelPerfect();
		}

		void Init()
		{
			pageIndex = 0;
			PageBtnActive();
			//初始化左右的船只
			InitShipItem(lShip, 0);
			InitShipItem(rShip, 1);
		}
		//当前质检根据页码整理UI显示
		protected void InitCurPage()
		{
			//初始化左右的船只
			InitShipItem(lShip, pageIndex * 2);
			InitShipItem(rShip, pageIndex * 2 + 1);
		}

		protected WorldShipPageController GetPageCtr(GameObject obj)
		{
			return LSharpHelper.GetLSharp<WorldShipPageController>(
				UIHelper.FindChildDeep(obj, "ShipScrpit").gameObject
			);
		}

		//初始化单元的船
		protected void InitShipItem(GameObject obj, int index)
		{
			int id = -1;
			// Indexes outside the list pass -1, which makes the page controller hide itself.
			if (0 <= index && index < shipIdList.Count) {
				id = shipIdList[index];
			}
			GetPageCtr(obj).Init(id);
		}

		private void PageBtnActive()
		{
			//按钮显示判定
			lBtn.SetActive(pageIndex > 0);
			// The right button shows only if the next page has a first ship. With 5 ships, page 1
			// gives 4 < 5 so it shows, and page 2 gives 6 < 5 so it hides. The dot count is ceil(5
			// / 2) = 3.
			rBtn.SetActive((pageIndex + 1) * 2 < shipIdList.Count);

			pageHitGrid.Resize(Mathf.CeilToInt(shipIdList.Count / 2f), false, false);
		}
		//旋转动画

		protected void OnLeftClick()
		{
			if (!turnPageAllow)
				return;

			if(pageIndex <= 0)
				return;

			pageIndex--;
			PageBtnActive();
			TurnRight();

		}

		/// <summary>
		/// Flips back one page. The old left half, now lTemp placed above, turns edge-on to 90
		/// degrees. Then the new right half, placed on top at 90 degrees, turns flat to 0, while
		/// the old right half waits below as rTemp. Both tweens are appended, so a flip takes twice
		/// duration.
		/// </summary>
		protected void TurnRight()
		{
			turnPageAllow = false;

			Swap(ref lTemp, ref lShip);

			lTemp.GetComponent<UIPanel>().depth = normalDepth + 1;
			lShip.GetComponent<UIPanel>().depth = normalDepth;

			InitShipItem(lShip, pageIndex * 2);

			lShip.transform.localEulerAngles = Vector3.zero;

			lTemp.SetActive(true);
			lShip.SetActive(true);
			
			Swap(ref rTemp, ref rShip);
			
			rTemp.GetComponent<UIPanel>().depth = normalDepth - 1;
			rShip.GetComponent<UIPanel>().depth = normalDepth;
			
			rShip.transform.localEulerAngles = medianAngle;

			InitShipItem(rShip, pageIndex * 2 + 1);
			
			rTemp.SetActive(true);
			rShip.SetActive(true);

			Sequence animSeq = new Sequence();
			animSeq.Append(
				HOTween.To(lTemp.transform, duration, 
				           new TweenParms().Prop("localEulerAngles", medianAngle))
				);
			animSeq.Append(
				HOTween.To(rShip.transform, duration, new TweenParms().Prop("localEulerAngles", Vector3.zero)
				           .OnComplete(()=> {
					turnPageAllow = true;
					lTemp.SetActive(false);
					rTemp.SetActive(false);
				})
				)
				);
			animSeq.Play();
		}

		protected void OnRightClick()
		{
			if (!turnPageAllow)
				return;

			if((pageIndex + 1) * 2 >= shipIdList.Count)
				return;

			pageIndex++;
			PageBtnActive();
			TurnLeft();
		}

		/// <summary>
		/// Mirrors TurnRight for the next page: the old right half, above, turns to 90 degrees
		/// first, then the new left half starts at 90 degrees and turns flat.
		/// </summary>
		protected void TurnLeft()
		{
			turnPageAllow = false;

			Swap(ref lTemp, ref lShip);
			
			lTemp.GetComponent<UIPanel>().depth = normalDepth - 1;
			lShip.GetComponent<UIPanel>().depth = normalDepth;
			
			InitShipItem(lShip, pageIndex * 2);
			
			lShip.transform.localEulerAngles = medianAngle;

			lTemp.SetActive(true);
			lShip.SetActive(true);
			
			Swap(ref rTemp, ref rShip);
			
			rTemp.GetComponent<UIPanel>().depth = normalDepth + 1;
			rShip.GetComponent<UIPanel>().depth = normalDepth;
			
			rShip.transform.localEulerAngles = Vector3.zero;
			
			InitShipItem(rShip, pageIndex * 2 + 1);
			
			rTemp.SetActive(true);
			rShip.SetActive(true);
			
			Sequence animSeq = new Sequence();
			animSeq.Append(
				HOTween.To(rTemp.transform, duration, 
				           new TweenParms().Prop("localEulerAngles", medianAngle))
				);
			animSeq.Append(
				HOTween.To(lShip.transform, duration, 
				           new TweenParms().Prop("localEulerAngles", Vector3.zero)
				           .OnComplete(()=> {
				               turnPageAllow = true;

				               lTemp.SetActive(false);
				               rTemp.SetActive(false);
				           })
				           )
				);
			animSeq.Play();
		}
		//交换两个对象
		private void Swap(ref GameObject obj1, ref GameObject obj2)
		{
			GameObject temp = obj1;
			obj1 = obj2;
			obj2 = temp;
		}
	}
}
