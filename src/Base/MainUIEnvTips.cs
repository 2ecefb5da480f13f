/*
 * Shows the productivity_reduce tip in a repeating cycle. Show activates the tip and starts
 * hideTask, which hides it after a delay of 20. When that task finishes without being stopped,
 * OnFinish starts showTask with a delay of 10*60, and that task calls Show again. Close hides the
 * tip and stops both tasks, which ends the cycle.
 */
using UnityEngine;

namespace Base{
    public class MainUIEnvTips: LMonoBehaviour{
	
	    UILabel tipsLabel;

	    public MainUIEnvTips(LSharpBehavior behavior): base(behavior){
		    tipsLabel = behavior.GetLabel("TL_Env_Tips_Label");
		    tipsLabel.text = LanguageTool.GetText("productivity_reduce");
            Hide();
	    }
	
	    public void Show()
	    {
            // A running hideTask means the tip is already visible, so repeated Show calls do not
            // stack timers.
            if (hideTask == null || !hideTask.running) {
                gameObject.SetActive(true);
                hideTask = CreateTimeTask(20, 0, WaitForHide);
                hideTask.Finished += OnFinish;
                hideTask.Start();
            }
	    }

        Task hideTask;
	    private bool WaitForHide()
	    {
            Hide();
            return true;
	    }

        Task showTask;
        private bool WaitForShow() {
            Show();
            return true;
        }
        private void OnFinish(bool stop) {
            if (!stop) {
                if (showTask != null && showTask.running) {
                    showTask.Stop();
                }
                showTask = CreateTimeTask(10*60, 0, WaitForShow);
                showTask.Start();
            } 
        }

	    public void Hide(){
		    gameObject.SetActive(false);
	    }

	    public void Close(){
            Hide();
            if (hideTask != null && hideTask.running) {
                hideTask.Stop();
            }
            if (showTask != null && showTask.running) {
                showTask.Stop();
            }
	    }
    }

}
