/*
 * A server's display name and address, fixed once built from the launch config.
 */
namespace GraphoGame.connection
{
	public class ServerSettings
	{
		public string ServerName { get; private set; }
		public string ServerURL { get; private set; }

		public ServerSettings(string serverName, string serverURL) {
			ServerName = serverName;
			ServerURL  = serverURL;
		}
	}
}
