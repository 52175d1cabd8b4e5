using System;
using GraphoGame.connection;

namespace GraphoGame.files
{
	/// <summary>
	/// The servers of one launch, from the environment variable GAME_SERVER_URL (the base address; each
	/// server has its own path under it). Unset: no servers, local play.
	/// </summary>
	public class LaunchConfig
	{
		public static LaunchConfig Instance { get; set; }

		public GameID gameID { get; private set; }
		public ServerSettings AuthServerSettings { get; private set; }
		public ServerSettings GameServerSettings { get; private set; }
		public ServerSettings LogServerSettings { get; private set; }

		public LaunchConfig(GameID gameID) {
			this.gameID = gameID;
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(url)) return;
			url = url.TrimEnd('/') + "/";
			AuthServerSettings = new ServerSettings("Auth", url + "auth");
			GameServerSettings = new ServerSettings("Game", url + "game");
			LogServerSettings  = new ServerSettings("Log", url + "log");
		}
	}
}
