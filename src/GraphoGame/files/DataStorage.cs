using System.IO;
using GraphoGame.player;
using UnityEngine;

namespace GraphoGame.files
{
	/// <summary>
	/// The game's folders: persistentDataPath/GameID, with each player's mini logs and logs in
	/// players/ID/, unsynched ones until the server has them.
	/// </summary>
	public class DataStorage
	{
		public static DataStorage Instance { get; private set; }

		public string DataPath { get; private set; }
		public string TemporaryCachePath => Application.temporaryCachePath;

		public static void CreateInstance(LaunchConfig config) {
			Instance = new DataStorage { DataPath = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, config.gameID.ToString())).FullName };
		}

		public DirectoryInfo GetMiniLogDir(Player player, bool synched) {
			return PlayerDir(player, synched ? "minilogs" : "minilogs_unsynched");
		}

		public DirectoryInfo GetLogDir(Player player, bool synched) {
			return PlayerDir(player, synched ? "logs" : "logs_unsynched");
		}

		private DirectoryInfo PlayerDir(Player player, string name) {
			return Directory.CreateDirectory(Path.Combine(DataPath, "players", player.playerID.ToString(), name));
		}
	}
}
