using System;
using GraphoGame.connection;
using GraphoGame.game;
using GraphoGame.user;

namespace GraphoGame.player
{
    public static class PlayerHandler
    {
        private static long lastTempID;

        public static Player CurrentPlayer { get; set; }

        /// <summary>
        /// An ID no earlier call gave: the clock's ticks, or one above the last ID.
        /// </summary>
        public static long GetUniqueTempPlayerID()
        {
            lastTempID = Math.Max(DateTime.UtcNow.Ticks, lastTempID + 1);
            return lastTempID;
        }

        /// <summary>
        /// Downloads the player's new mini logs for a server user; with no servers, or for the local
        /// user, the local logs are the game state and callback gets true at once.
        /// </summary>
        public static void LoadGameStateFromServer(Player player, BoolDelegate downloadUpdate, BoolDelegate callback)
        {
            if (GameSettings.useServers && !UserHandler.Instance.CurrentUser.isLocal)
            {
                GameServer.Instance.QueueNetworkCall(() =>
                {
                    GameServer.Instance.GetLogs(player, player.MiniLogCursor, (result, p, cursor) =>
                    {
                        if (result == GraphoStatusCode.OK)
                            p.MiniLogCursor = cursor;
                        callback(result == GraphoStatusCode.OK);
                    }, downloadUpdate);
                });
            }
            else
            {
                callback(true);
            }
        }
    }
}
