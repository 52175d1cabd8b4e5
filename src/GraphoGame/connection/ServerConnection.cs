using System;
using System.Collections.Generic;
using System.IO;
using GraphoGame.files;
using GraphoGame.player;
using GraphoGame.user;

namespace GraphoGame.connection
{
	/// <summary>
	/// The singleton of AuthServer, GameServer and LogServer, each on its server of the launch config.
	/// </summary>
	public abstract class ServerConnection<T> : GraphoServerConnection where T : ServerConnection<T>, new()
	{
		public static T Instance { get; private set; }
		public static bool hasInstance => Instance != null;
		protected override int ProtocolVersion => 1;

		protected abstract ServerSettings SettingsOf(LaunchConfig config);

		public static void CreateNewInstance(LaunchConfig config) {
			if (hasInstance) Instance.ShutDownAndWaitToFinish();
			Instance = new T { config = config };
			Instance.serverSettings = Instance.SettingsOf(config);
			SetupConnection(Instance);
		}

		public override void ShutDown() {
			if (Instance == this) Instance = null;
		}

		/// <summary>
		/// Sends the player's unsynched logs of folder(player, false) and moves them to folder(player, true).
		/// </summary>
		protected void SendFolder(GraphoServerCommands command, Func<Player, bool, DirectoryInfo> folder, int batchBytes, User user, Player player, SendLogsCallback callback) {
			AuthServer.Instance.EnsureAuth(user, () => {
				DirectoryInfo unsynched = folder(player, false);
				SendLogs(command, new HashSet<FileInfo>(unsynched.GetFiles()), callback, player, unsynched.FullName, folder(player, true).FullName, command == GraphoServerCommands.SEND_MINI_LOGS, user, user.playerToken, batchBytes);
			}, result => Loom.QueueOnMainThread(() => callback(result, user, player)));
		}
	}
}
