/*
 * Shows the construction site for a building whose data is not yet marked created. Create spawns
 * the site under the building, hides the building model and runs Init. Init either finishes at
 * once when the stored end time has passed, or starts a hidden HUD countdown item, a repeating
 * tick task and a build effect. The countdown ends either through OnTick reaching zero or through
 * a diamond payment, and both routes lead to the parameterless ConstructFinish, which removes the
 * effect and HUD item and plays the finish animation. The owning Building later destroys this
 * object after its own finish animation.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Base
{
	public class BuildConstruction : LMonoBehaviour
	{
		//数据
		private BuildingData mData;

		//动画
		private Animation ani;

		//倒计时
		private FlashItem flashItem;
		private Task mTask;
		/// <summary>
		/// Seconds left, clamped to zero; recomputed on each tick and shown by ShowFlashItem.
		/// </summary>
		private float mCountDown;
		private Transform anchor;

		//特效
		private GameObject effect;

		/// <summary>
		/// Total build time passed to the HUD item together with the remaining time; assigned in
		/// CreateFlashItem.
		/// </summary>
		private int createTotalTime;
		/// <summary>
		/// Diamond amount from the last click, used to build the cost handed to RewardManager when
		/// the diamond finish completes.
		/// </summary>
		private int lastDiamondNum;
		public BuildConstruction(LSharpBehavior behavior) : base(behavior)
		{
			ani = mBehavior.GetCtrl ("model_ani").GetComponentInChildren<Animation> ();
			anchor = mBehavior.GetCtrl ("TopAnchor").transform;
		}

		/// <summary>
		/// Instantiates the site asset, parents it to the building object, initialises it and makes
		/// it follow the building model's transform.
		/// </summary>
		public static BuildConstruction Create (BuildingData data)
		{
			GameObject obj = AssetBundleLoad.Instance.CreateGameObject ("building_construct");
			UIHelper.ResetTransform (obj, data.build.gameObject , true );
			BuildConstruction construction = BaseBehavior.GetControllerObj<BuildConstruction> (obj);
			construction.Init (data);
			FollowTarget3D.Add (data.build.Model.transform , obj );

			return construction;
		}

		//初始化
		public void Init (BuildingData data)
		{
			mData = data;

			BuildConstructStatus status;
			// The total time comes from the config using this building's index from
			// BuildingManager, so it can differ from copy to copy of the same building.
			int createTotalTime = data.build.config.GetTimeByNum (BuildingManager.Instance.GetIndexByBuilding(mData.ConfigId,mData.build));
			// The real model stays hidden until Building.ConstructSuccess shows it again.
			data.build.Model.SetActive (false);

			GameObject Smog = mBehavior.GetCtrl ("Smog");
			ParticleSystem[] particles = Smog.GetComponentsInChildren<ParticleSystem> (true);
			// Smoke start sizes are scaled by this object's x scale; for example, scale 2 turns a
			// particle of size 1 into size 2.
			for (int i = 0; i < particles.Length; i++)
				particles[i].startSize *= this.transform.localScale.x;
			
			//完成
			if (data.BuildEndTime < GameManager.GetInstance ().GetCurrentTime ()) {
				status = BuildConstructStatus.Finish;
				ConstructFinish ();
			}
			//进行中
			else {
				status = BuildConstructStatus.Produce;
				// For example, end time 1000 and current time 940 give 60 seconds.
				mCountDown = Mathf.Max (0, data.BuildEndTime - GameManager.GetInstance ().GetCurrentTime ());
				mBehavior.StartCoroutine (CreateFlashItem (createTotalTime,data.build.TopAnchor));
				effect = EffectHelper.Create ("build_effect", mBehavior.GetCtrl("effect").transform);
			}
		
			PlayAni (status);
		}

		/// <summary>
		/// Waits to the end of the frame, then builds the HUD countdown. If the HUD controller does
		/// not exist yet, it starts itself again and so retries every frame until it does. The item
		/// starts hidden and appears only through ShowFlashItem.
		/// </summary>
		IEnumerator CreateFlashItem (int totalTime, Transform topAnchor)
		{
			yield return new WaitForEndOfFrame ();

			this.createTotalTime = totalTime;
			if(HudItemController.Instance != null)
			{
				flashItem = HudItemController.Instance.CreateFlashItem (mData.build.config.Name, mCountDown, createTotalTime, anchor);
				flashItem.onClick = FlashItemClick;
				mTask = CreateTimeTask (0, 1f, OnTick);
				mTask.Start ();
				HideFlashItem ();
				AddToDragEventHandler();
			}
			else
			{
				mBehavior.StartCoroutine (CreateFlashItem (totalTime, anchor));
			}

		}
		//点击钻石
		void FlashItemClick (int diamondNum)
		{
			lastDiamondNum = diamondNum;
			GlobalEventHandler.Instance.FinishByDiamond (DiamondFinishType.FinishBuilding, mData.Id, diamondNum, ConstructFinish);
		}


		//镜头回到屏幕上
		public void KeepInScreen()
		{
			MultiTouch.Instance.cameraMove.KeepInScreen (anchor, new Vector2(0f,112f));
		}

		public void ShowFlashItem ()
		{
			if(flashItem != null)
			{
				flashItem.Enabled = true;
				flashItem.RefreshTime (mCountDown, createTotalTime);
			}
		}

		public void HideFlashItem ()
		{
			if(flashItem != null)
			{
				flashItem.Enabled = false;
			}
		}

		public void AddToDragEventHandler ()
        {
			if(flashItem.gameObject.activeSelf)
				MultiTouch.Instance.cameraMove.AddDragEventHandler (HideFlashItem);
        }

		/// <summary>
		/// Recomputes the remaining time from the clock rather than counting down, so a late tick
		/// still shows the right value. Returns false once zero is reached.
		/// </summary>
		bool OnTick ()
		{
			mCountDown = Mathf.Max (0, mData.BuildEndTime - GameManager.GetInstance ().GetCurrentTime ());
			flashItem.RefreshTime (mCountDown,createTotalTime);

			//倒计时完成
			if(mCountDown <= 0)
			{
				ConstructFinish ();
			}
			return mCountDown > 0;
		}

		//骨骼动画
		public void PlayAni(BuildConstructStatus status , EventDelegate.Callback callback = null , float deleteTime = 0)
		{
			StartCoroutine (PlayAniCoroutine (status , callback , deleteTime));
		}
		IEnumerator PlayAniCoroutine(BuildConstructStatus status , EventDelegate.Callback callback, float deleteTime = 0)
		{
			ani.Play (Enum.GetName (typeof(BuildConstructStatus), status).ToLower ());

			yield return new WaitForSeconds (ani [Enum.GetName (typeof(BuildConstructStatus), status).ToLower ()].length - deleteTime);

			//播放建造音效
			if(status == BuildConstructStatus.Produce)
			{
				AudioManager.Instance.PlaySound("build_construct_produce" , gameObject ,true);
			}
			// Produce and Finish keep looping after their first pass; other statuses play once.
			ani.wrapMode = status == BuildConstructStatus.Produce || status == BuildConstructStatus.Finish ? WrapMode.Loop : WrapMode.Once ;
			if(callback != null)
			{
				callback();
			}
		}

		//钻石完成
		void ConstructFinish (JsonValue json)
		{
			CostInfo cost = new CostInfo ();
			cost.AddItem (KnapsackItem.Create (102, lastDiamondNum));
			//特效
			RewardManager.Instance.ProcessCurrency (null , cost);
			if(mTask != null)
				mTask.Stop ();
			mData.BuildEndTime = 0;
			ConstructFinish ();

			AudioManager.Instance.PlaySound("build_construct_completed" , gameObject , false);
		}

		//结束
		void ConstructFinish ()
		{
			if(effect != null)
			{
				DestroyImmediate (effect);
			}

			PlayAni (BuildConstructStatus.Finish);

			if(flashItem != null)
			{
				DestroyImmediate (flashItem.gameObject);
				flashItem = null;
			}
		}
	}
}
