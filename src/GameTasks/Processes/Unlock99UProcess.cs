/*
 * On entry, starts this task's template list only for organization accounts, as read from the
 * shared bundle flag. Other accounts get no action, and the tracking window also hides tasks that
 * use this unlock process from them.
 */
using BS_TaskSystemComponent;
using Context;
using MessageHelper;
using UnityEngine;


namespace GameTasks
{
    public class Unlock99UProcess : ProcessBase
    {
        public override void OnEnter()
        {
            base.OnEnter();

            //是否企业账号
            bool isOrg = ApplicationContext.Instance.GetBundle().GetValue<bool>("UserInfo.IsOrg");
            if (isOrg)
            {
                TaskSystemFacade facade = ApplicationContext.Instance.GetBundle().GetValue<TaskSystemFacade>(GameTasksPlugin.TaskSystemFacadeName);
                facade?.StartTaskByListId(this.taskBase.TaskTempleteListId, (rs) =>
                {
                }, null);
            }
        }
    }
}
