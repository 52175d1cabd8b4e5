using System.Collections.Generic;
using UnityEngine;

namespace GraphoGame.connection
{
	/// <summary>
	/// Lives on the game's persistent object; on quit it shuts every registered connection down and waits
	/// for the call each one is running.
	/// </summary>
	public class ConnectionShutDown : MonoBehaviour
	{
		private readonly List<GraphoServerConnection> connections = new List<GraphoServerConnection>();

		public void RegisterConnection(GraphoServerConnection connection) {
			connections.Add(connection);
		}

		void OnApplicationQuit() {
			foreach (var connection in connections) {
				connection.ShutDownAndWaitToFinish();
			}
		}
	}
}
