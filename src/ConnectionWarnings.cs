/*
 * Each frame, when servers are in use and a PlayerSelector was found at start, shows the internet
 * warning object if the selector reports any loading or sending failure, and hides it otherwise.
 */
using UnityEngine;

public class ConnectionWarnings: MonoBehaviour
{
	public GameObject internetWarning;
	public GameObject authServerWarning;
	public GameObject gameServerWarning;
	public GameObject logServerWarning;

	public GameObject dataPingButton;

	private GraphoGame.playerselector.PlayerSelector playerSelector;

	// Use this for initialization
	void Start () {
		playerSelector = FindObjectOfType<GraphoGame.playerselector.PlayerSelector>();
	}
	
	// Update is called once per frame
	void Update () {
		if (GraphoGame.game.GameSettings.useServers && playerSelector != null)
		{
			// Any one of the three flags is enough, so a failure to send only log data still shows
			// the warning.
			bool cantLoadPlayers = playerSelector.UnableToLoadPlayerProfilesFromServer ||
			                       playerSelector.UnableToSendPlayerDataToServer ||
			                       playerSelector.UnableToSendLogDataToServer;
			if (cantLoadPlayers)
			{
				internetWarning.SetActive(true);
			} else
			{
				internetWarning.SetActive(false);
			}
		}
	}
}
