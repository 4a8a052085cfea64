// Stand-in for the BS_TaskSystemComponent task system: task configs, progress kept on the game's server, processes run as a task moves through its states.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Client;
using GameNetClient;
using HTTPModule;
using LitJson;

namespace BS_TaskSystemComponent
{
    public enum TASKSTATE
    {
        LOCKED,
        INPROGRESS,
        FINISHEDREWARDING,
        FINISHED
    }

    public class ProcessBase
    {
        public TaskBase taskBase;
        public JsonData jsonData;

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void OnClear()
        {
        }
    }

    public class TaskExtraInfo
    {
        public List<string> StrParams;
    }

    public class TaskBase
    {
        public int TaskTempleteNodeId;
        public int TaskTempleteListId;
        public string type;
        public string title;
        public TASKSTATE CurrentState;
        public ProcessBase CurrentProcess;
        public TaskExtraInfo ExtraInfo;
        // the process of each state, by TASKSTATE; FINISHED has none
        internal ProcessBase[] Processes;

        public ProcessBase UnlockProcess
        {
            get { return this.Processes[0]; }
        }
    }

    public class FullTaskInfo
    {
        public List<TaskBase> allTask = new List<TaskBase>();
    }

    class TaskListConfig
    {
        public int TaskTempleteListId;
        public List<int> Nodes;
    }

    class TaskInfoConfig
    {
        public int Id;
        public string Type;
        public string Title;
        public List<string> StrParams;
        public string UnlockProcess;
        public string Process;
        public string RewardProcess;
        public JsonNode Params;
    }

    class TaskStateRequest : HttpMsgRequest
    {
        public string tenant_id;
        public string app_id;
        public ulong role_id;
        public List<int> node_ids;
        public int state;

        public override void Serialize(JsonData json)
        {
            JsonHelper.WriteBaseType(json, "tenant_id", this.tenant_id);
            JsonHelper.WriteBaseType(json, "app_id", this.app_id);
            JsonHelper.WriteBaseType(json, "role_id", this.role_id);
            JsonHelper.WriteArrayBaseType(json, "node_ids", this.node_ids);
            JsonHelper.WriteBaseType(json, "state", this.state);
        }

        public override void DeSerialize(JsonData json)
        {
        }
    }

    class TaskStateResponse : HttpMsgResponse
    {
        public Dictionary<int, int> states;

        public override void Serialize(JsonData json)
        {
        }

        public override void DeSerialize(JsonData json)
        {
            this.states = JsonHelper.ReadBaseType<Dictionary<int, int>>(json, "states");
        }
    }

    public class TaskSystemFacade
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public Action<int, TASKSTATE, List<TaskBase>> taskDataUpdateCb;
        public FullTaskInfo FullTaskInfo;

        private string _taskInfoJson;
        private string _taskListJson;
        private string _tenantId;
        private string _appId;
        private ulong _roleId;
        private INDGameClient _client;

        public void Init(string taskInfoJson, string taskListJson, string tenantId, string appId, ulong roleId, string clientName)
        {
            this._taskInfoJson = taskInfoJson;
            this._taskListJson = taskListJson;
            this._tenantId = tenantId;
            this._appId = appId;
            this._roleId = roleId;
            this._client = GameClientCacheMgr.GetInstance().GetCacheClient(clientName);
        }

        public void LoadTasks(Action<bool> callback)
        {
            this._client.SendRequest(this.NewRequest("v0.1/api/task/get_states"), (TaskStateResponse response) =>
            {
                if (response == null || response.HttpCode != 200)
                {
                    callback?.Invoke(false);
                    return;
                }
                this.FullTaskInfo = new FullTaskInfo();
                Dictionary<int, TaskInfoConfig> infos = new Dictionary<int, TaskInfoConfig>();
                foreach (TaskInfoConfig info in Parse<TaskInfoConfig>(this._taskInfoJson))
                {
                    infos[info.Id] = info;
                }
                foreach (TaskListConfig list in Parse<TaskListConfig>(this._taskListJson))
                {
                    foreach (int nodeId in list.Nodes)
                    {
                        TaskInfoConfig info = infos[nodeId];
                        TaskBase task = new TaskBase { TaskTempleteNodeId = nodeId, TaskTempleteListId = list.TaskTempleteListId, type = info.Type, title = info.Title };
                        task.ExtraInfo = new TaskExtraInfo { StrParams = info.StrParams };
                        JsonData data = info.Params == null ? null : new JsonData(info.Params);
                        task.Processes = new[] { Create(info.UnlockProcess, task, data), Create(info.Process, task, data), Create(info.RewardProcess, task, data), null };
                        bool known = response.states != null && response.states.ContainsKey(nodeId);
                        task.CurrentState = known ? (TASKSTATE)response.states[nodeId] : string.IsNullOrEmpty(info.UnlockProcess) ? TASKSTATE.INPROGRESS : TASKSTATE.LOCKED;
                        this.FullTaskInfo.allTask.Add(task);
                    }
                }
                foreach (TaskBase task in this.FullTaskInfo.allTask)
                {
                    task.CurrentProcess = task.Processes[(int)task.CurrentState];
                    task.CurrentProcess?.OnEnter();
                }
                callback?.Invoke(true);
            });
        }

        public TaskBase GetTaskBase(int nodeId)
        {
            return this.FullTaskInfo?.allTask.Find(t => t.TaskTempleteNodeId == nodeId);
        }

        public void FinishTask(int nodeId)
        {
            this.ChangeState(this.FullTaskInfo.allTask.FindAll(t => t.TaskTempleteNodeId == nodeId), TASKSTATE.FINISHEDREWARDING, null);
        }

        public void ReceiveReward(int nodeId, Action<bool> callback)
        {
            this.ChangeState(this.FullTaskInfo.allTask.FindAll(t => t.TaskTempleteNodeId == nodeId), TASKSTATE.FINISHED, callback);
        }

        public void StartTaskByListId(int listId, Action<bool> callback, object param)
        {
            this.ChangeState(this.FullTaskInfo.allTask.FindAll(t => t.TaskTempleteListId == listId && t.CurrentState == TASKSTATE.LOCKED), TASKSTATE.INPROGRESS, callback);
        }

        public void Quit()
        {
            foreach (TaskBase task in this.FullTaskInfo?.allTask ?? new List<TaskBase>())
            {
                foreach (ProcessBase process in task.Processes)
                {
                    process?.OnClear();
                }
            }
            this.FullTaskInfo = null;
        }

        private void ChangeState(List<TaskBase> tasks, TASKSTATE state, Action<bool> callback)
        {
            TaskStateRequest request = this.NewRequest("v0.1/api/task/set_state");
            request.node_ids = tasks.ConvertAll(t => t.TaskTempleteNodeId);
            request.state = (int)state;
            this._client.SendRequest(request, (TaskStateResponse response) =>
            {
                // an answer that comes after Quit changes nothing
                bool ok = response != null && response.HttpCode == 200 && this.FullTaskInfo != null;
                foreach (TaskBase task in ok ? tasks : new List<TaskBase>())
                {
                    task.CurrentProcess?.OnExit();
                    task.CurrentState = state;
                    task.CurrentProcess = task.Processes[(int)state];
                    task.CurrentProcess?.OnEnter();
                    this.taskDataUpdateCb?.Invoke(task.TaskTempleteNodeId, state, this.FullTaskInfo.allTask);
                }
                callback?.Invoke(ok);
            });
        }

        private TaskStateRequest NewRequest(string route)
        {
            return new TaskStateRequest { route = route, method = HTTPMethods.Text, tenant_id = this._tenantId, app_id = this._appId, role_id = this._roleId };
        }

        private static List<T> Parse<T>(string json)
        {
            return string.IsNullOrEmpty(json) ? new List<T>() : JsonSerializer.Deserialize<List<T>>(json, Options);
        }

        private static ProcessBase Create(string name, TaskBase task, JsonData data)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = string.IsNullOrEmpty(name) ? null : assembly.GetType(name);
                if (type != null)
                {
                    ProcessBase process = (ProcessBase)Activator.CreateInstance(type);
                    process.taskBase = task;
                    process.jsonData = data;
                    return process;
                }
            }
            return null;
        }
    }
}
