/*
 * Request commands, each sent as its position in the list.
 */
namespace GraphoGame.connection
{
	public enum GraphoServerCommands
	{
		GET_TIME, REFRESH_AUTH_TOKEN, CHECK_PASSWORD, VALIDATE_PLAYER_CODE, SEND_MINI_LOGS, SEND_LOGS, GET_MINI_LOG_LINKS
	}
}
