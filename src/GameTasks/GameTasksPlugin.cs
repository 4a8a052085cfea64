/*
 * Sets up and tears down the task module. Initialize first calls Quit to drop any earlier session.
 * It then reads two optional JSON config files, creates the task facade and view manager, starts
 * loading tasks and a lottery status query, and publishes the net handler, facade and view manager
 * in the shared application bundle under the name constants below. Other classes look these
 * objects up by those keys instead of holding references, so they find null after Quit. Every task
 * data update and the load completion end in a full UI refresh through the view manager.
 */
using System;
using BS_TaskSystemComponent;
using Client;
using Context;
using GameNetClient;
using MessageHelper;
using LitJson;
using NDAssertFileUtil;

namespace GameTasks
{
    public class InitData
    {
        public string tenantId;
        public string appId;
        public UInt64 roleId;
        public INDGameClient gameNet;
    }
    public class GameTasksPlugin
    {
        /// <summary>
        /// These are bundle keys. Processes and dialogs read the shared objects with these exact
        /// strings, so renaming one silently breaks lookups that the compiler cannot check.
        /// </summary>
        public const string TaskSystemFacadeName = "TaskSystemFacade";
        public const string TaskViewMgrName = "TaskViewMgr";

        public const string TaskBusinessNetHandler = "TaskBusinessNetHandler";

        internal GameTaskNetHandler _netHandler;

        internal InitData BaseSupport;
        public TaskSystemFacade TaskSystem;
        public ViewMgr ViewMgr;

        public void Initialize(InitData data)
        {
            // Quit runs first so a repeated Initialize clears the old view manager, facade and
            // bundle entries before new ones replace them.
            Quit();

            BaseSupport = data;
            string tenantId = BaseSupport.tenantId;

            //获取配置数据
            string taskInfoJson = string.Empty;
            // A missing config file leaves its text empty instead of stopping initialization, and
            // the facade receives that empty string.
            string taskListInfoJson = string.Empty;

            String loadTaskInfoPath = GamePath.ABRoot + "/../Configs/YearEndSummaryApp/Commonality/Task/TaskInfo.json";
            if (CrossFileUtil.GetInstance().Exits(loadTaskInfoPath))
            {
                taskInfoJson = CrossFileUtil.GetInstance().ReadAllText(loadTaskInfoPath);
            }

            String loadTaskListPath = GamePath.ABRoot + "/../Configs/YearEndSummaryApp/Commonality/Task/TaskList.json";
            if (CrossFileUtil.GetInstance().Exits(loadTaskListPath))
            {
                taskListInfoJson = CrossFileUtil.GetInstance().ReadAllText(loadTaskListPath);
            }

            TaskSystem = new TaskSystemFacade();
            this.ViewMgr = new ViewMgr();
            this.ViewMgr.Init();

            TaskSystem.Init(taskInfoJson, taskListInfoJson, tenantId, BaseSupport.appId, BaseSupport.roleId, "3DLearningSpace_MQTTHttpClient");

            // Every data update event redraws the whole task UI, whatever node, type or list it
            // reports.
            TaskSystem.taskDataUpdateCb += (pTaskTempleteNodeId, pType, pTaskList) =>
            {
                RefreshAll();
            };
            TaskSystem.LoadTasks((r) =>
            {
                OnTaskLoadFinish();
            });

            // The net handler reuses the cached client registered under the same name that was
            // passed to TaskSystem.Init above.
            INDGameClient client = GameClientCacheMgr.GetInstance().GetCacheClient("3DLearningSpace_MQTTHttpClient");

            _netHandler = new GameTaskNetHandler(client);
            // This fills the handler's lottery cache asynchronously. GetNextLottery works only on
            // entries that have already arrived here.
            _netHandler.GetAllLotteryInfo();

            ApplicationContext.Instance.GetBundle().PutValue(TaskBusinessNetHandler, _netHandler);
            ApplicationContext.Instance.GetBundle().PutValue(TaskSystemFacadeName, TaskSystem);
            ApplicationContext.Instance.GetBundle().PutValue(TaskViewMgrName, this.ViewMgr);
        }

        public void Quit()
        {
            //退出清理
            this.ViewMgr?.Clear();
            this.ViewMgr = null;
            TaskSystem?.Quit();
            TaskSystem = null;

            _netHandler = null;
            ApplicationContext.Instance.GetBundle().PutValue(TaskSystemFacadeName, null);

            ApplicationContext.Instance.GetBundle().PutValue(TaskViewMgrName, null);
            ApplicationContext.Instance.GetBundle().PutValue(TaskBusinessNetHandler, null);
        }

        void OnTaskLoadFinish()
        {
            //界面刷新
            RefreshAll();
        }

        void RefreshAll()
        {
            this.ViewMgr?.RefreshUI();
        }

    }
}
