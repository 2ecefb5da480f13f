/*
 * Settings view: two sliders mirror and update AudioSourceManager's music and sound volumes, an
 * exit button asks for confirmation before Application.Quit, and a label shows the game clock.
 */
using UnityEngine;
using System;

namespace Base
{
	public class SystemSettingController : LMonoBehaviour
	{
		UISlider musicVolume;

		UISlider soundVolume;

		UILabel curtime;

		bool isExitClick;

		Coroutine cor;

		public SystemSettingController(LSharpBehavior behavior) : base(behavior)
		{
			musicVolume = mBehavior.GetSlider("BGM_Slider");
			soundVolume = mBehavior.GetSlider("Sound_Slider");
			curtime = mBehavior.GetLabel ("curTime");
			UIHelper.SetBrownLabel(curtime);

			mBehavior.GetTextPair("Title").Replace("setting_title");
			UILabel bgmLabel = mBehavior.GetLabel("BGM_Label");
			bgmLabel.text = LanguageTool.GetText("bgm");
			UIHelper.SetDarkGreenLabel(bgmLabel);
			UILabel soundLabel = mBehavior.GetLabel("Sound_Label");
			soundLabel.text = LanguageTool.GetText("system_setting_sound");
			UIHelper.SetDarkGreenLabel(soundLabel);
			UILabel exitLabel = mBehavior.GetLabel("ExitGameBtn_Label");
			exitLabel.text = LanguageTool.GetText("exit_game");
			UIHelper.SetBlueBtnLabel(exitLabel);
			EventDelegate.Add(mBehavior.GetBtn("ExitGameBtn").onClick, () =>
				{
					ConfirmDlg.CreateConfirm(delegate(GameObject go)
						{
							Application.Quit();
						}, null, LanguageTool.GetText("exit_game"));
				});
			// Start values are assigned before the onChange handlers are added, so setting them
			// does not call those handlers.
			musicVolume.value = AudioSourceManager.Instance.MusicVolume;
			soundVolume.value = AudioSourceManager.Instance.SoundVolume;
			SetTime ();
			EventDelegate.Add(musicVolume.onChange, () =>
				{
					AudioSourceManager.Instance.SetMusicVolume(musicVolume.value);
				});
			EventDelegate.Add(soundVolume.onChange, () =>
				{
					AudioSourceManager.Instance.SetSoundVolume(soundVolume.value);
				});
		}

		/// <summary>
		/// OnTick runs once right away so the label is filled before the time task's first call.
		/// </summary>
		public void SetTime()
		{
			OnTick ();
			CreateTimeTask (0, 1, OnTick).Start ();
		}

		bool OnTick()
		{
			long curTime = GameManager.GetInstance().GetCurrentTime();
			// The hour difference between the game's time zone and the device's UTC offset, added
			// as seconds. For example, a zone of 8 and a device offset of 2 give 6, so 21600 is
			// added. Only whole hours of the device offset are used.
			int localTimeZone = GameManager.GetInstance ().GetTimeZone () - System.TimeZone.CurrentTimeZone.GetUtcOffset (DateTime.Now).Hours;
			curTime+=(localTimeZone*60*60);
			// Shifts the value down one and maps 0 to 7, so 1 becomes 7 and 2 becomes 1; the
			// result selects the week_day_ text key.
			int weekDay = GameManager.GetInstance ().GetWeekDay ();
			weekDay--;
			if(weekDay==0)
			{
				weekDay=7;
			}
			curtime.text = LanguageTool.GetText("island_time") + Timer.DateTimeFormatByKey(curTime, LanguageTool.GetText("other_date_format")) +" "+LanguageTool.GetText("week_day_"+weekDay);
			return true;
		}
	}
}
