/*
 * Notice popup. Create only instantiates the prefab. The constructor, running on that new
 * instance, fills in the title and the body for the session's current notice id. Showing the
 * notice marks that id as shown and saves the session before the text is set. Instance points to
 * the open popup and is cleared on destroy.
 */
using UnityEngine;

namespace Base
{
	public class NoticeController : LMonoBehaviour {
		private const string GUI_PATH = "NoticePanel";
		public static NoticeController Instance;
		private UILabel titleLabel;
		private UILabel contentLabel;
		private UIButton closeBtn;

		public NoticeController(LSharpBehavior behavior):base(behavior)
		{
			Instance = this;
			titleLabel = mBehavior.GetLabel("Title");
			contentLabel = mBehavior.GetLabel("Desc");

			closeBtn = mBehavior.GetBtn("CloseBtn");
			SetContent();
			
		}

		public static void Create()
		{
			AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
		}

		private void SetContent()
		{
			string  content = SessionManager.GetInstance ().GetNoticeContent (SessionManager.GetInstance ().GetNoticeId ());
			titleLabel.text = LanguageManager.GetInstance().GetText("notice_title");
			SessionManager.GetInstance ().SetHasShowNotice (SessionManager.GetInstance ().GetNoticeId ());
			SessionManager.GetInstance ().Save ();
			// The stored content is escaped like a JavaScript string and is unescaped before
			// display.
			content = JsonUtility.UnEscapeJavascriptString(content);
			contentLabel.text = content;
		}

		public override void OnDestroy()
		{
			Instance = null;
			base.OnDestroy();
		}
	}
}
