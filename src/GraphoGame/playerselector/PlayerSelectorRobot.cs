using GraphoGame.contentmanagement.scenemanagement;
using GraphoGame.player;
using GraphoGame.user;

namespace GraphoGame.playerselector
{
    /// <summary>
    /// Opens the research form (one step, which its robot fills) until a robot has made a player, then
    /// selects that player.
    /// </summary>
    public class PlayerSelectorRobot : Robot
    {
        public static string selectPlayerName;

        void Start()
        {
            if (selectPlayerName == null)
            {
                Game.Instance.ActivateModule(SceneName.NewPlayerResearch);
                return;
            }

            Player player = UserHandler.Instance.CurrentUser.CurrentGroup.players.Find(p => p.playerName == selectPlayerName);
            RobotRunner.RobotBatchRunner.CurrentRobot = RunNextRobot();
            if (player != null)
            {
                GetComponent<PlayerSelector>().PlayerClicked(player);
            }
        }
    }
}
