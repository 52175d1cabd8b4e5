using UnityEngine;

namespace GraphoGame.playerselector
{
    /// <summary>
    /// A scene's robot: it runs only while a robot batch runs, and then is the batch's current robot.
    /// </summary>
    public class Robot : MonoBehaviour
    {
        public virtual void Awake()
        {
            if (RobotRunner.RobotBatchRunner.isRunning)
            {
                RobotRunner.RobotBatchRunner.CurrentRobot = this;
            }
            else
            {
                enabled = false;
            }
        }

        /// <summary>
        /// Ends this robot's run; the robot of a scene loaded since then, if any, is the current one,
        /// else the batch is over.
        /// </summary>
        protected Robot RunNextRobot()
        {
            enabled = false;
            if (RobotRunner.RobotBatchRunner.CurrentRobot == this)
            {
                RobotRunner.RobotBatchRunner.isRunning = false;
                return null;
            }
            return RobotRunner.RobotBatchRunner.CurrentRobot;
        }
    }
}
