/*
 * For organization accounts only, this process listens while active for a message that carries a
 * new count. An even, positive count is halved into a reward count. If the tracking window is
 * visible, the reward dialog opens at once; otherwise a static flag is set for later. In both
 * cases the net handler is then asked to report that many lottery items. The listener removes
 * itself on first delivery and is also removed on exit and on clear.
 */
using BS_TaskSystemComponent;
using Context;
using MessageHelper;
using UnityEngine;

namespace GameTasks
{
    public class YearLotteryProcess : ProcessBase
    {
        /// <summary>
        /// Set when a reward arrives while the tracking window is hidden. This class never resets
        /// it.
        /// </summary>
        public static bool DelayToShowLotteryTip = false;
        public override void OnEnter()
        {
            base.OnEnter();

            //是否企业账号
            bool isOrg = ApplicationContext.Instance.GetBundle().GetValue<bool>("UserInfo.IsOrg");
            if (isOrg)
            {
                MessageHelper.MessageHelper.AddListener<int>("GameTasks.YearLotteryProcess.Msg_GetNewLottery", OnGetLottery);
            }
        }
        public override void OnExit()
        {
            base.OnExit();

            MessageHelper.MessageHelper.RemoveListener<int>("GameTasks.YearLotteryProcess.Msg_GetNewLottery", OnGetLottery);
        }

        public override void OnClear()
        {
            base.OnClear();

            MessageHelper.MessageHelper.RemoveListener<int>("GameTasks.YearLotteryProcess.Msg_GetNewLottery", OnGetLottery);
        }

        private void OnGetLottery(int newCount)
        {
            MessageHelper.MessageHelper.RemoveListener<int>("GameTasks.YearLotteryProcess.Msg_GetNewLottery", OnGetLottery);

            // For example, 8 gives rewardCount 4 and a partial report. 12 or more gives 6 or more,
            // which sets allFinish and reports every unreceived item. Odd counts and 0 do nothing
            // beyond removing the listener.
            if (newCount > 0 && (newCount % 2) == 0)
            {
                bool allFinish = false;
                int rewardCount = newCount / 2;
                if (rewardCount >= 6)
                {
                    allFinish = true;
                }



                var window = NGUIWinManager.WindowManager.Instance.GetWindow(DlgTaskTracking.Name);
                if (window != null && window.IsVisible())
                {
                    //任务追踪界面可见时，打开奖励通知界面
                    ViewMgr mgr = ApplicationContext.Instance.GetBundle().GetValue<ViewMgr>(GameTasksPlugin.TaskViewMgrName);
                    mgr?.OpenTaskReward(allFinish);
                }
                else
                {
                    DelayToShowLotteryTip = true;
                }

                GameTaskNetHandler handler = ApplicationContext.Instance.GetBundle().GetValue<GameTaskNetHandler>(GameTasksPlugin.TaskBusinessNetHandler);
                handler?.GetNextLottery(allFinish,rewardCount);

            }
        }
    }
}
