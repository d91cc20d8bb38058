/*
 * Extends BaseModel with a start time, exposed as the DateTime property, and an int task id, both
 * held in plain fields.
 */
using System;

namespace SyreBex.Model
{
    public class TaskGroup:BaseModel
    {
        DateTime startTime;
        public DateTime DateTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        int taskId;
        public int TaskId
        {
            get { return taskId; }
            set { taskId = value; }
        }

    }
}
