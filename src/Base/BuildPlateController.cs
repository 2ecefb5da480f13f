/*
 * Draws the placement grid under a building being edited and decides whether its current cells are
 * free. OnEditorStatus attaches the one shared plate to the building, shows one node per footprint
 * cell and runs Check. OnUpdate reruns Check only when the building moves, and recolours the
 * building when the verdict flips. Check colours each node normal or occupied and stores the
 * result in EnableStatus, which Building reads to accept or roll back moves. Hide and
 * RollbackPlate detach the plate again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
	public class BuildPlateController : LMonoBehaviour
	{
		/// <summary>
		/// Set by the constructor and cleared on destroy; Building reaches the plate through it.
		/// </summary>
		public static BuildPlateController Instance;

		GameObject mItemPrefab;
        SimObject mTargetSimObj;
		public Building building;

		public bool EnableStatus { get; private set; }
        public bool EnableRotate { get; private set; }

		Vector3 mTempSimPos;
		/// <summary>
		/// Node objects keyed by local cell offset and reused across buildings, so a larger
		/// footprint only adds the missing cells.
		/// </summary>
		Dictionary<Vector3 , GameObject> mNodeDict = new Dictionary<Vector3,GameObject> ();
		Material mNormal;
		Material  mOccupy;

		public BuildPlateController (LSharpBehavior behavior) : base (behavior)
		{
			Instance = this;

			mItemPrefab = mBehavior.GetCtrl ("node");
			mItemPrefab.SetActive (false);
			mNormal = mItemPrefab.GetComponent<MeshRenderer> ().materials [0];
			mOccupy =  (Material)Resources.Load( "UI/Texture/bottomplateoccupy" );
		}

		public override void OnDestroy ()
		{
			Instance = null;
			base.OnDestroy ();
		}

		string NodeName(int id)
		{
			return string.Format ("node{0}",id);
		}

		public void OnEditorStatus (SimObject simObj)
        {
			EnableStatus = true;
            mTargetSimObj = simObj;
			building = BaseBehavior.GetControllerObj<Building> (simObj.gameObject);
			mTempSimPos = mTargetSimObj.Position;
			transform.SetParent (simObj.transform);

			gameObject.SetActive(true);
			// Shifts the plate so the grid lines up with the footprint; a size of 3 on x gives
			// -(3-1)*0.35 = -0.7.
			transform.localPosition = new Vector3 (-(simObj.Size.x-1)*0.35f, 0 , -(simObj.Size.z-1)*0.35f);

			// Hides every cached node first, so cells left over from a larger building do not
			// show.
			HideChild ();
			for(int i = 0 ; i < simObj.Size.x ; i++)
			{
				for(int j = 0 ; j < simObj.Size.z ; j++)
				{
					ShowPos (new Vector3 (i, 0, j));
				}
			}
            Check();
        }

        /// <summary>
        /// Rebuilds the plate for the same object, since rotation can change the footprint.
        /// </summary>
        public void Rotate()
        {
            OnEditorStatus(mTargetSimObj);
        }

		void ShowPos (Vector3 pos)
		{
			GameObject obj;
			if(mNodeDict.ContainsKey (pos))
			{
				obj = mNodeDict[pos];
				obj.SetActive (true);
			}
			else
			{
				obj = NGUITools.AddChild (gameObject, mItemPrefab);
				obj.SetActive (true);
				obj.transform.localEulerAngles = mItemPrefab.transform.localEulerAngles;
				obj.transform.localScale = mItemPrefab.transform.localScale;
				obj.transform.GetComponent<SimObject>().Position = pos;
				obj.transform.GetComponent<SimObject>().enabled = false;
				// Named from the child count, which already includes the new node.
				obj.name = string.Format("node{0}",transform.childCount-1);

				mNodeDict [pos] = obj;
			}
		}

		/// <summary>
		/// Moves the plate back under the building container. Building calls this before destroying
		/// its object, so the plate, a child of that object, survives.
		/// </summary>
		public void RollbackPlate ()
		{
			transform.SetParent (SceneController.Instance.BuildingContainer.transform);
		}

		public void Hide ()
        {
			if(building != null)
			{
				// Restores the building's normal colours before the reference is dropped.
				building.SetAsOccupy (true);
			}
			building = null;
            mTargetSimObj = null;
			HideChild ();
			gameObject.SetActive (false);
        }

		public void HideChild ()
		{
			foreach(var node in mNodeDict.Values)
			{
				node.gameObject.SetActive (false);
			}
		}

		void MarkAsOccupy (Vector3 nodeVector)
		{
			mNodeDict[nodeVector].GetComponent<Renderer> ().material = mOccupy;
		}

		void MarkAsNormal (Vector3 nodeVector)
		{
			mNodeDict[nodeVector].GetComponent<Renderer> ().material = mNormal;
		}

		public void OnUpdate ()
		{
			// Only a position change triggers a recheck. EnableStatus is read before Check
			// overwrites it, so the tint changes only when the result flips.
			if (mTargetSimObj != null && mTempSimPos != mTargetSimObj.Position) {
				mTempSimPos = mTargetSimObj.Position;
				bool statusBefore = EnableStatus;
				bool statusAfter = Check ();
				if (statusBefore != statusAfter) {
					building.SetAsOccupy (statusAfter);
				}
			}
		}

		public bool Check ()
		{
			// A cell fails when no map node exists there, when it is taken by a building other
			// than the one in MultiTouch.Reg, or when its group type differs from the building
			// config's group type. Because && binds tighter than ||, the group test applies even
			// to free cells.
			bool canPlace = true;
			for (int x = 0; x < mTargetSimObj.Size.x; x++) {
				for (int z = 0; z < mTargetSimObj.Size.z; z++) {
					// The held building's ID lets cells it already occupies count as free.
					int buildingRegId = BaseBehavior.GetControllerObj<Building> (MultiTouch.Instance.Reg).ID;
					var nodeVector = new Vector3 (x, 0, z);
					var nodeItem = MapNodeManager.Instance.GetNodeItemByPos (mTargetSimObj.Position + nodeVector);

					if (nodeItem == null || (nodeItem.Status && nodeItem.UserId != buildingRegId || MapNodeGroup.Instance.GetGroupItemById (nodeItem.Group).Type != LSharpHelper.GetLSharp<Building> (mTargetSimObj.gameObject).config.GroupType)) {
						MarkAsOccupy (nodeVector);
						canPlace = false;
					} else {
						MarkAsNormal (nodeVector);
					}
				}
			}

			EnableStatus = canPlace;
			return canPlace;
		}

		/// <summary>
		/// Returns the greatest BuildPos.y over the footprint cells starting at pos. It starts from
		/// zero, so cells at 0.2 and 0.5 give 0.5, and no cells or only negative heights give 0.
		/// </summary>
		public float GetBuildHeightestByPos (Vector3 pos, Vector3 size)
		{
			Vector3 buildPos = Vector3.zero;
			for (int x = 0; x < size.x; x++) {
				for (int z = 0; z < size.z; z++) {
					var nodeVector = new Vector3 (x, 0, z);
					MapNodeItem nodeItem = MapNodeManager.Instance.GetNodeItemByPos (pos + nodeVector);
					if (nodeItem != null) {
						if (nodeItem.BuildPos.y > buildPos.y) {
							buildPos = nodeItem.BuildPos;
						}
					}
				}
			}

			return buildPos.y;
		}
	}
}
