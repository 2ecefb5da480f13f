/*
 * Base for the panels inside the activity window. Open stores the id, runs Init only on the first
 * open that is not delayed, and shows the object unless Close has set the close flag; a delayed
 * panel goes to Prepare instead. UnClose must clear that flag before a reopen.
 */
namespace Base
{
	/// <summary>
	/// 活动面版
	/// </summary>
	public abstract class ActivePanel : LMonoBehaviour
	{
		public int PanelType{ get; set; }

		public virtual string Icon { get { return string.Empty; }}

		protected int activeId;

        private bool init;

		protected ActivePanel (LSharpBehavior behavior) : base (behavior)
		{
			gameObject.SetActive (false);
		}

		protected virtual void Init ()
		{

		}

		public virtual bool Open (int panelId)
		{
			activeId = panelId;
			if(!delay)
			{
                if (!init)
                {
                    Init();
                    init = true;
                }
                
                if(!close)
                {
				    gameObject.SetActive (true);
                }
			}
			else
			{
				Prepare ();
			}
			// True only when the panel was actually shown.
			return (!delay && !close);
		}

        public void UnClose()
        {
            close = false;
        }

		protected virtual bool delay { get { return false; } }

		protected bool close { get; private set; }

		protected virtual void Prepare ()
		{
			
		}
	

		public virtual void Close ()
		{
			close = true;
			gameObject.SetActive (false);
		}
	}
}
