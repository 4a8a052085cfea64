/*
 * Runs the plug-in from a console. A TaskHost either starts its own GameServer on a free port or
 * connects to a given URL. It registers an HTTP client in the cache under a fixed key, sets the
 * asset-bundle root and the organisation flag, and echoes three broadcast messages to the output.
 * Start initialises the plug-in and opens the tracking UI. Each console line then goes through
 * Run, which dispatches one command, pumps frames and prints the drawn windows. Dispose quits the
 * plug-in, removes the listeners, and disposes the server only when this host created it.
 */
using System;
using System.IO;
using BS.PubStruct;
using Client;
using Context;
using GameNetClient;
using GameServerStub;
using NDAssertFileUtil;
using NGUIWinManager;
using UnityEngine;

namespace GameTasks.Host
{
    // the learning-space app's part: server, client, context, the plug-in's messages and the frame loop
    public class TaskHost : IDisposable
    {
        /// <summary>
        /// Null when a server URL was passed in, which is why Dispose uses the null-conditional
        /// call.
        /// </summary>
        public readonly GameServer Server;
        public readonly HttpGameClient Client;
        public readonly GameTasksPlugin Plugin = new GameTasksPlugin();
        private readonly TextWriter _output;
        /// <summary>
        /// The most recent tip, kept so the "tip" command can press its left button; null until the
        /// first tip message arrives.
        /// </summary>
        private CommonTipUIData _tip;

        public TaskHost(string serverUrl, bool isOrg, TextWriter output)
        {
            if (serverUrl == null)
            {
                this.Server = new GameServer(GameServer.FreePort());
                serverUrl = this.Server.Url;
            }
            this._output = output;
            this.Client = new HttpGameClient(serverUrl);
            GameClientCacheMgr.GetInstance().AddCacheClient("3DLearningSpace_MQTTHttpClient", this.Client);
            GamePath.ABRoot = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "AssetBundles");
            ApplicationContext.Instance.GetBundle().PutValue("UserInfo.IsOrg", isOrg);
            // Each listener added here has a matching RemoveListener in Dispose, with the same
            // message name, type and handler.
            MessageHelper.MessageHelper.AddListener<Vector3>("LearingSpace.NavigateMyselfToPos", this.OnNavigate);
            MessageHelper.MessageHelper.AddListener<CommonTipUIData>("BS.PubStruct.Common.ShowCommonTipUI", this.OnTip);
            MessageHelper.MessageHelper.AddListener<string>("BS.PubStruct.Common.OpenLotteryUrl", this.OnLotteryUrl);
        }

        public void Start()
        {
            // Frames are pumped between Initialize and OpenTrackingUI so client updates run before
            // the UI opens.
            this.Plugin.Initialize(new InitData { tenantId = "tenant", appId = "YearEndSummaryApp", roleId = 1, gameNet = this.Client });
            this.Frames();
            this.Plugin.ViewMgr.OpenTrackingUI();
            this.Frames();
        }

        // one command: open, close, click WINDOW/CHILD/..., tip, quit, or a game message with an optional number
        public bool Run(string line)
        {
            // Repeated spaces are dropped, so "  open  " still reads as open. A blank line gives
            // no words, maps to "", and returns true without drawing.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words.Length == 0 ? "" : words[0])
                {
                    case "":
                        return true;
                    case "quit":
                        this.Plugin.Quit();
                        return false;
                    case "open":
                        this.Plugin.ViewMgr.OpenTrackingUI();
                        break;
                    case "close":
                        this.Plugin.ViewMgr.CloseTrackingUI();
                        break;
                    case "click":
                        // "click" with no target throws on words[1]; the catch below prints it as
                        // an error.
                        WindowManager.Instance.Click(words[1]);
                        break;
                    case "tip":
                        // Does nothing if no tip has been shown yet.
                        this._tip?.LeftBtnCb();
                        break;
                    default:
                        // For example, "foo 3" broadcasts foo with the int 3. "foo x" throws a
                        // FormatException, which is printed, and frames still run.
                        if (words.Length > 1)
                        {
                            MessageHelper.MessageHelper.BroadcastMsg(words[0], int.Parse(words[1]));
                        }
                        else
                        {
                            MessageHelper.MessageHelper.BroadcastMsg(words[0]);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // An error does not end the loop: Run still pumps frames and returns true.
                this._output.WriteLine("error: " + e.Message);
            }
            this.Frames();
            return true;
        }

        // enough frames for the answers and the progress bar, then the picture
        private void Frames()
        {
            // 120 steps of 1/30 s advance the windows by four seconds per command, polling the
            // client before each step.
            for (int i = 0; i < 120; i++)
            {
                this.Client.Update();
                WindowManager.Instance.Update(1f / 30);
            }
            this._output.Write(WindowManager.Instance.Draw());
        }

        private void OnNavigate(Vector3 pos)
        {
            this._output.WriteLine("LearingSpace.NavigateMyselfToPos (" + pos.x + ", " + pos.y + ", " + pos.z + ")");
        }

        private void OnTip(CommonTipUIData tip)
        {
            this._tip = tip;
            this._output.WriteLine("BS.PubStruct.Common.ShowCommonTipUI: " + tip.ContentStr + " [" + tip.LeftBtnStr + "]");
        }

        private void OnLotteryUrl(string url)
        {
            this._output.WriteLine("BS.PubStruct.Common.OpenLotteryUrl: " + url);
        }

        public void Dispose()
        {
            // After the "quit" command, Main's using block runs Dispose, so Quit is called a
            // second time here.
            this.Plugin.Quit();
            MessageHelper.MessageHelper.RemoveListener<Vector3>("LearingSpace.NavigateMyselfToPos", this.OnNavigate);
            MessageHelper.MessageHelper.RemoveListener<CommonTipUIData>("BS.PubStruct.Common.ShowCommonTipUI", this.OnTip);
            MessageHelper.MessageHelper.RemoveListener<string>("BS.PubStruct.Common.OpenLotteryUrl", this.OnLotteryUrl);
            this.Server?.Dispose();
        }

        // options: --org (an organisation account), --server URL (a game server already running)
        public static void Main(string[] args)
        {
            // The URL is the argument that follows --server. Without that flag, null makes the
            // host start its own server.
            int at = Array.IndexOf(args, "--server");
            using (TaskHost host = new TaskHost(at >= 0 ? args[at + 1] : null, Array.IndexOf(args, "--org") >= 0, Console.Out))
            {
                Console.WriteLine("commands: open | close | click WINDOW/CHILD/... | tip | quit | MESSAGE [NUMBER]");
                host.Start();
                string line;
                // Stops at end of input or when Run returns false on "quit"; the using block then
                // disposes the host.
                while ((line = Console.ReadLine()) != null && host.Run(line))
                {
                }
            }
        }
    }
}
