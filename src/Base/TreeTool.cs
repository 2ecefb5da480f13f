/*
 * Shows the action ring for one tree building and turns the player's drags into tree commands.
 * Open attaches to a building whose config type is 6, follows it on screen and fills the drag
 * container by tree state: a countdown for growing trees, a reap icon, or uproot and help items
 * for dying ones. A drag start records the operation on the shared tree definition and closes the
 * tool. A drop end sends the reap or help command and resets the operation. Close undoes Open's
 * changes and clears build, which must be null before Open accepts a new target.
 */
using System;
using UnityEngine;

namespace Base
{
    public class TreeTool : LMonoBehaviour, IBuildingTool
    {
        public static TreeTool Instance { get; private set; }
        Building build;
        public TreeBuildingData TreeData { get; protected set; }
        FollowTarget follow;
        DragContainer dragContainer;
        
        FieldFlashItem fieldFlashItem;

        private GameObject knapDragObj;
        private GameObject iconDragObj;

        TreeBuilding treeBuild;

        /// <summary>
        /// Fetched from the building definitions on first use and cached after that.
        /// </summary>
        TreeBuilding TreeBuild
        {
            get
            {
                if (treeBuild == null)
                {
                    treeBuild = (TreeBuilding)BuildingDefinition.Get(6);
                }
                return treeBuild;
            }
        }

        public TreeTool(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            follow = behavior.GetComponent<FollowTarget>();
            dragContainer = LSharpHelper.GetLSharp<DragContainer>(behavior.GetCtrl("DragContainer"));

            knapDragObj = behavior.GetCtrl("KnapDragItem");
            knapDragObj.SetActive(false);
            iconDragObj = behavior.GetCtrl("IconDragItem");
            iconDragObj.SetActive(false);

            fieldFlashItem = LSharpHelper.GetLSharp<FieldFlashItem>(behavior.GetCtrl("FieldFlashItem"));
            
            dragContainer.onResize += OnResize;
            // Starts hidden; the first Open shows it.
            Close();
        }

        public void Open(Building target)
        {
            BuildingToolsController.Instance.Add(this);

            // A second Open while a building is held, or an Open on any non-tree building, closes
            // the tool instead, so tapping again toggles it off.
            if (build != null || target.config.Type != 6)
            {
                Close();
                return;
            }

            gameObject.SetActive(true);

            build = target;

            TreeData = (TreeBuildingData)build.data;
            follow.Target = build.transform;
            // The building's own tip stays hidden while the tool covers it, and Close restores it.
            build.ShowTip(false);

            dragContainer.Clear();
            fieldFlashItem.Enabled = false;
            dragContainer.gameObject.SetActive(true);

            switch (TreeData.Current)
            {
                // Growing trees show only the countdown at the top anchor; the drag items stay
                // hidden.
                case TreesState.Growing:
                    follow.Target = build.TopAnchor;
                    dragContainer.gameObject.SetActive(false);
                    break;
                case TreesState.WaitLive:
                    break;
                case TreesState.Reap:
                    // onInit is swapped per state, so reap items and death items get different
                    // setup.
                    dragContainer.arcGrid.onInit = OnReapInit;
                    dragContainer.AddChild(iconDragObj);
                    dragContainer.Reposition();
                    break;
                case TreesState.FeignDeath:
                case TreesState.Die:
                    dragContainer.arcGrid.onInit = OnDeathInit;
                    dragContainer.AddChild(knapDragObj);
                    // The help icon is added only while IsHelp is false; it sits at index 1, after
                    // the uproot item at index 0.
                    if (!TreeData.IsHelp)
                    {
                        dragContainer.AddChild(iconDragObj);
                    }
                    dragContainer.Reposition();
                    break;
            }

            fieldFlashItem.onClick = delegate(int fastType)
            {
                TreeBuild.SendFastCommand(build,fastType);
            };

            TreeData.onTick += OnTick;
            // Runs one tick right away so the countdown shows without waiting for the next tick.
            OnTick(TreeData);

            if (fieldFlashItem.gameObject.activeInHierarchy)
            {
                Vector3 ext = fieldFlashItem.GetComponent<UIWidget>().CalculateBounds().extents;
                // Feeds the flash item's size into OnResize, the same path the drag container
                // uses, so the tree is kept on screen with the countdown showing.
                OnResize(new Vector4(ext.x, ext.x, ext.y * 2, ext.y));
            }

            MainUIController.Instance.ReviseDropRoot(true);
            // Any camera drag closes the tool.
            MultiTouch.Instance.cameraMove.AddDragEventHandler(Close);
        }

        private void OnReapInit(GameObject go, int index)
        {
            IconDragItem iconDragItem = LSharpHelper.GetLSharp<IconDragItem>(go);
            iconDragItem.Refresh(GlobalFormat.BuildReapSprFormat(build.config.Id), true);
            iconDragItem.onDragStart = OnReapDragStart;
            iconDragItem.onDragDropEnd = OnReapDragDropEnd;
        }

        private void OnDeathInit(GameObject go, int index)
        {
            // Index 0 is the uproot item, which is added first; any other index is the help icon.
            if (index == 0)
            {
                KnapDragItem knapDragItem = LSharpHelper.GetLSharp<KnapDragItem>(go);
                knapDragItem.Refresh(TreeData.UprootItem);
                knapDragItem.onDragStart = OnUprootDragStart;
                knapDragItem.onDragDropEnd = OnUprootDragDropEnd;
            }
            else
            {
                IconDragItem iconDragItem = LSharpHelper.GetLSharp<IconDragItem>(go);
                iconDragItem.Refresh("help");
                iconDragItem.onDragStart = OnHelpDragStart;
                iconDragItem.onDragDropEnd = OnHelpDragDropEnd;
            }
        }

        private void OnResize(Vector4 bounds)
        {
            // Reduces the z component by 150 before the bounds go to KeepInScreen; for example,
            // 300 becomes 150.
            bounds.z -= 150;
            MultiTouch.Instance.cameraMove.KeepInScreen(
                build.TopAnchor,
                bounds,
                GlobalConfig.ScreenClip);
        }

        public void Close()
        {
            // Close also runs from the constructor; this check lets it run while
            // MainUIController.Instance is null.
            if (MainUIController.Instance != null)
            {
                MainUIController.Instance.ReviseDropRoot(false);
            }

            gameObject.SetActive(false);
            fieldFlashItem.Enabled = false;

            if (build != null)
            {
                build.ShowTip(true);
            }

            if (TreeData != null)
            {
                // Assigning null drops every subscriber, not only the OnTick that Open added.
                TreeData.onTick = null;
            }

            build = null;
        }

        private void OnReapDragStart(int resId)
        {
            // Records the operation on the shared tree definition, then hides the tool while the
            // icon is dragged.
            TreeBuild.OperateType = TreeOperateType.Reap;
            Close();
        }

        private void OnReapDragDropEnd()
        {
            TreeBuild.SendReapCommand();
            TreeBuild.OperateType = TreeOperateType.None;
        }

        private void OnUprootDragStart(int redId)
        {
            TreeBuild.OperateType = TreeOperateType.UpRoot;
            Close();
        }

        private void OnUprootDragDropEnd()
        {
            // Uproot sends no command from here; its drop only resets the operation type.
            TreeBuild.OperateType = TreeOperateType.None;
        }

        private void OnHelpDragStart(int redId)
        {
            TreeBuild.OperateType = TreeOperateType.HelpMe;
            Close();
        }

        private void OnHelpDragDropEnd()
        {
            TreeBuild.SendHelpMeCommand();
            TreeBuild.OperateType = TreeOperateType.None;
        }

        public void StopDragging(TreeOperateType operateType)
        {
            if (operateType == TreeOperateType.UpRoot)
            {
                
            }
        }

        void OnTick(TreeBuildingData buildData)
        {
            // Ticks from another tree, or from this tree after it stops growing, are ignored.
            if (build == buildData.build && buildData.Current == TreesState.Growing)
            {
                ResourcesConfig config = TreeData.ResConfig;
                fieldFlashItem.Set(GlobalFormat.KnapsackItemName(config.Id), 
                        TreeData.CountDown, config.ProduceTime);

                dragContainer.gameObject.SetActive(false);

                // The tool closes when the countdown reaches zero.
                if (TreeData.CountDown == 0)
                {
                    Close();
                }
            }
        }
    }
}
