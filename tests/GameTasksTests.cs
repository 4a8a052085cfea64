/*
 * Drives the task plug-in end to end through a TaskHost that prints everything it shows into one
 * shared StringWriter, while a stub game server records the lottery ids reported to it. Each test
 * restarts the host as an organisation or ordinary account. It then feeds messages and click
 * commands by text, or calls the net handler directly. Finally it asserts on the captured output,
 * on task states and on the ids the server received.
 */
using System;
using System.IO;
using System.Linq;
using BS_TaskSystemComponent;
using Context;
using GameServerStub;
using GameTasks.Host;
using NGUIWinManager;
using Xunit;

// the plug-in, the context and the window manager are one per process
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTasks.Tests
{
    public class GameTasksTests : IDisposable
    {
        /// <summary>
        /// The trailing space lets a test append the count as the message argument, e.g. Lottery +
        /// "4".
        /// </summary>
        private const string Lottery = "GameTasks.YearLotteryProcess.Msg_GetNewLottery ";
        private const string LotteryUrl = "BS.PubStruct.Common.OpenLotteryUrl: https://lottery.example.com/year-end";
        private readonly StringWriter _output = new StringWriter();
        private TaskHost _host;

        /// <summary>
        /// The old host is disposed before the new one starts, so only one is live at a time. The
        /// new host writes into the same _output, so text from earlier hosts stays unless a test
        /// clears it.
        /// </summary>
        private TaskHost Restart(bool isOrg)
        {
            this._host?.Dispose();
            this._host = new TaskHost(null, isOrg, this._output);
            this._host.Start();
            return this._host;
        }

        /// <summary>
        /// The buffer is cleared first, so the returned text holds only what this one command
        /// printed.
        /// </summary>
        private string Run(string line)
        {
            this._output.GetStringBuilder().Clear();
            this._host.Run(line);
            return this._output.ToString();
        }

        private TaskBase Task(int nodeId)
        {
            return this._host.Plugin.TaskSystem.GetTaskBase(nodeId);
        }

        /// <summary>
        /// The handler is looked up in the process-wide context on every use, so after a Restart it
        /// belongs to the current host.
        /// </summary>
        private static GameTaskNetHandler Handler
        {
            get { return ApplicationContext.Instance.GetBundle().GetValue<GameTaskNetHandler>(GameTasksPlugin.TaskBusinessNetHandler); }
        }

        public void Dispose()
        {
            this._host?.Dispose();
        }

        [Fact]
        public void LotteryReportsOnlyTheCountLessThoseReceived_AndGetAllReportsTheRest()
        {
            TaskHost host = this.Restart(false);
            // Count 2 reports 20001 and 20002. Count 3 then adds just one more id, since two were
            // already received. Passing true with count 1 reports the rest, for six in total.
            Handler.GetNextLottery(false, 2);
            host.Client.Update();
            Assert.Equal(new[] { 20001, 20002 }, host.Server.Received.OrderBy(id => id));
            Handler.GetNextLottery(false, 3);
            host.Client.Update();
            Assert.Equal(3, host.Server.Received.Count);
            Handler.GetNextLottery(true, 1);
            host.Client.Update();
            Assert.Equal(6, host.Server.Received.Count);
        }

        [Fact]
        public void LotteryReportThatFailsOrIsNot200MarksNothing()
        {
            TaskHost host = this.Restart(false);
            string url = host.Client.BaseUrl;
            // One URL is a wrong path on the live server and the other is a free port with nothing
            // listening. Neither attempt marks an id as received, so the first good report still
            // sends 20001.
            foreach (string wrongUrl in new[] { url + "/missing", "http://127.0.0.1:" + GameServer.FreePort() })
            {
                host.Client.BaseUrl = wrongUrl;
                Handler.GetNextLottery(false, 1);
                host.Client.Update();
            }
            host.Client.BaseUrl = url;
            Handler.GetNextLottery(false, 1);
            host.Client.Update();
            Assert.Equal(new[] { 20001 }, host.Server.Received);
        }

        [Fact]
        public void YearTaskFinishesThroughItsReward_AndLoadsFinished()
        {
            TaskHost host = this.Restart(false);
            Assert.IsType<StartYearTaskProcess>(this.Task(101).CurrentProcess);
            this.Run("YearEndSummary.Msg_VisitExhibition");
            Assert.Equal(TASKSTATE.FINISHED, this.Task(101).CurrentState);
            // Starting again reloads the saved state, so 101 must stay finished and 102 must be in
            // progress.
            host.Start();
            Assert.Equal(TASKSTATE.FINISHED, this.Task(101).CurrentState);
            Assert.Equal(TASKSTATE.INPROGRESS, this.Task(102).CurrentState);
        }

        [Fact]
        public void OrganisationTaskStartsAndCountsOnlyForOrganisationAccounts()
        {
            // An organisation account unlocks task 201, giving four tracked tasks. An ordinary
            // account leaves it locked, giving three.
            this.Restart(true);
            Assert.Equal(TASKSTATE.INPROGRESS, this.Task(201).CurrentState);
            Assert.Contains("total_txt: /4", this._output.ToString());
            // Cleared so the second assertion cannot match text printed by the first host.
            this._output.GetStringBuilder().Clear();
            this.Restart(false);
            Assert.Equal(TASKSTATE.LOCKED, this.Task(201).CurrentState);
            Assert.Contains("total_txt: /3", this._output.ToString());
        }

        [Fact]
        public void TrackingWindowListsFinishedFirst_CountsProgressAndSwitches()
        {
            this.Restart(false);
            string picture = this.Run("YearEndSummary.Msg_SignWall");
            Assert.Contains("inner [show=1 finishAll=0]\n    finish_txt: 1\n    total_txt: /3\n", picture);
            // One of three tasks shows as 34, so the expected percentage is 33.3 rounded up.
            Assert.Contains("progress: 34\n", picture);
            Assert.Contains("0 [finish=1]\n        txt: 在留言墙签名\n", picture);
            Assert.Contains("1 [finish=0]\n        txt: 参观年度回顾展\n", picture);
            // The hide and show buttons toggle the show flag of the inner panel.
            Assert.Contains("inner [show=0", this.Run("click DlgTaskTracking/inner/tohideBtn"));
            Assert.Contains("inner [show=1", this.Run("click DlgTaskTracking/inner/toshowBtn"));
            this.Run("YearEndSummary.Msg_VisitExhibition");
            picture = this.Run("YearEndSummary.Msg_WatchVideo");
            Assert.Contains("inner [show=1 finishAll=1]\n    finish_txt: 3\n", picture);
            Assert.Contains("progress: 100\n", picture);
        }

        [Fact]
        public void TrackItemNavigatesToItsTask_AndShowsItsTip()
        {
            this.Restart(false);
            Assert.Contains("LearingSpace.NavigateMyselfToPos (12, 0, -4)", this.Run("click DlgTaskTracking/inner/tasklist/0/click"));
            // With this two-part value in the second parameter, clicking the item must no longer
            // navigate.
            this.Task(101).ExtraInfo.StrParams[1] = "12|0";
            Assert.DoesNotContain("NavigateMyselfToPos", this.Run("click DlgTaskTracking/inner/tasklist/0/click"));
            // Clicking n9 on the second item only opens a tip. The "tip" command confirms it, and
            // only then does navigation to the task's spot happen.
            Assert.Contains("ShowCommonTipUI: 前往放映厅观看年度视频 [OK]", this.Run("click DlgTaskTracking/inner/tasklist/1/n9"));
            Assert.Contains("LearingSpace.NavigateMyselfToPos (-6, 0, 8)", this.Run("tip"));
        }

        [Fact]
        public void RewardDialogButtonsCloseIt_AndLotteryButtonsOpenTheLotteryUrl()
        {
            TaskHost host = this.Restart(false);
            foreach (string button in new[] { "closeBtn", "goToDoTask", "goToLottery" })
            {
                host.Plugin.ViewMgr.OpenTaskReward();
                // Every button closes the dialog, but only goToLottery opens the lottery URL.
                Assert.Equal(button == "goToLottery", this.Run("click DlgTaskReward/" + button).Contains(LotteryUrl));
                Assert.Null(WindowManager.Instance.GetWindow(DlgTaskReward.Name));
            }
            Assert.Contains(LotteryUrl, this.Run("click DlgTaskTracking/inner/finishAllBtn"));
        }

        [Fact]
        public void YearLotteryOpensTheRewardDialog_AndReportsHalfTheCount()
        {
            TaskHost host = this.Restart(true);
            // Count 4 reports two ids and count 12 reports six, so half the count is reported.
            // Only the larger count sets finishAll.
            Assert.Contains("DlgTaskReward [finishAll=0]", this.Run(Lottery + "4"));
            Assert.Equal(2, host.Server.Received.Count);
            host = this.Restart(true);
            Assert.Contains("DlgTaskReward [finishAll=1]", this.Run(Lottery + "12"));
            Assert.Equal(6, host.Server.Received.Count);
        }

        [Fact]
        public void YearLotteryIgnoresAnOddCount_AndWaitsForTheTrackingWindow()
        {
            TaskHost host = this.Restart(true);
            // An odd count opens no dialog and reports nothing.
            Assert.DoesNotContain("DlgTaskReward", this.Run(Lottery + "3"));
            Assert.Empty(host.Server.Received);
            host = this.Restart(true);
            // With the tracking window closed, the report still goes out but the dialog is held
            // back until "open".
            this.Run("close");
            Assert.DoesNotContain("DlgTaskReward", this.Run(Lottery + "4"));
            Assert.Equal(2, host.Server.Received.Count);
            Assert.Contains("DlgTaskReward [finishAll=0]", this.Run("open"));
        }
    }
}
