/*
 * A row widget for the task tracking list, created in place of a plain button once the tracking
 * window registers it. It holds the row's task id and writes the title and finished state into its
 * text child and finish controller. Clicking the child graph navigates to the task's stored
 * position. Clicking the child button looks up the task's current process and shows that process's
 * tip when it is a StartYearTaskProcess.
 */
using BS_TaskSystemComponent;
using Context;
using NdGui;
using NdGui.EventType;
using NdGui.Utils;
using NGUIWinManager;
namespace GameTasks
{
    class DlgTaskTrackItem : GButton
    {
        /// <summary>
        /// The task template node id for this row, set by the tracking list renderer. Clear resets
        /// it to 0.
        /// </summary>
        public int TaskId;

        GTextField _title;
        Controller stateController;

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            _title = this.GetChild("txt").asTextField;
            stateController = this.GetController("finish");

            GButton btnToDo = this.GetChild("n9").asButton;
            btnToDo.onClick.Add(OnClickToDo);

            GGraph ckIcon = this.GetChild("click").asGraph;
            ckIcon.onClick.Add(OnClickJustToMove);

            // Clear must run after the children are looked up, because the Finish setter uses
            // stateController without a null check.
            Clear();
        }

        public void Clear()
        {
            Finish = false;
            TaskId = 0;
            Title = string.Empty;
        }

        public string Title
        {
            set
            {
                // A missing text child turns the title setter into a no-op instead of throwing.
                if(_title == null)
                {
                    return ;
                }

                _title.text = value;
            }
        }

        public bool Finish
        {
            set
            {
                if (value)
                {
                    this.stateController.selectedIndex = 1;
                }
                else
                {
                    this.stateController.selectedIndex = 0;
                }
            }
        }

        void OnClickJustToMove()
        {
            TaskSystemFacade facade = ApplicationContext.Instance.GetBundle().GetValue<TaskSystemFacade>(GameTasksPlugin.TaskSystemFacadeName);
            if (facade == null)
            {
                return;
            }
            TaskBase baseInfo = facade.GetTaskBase(this.TaskId);
            if (baseInfo == null)
            {
                return;
            }

            // Navigation works for any task that has a position in its second string parameter,
            // whatever its current process is.
            StartYearTaskProcess.MoveToTaskPos(baseInfo);
        }

        void OnClickToDo()
        {
            TaskSystemFacade facade = ApplicationContext.Instance.GetBundle().GetValue<TaskSystemFacade>(GameTasksPlugin.TaskSystemFacadeName);
            if (facade == null)
            {
                return;
            }
            TaskBase baseInfo = facade.GetTaskBase(this.TaskId);
            if (baseInfo == null || baseInfo.CurrentProcess == null)
            {
                return;
            }

            // Other process types have no tip, so the click does nothing for them.
            StartYearTaskProcess process = baseInfo.CurrentProcess as StartYearTaskProcess;
            if(process == null)
            {
                return;
            }

            process.ShowTip();
        }

    }
}
