using GraphoGame.files;
using GraphoGame.player;
using GraphoGame.user;

namespace GraphoGame.connection
{
	/// <summary>
	/// Full logs. SendLogs blocks the calling thread: run it inside QueueNetworkCall.
	/// </summary>
	public class LogServer : ServerConnection<LogServer>
	{
		private const int LogBatchBytes = 1000000;

		protected override ServerSettings SettingsOf(LaunchConfig config) {
			return config.LogServerSettings;
		}

		public void SendLogs(User user, Player player, SendLogsCallback callback) {
			SendFolder(GraphoServerCommands.SEND_LOGS, DataStorage.Instance.GetLogDir, LogBatchBytes, user, player, callback);
		}
	}
}
