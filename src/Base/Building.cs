/*
 * Drives one building on the map: its data, definition, construction state, tap handling and
 * editing. Reset places it from stored info, claims its map cells and hands type-specific
 * behaviour to the BuildingDefinition bd, which most gestures forward to. While data is not marked
 * created, a BuildConstruction overlay shows the countdown, and a tap after the end time requests
 * the finish. A long press or creation puts the building into editor state, where
 * BuildPlateController judges the cells. Release then moves, rotates or rolls back the building,
 * and the request callbacks free and re-mark cells using the size stored in useSize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Base
{
    public class Building : MapWidget
    {
		//数据
        public BuildingData data { get; protected set; }
		//特效
		public BuildingEffect effect { get; protected set; }
		//配置
		public BuildingConfig config { get { return mconfig;} set { mconfig = value;} }
		//定义
		public BuildingDefinition bd { get; protected set; }
		//提示
		public BuildingTip tipCtrl { get; protected set; }

		/// <summary>
		/// Confirmed rotation. CurrentEuler is the model's live angle, and a difference between the
		/// two on leaving editor state triggers a rotate request.
		/// </summary>
		public int Euler { get; protected set; }

		/// <summary>
		/// Rounded because the stored angle is a float, so 89.99 becomes 90.
		/// </summary>
		public int CurrentEuler { get { return Mathf.RoundToInt (Model.transform.localEulerAngles.y); } }

		public bool JustCreate { get; private set; }
		private BuildingConfig mconfig;
		GameObject planeSmog;
		//是否在施工
		BuildConstruction mConstruction;
		/// <summary>
		/// Shared by all buildings: the tick count when any building last left editor state.
		/// </summary>
		static long lastEditorStatusTime;
		/// <summary>
		/// 500000 ticks of 100 ns each is 50 ms; taps and long presses within this window after
		/// leaving editor state are handled differently.
		/// </summary>
		const long timeInterval = 500000;
		/// <summary>
		/// Footprint recorded when cells were last claimed, so Free releases the same cells even
		/// after a rotation changes the current size.
		/// </summary>
		Vector3 useSize;

		bool isStarted;

		public Building (LSharpBehavior behavior) : base(behavior)
        {

        }

		/// <summary>
		/// Order matters: config and rotation are set before Reset(int, Vector3) claims cells, and
		/// data must exist before InitConstruct decides whether to add the construction site.
		/// </summary>
		public override void Reset(MapWidgetInfo info)
		{
			this.ID = info.Id;
			this.config = config == null ? BuildingManager.Instance.GetBuildingConfigByID (info.ConfigId) : config;
			BuildingManager.Instance.AddBuilding (this);
			simObject = this.gameObject.GetComponent<SimObject>();
			Model.transform.localEulerAngles = new Vector3 (0, info.Euler, 0);
			simObject.Euler = info.Euler;
			Euler = info.Euler;

			Reset(info.ConfigId ,info.Position);

			data = bd == null ? null : bd.OnAwake(this,(BuildingInfo)info);

			InitConstruct();
		}

		public override void Reset(int configId ,Vector3 pos)
		{
			config = config == null ? BuildingManager.Instance.GetBuildingConfigByID (configId) : config;
			bd = bd == null ? BuildingDefinition.Get (config.Type) : bd;

			// Without a definition for the config type, nothing is positioned, no effect is bound
			// and Reset(info) leaves data null.
			if (bd == null)
				return;

			var nodeItem = MapNodeManager.Instance.GetNodeItemByPos (pos);
			// A missing node is only logged; the raw position is used instead.
			if (nodeItem == null) {
				BJDebug.LogCR (this, "MapNode Error" + pos);
			}
			simObject.Position = config.CanMove && nodeItem != null ? nodeItem.BuildPos : pos;
			// ID stays 0 until AddSuccess assigns one, so an unconfirmed building claims no cells.
			if (ID != 0)
			{
				useSize=simObject.Size;
				MapNodeManager.Instance.SetBeUsed (simObject, ID);
			}
						
			effect = bd.BindingEffect(this);

			bd.OnSetPosition (this);
		}
		
		void InitConstruct()
		{
			// Only buildings still under construction get the site overlay.
			if(data != null && !data.CreateFlag)
			{
				mConstruction = BuildConstruction.Create(data);			
			}
		}

		public void OnStart()
		{
			// isStarted makes the start logic run once per instance.
			if(bd != null && !isStarted)
			{
				isStarted = true;
				bd.OnStart (this);
				tipCtrl = bd.AddTip (this);

				if(tipCtrl != null)
				{
					tipCtrl.Init(this);
				}

				ShowTip (true);
			}
		}

		/// <summary>
		/// Sets an explicit angle without cycling; used to undo an unconfirmed rotation.
		/// </summary>
		public void Rotate(int euler)
		{
			Model.transform.localEulerAngles = new Vector3 (0, euler , 0);
			simObject.Euler = CurrentEuler;

			RefreshBottomPos ();
		}

		public void Rotate()
		{
			if(config.EulerList.Count == 0)
			{
				return;
			}
			// Cycles to the next allowed angle. An angle not in the list gives IndexOf -1 and so
			// the first entry; with the list 0, 90, 180, 270, an angle of 270 wraps to 0.
			int index = (config.EulerList.IndexOf (CurrentEuler) + 1) % config.EulerList.Count;
			Model.transform.localEulerAngles = new Vector3 (0, config.EulerList [index], 0);
			simObject.Euler = CurrentEuler;
			RefreshBottomPos ();
		}

		public void ShowTip(bool state)
		{
			if(tipCtrl != null)
			{
				tipCtrl.Hide(state);
				if(state)
				{
					tipCtrl.Show();
				}
			}
		}

		public override void OnAnimStart(string animName, bool loop)
		{
			//播放音效
			AudioManager.Instance.PlaySound(string.Format("{0}_{1}",GlobalFormat.MapWidgetFormat(MapWidgetType.Building,config.Id),animName) , gameObject , loop);
		
			if(effect != null)
			{
				effect.PlayEffect(animName);
			}
		}

		/// <summary>
		/// Branch order decides what a tap means. An open create panel swallows it, and a tap
		/// within 50 ms after leaving editor state goes to OnLongPress. A site past its end time
		/// requests the finish, while a running site shows its countdown and moves the camera to
		/// it. A finished building opens the lock panel, cleans trash first or calls the
		/// definition.
		/// </summary>
		public override void OnTap (Gesture gesture)
		{
			if(CreateBuildingPanelController.Instance != null)
			{
				return;
			}
			//点击了新创建的建筑
			if (DateTime.Now.Ticks - lastEditorStatusTime < timeInterval) {
				OnLongPress (gesture);
			} else if (data != null && !data.CreateFlag) {
				if (data.BuildEndTime < GameManager.GetInstance ().GetCurrentTime ()) {
					BuildingManager.Instance.BuildRequest (BuildOperateType.ConstructFinish, this, ConstructSuccess);
				} else {
					if(IsOnLongPress)
					{
						IsOnLongPress=false;
					}
					base.OnTap (gesture);
					mConstruction.ShowFlashItem ();
					mConstruction.AddToDragEventHandler ();
					mConstruction.KeepInScreen ();
				}
			} else if (IsOnLongPress) {
				IsOnLongPress = false;
				HudItemController.Instance.HideEditorTool ();
			} else if (!editorStatus&&data!=null && data.CreateFlag) {
				base.OnTap (gesture);
				// Locked by level: only the lock panel and the click animation run.
				if (config.OpenLevel > PlayerLevelManager.Instance.currentLevel) {
					BuildLockPanelController.Create (this);
					this.PlayClickAnimation ();
				} else if (data.InitTrash ()) {
					// Trash is cleaned first, and OnBuildTap runs as the continuation.
					data.CleanTrash (mBehavior, OnBuildTap);
				} else {
					OnBuildTap ();
				}
			}
		}

		public void OnBuildTap ()
		{
			bd.OnTap (this);
		}

		public override void OnVisitTap (Gesture gesture)
		{
			base.OnVisitTap (gesture);
			int friendLevel = FriendManager.Instance.BaseVisitInfo.Level;
			// While visiting, the building counts as locked if either the player's or the friend's
			// level is below the open level.
			if (config.OpenLevel > PlayerLevelManager.Instance.currentLevel || config.OpenLevel > friendLevel) {
				BuildLockPanelController.Create (this);
				this.PlayClickAnimation ();
			} else {
				bd.OnVisitTap (this);
			}
		}

		//建造完成
		void ConstructSuccess (JsonValue json)
		{	
			data.CreateFlag = true;
			var effect = AssetBundleLoad.Instance.CreateGameObject ("construction_open");
			UIHelper.ResetTransform (effect, gameObject,true);
			effect.transform.localScale = mConstruction.transform.localScale;

			TaskEventManager.Instance.OnBuildingCountChange(data.ConfigId , true);
			// A deleteTime of 0.5 runs the callback half a second before the clip ends; the
			// callback shows the model and removes the site.
			mConstruction.PlayAni (BuildConstructStatus.Finish_Next, delegate() {
				
				Model.SetActive(true);
				

                if (mConstruction != null)
                {
                    DestroyImmediate(mConstruction.gameObject);
                    mConstruction = null;
                }
                else
                {
                    BJDebug.LogCG(">>>>>>>>>>Error: " + config.Id + " Construct Null.");
                }
            } , 0.5f);
		}

		public override void OnDragging (DragGesture gesture)
		{
            base.OnDragging(gesture);
			bd.OnDragging (this);
		}

		public override void OnRelease (Gesture gesture)
		{
			// A new building without an ID that is still in editor state ignores the release, so
			// placement can continue.
			if(ID == 0 && editorStatus)
			{
				return;
			}

			if(mConstruction != null)
			{
				mConstruction.HideFlashItem ();
			}

			// Hide on the plate leaves EnableStatus as it was, so RollBack still sees the last
			// check.
			OnEditorStatus(false);
			bd.OnRelease (this);
			RollBack ();

			NGUITools.SetLayer (gameObject.gameObject, 0);
			NGUITools.SetLayer (Model , 0);
		}

		public override void OnLongPress (Gesture gesture)
		{
			base.OnLongPress (gesture);
			if(GuidePanelController.Instance != null)
				return;
			if(GlobalConfig.isVisitModel)
				return;

			if(BuildingManager.Instance.LongPressStatus && config.CanMove && !editorStatus && CreateBuildingPanelController.Instance == null)
			{
				IsOnLongPress = true;
				BuildingToolsController.Instance.Close(null);
				// The last argument is true when more than 50 ms have passed since any building
				// left editor state.
				HudItemController.Instance.CreateEditorTool (gameObject.transform, EditorCallbackCoroutine , System.DateTime.Now.Ticks - lastEditorStatusTime > timeInterval);
			}
		}

		void EditorCallbackCoroutine () 
		{
			mBehavior.StartCoroutine(EditorCallback());
		}

		IEnumerator EditorCallback()
		{
			// After a short delay the editor tool is hidden and this building becomes the held
			// object. Its touch item is marked DontReleaseOnce before editor state starts.
			yield return new WaitForSeconds (0.2f);
			IsOnLongPress = false;
			HudItemController.Instance.HideEditorTool();
			MultiTouch.Instance.PreRelease(this.gameObject);
			MultiTouch.Instance.Reg = gameObject;
			touchItem.DontReleaseOnce = true;
			OnEditorStatus (true);
			BJDebug.LogCR ("EditorCallback: " + gameObject.name);
		}

		//创建
		public void OnCreate()
		{
			IsCreate = true;
			MultiTouch.Instance.Reg = gameObject;
			StartCoroutine (WaitForEditor());
		}

		IEnumerator WaitForEditor ()
		{
			// Waits one frame before entering editor state.
			yield return 1;
			OnEditorStatus(true);
			// A failed placement check tints the new building and shows the placement error.
			if(BuildPlateController.Instance != null && !BuildPlateController.Instance.Check())
				SetAsOccupy(false);
			if(!BuildPlateController.Instance.EnableStatus)
				TipsPlaceError();
		}

		public void OnEditorStatus(bool status)
		{
			//退出编辑状态
			if (editorStatus && !status) {
				// Stamps the shared time and restores the building's colours.
				lastEditorStatusTime = DateTime.Now.Ticks;
				SetAsOccupy (true);
			}
				
			editorStatus = status;
			// The model is lifted by GlobalConfig.EditorPosition while editing.
			Model.transform.localPosition = status ? GlobalConfig.EditorPosition + ModelPosition : ModelPosition;
			//  限制范围是2格
			boxCollider.size = status ? new Vector3(boxCollider.size.x, 2f, boxCollider.size.z) : new Vector3(boxCollider.size.x,0.3f, boxCollider.size.z);
			if (status) {
				BuildPlateController.Instance.OnEditorStatus(simObject);
				NGUITools.SetLayer (gameObject.gameObject , 9);
				HudItemController.Instance.CreateCheckTools(BottomAnchor , this);
				bd.OnEditor(this);

				// Caches the original colours, skipping materials whose shader name contains
				// Particles, so SetAsOccupy(true) can restore them; uncached materials fall back
				// to BuildNormal.
				Renderer[] renders = Model.GetComponentsInChildren<Renderer> (true);
				normalColorDict.Clear ();
				for (int i = 0; i < renders.Length; i++)
					if (renders[i].material.shader.ToString ().IndexOf ("Particles") == -1)
						normalColorDict.Add (renders[i].material, renders[i].material.color);

			} else {
				NGUITools.SetLayer (gameObject.gameObject, 0);
				BuildPlateController.Instance.Hide();
				CheckTools.Instance.Hide();

				// A changed rotation is requested only if the plate check passed; otherwise the
				// model is turned back to Euler.
				if(ID != 0 && Euler != CurrentEuler)
				{
					if(BuildPlateController.Instance.EnableStatus)
					{
						BuildingManager.Instance.BuildRequest(BuildOperateType.Euler, this, RotateSucess, RotateFail);
					}
					else
					{
						Rotate(Euler);
					}
				}
			}

		}

		/// <summary>
		/// Three cases for the held building. An existing building on bad cells snaps back to its
		/// stored position. An existing building on good cells that has moved sends a move request.
		/// A new building on bad cells is destroyed after the plate is moved out from under it.
		/// </summary>
		public void RollBack()
		{
			//移动一个已经创建的建筑
            if (data != null && MultiTouch.Instance.Reg == gameObject && !BuildPlateController.Instance.EnableStatus)//布局不合理
			{
                if (config.CanMove)
				{
					var nodeItem = MapNodeManager.Instance.GetNodeItemByPos(data.Position);
					simObject.Position = nodeItem == null ? data.Position : nodeItem.BuildPos;
					bd.OnSetPosition (this);
				}
			}
			else if (!IsCreate && data != null && MultiTouch.Instance.Reg == gameObject && BuildPlateController.Instance.EnableStatus)
			{
				if(data.Position != simObject.Position)
				{
					BuildingManager.Instance.BuildRequest (BuildOperateType.Move, this, MoveSucess, MoveFail);
				}
			} 
			else if (IsCreate && MultiTouch.Instance.Reg == gameObject && !BuildPlateController.Instance.EnableStatus)
			{
				BuildPlateController.Instance.RollbackPlate();
				DestroyImmediate (gameObject);
			}
		}

		public override void OnDragEnd (DragGesture gesture)
		{
			base.OnDragEnd (gesture);

			if(CanBeDrag (gesture))
			{
				//尝试落实位置
				if (!BuildPlateController.Instance.EnableStatus)
				{
					TipsPlaceError();
				}	
				else if(ID != 0 && !BuildPlateController.Instance.EnableStatus)
				{
					TipsPlaceError();
				}
			}
			//回退
			else if (ID != 0 && simObject.Position != data.Position) {
				simObject.Position = data.Position;
				bd.OnSetPosition (this);
			}
		}

		public void TipsPlaceError()
		{
			// GroupType 0 gets the land message; any other value gets the water message.
			if(config.GroupType == 0)
				WeakTipController.Create (LanguageManager.GetInstance ().GetText (LanguageBuildingErrorKey.build_place_free_land.ToString()));
			else
				WeakTipController.Create (LanguageManager.GetInstance ().GetText (LanguageBuildingErrorKey.build_place_free_water.ToString()));
		}
		//---------Net 回调--------//
		public void AddSuccess(JsonValue json)
		{
			OnEditorStatus (false);
			AudioManager.Instance.PlaySound ("build_confirm", null, false);

			RewardManager.Instance.ProcessCurrency(json , TopAnchor);

			BuildingInfo info = new BuildingInfo (json.Get ("changeBuilding"));
			ID = info.Id;


			JustCreate = true;

			data = bd.OnAwake(this,info);

			OnStart ();

			JustCreate = false;

			BuildingManager.Instance.AddBuilding (this);

			// Placing a collected building uses up one from the collect count; otherwise a created
			// building counts toward tasks.
			if(config.CanCollect && BuildingManager.Instance.GetCollectNumByConfigId(config.Id) != 0)
			{
				BuildingManager.Instance.ChangeCollectDict(config.Id , -1);
			}
			else if(data.CreateFlag)
			{
				TaskEventManager.Instance.OnBuildingCountChange(config.Id , true);
			}

			useSize=simObject.Size;
			MapNodeManager.Instance.SetBeUsed (simObject, ID);

			BuildingManager.Instance.ReleaseReg ();

			InitConstruct();

			ShowSmog ();

			// With CreateNext, the next copy is placed at once if stock remains or the level limit
			// allows, for example 2 built of a limit of 3. The return then skips the create panel
			// handling.
			if(config.CreateNext)
			{
				int currentNum = BuildingManager.Instance.GetCollectNumByConfigId (config.Id);
				if(currentNum > 0 || !config.HideIfZero)
				{
					int num = BuildingManager.Instance.GetBuildingsByConfigId (config.Id).Count;
					int max = PlayerLevelManager.Instance.currentConfig.GetBuildLimitCountById (config.Id);

					if(num < max || currentNum > 0)
					{
						MapWidgetFactory.Instance.SetLastCreateBuilding (this);
						var list = MapWidgetFactory.Instance.GetNextSuitablePos (simObject);
						if(list.Count > 0)
						{
							NetHeartBeatManager.Instance.StartCoroutine (MapWidgetFactory.Instance.Create (config.Id, config.Size, list[0]));
							return;
						}
					}
				}
			}
			

			//B宫殿建造成功弹层
			if (CreateBuildingPanelController.Instance != null) {
				if (!GuideController.Instance.IsGuiding () && config.Type != (int)BuildingType.Active) {
					CreateBuildingPanelController.Instance.SetActive (true);
				} else {
					CreateBuildingPanelController.Instance.GetComponent<UIComponent> ().End ();
				}
			}
		}

		public void ShowSmog()
		{
			// The smog root is made once under the model and reused.
			if(planeSmog == null)
			{
				planeSmog = new GameObject ("SmogRoot");
				UIHelper.ResetTransform (planeSmog, Model, true);
				planeSmog.transform.localPosition = new Vector3 (0, 0.32f, 0);
			}

			SceneController.Instance.ShowSmog (planeSmog);
		}

		public void AddFail(JsonValue json)
		{
			BuildingManager.Instance.GlobalNetBuildHandle (json);
		}

		public void MoveSucess(JsonValue json)
		{
			// Cells are freed at the old position with useSize before the new ones are claimed, so
			// the old cells are not left marked.
			MapNodeManager.Instance.Free(data.Position, useSize,ID);
			simObject.Euler = Euler;
			useSize=simObject.Size;
			MapNodeManager.Instance.SetBeUsed(simObject, ID);
			data.Position = simObject.Position;
			bd.OnSetPosition (this);
		}

		public void MoveFail(JsonValue json)
		{
			BuildingManager.Instance.GlobalNetBuildHandle (json);
		}

		void RotateSucess (JsonValue json)
		{
			MapNodeManager.Instance.Free(data.Position, useSize,ID);
			// Confirms the live angle as Euler and re-marks the cells for the rotated size.
			Euler = Mathf.RoundToInt (Model.transform.localEulerAngles.y);
			simObject.Euler = CurrentEuler;
			useSize=simObject.Size;
			MapNodeManager.Instance.SetBeUsed(simObject, ID);
			bd.OnSetPosition (this);
		}

		void RotateFail (JsonValue json)
		{
			// Turns the model back to the confirmed angle.
			Model.transform.localEulerAngles = new Vector3 (0, Euler, 0);
		}
		//收取
		public void Collect(JsonValue json)
		{
			// Mirrors AddSuccess: the collect count for this config rises by one, and the object
			// is destroyed.
			bd.Collect (this);
			
			TaskEventManager.Instance.OnBuildingCountChange(config.Id , false);
			BuildingManager.Instance.RemoveBuilding (this);
			BuildingManager.Instance.ChangeCollectDict (config.Id, 1);
			HudItemController.Instance.CreateCollectBack (this);
			DestryBuild ();
		}
		//---------------//

		public void SetAsOccupy(bool EnableStatus)
		{
			Renderer[] renders = Model.GetComponentsInChildren<Renderer> ();
			foreach (var render in renders) {
				render.material.color = EnableStatus ? GetNormalColor(render.material) : ColorUtil.ColorFactory (ColorType.BuildOccupy);
			}
		}

		Color GetNormalColor(Material mat)
		{
			if (normalColorDict.ContainsKey(mat))
			{
				return normalColorDict[mat];
			}
			else
			{
				return ColorUtil.ColorFactory(ColorType.BuildNormal);
			}
		}

		Dictionary<Material, Color> normalColorDict = new Dictionary<Material, Color>();

		public void DestryBuild()
		{
			
			// Cells are freed only for a building with an ID, since only those claimed cells.
			if(ID!=0)
				MapNodeManager.Instance.Free(simObject.Position,useSize,ID);
			
			BuildPlateController.Instance.Hide ();
			// The plate is moved out before DestroyImmediate, which would otherwise destroy it as
			// a child.
			BuildPlateController.Instance.RollbackPlate ();

			MultiTouch.Instance.FreeReg ();
			BuildingManager.Instance.OnDragBuild (true, null , null);
			MultiTouch.Instance.cameraMove.EnableDragMove();
			HudItemController.Instance.RemoveHudItem(TopAnchor);
			tipCtrl = null;
			DestroyImmediate (Model);
			DestroyImmediate (gameObject);
			CheckTools.Instance.Hide ();
		}

        public override void OnDestroy()
        {
            base.OnDestroy();
			if(data != null)
            	data.Clear();
        }
    }
}
