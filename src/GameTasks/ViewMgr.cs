/*
 * Manages the task tracking and task reward windows and reads a lottery URL from a JSON config
 * file. Each window's field is non-null only while this class holds it open, so repeated open or
 * close calls do nothing. Init must run before OpenLotteryUrl, because the URL is only set there.
 * Opening the tracking window can also open the reward window when a delayed tip is pending.
 */
using LitJson;
using NDAssertFileUtil;
using NGUIWinManager;
using System;
using System.IO;
using UnityEngine;

namespace GameTasks
{
    public class ViewMgr
    {

        // 主窗口
        private DlgTaskTracking _dlgTaskTracking;

        // 任务完成弹窗窗口
        private DlgTaskReward _dlgTaskReward;

        const string MAINWIN_CONFIG_INFO_PATH = "Configs/YearEndSummaryApp/Commonality/MainWinConfig/MainWinConfig.json";

        string LotteryUrl;

        internal ViewMgr()
        {
        }

        /// <summary>
        /// Cuts at the last slash, so "a/b/c" gives "a/b". A path with no slash, or whose only
        /// slash is at index 0 such as "/abc", comes back unchanged.
        /// </summary>
        public static string GetParentPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            int slashIndex = path.LastIndexOf("/");
            if (slashIndex > 0)
            {
                return path.Substring(0, slashIndex);
            }

            return path;
        }

        /// <summary>
        /// LotteryUrl stays unset if the file is absent or empty, or if it has no "LotteryUrl" key.
        /// </summary>
        public void Init()
        {
            string path = System.IO.Path.Combine(GetParentPath(GamePath.ABRoot), MAINWIN_CONFIG_INFO_PATH);
            if (CrossFileUtil.GetInstance().Exits(path))
            {
                string data = CrossFileUtil.GetInstance().ReadAllText(path);

                if (!string.IsNullOrEmpty(data))
                {
                    var currentInfo = LitJson.JsonMapper.ToObject(data);

                    if (currentInfo.ContainsKey("LotteryUrl"))
                    {
                        LotteryUrl = currentInfo["LotteryUrl"].AsString;
                    }
                }
            }
        }

        public void OpenTrackingUI()
        {
            if (null != _dlgTaskTracking)
            {
                return;
            }

            _dlgTaskTracking = WindowManager.Instance.ShowWindow(DlgTaskTracking.Name, null) as DlgTaskTracking;

            //任务追踪界面打开后，显示之前延迟的奖励通知界面
            if (YearLotteryProcess.DelayToShowLotteryTip)
            {
                // The flag is cleared before opening, so the pending tip is shown once.
                YearLotteryProcess.DelayToShowLotteryTip = false;
                OpenTaskReward();
            }
        }

        public void CloseTrackingUI()
        {
            if (null == _dlgTaskTracking)
            {
                return;
            }

            WindowManager.Instance.CloseWindow(DlgTaskTracking.Name);
            // Clearing the field lets a later OpenTrackingUI show the window again.
            _dlgTaskTracking = null;
        }

        public void RefreshUI()
        {
            _dlgTaskTracking?.Refresh();
        }

        public void Clear()
        {
            CloseTrackingUI();
            CloseTaskRewardUI();
        }


        /// <summary>
        /// If the reward window is already open, the call returns early and finishAll is ignored.
        /// </summary>
        public void OpenTaskReward(bool finishAll = false)
        {
            if (null != _dlgTaskReward)
            {
                return;
            }

            _dlgTaskReward = WindowManager.Instance.ShowWindow(DlgTaskReward.Name, null) as DlgTaskReward;

            if (finishAll)
            {
                _dlgTaskReward?.ShowFinish();
            }
        }

        public void CloseTaskRewardUI()
        {
            if (null == _dlgTaskReward)
            {
                return;
            }

            WindowManager.Instance.CloseWindow(DlgTaskReward.Name);
            _dlgTaskReward = null;
        }


        public void OpenLotteryUrl()
        {
            // Sends whatever Init stored, which may be unset.
            MessageHelper.MessageHelper.BroadcastMsg("BS.PubStruct.Common.OpenLotteryUrl", LotteryUrl);
        }



    }
}
