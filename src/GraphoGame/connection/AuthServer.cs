using System;
using GraphoGame.files;
using GraphoGame.user;

namespace GraphoGame.connection
{
	public class AuthServer : ServerConnection<AuthServer>
	{
		// Set by the user handler; runs on the main thread when the server refuses the refresh token.
		public static Action LogoutListener;

		protected override ServerSettings SettingsOf(LaunchConfig config) {
			return config.AuthServerSettings;
		}

		/// <summary>
		/// Renews user.AuthToken from the refresh token; calls back on the calling thread.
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
		/// Runs call once the user has an auth token; a refused refresh token logs the user out.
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

		public void AuthSuccess() {
			connectionStatus = ServerConnectionStatus.ONLINE;
		}

		public void CheckPassword(User user, string password, Action<GraphoStatusCode> callback) {
			var packet = new GraphoRequestPacket(GraphoServerCommands.CHECK_PASSWORD);
			packet.AddParameter(user.AuthToken);
			packet.AddParameter(password);
			QueueNetworkCall(() => Send(user, packet, (response, result) => Loom.QueueOnMainThread(() => callback(result)), 10f), HIGH_PRIORITY);
		}
	}
}
