using GraphoGame.playerselector;

namespace GraphoGame
{
  /// <summary>
  /// The robot batch: while it runs, the robot of each scene that loads runs and becomes the
  /// current robot.
  /// </summary>
  public class RobotRunner
  {
    public static readonly RobotRunner RobotBatchRunner = new RobotRunner();

    public bool isRunning { get; set; }

    public Robot CurrentRobot { get; set; }
  }
}
