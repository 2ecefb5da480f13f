/*
 * Builds and runs the activity window. The constructor fills the tab list with one toggle button
 * for each base activity 1 to 4 and for each enabled festival. Each button is mapped in panelDic
 * to its panel and in tipsDic to its notice dot. Clicking a button, or Create with an id, closes
 * the current panel and opens the chosen one, tracked by currentId. Tip dots follow the
 * "active_tip_notify" event, which is unhooked on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
	public class ActivePanelController: LMonoBehaviour
    {
        /// <summary>
        /// Asset name that Create loads the window from.
        /// </summary>
        private const string GUI_PATH = "ActivePanel";
        private GameObject infoObj;
        private UIGrid btnGrid;
        private Dictionary<int, ActivePanel> panelDic = new Dictionary<int, ActivePanel>();
        private Dictionary<int, GameObject> tipsDic = new Dictionary<int, GameObject>();
        private UIButton panelToggle;
        /// <summary>
        /// Starts at 0, so the first open closes nothing unless a panel is keyed 0.
        /// </summary>
        private int currentId;

        public ActivePanelController(LSharpBehavior behavior)
            : base(behavior)
        {
            infoObj = behavior.GetCtrl("Info");
            btnGrid = behavior.GetGrid("Info_BtnGrid");
            panelToggle = behavior.GetBtn("Info_Btn");
            behavior.GetLabel("BG_Top_Anim_Title").text = LanguageTool.GetText(LanguageActiveKeys.active_title);
            Init();
        }

        /// <summary>
        /// activeId 代表活动类型
        /// </summary>
        /// <param name="activeId"></param>
        public static void Create(int activeId)
        {
            // Each call creates a new window object and then selects the given tab; an id with no
            // panel leaves all panels hidden.
            var controller = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH).GetLSharp<ActivePanelController>();
            controller.OpenActivePanel(activeId);
        }

        /// <summary>
        /// 添加活动面板
        /// </summary>
        /// <param name="id"></param>
        /// <param name="activePanel"></param>
        private void AddActivePanel(int id, ActivePanel activePanel)
        {
            panelDic.Add(id, activePanel);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            AddBaseActive(1);
            AddBaseActive(2);
            AddBaseActive(3);
            AddBaseActive(4);
            AddFestivelActive();
            // Id 3 gets no initial tip state here, so its dot keeps whatever state the copied
            // button had until an event arrives.
            RefreshTipObj(1, LoginManager.Instance.Tips);
            RefreshTipObj(2, FundManager.Instance.Tips);
            RefreshTipObj(4, InvestManager.Instance.Tips);
            //监听增加联
            EventNotificationCenter.GetInstance().AddListener<int, bool>("active_tip_notify", RefreshTipObj);

            //排序
            panelToggle.gameObject.SetActive(false);
            // The template was hidden first so it stays out of the layout; UIHelper.CompareToName
            // is set as the sort, and the buttons' names are their ids.
            btnGrid.sorting = UIGrid.Sorting.Custom;
            btnGrid.onCustomSort = UIHelper.CompareToName;
            btnGrid.Reposition();
        }

        public void OpenActivePanel(int activeId)
        {
            if (panelDic.ContainsKey(activeId))
            {
                // Ticks the button found by its name, which is the id string set in AddBaseActive,
                // then opens the panel directly.
                mBehavior.GetToggle(activeId.ToString()).value = true;
                OnToggleClick(activeId);
            }
        }

        private void AddBaseActive(int activeType)
        {
            AddBaseActive(activeType, activeType);
        }

        /// <summary>
        /// activeId keys the button, the labels and both dictionaries, while activeType picks the
        /// panel object; e.g. a festival with ID 101 and ActiveID 5 gets a button named "101" that
        /// opens "Info_Panel_5".
        /// </summary>
        private void AddBaseActive(int activeId, int activeType)
        {
            var toggleBtn = NGUITools.AddChild(btnGrid.gameObject, panelToggle.gameObject);
            toggleBtn.SetActive(true);

            var basePanel = mBehavior.GetCtrl(InfoPanelFormat(activeType)).GetLSharp<ActivePanel>();
            basePanel.PanelType = activeType;
            // Indexer assignment, so a repeated id replaces the earlier tip object rather than
            // throwing.
            tipsDic[activeId] = toggleBtn.FindChildDeep("Info_Notify");

            var icon = toggleBtn.FindChildDeep("Info_Btn_Icon_Spr");
            if (icon != null)
            {
                var sprite = icon.GetComponent<UISprite>();
                sprite.spriteName = basePanel.Icon;
                sprite.MakePixelPerfect();
            }

            SetLabel(toggleBtn, "Info_Btn_Normal_Label", activeId);
            SetLabel(toggleBtn, "Info_Btn_Selected_Label", activeId);
            toggleBtn.name = activeId.ToString();
            AddActivePanel(activeId, basePanel);

            // The lambda captures this call's activeId, so each button opens its own entry.
            EventDelegate.Add(toggleBtn.GetComponent<UIButton>().onClick, () => OnToggleClick(activeId));
        }

        /// <summary>
        /// 添加节日活动
        /// </summary>
        private void AddFestivelActive()
        {
            var iter = FestivalManager.Instance.GetAllData().GetEnumerator();
            while(iter.MoveNext())
            {
                FestivalData data = iter.Current;
                if(data != null && data.Enable)
                {
                    AddBaseActive(data.ID, data.Config.ActiveID);
                    // The dot shows when the player's level reaches the festival's open level and
                    // HasActiveReward is false for it.
                    RefreshTipObj(data.ID, (data.Config.OpenLevel <= PlayerLevelManager.Instance.currentLevel)&&(!FestivalManager.Instance.HasActiveReward(data.ID)));
                    BJDebug.LogCR("data ID" + data.ID + "activeId" + data.Config.ActiveID);
                }
            }
        }

        private string InfoPanelFormat(int type)
        {
            return string.Format("Info_Panel_{0}", type);
        }

        private void SetLabel(GameObject obj, string childName, int panelId)
        {
            var go = obj.FindChildDeep(childName);
			if(go != null)
			{
				var label = go.GetComponent<UILabel>();
				label.text = LanguageTool.GetText(GlobalFormat.ActiveFormat(panelId));
			}
        }

        private void OnToggleClick(int panelId)
        {
            // Re-clicking the open tab does nothing.
            if (currentId != panelId)
            {
                OpenPanel(panelId);
                currentId = panelId;
            }
        }

        private void OpenPanel(int panelId)
        {
            if (panelDic.ContainsKey(currentId))
            {
                panelDic[currentId].Close();
            }

            if (panelDic.ContainsKey(panelId))
            {
                // Clears the flag set by an earlier Close so ActivePanel.Open will show the panel
                // again.
                panelDic[panelId].UnClose();
                panelDic[panelId].Open(panelId);
            }
        }

        private void RefreshTipObj(int type, bool state)
        {
            if (tipsDic.ContainsKey(type))
            {
                // Notices for ids without a button are ignored.
                tipsDic[type].SetActive(state);
            }
        }
        /// <summary>
        /// 释放
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Closes the open panel before the listener is removed.
            if (panelDic.ContainsKey(currentId))
            {
                panelDic[currentId].Close();
            }

            EventNotificationCenter.GetInstance().RemoveListener<int, bool>("active_tip_notify", RefreshTipObj);
        }
    }
}
