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
			// Newest first, so the auth server that the others' running calls use goes last.
			for (int i = connections.Count - 1; i >= 0; i--) {
				connections[i].ShutDownAndWaitToFinish();
			}
		}
	}
}
