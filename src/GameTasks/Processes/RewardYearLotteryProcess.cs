/*
 * Adds nothing of its own, so it behaves exactly like YearLotteryProcess.
 */
using BS_TaskSystemComponent;
using Context;
using MessageHelper;
using UnityEngine;


namespace GameTasks
{
    public class RewardYearLotteryProcess : YearLotteryProcess
    {

    }
}
