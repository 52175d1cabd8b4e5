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
	public class GameServer : GraphoServerConnection
	{
		private const int MiniLogBatchBytes = 100000, MiniLogLinkBatchSize = 20, MaxMiniLogBatches = 50;

		public static GameServer Instance { get; private set; }
		public static bool hasInstance => Instance != null;
		protected override int ProtocolVersion => 1;

		public static void CreateNewInstance(LaunchConfig config) {
			if (hasInstance) Instance.ShutDownAndWaitToFinish();
			Instance = new GameServer { config = config, serverSettings = config.GameServerSettings };
			SetupConnection(Instance);
		}

		public override void ShutDown() {
			if (Instance == this) Instance = null;
		}

		public void ValidatePlayerCode(User user, string code, Action<GraphoStatusCode> callback) {
			var packet = new GraphoRequestPacket(GraphoServerCommands.VALIDATE_PLAYER_CODE);
			packet.AddParameter(user.AuthToken);
			packet.AddParameter(code);
			Send(user, packet, (response, result) => Loom.QueueOnMainThread(() => callback(result)), 10f);
		}

		/// <summary>
		/// Sends the player's unsynched mini logs and moves them to the synched folder.
		/// </summary>
		public void SendMiniLogs(User user, Player player, SendLogsCallback callback) {
			AuthServer.Instance.EnsureAuth(user, () => {
				DirectoryInfo unsynched = DataStorage.Instance.GetMiniLogDir(player, false);
				SendLogs(GraphoServerCommands.SEND_MINI_LOGS, new HashSet<FileInfo>(unsynched.GetFiles()), callback, player, unsynched.FullName, DataStorage.Instance.GetMiniLogDir(player, true).FullName, true, user, user.playerToken, MiniLogBatchBytes);
			}, result => Loom.QueueOnMainThread(() => callback?.Invoke(result, user, player)));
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
