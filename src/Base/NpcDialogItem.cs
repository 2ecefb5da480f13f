/*
 * Fills one speaker slot of the NPC dialog. The role model is created under the Model node on the
 * first Set and reused afterward. Each Set loads the role, disables its collider, loops the named
 * animation, shows the localized message and faces the model by side.
 */
using UnityEngine;

namespace Base
{
    public class NpcDialogItem : LMonoBehaviour
    {
        private UILabel contentLabel;

        private GameObject modelTrans;
        private TalkConfig talkConfig;

        private UIRoleController roleCtrl;

        public NpcDialogItem(LSharpBehavior behavior) : base(behavior)
        {
            contentLabel= behavior.GetLabel("ContentLabel");
            modelTrans = behavior.GetCtrl("Model");
        }

        public void Set(TalkConfig config, TalkPos pos)
        {
            talkConfig = config;
            // The model controller is created only once per item; later lines just re-init it with
            // the new role id.
            if(roleCtrl == null)
                roleCtrl = UIRoleController.GetModelCtrl(modelTrans);
            
            roleCtrl.Init(talkConfig.RoleID);
            roleCtrl.SetBoxCollider(false);
            roleCtrl.PlayLoopAnim("xiuxian");
            contentLabel.text = LanguageTool.GetText(config.Message);

            // A Pos that is neither Left nor Right leaves the model's facing unchanged.
            if (pos == TalkPos.Left)
            {
                roleCtrl.SetLeft();
            }
            else if (pos == TalkPos.Right)
            {
                roleCtrl.SetRight();
            }
        }
        
    }
}
