/*
 * A single-instance reward notice window from the Task UI package, opened and closed through the
 * shared view manager. InitWidget wires the close, go-to-lottery and go-to-task buttons and resets
 * the finishAll controller to index 0. ShowFinish switches that controller to index 1. Every
 * button closes the window through the view manager rather than hiding it directly, and the
 * lottery button then asks the view manager to open the lottery page.
 */
using BS_TaskSystemComponent;
using Context;
using NdGui;
using NGUIWinManager;
using UnityEngine;

namespace GameTasks
{
    [WindowAttribute(Name)]
    public class DlgTaskReward : WindowBase<GComponent>
    {
        public const string Name = "DlgTaskReward";

        /// <summary>
        /// Drives the finishAll state: index 0 by default and index 1 after ShowFinish.
        /// </summary>
        Controller allFinishController;
        public DlgTaskReward()
        {
            this.mPackageName = "Task";
            this.mPackagePath = "task/task";
            this.mComponentName = Name;
            this.IsSingle = true;
            this.Init();
            this.mFillType = 1;
        }

        public override void Init()
        {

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

        }

        public override void Realse()
        {

        }

        protected override void InitWidget()
        {
            GButton close_btn = ui.GetChild("closeBtn").asButton;
            close_btn.onClick.Add(CloseUI);

            GButton btnToLottery = ui.GetChild("goToLottery").asButton;
            btnToLottery.onClick.Add(GoToLottery);

            GButton btnToTask = ui.GetChild("goToDoTask").asButton;
            btnToTask.onClick.Add(GoToDoTask);

            allFinishController = ui.GetController("finishAll");
            allFinishController.selectedIndex = 0;
        }

        public void ShowFinish()
        {
            // Call this only after InitWidget has assigned the controller, because the field is
            // null until then.
            allFinishController.selectedIndex = 1;
        }

        #region  Face Need Method

        private void GoToDoTask()
        {
            // Going to the task only closes this window. No navigation happens here.
            CloseUI();
        }

        private void CloseUI()
        {
            ViewMgr mgr = ApplicationContext.Instance.GetBundle().GetValue<ViewMgr>(GameTasksPlugin.TaskViewMgrName);
            mgr?.CloseTaskRewardUI();
        }

        private void GoToLottery()
        {
            CloseUI();
            ViewMgr mgr = ApplicationContext.Instance.GetBundle().GetValue<ViewMgr>(GameTasksPlugin.TaskViewMgrName);
            mgr?.OpenLotteryUrl();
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
    }
}
