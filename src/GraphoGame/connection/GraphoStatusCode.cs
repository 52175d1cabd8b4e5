namespace GraphoGame.connection
{
	/// <summary>
	/// The status code that starts every server answer, sent as its number.
	/// </summary>
	public enum GraphoStatusCode
	{
		OK, UnknownFailure, NoConnection, InvalidAuthToken, InvalidRefreshToken, NoNewPlayerData,
		ExpiredPlayerToken, InvalidPlayerToken, TokenError, InvalidPassword, InvalidPlayerCode
	}
}
