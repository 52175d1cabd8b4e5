/*
 * Fills the player list of the current group by cloning an inactive button template once per
 * player, each click selecting that player and opening the level selector. For a server user with
 * automatic sync on, each player's game state is loaded and mini log and log uploads are queued.
 * The Unable flags are only ever set from true results, never cleared here, so one failed callback
 * keeps a flag true.
 */
using GraphoGame.connection;
using GraphoGame.contentmanagement.scenemanagement;
using GraphoGame.game;
using GraphoGame.levelselector;
using GraphoGame.player;
using GraphoGame.ui.menus;
using GraphoGame.user;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GraphoGame.playerselector
{
    /// <summary>
    /// Lists the players of the current group and, for a server user, syncs each of them on Start.
    /// </summary>
    public class PlayerSelector : GameModule
    {
        public bool UnableToLoadPlayerProfilesFromServer { get; private set; }
        public bool UnableToSendPlayerDataToServer { get; private set; }
        public bool UnableToSendLogDataToServer { get; private set; }

        // An inactive button with a text, cloned once per player.
        public Button playerButtonTemplate;

        public static void StartPlayerSelector()
        {
            Game.Instance.ActivateModule(SceneName.PlayerSelector);
        }

        void Start()
        {
            User user = UserHandler.Instance.CurrentUser;
            foreach (Player player in user.CurrentGroup.players)
            {
                // Each clone gets the template's parent, so it lands in the same list.
                Button button = Instantiate(playerButtonTemplate, playerButtonTemplate.transform.parent);
                button.name = player.playerName;
                // True finds the text even though the cloned button is still inactive.
                button.GetComponentInChildren<TMP_Text>(true).text = player.playerName;
                // The foreach variable is fresh per iteration, so each button keeps its own
                // player.
                button.onClick.AddListener(() => PlayerClicked(player));
                button.gameObject.SetActive(true);

                if (GameSettings.useServers && GameSettings.SyncAutomatically && !user.isLocal)
                {
                    Sync(user, player);
                }
            }
        }

        void Sync(User user, Player player)
        {
            // OR-ing keeps the flag true once any player fails.
            PlayerHandler.LoadGameStateFromServer(player, null, ok => UnableToLoadPlayerProfilesFromServer |= !ok);
            GameServer.Instance.QueueNetworkCall(() => GameServer.Instance.SendMiniLogs(user, player, (result, u, p) =>
                UnableToSendPlayerDataToServer |= !Sent(result)));
            if (GameSettings.SendLogs)
            {
                LogServer.Instance.QueueNetworkCall(() => LogServer.Instance.SendLogs(user, player, (result, u, p) =>
                    UnableToSendLogDataToServer |= !Sent(result)));
            }
        }

        static bool Sent(GraphoStatusCode result)
        {
            // NoNewPlayerData counts as sent, since nothing was left to send.
            return result == GraphoStatusCode.OK || result == GraphoStatusCode.NoNewPlayerData;
        }

        public void PlayerClicked(Player player)
        {
            // The current player is set before the level selector prepares content and starts.
            PlayerHandler.CurrentPlayer = player;
            BaseLevelSelector.PrepareImmigrantContent(player);
            BaseLevelSelector.StartLevelSelector();
        }
    }
}
