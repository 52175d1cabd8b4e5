/*
 * True whenever Unity reports carrier or local-area network reachability.
 */
using UnityEngine;

namespace GraphoGame.connection
{
	public static class CheckConnection
	{
		public static bool InternetReachable => Application.internetReachability != NetworkReachability.NotReachable;
	}
}
