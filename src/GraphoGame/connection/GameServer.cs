using System;
using System.Collections.Generic;
using System.IO;
using GraphoGame.files;
using GraphoGame.player;
using GraphoGame.user;

namespace GraphoGame.connection
{
	/// <summary>
	/// Player codes and mini logs. Each call blocks the calling thread: run it inside QueueNetworkCall.
	/// </summary>
	public class GameServer : ServerConnection<GameServer>
	{
		private const int MiniLogBatchBytes = 100000, MiniLogLinkBatchSize = 20, MaxMiniLogBatches = 50;

		protected override ServerSettings SettingsOf(LaunchConfig config) {
			return config.GameServerSettings;
		}

		public void ValidatePlayerCode(User user, string code, Action<GraphoStatusCode> callback) {
			var packet = new GraphoRequestPacket(GraphoServerCommands.VALIDATE_PLAYER_CODE);
			packet.AddParameter(user.AuthToken);
			packet.AddParameter(code);
			Send(user, packet, (response, result) => Loom.QueueOnMainThread(() => callback(result)), 10f);
		}

		public void SendMiniLogs(User user, Player player, SendLogsCallback callback) {
			SendFolder(GraphoServerCommands.SEND_MINI_LOGS, DataStorage.Instance.GetMiniLogDir, MiniLogBatchBytes, user, player, callback);
		}

		/// <summary>
		/// Downloads the current user's mini logs of the player from cursor on into its synched mini log folder.
		/// </summary>
		public override void GetLogs(Player player, string cursor, GetLogsCallback callback, BoolDelegate logDownloadUpdate = null) {
			User user = UserHandler.Instance.CurrentUser;
			AuthServer.Instance.EnsureAuth(user, () => {
				GetLogsInternal(player, new List<FileInfo>(), cursor, callback, logDownloadUpdate, MiniLogLinkBatchSize, GraphoServerCommands.GET_MINI_LOG_LINKS, true, DataStorage.Instance.GetMiniLogDir(player, true), user.playerToken, 0, MaxMiniLogBatches);
			}, result => Loom.QueueOnMainThread(() => callback(result, player, cursor)));
		}
	}
}
