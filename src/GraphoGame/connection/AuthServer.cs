using System;
using GraphoGame.files;
using GraphoGame.user;

namespace GraphoGame.connection
{
	public class AuthServer : GraphoServerConnection
	{
		/// <summary>
		/// Set by the user handler: logs the user out when the server refuses the refresh token. Runs on the main thread.
		/// </summary>
		public static Action LogoutListener;

		public static AuthServer Instance { get; private set; }
		public static bool hasInstance => Instance != null;
		protected override int ProtocolVersion => 1;

		public static void CreateNewInstance(LaunchConfig config) {
			if (hasInstance) Instance.ShutDownAndWaitToFinish();
			Instance = new AuthServer { config = config, serverSettings = config.AuthServerSettings };
			SetupConnection(Instance);
		}

		public override void ShutDown() {
			if (Instance == this) Instance = null;
		}

		/// <summary>
		/// Renews user.AuthToken from the user's refresh token. Runs on the calling thread (a connection's
		/// queue thread) and calls back there, so the call that waits for the token goes on at once.
		/// </summary>
		public void CheckAuth(User user, Action<GraphoStatusCode> callback) {
			var packet = new GraphoRequestPacket(GraphoServerCommands.REFRESH_AUTH_TOKEN);
			packet.AddParameter(user.refreshToken);
			Send(null, packet, (response, result) => {
				if (result == GraphoStatusCode.OK) {
					user.AuthToken = response.GetNextParameter<string>();
				}
				callback(result);
			}, 10f);
		}

		/// <summary>
		/// For calls whose Send gets no user: runs call when the user has an auth token, else renews it first
		/// (a refused refresh token logs the user out) and on failure calls failed instead.
		/// </summary>
		internal void EnsureAuth(User user, Action call, Action<GraphoStatusCode> failed) {
			if (user.AuthToken != null) {
				call();
				return;
			}
			CheckAuth(user, result => {
				if (user.AuthToken != null) {
					call();
					return;
				}
				if (result == GraphoStatusCode.InvalidRefreshToken) InvokeLogoutListener();
				failed(result);
			});
		}

		public void InvokeLogoutListener() {
			Loom.QueueOnMainThread(() => LogoutListener?.Invoke());
		}

		/// <summary>
		/// Another server answered a call made with the user's auth token, so authentication works.
		/// </summary>
		public void AuthSuccess() {
			connectionStatus = ServerConnectionStatus.ONLINE;
		}

		/// <summary>
		/// Queued on this connection; callback(OK) on the main thread when password is the user's, else InvalidPassword or a failure.
		/// </summary>
		public void CheckPassword(User user, string password, Action<GraphoStatusCode> callback) {
			var packet = new GraphoRequestPacket(GraphoServerCommands.CHECK_PASSWORD);
			packet.AddParameter(user.AuthToken);
			packet.AddParameter(password);
			QueueNetworkCall(() => Send(user, packet, (response, result) => Loom.QueueOnMainThread(() => callback(result)), 10f), HIGH_PRIORITY);
		}
	}
}
