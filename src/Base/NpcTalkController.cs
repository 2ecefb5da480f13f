/*
 * Cycles NPC speech lines. Init starts _ShowConent on the given parent, and the coroutine ticks
 * every 0.1 seconds. It shows a randomly chosen line for about showTime seconds, then hides for
 * about hideTime. SetContent and SetContents swap the line list and flag a restart of the show
 * phase. With an empty list the tween is reset once and the loop idles.
 */
using UnityEngine;
using Base;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Base
{
	public class NpcTalkController : LMonoBehaviour 
	{
		public NpcTalkController(LSharpBehavior behavior) : base(behavior)
		{
			talkLabel = mBehavior.GetLabel("Talk_Label");
			anim = GetComponent<TweenScale>();
			showTime = mBehavior.GetFloat("ShowTime", 5);
			hideTime = mBehavior.GetFloat("HideTime", 3);
		}
		public UILabel talkLabel;
		private TweenScale anim;
		private float showTime, hideTime;
		private bool newContent = false;

		private List<string> contentList = new List<string>();

		public void Init(LMonoBehaviour parent)
		{
			parent.StartCoroutine(_ShowConent());
		}

		public void SetContent(string content)
		{
			List<string> contents = new List<string>();
			contents.Add(content);
			SetContents(contents);
		}

		public void SetContents(List<string> contents)
		{
			// List.Equals compares references, so a call is ignored only when it passes the
			// current list instance; a new list with the same lines still restarts.
			if(contents.Equals(contentList))
			{
				return;
			}
			// The caller's list is kept by reference, so Clear empties that list too.
			contentList = contents;
			newContent = true;
		}

		public void Clear()
		{
			contentList.Clear();
		}
		
		private UnityEngine.Coroutine _coroutine;
		private IEnumerator  _ShowConent() 
		{
			bool isBeginning = false, isShow = true;
			float time = 0;
			int contentIndex = 0;
			while(true)
			{	
				if(contentList.Count == 0)
				{
					if(!isBeginning)
					{
						if(anim != null)
						{
							anim.ResetToBeginning();
						}
						isBeginning = true;
						isShow = true;
						time = 0;
					}
				}else
				{
					isBeginning = false;
					if(newContent)
					{
						newContent = false;
						if(anim != null)
						{
							anim.ResetToBeginning();
						}
						isShow = true;
						time = 0;
					}
					if(isShow)
					{
						//播放显示动画
						if(time < 0.1f)
						{
							// Runs only on the first tick of a show phase, while time is 0.
							// Random.Range(1, Count) excludes Count, so with three lines the index
							// moves by 1 or 2 and never repeats the last line. With one line,
							// Range(1,1) returns 1, and 1 % 1 keeps the index at 0.
							contentIndex += UnityEngine.Random.Range(1,contentList.Count);
							contentIndex %= contentList.Count;
							talkLabel.text = contentList[contentIndex];
							if(anim != null)
							{
								anim.PlayForward();
							}
						}
					}else
					{
						//播放消失动画
						if(time < 0.1f && anim != null)
						{
							// The hide phase plays the tween in reverse once, on its first tick.
							anim.PlayReverse();
						}

					}
					time += 0.1f;
					// Each tick adds 0.1, so a showTime of 5 ends the show phase after about 50
					// ticks; the tween is then reset and the hide phase begins.
					if(isShow && time > showTime)
					{
						if(anim != null)
						{
							anim.ResetToBeginning();
						}
						isShow = false;
						time = 0;
					}else if(!isShow && time > hideTime)
					{
						time = 0;
						isShow = true;
					}
				}
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
}
