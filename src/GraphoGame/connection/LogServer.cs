using System.Collections.Generic;
using System.IO;
using GraphoGame.files;
using GraphoGame.player;
using GraphoGame.user;

namespace GraphoGame.connection
{
	/// <summary>
	/// Full logs. SendLogs blocks the calling thread: run it inside QueueNetworkCall.
	/// </summary>
	public class LogServer : GraphoServerConnection
	{
		private const int LogBatchBytes = 1000000;

		public static LogServer Instance { get; private set; }
		public static bool hasInstance => Instance != null;
		protected override int ProtocolVersion => 1;

		public static void CreateNewInstance(LaunchConfig config) {
			if (hasInstance) Instance.ShutDownAndWaitToFinish();
			Instance = new LogServer { config = config, serverSettings = config.LogServerSettings };
			SetupConnection(Instance);
		}

		public override void ShutDown() {
			if (Instance == this) Instance = null;
		}

		/// <summary>
		/// Sends the player's unsynched full logs and moves them to the synched folder.
		/// </summary>
		public void SendLogs(User user, Player player, SendLogsCallback callback) {
			AuthServer.Instance.EnsureAuth(user, () => {
				DirectoryInfo unsynched = DataStorage.Instance.GetLogDir(player, false);
				SendLogs(GraphoServerCommands.SEND_LOGS, new HashSet<FileInfo>(unsynched.GetFiles()), callback, player, unsynched.FullName, DataStorage.Instance.GetLogDir(player, true).FullName, false, user, user.playerToken, LogBatchBytes);
			}, result => Loom.QueueOnMainThread(() => callback?.Invoke(result, user, player)));
		}
	}
}
