/*
 * Shows a panel with another player's name, icon, add-friend button and two visit buttons. Create
 * loads the prefab, then calls Refresh to store the info and then Init to fill the panel. That
 * order matters because Init reads the stored info. The constructor wires the buttons and sets the
 * static Instance, which OnDestroy clears. Each button handler sends a request through
 * FriendManager for the stored gpId and then ends the panel's UIComponent.
 */
using UnityEngine;
 
namespace Base
{
    public class FakePlayerController : LMonoBehaviour
    {
        private const string GUI_PATH = "FakePlayerPanel";
        public static FakePlayerController Instance;

        private GameObject IsFriend;
        private GameObject IsNotFriend;
        private UILabel nameLabel;
        private PlayerIconController iconCtr;
        
        private FakePlayerInfo playerInfo;

        public FakePlayerController(LSharpBehavior lsb) : base (lsb)
        {
            Instance = this;
            // The icon controller is created under the Icon_Point node at construction, so Init
            // only has to set its contents.
            iconCtr = PlayerIconController.Create(mBehavior.GetCtrl("Icon_Point"), null);
            IsFriend = mBehavior.GetCtrl("IsFriend");
            IsNotFriend = mBehavior.GetCtrl("IsnotFriend");
            nameLabel = mBehavior.GetLabel("Name_Label");
            UIHelper.SetRedTitleLabel(nameLabel);
            UILabel vistiLabel1 = mBehavior.GetLabel("VisitBtn_Label1");
            vistiLabel1.text = LanguageTool.GetText("friend_visit");
            UIHelper.SetGreenBtnLabel(vistiLabel1);
            UILabel vistiLabel2 = mBehavior.GetLabel("VisitBtn_Label2");
            vistiLabel2.text = LanguageTool.GetText("friend_visit");
            UIHelper.SetGreenBtnLabel(vistiLabel2);
            UILabel addLabel = mBehavior.GetLabel("AddFriendBtn_Label");
            addLabel.text = LanguageTool.GetText("friend_add");
            UIHelper.SetGreenBtnLabel(addLabel);
            EventDelegate.Add(mBehavior.GetBtn("AddFriendBtn").onClick, OnAddFriendBtnClick);
            // Both visit buttons share one handler, so they always do the same thing.
            EventDelegate.Add(mBehavior.GetBtn("VisitBtn1").onClick, OnVisitClick);
            EventDelegate.Add(mBehavior.GetBtn("VisitBtn2").onClick, OnVisitClick);
            
        }

        public static FakePlayerController Create(FakePlayerInfo info)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            // Refresh must come before Init, because Init reads playerInfo without a null check.
            LSharpHelper.GetLSharp<FakePlayerController>(obj).Refresh(info);
            LSharpHelper.GetLSharp<FakePlayerController>(obj).Init();
            return LSharpHelper.GetLSharp<FakePlayerController>(obj);
        }

        public void Refresh(FakePlayerInfo info)
        {
            playerInfo = info;
        }

        public void Init()
        {
            nameLabel.text = playerInfo.Name;
            iconCtr.Set(playerInfo.GpId, playerInfo.Icon);
            //friend
            if (!FriendManager.Instance.Contains(FriendType.Attent, playerInfo.GpId) &&
                !FriendManager.Instance.Contains(FriendType.Friend, playerInfo.GpId))
            {
                // This runs when the gpId is in neither the Attent list nor the Friend list; being
                // in either list shows IsFriend. Init only ever activates one of the two objects
                // and never deactivates the other.
                IsNotFriend.SetActive(true);
            }
            else
            {
                IsFriend.SetActive(true);
            }
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }
        //event
        public void OnAddFriendBtnClick()
        {
            // With no info stored, the click does nothing and the panel stays open.
            if (playerInfo == null)
                return;
            FriendManager.Instance.AddFriendRequest(playerInfo.GpId, 1);
            // The panel is closed right after the request is sent, without waiting for any answer.
            mBehavior.GetComponent<UIComponent>().End();
        }

        private void OnVisitClick()
        {
            if (playerInfo == null)
                return;
            FriendManager.Instance.VisitRequest(playerInfo.GpId, false);
            // As with adding a friend, the panel closes as soon as the visit request has been
            // issued.
            mBehavior.GetComponent<UIComponent>().End();
        }
    }
}
