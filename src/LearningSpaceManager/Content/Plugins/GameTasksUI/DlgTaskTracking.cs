/*
 * A task tracking window that lists main tasks from the shared task facade, finished tasks first,
 * and shows a finished/total count with a progress bar. Refresh rebuilds the rows and numbers from
 * the facade each time. OnShow calls Refresh before deciding whether the list starts collapsed or
 * expanded. Update animates the bar one unit per frame toward the percentage Refresh computes.
 * Init registers DlgTaskTrackItem as the class for the list item resource, so the virtual list
 * creates rows of that type.
 */
using System;
using System.Collections.Generic;
using BS_TaskSystemComponent;
using Context;
using NdGui;
using NGUIWinManager;
using UnityEngine;

namespace GameTasks
{
    [WindowAttribute(Name)]
    public class DlgTaskTracking : WindowBase<GComponent>
    {
        public const string TaskTypeMain = "MAIN";
        public const string Name = "DlgTaskTracking";

        /// <summary>
        /// Holds the row data in display order, finished tasks then unfinished ones, and is indexed
        /// by TaskListRender.
        /// </summary>
        private List<TaskBase> _allTasks;
        /// <summary>
        /// Fetched from the bundle by the first Refresh that finds it. Once set, it is kept even if
        /// the bundle entry is later cleared.
        /// </summary>
        private TaskSystemFacade TaskSystem;

        private int TotalNum;
        private int FinishListItemNum;

        private GTextField _finishNum;
        private GTextField _totalNum;

        GList list_task;
        GButton btnToOpenList;
        GButton btnToCloseList;
        GButton btnToLottery;

        Controller listController;

        GProgressBar taskProgress;

        Controller allFinishController;
        public DlgTaskTracking()
        {
            _allTasks = new List<TaskBase>();
            TargetProgress = 0;

            this.mPackageName = "Task";
            this.mPackagePath = "task/task";
            this.mComponentName = Name;
            this.IsSingle = true;
            this.Init();
            this.mFillType = 1;
        }

        public override void Init()
        {
            UIPackage.AddPackage(mPackagePath);
            // Without this registration, the list would create plain components, the cast in
            // TaskListRender would fail, and every row would be skipped.
            UIObjectFactory.SetPackageItemExtension(UIPackage.GetItemURL(mPackageName, "tasklistitem"), typeof(DlgTaskTrackItem));
        }

        public void Refresh()
        {
            _allTasks.Clear();
            if (TaskSystem == null)
            {
                TaskSystem = ApplicationContext.Instance.GetBundle().GetValue<TaskSystemFacade>(GameTasksPlugin.TaskSystemFacadeName);
            }

            // With no facade or no loaded task info, the list is emptied and the counters keep
            // their previous values.
            if(TaskSystem == null || TaskSystem.FullTaskInfo == null)
            {
                list_task.numItems = 0;
                return;
            }

            int allCount = 0;
            FinishListItemNum = 0;
            List<TaskBase> unFinishTasks = new List<TaskBase>();
            List<TaskBase> finishTasks = new List<TaskBase>();

            //是否企业账号
            bool isOrg = ApplicationContext.Instance.GetBundle().GetValue<bool>("UserInfo.IsOrg");

            foreach (var task in TaskSystem.FullTaskInfo.allTask)
            {
                // Only tasks whose type is exactly MAIN are counted and shown, and this string
                // comparison is case-sensitive.
                if (!string.Equals(task.type, TaskTypeMain))
                {
                    //只有主任务需要显示
                    continue;
                }

                // Tasks unlocked by Unlock99UProcess appear only for organization accounts,
                // matching that process, which starts them only for such accounts.
                if (task.UnlockProcess is Unlock99UProcess)
                {
                    if (!isOrg)
                    {
                        continue;
                    }
                }


                // Both FINISHED and FINISHEDREWARDING count as done. Every other state goes to the
                // unfinished group.
                if (task.CurrentState == TASKSTATE.FINISHEDREWARDING || task.CurrentState == TASKSTATE.FINISHED)
                {
                    finishTasks.Add(task);
                }
                else
                {
                    unFinishTasks.Add(task);
                }
                allCount++;
            }

            _allTasks.AddRange(finishTasks);
            _allTasks.AddRange(unFinishTasks);
            FinishListItemNum = finishTasks.Count;

            TotalNum = allCount;
            // A percentage from 0 to 100. For example, 3 finished out of 4 gives 75.
            TargetProgress = ((float)FinishListItemNum / TotalNum) *100f;

            list_task.numItems = _allTasks.Count;
            _finishNum.text = FinishListItemNum.ToString();
            _totalNum.text = "/" + TotalNum.ToString();

            // Refresh only ever moves this controller to index 1. InitWidget is the only place
            // that sets it back to 0.
            if (TotalNum > 0)
            {
                //所有任务均完成
                if (FinishListItemNum >= TotalNum)
                {
                    this.allFinishController.selectedIndex = 1;
                }
            }

        }

        public override void OnDisable()
        {

        }

        public override void OnEnable()
        {

        }

        public override void OnHide()
        {

        }

        public override void OnShow()
        {
            this.Refresh();

            // An all-finished list starts collapsed and any other list starts expanded. With a
            // total of 0 the list also starts collapsed, because 0 >= 0.
            if (FinishListItemNum >= TotalNum)
            {
                this.ToCloseList();
            }
            else
            {
                this.ToOpenList();
            }
         
            // The bar jumps straight to the target on show. The stepping in Update only covers
            // later increases from Refresh calls while the window stays open.
            taskProgress.value = this.TargetProgress;
        }

        public override void Realse()
        {

        }

        protected override void InitWidget()
        {
            GComponent ui_inner = ui.GetChild("inner").asCom;

            _finishNum = ui_inner.GetChild("finish_txt").asTextField;
            _totalNum = ui_inner.GetChild("total_txt").asTextField;

            listController = ui_inner.GetController("show");

            btnToCloseList = ui_inner.GetChild("tohideBtn").asButton;
            btnToCloseList.onClick.Add(ToCloseList);

            btnToOpenList = ui_inner.GetChild("toshowBtn").asButton;
            btnToOpenList.onClick.Add(ToOpenList);

            btnToLottery = ui_inner.GetChild("finishAllBtn").asButton;
            btnToLottery.onClick.Add(ToOpenLottery);

            taskProgress = ui_inner.GetChild("progress").asProgress;
            allFinishController = ui_inner.GetController("finishAll");

            list_task = ui_inner.GetChild("tasklist").asList;
            // This is a virtual list, so rows are recycled, which is why TaskListRender clears
            // each item before filling it.
            list_task.SetVirtual();
            list_task.itemRenderer += TaskListRender;

            allFinishController.selectedIndex = 0;
        }

        #region  Face Need Method

        void ToCloseList()
        {
            listController.selectedIndex = 0;
        }

        void ToOpenList()
        {
            listController.selectedIndex = 1;
        }

        void ToOpenLottery()
        {
            ViewMgr mgr = ApplicationContext.Instance.GetBundle().GetValue<ViewMgr>(GameTasksPlugin.TaskViewMgrName);
            mgr?.OpenLotteryUrl();
        }

        void TaskListRender(int index,GObject obj)
        {
            if(obj == null)
            {
                return;
            }

            DlgTaskTrackItem item = obj as DlgTaskTrackItem;
            if(item == null)
            {
                return;
            }
            // Clearing first resets a recycled row's finish state, id and title, so nothing
            // carries over from its previous task.
            item.Clear();

            // An index past the end of the task list leaves the row blank.
            if(index >= _allTasks.Count)
            {
                return;
            }
            var node = _allTasks[index];

            item.Title = node.title;
            item.TaskId = node.TaskTempleteNodeId;

            if(node.CurrentState == TASKSTATE.FINISHEDREWARDING || node.CurrentState == TASKSTATE.FINISHED)
            {
                item.Finish = true;
            }
        }

        #endregion


        #region handle add event
        protected override void OnAddListener()
        {

        }

        protected override void OnRemoveListener()
        {


        }

        #endregion


        #region Clear Function
        protected override void RealseWidget()
        {


        }

        #endregion
        /// <summary>
        /// The progress target in percent. Update moves the bar toward it.
        /// </summary>
        double TargetProgress;
        public override void Update(float time)
        {
            base.Update(time);

            //动画播放
            if (taskProgress.value < TargetProgress)
            {
                taskProgress.value += 1;
            }
        }
    }
}
