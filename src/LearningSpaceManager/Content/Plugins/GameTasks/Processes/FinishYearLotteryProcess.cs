/*
 * On entry, sets up the base class's organization-only lottery listener, then claims this node's
 * reward through the shared facade and discards the result. Without a facade in the bundle, only
 * the listener setup takes place.
 */
using BS_TaskSystemComponent;
using Context;
using MessageHelper;
using UnityEngine;


namespace GameTasks
{
    public class FinishYearLotteryProcess : YearLotteryProcess
    {
        public override void OnEnter()
        {
            base.OnEnter();

            TaskSystemFacade facade = ApplicationContext.Instance.GetBundle().GetValue<TaskSystemFacade>(GameTasksPlugin.TaskSystemFacadeName);
            if (facade != null)
            {
                facade.ReceiveReward(this.taskBase.TaskTempleteNodeId, (rs) =>
                {
                });
            }
        }
    }
}
