/*
 * Connection state of a server; AuthServer.AuthSuccess sets it to ONLINE.
 */
namespace GraphoGame.connection
{
	public enum ServerConnectionStatus
	{
		ONLINE, OFFLINE
	}
}
