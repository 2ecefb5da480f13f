/*
 * Plays a sequenced NPC conversation over one panel with a left and a right speaker item.
 * CreateDialog skips the UI for talk id 0 and runs the completion callback at once. Otherwise it
 * instantiates the panel, and Init loads the ordered lines from TalkManager. Each Next click
 * advances talkIndex and shows the line on the side its Pos names. After the last line the panel
 * ends and the callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class NpcDialogController : LMonoBehaviour
    {
        private const string GUI_PATH = "NpcDialog";
        private NpcDialogItem leftDialog, rightDialog;

        private int talkIndex;
        private List<TalkConfig> configList;
        private SystemDelegate.VoidDelegate onTalkComplete;

        public NpcDialogController(LSharpBehavior behavior) : base(behavior)
        {
            leftDialog = mBehavior.GetCtrl("NpcLeft").GetLSharp<NpcDialogItem>();
            rightDialog = mBehavior.GetCtrl("NpcRight").GetLSharp<NpcDialogItem>();
            EventDelegate.Add(mBehavior.GetBtn("NextBtn").onClick, GoNextStep);
        }

        public static void CreateDialog(int talkId, SystemDelegate.VoidDelegate onComplete)
        {
            // A talk id of 0 means no dialog, so the completion callback runs right away and no
            // panel is created.
            if (talkId == 0)
            {
                if(onComplete != null)
                    onComplete();
                return;
            }

            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            obj.GetLSharp<NpcDialogController>().Init(talkId, onComplete);
        }

        private void Init(int talkId, SystemDelegate.VoidDelegate onComplete)
        {
            // TalkManager returns null for an unknown id, so talkId must exist in the talk config
            // for Set to work.
            configList = TalkManager.Instance.GetConfigList(talkId);
            onTalkComplete = onComplete;
            Set();
        }

        private void Set()
        {
            // talkIndex starts at 0, so Init shows the first line.
            TalkConfig config = configList[talkIndex];
            // Any Pos other than Left goes to the right-hand item.
            NpcDialogItem dialog = config.Pos == TalkPos.Left ? leftDialog : rightDialog;
            // The speaking side's toggle is switched on before its content is filled.
            dialog.GetComponent<UIToggle>().Set(true);
            dialog.Set(config, config.Pos);
        }

        private void GoNextStep()
        {
            talkIndex++;
            // Example: with 3 lines, the clicks move the index to 1 and then 2; the third click
            // makes it 3, which ends the dialog.
            if(talkIndex < configList.Count)
            {
                Set();
            }
            else
            {
                // The panel is ended before the callback runs, so the callback can open other UI
                // without this panel still up.
                this.GetComponent<UIComponent>().End();
                if(onTalkComplete != null)
                    onTalkComplete();
            }
        }
        
    }
}
