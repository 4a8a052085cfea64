/*
 * A process that only runs the base entry behaviour and adds no task-specific actions.
 */
using BS_TaskSystemComponent;
using Context;
using MessageHelper;
using UnityEngine;


namespace GameTasks
{
    public class DefaultProcess : ProcessBase
    {
        public override void OnEnter()
        {
            base.OnEnter();
        }
    }
}
