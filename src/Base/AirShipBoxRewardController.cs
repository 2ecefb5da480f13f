/*
 * Shows a popup listing the items of a RewardInfo at a given anchor. Set stores the reward,
 * resizes the grid to the item count, widens the background to fit, then shows the popup at the
 * anchor's position. The grid calls back once per cell to fill each slot from the stored reward by
 * index. The popup starts hidden, and the static Instance refers to the live controller until it
 * is destroyed.
 */
using UnityEngine;
using Holoville.HOTween;
using Basic;

namespace Base
{
	public class AirShipBoxRewardController : LMonoBehaviour
	{
		public static AirShipBoxRewardController		Instance														{ get; protected set; }

		private UISprite											bg;
		private UIGridEx											itemGrid;
		private RewardInfo											rewardInfo;
		private GameObject										TopObj;
		public AirShipBoxRewardController(LSharpBehavior behavior) : base(behavior)
		{
			Instance												= this;
			
			bg														= mBehavior.GetSprite("BG_1");
			
			itemGrid												= mBehavior.GetChildComponent<UIGridEx>("Grid");
			// Cells are filled through this callback, which reads rewardInfo, so Set must assign
			// it before calling Resize.
			itemGrid.onInitializeItem								= OnInitializeItem;
			
			Hide();
		}

		public override void OnDestroy()
		{
			Instance												= null;
			base.OnDestroy();
		}
		
		void OnInitializeItem(GameObject obj, int index)
		{
			KnapsackItemController kController						= obj.GetLSharp<KnapsackItemController>();
			kController.format										= "X{0}";
			kController.Refresh(rewardInfo.GetItems()[index], true);
			UIHelper.AdaptiveSprite(kController.icon, 72, 72);
		}
		
		public void Set(GameObject anchor, RewardInfo info)
		{

			rewardInfo												= info;
			int length                                              = rewardInfo.GetItems().Count;
			itemGrid.Resize(length, false, false);
			// The cell width is cast to int before multiplying, then 40 is added; e.g. 3 items in
			// 80-wide cells give 3 * 80 + 40 = 280.
			bg.width                                                = (int)itemGrid.Grid.cellWidth * length + 40;
			gameObject.SetActive(true);
			transform.position										= anchor.transform.position;
		}
		
		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
