/*
 * A task process that, on entry, reads a message name from the task's first string parameter and
 * waits for that message before finishing the task through the shared facade. The second string
 * parameter holds a target position as three values separated by '|'. MoveToTaskPos turns it into
 * a navigation broadcast. ShowTip shows an optional tip from the process JSON, and its button also
 * navigates to that position. The handler removes its own listener on its first call, and OnClear
 * removes it as well.
 */
using System;
using BS.PubStruct;
using BS_TaskSystemComponent;
using Context;
using MessageHelper;
using UnityEngine;

namespace GameTasks
{
    public class StartYearTaskProcess : ProcessBase
    {
        private string FinishYearTaskMsg = "";

        public override void OnEnter()
        {
            base.OnEnter();

            // Without string parameters the message name stays empty and no listener is
            // registered, so this process never finishes the task itself.
            if (this.taskBase.ExtraInfo != null && this.taskBase.ExtraInfo.StrParams != null)
            {
                if (this.taskBase.ExtraInfo.StrParams.Count > 0)
                {
                    FinishYearTaskMsg = this.taskBase.ExtraInfo.StrParams[0].Trim();
                }
            }

            if (!String.IsNullOrEmpty(FinishYearTaskMsg))
            {
                MessageHelper.MessageHelper.AddListener(FinishYearTaskMsg, OnFinishYearTask);
            }
        }

        private void OnFinishYearTask()
        {
            // It unsubscribes before finishing so a repeated broadcast cannot finish the same node
            // again.
            MessageHelper.MessageHelper.RemoveListener(FinishYearTaskMsg, OnFinishYearTask);
            TaskSystemFacade facade = ApplicationContext.Instance.GetBundle().GetValue<TaskSystemFacade>(GameTasksPlugin.TaskSystemFacadeName);
            if (facade != null)
            {
                facade.FinishTask(this.taskBase.TaskTempleteNodeId);
            }
        }

        public override void OnClear()
        {
            base.OnClear();
            MessageHelper.MessageHelper.RemoveListener(FinishYearTaskMsg, OnFinishYearTask);
        }

        public void ShowTip()
        {
            // Nothing is shown unless the process JSON exists and has a Tip key.
            if (this.jsonData == null)
            {
                return;
            }
            if (!this.jsonData.ContainsKey("Tip"))
            {
                return;
            }

            CommonTipUIData data = new CommonTipUIData();
            data.ContentStr = this.jsonData["Tip"].AsString;
            data.LeftBtnStr = "OK";
            data.LeftBtnCb = GoToDoTask;
            MessageHelper.MessageHelper.BroadcastMsg("BS.PubStruct.Common.ShowCommonTipUI", data);
        }

        private void GoToDoTask()
        {
            MoveToTaskPos(taskBase);
        }

        /// <summary>
        /// 目前所有的任务都是一样的
        /// </summary>
        public static bool MoveToTaskPos(TaskBase task)
        {
            if (task == null || task.ExtraInfo == null)
            {
                return false;
            }
            // Count must be at least 2 because the position sits at index 1.
            if (task.ExtraInfo.StrParams == null || task.ExtraInfo.StrParams.Count <= 1)
            {
                return false;
            }

            string[] track_pos = task.ExtraInfo.StrParams[1].Trim().Split('|');
            // For example, "1.5|0|-3" splits into three parts and navigates to (1.5, 0, -3), while
            // "1|2" returns false without broadcasting.
            if (track_pos.Length != 3)
            {
                return false;
            }

            float x = 0;
            float y = 0;
            float z = 0;
            // A part that fails to parse leaves that coordinate at 0 instead of rejecting the
            // whole position.
            float.TryParse(track_pos[0], out x);
            float.TryParse(track_pos[1], out y);
            float.TryParse(track_pos[2], out z);

            MessageHelper.MessageHelper.BroadcastMsg("LearingSpace.NavigateMyselfToPos", new Vector3(x, y, z));
            return true;
        }
    }
}
