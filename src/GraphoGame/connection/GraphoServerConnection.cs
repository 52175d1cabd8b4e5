/*
 * Base class for a client connection to one game server, where each instance runs a worker thread
 * that drains a priority queue of network actions. Send runs on the calling thread and blocks it:
 * it posts a packed request over HTTP, polls until the request finishes, decodes the response, and
 * retries once after an auth token refresh. Each result moves a small quality counter that
 * switches the online/offline status and the PoorConnection flag. Log upload and log download are
 * built on Send: uploads send local files in size-limited batches and move them from an unsynched
 * to a synched directory, while downloads page through server links with a cursor and unpack each
 * downloaded bundle into a directory. SetupConnection reads serverSettings, so settings must be
 * assigned before it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Assets.shared.Script.Graphotools;
using GraphoGame.files;
using GraphoGame.http;
using GraphoGame.player;
using GraphoGame.user;
using GraphoGame.Utilities;
using Priority_Queue;
using UnityEngine;

namespace GraphoGame.connection
{
	public abstract class GraphoServerConnection
	{
		/// <summary>
		/// Queue priorities; SimplePriorityQueue dequeues the lowest value first, so HIGH_PRIORITY
		/// (5) work runs before NORMAL_PRIORITY (10), which runs before player-state sends (20).
		/// </summary>
		public const int HIGH_PRIORITY        = 5;
		public const int NORMAL_PRIORITY      = 10;
		public const int SEND_PLAYER_STATE_PRIORITY = 20;

		/// <summary>
		/// Set after two counted failures in a row and cleared only once the quality counter climbs
		/// back to 5 (see ConnectionFail and ConnectionSuccess).
		/// </summary>
		public bool      PoorConnection { get; private set; }
		public LaunchConfig config { get; set; }
		public ServerSettings serverSettings { get; protected set; }

		/// <summary>
		/// Counter kept between -2 and 5: failures step it down and successes step it up, and it is
		/// reset to 0 whenever PoorConnection changes.
		/// </summary>
		private sbyte                             connectionQuality;
		private SimplePriorityQueue<Action, double>       processQueue     = new SimplePriorityQueue<Action, double>();
		protected ServerConnectionStatus          connectionStatus;
		public    bool                            ForceSingleThreaded;
		/// <summary>
		/// Volatile because other threads write it through ShutDownQueue while the worker loop in
		/// runQueue reads it.
		/// </summary>
		public    volatile bool                   shouldRun        = true;
		/// <summary>
		/// Guards processQueue, which callers of QueueNetworkCall and the worker thread both touch.
		/// </summary>
		private readonly object _locker                            = new object();
		/// <summary>
		/// AutoResetEvent remembers one Set while the worker is busy, so an enqueue between the
		/// empty check and WaitOne still wakes the worker on its next wait.
		/// </summary>
		private          EventWaitHandle _wh                       = new AutoResetEvent (false);
		internal         Thread          connectionThread;
		private          bool            processingNetwork;
		/// <summary>
		/// True while the worker is running an action or actions are still waiting;
		/// WaitUntilAllCallsFinish polls this.
		/// </summary>
		public    bool  IsProcessing => processingNetwork || processQueue.Count > 0;
		protected abstract int ProtocolVersion { get; }

		protected GraphoServerConnection() {}

		/// <summary>
		/// Starts the worker thread only once per instance, because of the null check. It also
		/// registers the connection with a ConnectionShutDown component on the game's persistent
		/// object when that object exists.
		/// </summary>
		protected static void SetupConnection(GraphoServerConnection connection) {
			Loom.Initialize();
			if (connection.connectionThread == null) {
				connection.connectionThread      = new Thread(connection.runQueue);
				// Reads serverSettings here, so the subclass must set it before calling
				// SetupConnection.
				connection.connectionThread.Name = "Connection " + connection.serverSettings.ServerName;
				connection.connectionThread.Start();
				if (Game.PersistentObjectExists()) {
					var cst = Game.PersistentObject.AddOrGetComponent<ConnectionShutDown>();
					cst.RegisterConnection(connection);
				}
			}
		}

		/// <summary>
		/// Initialize server connections. May be called multiple times, although currently only called once
		/// </summary>
		public static void InitServers(GameID gameID) {
			// Handles the auth, game and log servers in the same way: it creates a new instance
			// when settings exist, and otherwise shuts down and waits for any existing instance.
			var launchConfig = new LaunchConfig(gameID);
			// Process-wide HTTP settings; this callback accepts a certificate only when
			// SslPolicyErrors is None.
			ServicePointManager.ServerCertificateValidationCallback = (object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
			ServicePointManager.DefaultConnectionLimit              = 4; // Object stays, but is recreated
			ServicePointManager.Expect100Continue                   = false; // Object stays, but is recreated
			if (launchConfig.AuthServerSettings != null) {
				AuthServer.CreateNewInstance(launchConfig);
			} else if (AuthServer.hasInstance) {
				AuthServer.Instance.ShutDownAndWaitToFinish();
			}
			if (launchConfig.GameServerSettings != null) {
				GameServer.CreateNewInstance(launchConfig);
			} else if (GameServer.hasInstance) {
				GameServer.Instance.ShutDownAndWaitToFinish();
			}
			if (launchConfig.LogServerSettings != null) {
				LogServer.CreateNewInstance(launchConfig);
			} else if (LogServer.hasInstance) {
				LogServer.Instance.ShutDownAndWaitToFinish();
			}
		}

		/// <summary>
		/// Blocks the caller until the game and log server queues are empty and idle; the auth
		/// server is not waited on.
		/// </summary>
		public static void WaitForImportantSendsToComplete() {
			if (GameServer.hasInstance) {
				GameServer.Instance.WaitUntilAllCallsFinish();
			}
			if (LogServer.hasInstance) {
				LogServer.Instance.WaitUntilAllCallsFinish();
			}
		}

		/// <summary>
		/// Drops pending actions and signals the event so that a worker blocked in WaitOne wakes,
		/// sees shouldRun false and exits; an action that is already running is allowed to finish.
		/// </summary>
		public void ShutDownQueue() {
			shouldRun = false;
			processQueue.Clear();
			SignalQueue();
		}

		/// <summary>
		/// The order matters: stop the queue first, then wait until the running action ends, and
		/// only then let the subclass release its resources.
		/// </summary>
		public void ShutDownAndWaitToFinish() {
			ShutDownQueue();
			WaitUntilAllCallsFinish();
			ShutDown();
		}

		public abstract void ShutDown();

		/// <summary>
		/// Response failed most probably because of a failed HTTP request for some reason
		/// </summary>
		protected bool hasResponseFailed(HTTPRequest req) {
			// Only status 200 or 205 counts as success; an exception or a missing response always
			// counts as failure.
			return req.exception != null
			       || req.response == null
			       || (req.response.status != 200 && !(req.response.status == 205)); // Returns 205 ResetContent in case of Unity webplayer      
		}

		/// <summary>
		/// Runs synchronously on the calling thread (normally the worker) and reports through
		/// sendListener on the same thread, or inside an auth callback. tryCount 0 is the only
		/// value that allows an automatic token refresh after an InvalidAuthToken reply.
		/// </summary>
		protected void Send(User user, GraphoRequestPacket packet, SendListener sendListener, float timeOutSeconds = 100, int tryCount = 0, bool requireAuth = true) {
			try {
				// Marks the connection offline directly, without touching the quality counter.
				if (!CheckConnection.InternetReachable) { // Quick check before heavier checks below...
					connectionStatus = ServerConnectionStatus.OFFLINE;
					Debug.LogWarning("No internet connection");
					sendListener(null, GraphoStatusCode.NoConnection);
					return;
				}
				// With no token yet, asks the auth server for one and resends with the same
				// tryCount. Parameter 0 of the packet is treated as the auth token slot.
				if (user != null && user.AuthToken == null) {
					AuthServer.Instance.CheckAuth(user, authResult => {
						if (user.AuthToken != null) {
							packet.SetParameter(0, user.AuthToken); // overwrite the authtoken parameter if it was missing before
							Send(user, packet, sendListener, timeOutSeconds, tryCount, requireAuth);
						} else {
							if (authResult == GraphoStatusCode.InvalidRefreshToken) {
								Debug.LogWarning("Invalid refresh token - need to log out!");
								AuthServer.Instance.InvokeLogoutListener();
							}
							sendListener(null, authResult);
						}
					});
					return;
				}

			    byte[]       reqData = packet.GetPacket(ProtocolVersion);
			    HTTPRequest  reverseRequest      = new HTTPRequest("post", serverSettings.ServerURL, reqData, packet.GetCommand().ToString());
				// Add size specific time to send multiplier
				timeOutSeconds += (reqData.Length * 0.001f);
				reverseRequest.Send(timeOutSeconds, true);
				// Polls every 50 ms until the request reports Finished, holding the calling thread
				// for that whole time.
				while (reverseRequest.State != HTTPRequestState.Finished) {
					Thread.Sleep(50);
				}
                // A transport failure counts against connection quality and is reported as
                // UnknownFailure with no packet.
                if (hasResponseFailed(reverseRequest)) {
					ConnectionFail();
                    Debug.Log("Response failed: " + reverseRequest.exception + (reverseRequest.response != null? " status " + reverseRequest.response.status : string.Empty));
					sendListener(null, GraphoStatusCode.UnknownFailure);
					return;
				}

				var    respPacket      = new GraphoResponsePacket(reverseRequest.response.bytes, packet.GetCommand(), packet.protocolVersion);
				GraphoStatusCode serverResult = respPacket != null ? respPacket.serverResult : GraphoStatusCode.NoConnection;
				// On the first rejected token, the token is cleared and refreshed and the request
				// is resent with tryCount 1, so a second rejection reaches the listener instead of
				// looping.
				if (user != null && serverResult == GraphoStatusCode.InvalidAuthToken && tryCount == 0) { // If it's trycount 0 then request new token...
					user.AuthToken = null;
					AuthServer.Instance.CheckAuth(user, authResult => {
						if (user.AuthToken != null) { // If we got one, try again
							packet.SetParameter(0, user.AuthToken); // overwrite the authtoken parameter if it was missing before
							Send(user, packet, sendListener, timeOutSeconds, tryCount + 1);
						} else { 
							if (authResult == GraphoStatusCode.InvalidRefreshToken) {
								Debug.LogWarning("Invalid refresh token - need to log out!");
								AuthServer.Instance.InvokeLogoutListener();
							}
							sendListener(null, authResult);
						}
					});
					return;
				}

				// Any reply other than NoConnection counts as success, including error statuses,
				// because the server did answer.
				if (respPacket == null || serverResult == GraphoStatusCode.NoConnection) {
					ConnectionFail();
				} else {
					ConnectionSuccess();
				}
				sendListener(respPacket, serverResult);
			} catch (Exception e) {
				Debug.LogException(e);
				sendListener(null, GraphoStatusCode.UnknownFailure);
			}
		}

		/// <summary>
		/// Ignored while already offline. Example from quality 0: one failure gives -1, and a
		/// second gives -2, which resets quality to 0, sets PoorConnection and goes offline.
		/// </summary>
		private void ConnectionFail() {
			if (connectionStatus == ServerConnectionStatus.OFFLINE) return;
			connectionQuality--;
			if (connectionQuality <= -2) {
				connectionQuality = 0;
				PoorConnection    = true;
				connectionStatus  = ServerConnectionStatus.OFFLINE;
				Debug.LogWarning("Connection is now offline");
			}
		}
		/// <summary>
		/// Any success goes online at once. Example after going poor: five successes raise quality
		/// from 0 to 5, which clears PoorConnection and resets quality to 0.
		/// </summary>
		private void ConnectionSuccess() {
			if (connectionStatus != ServerConnectionStatus.ONLINE) {
				connectionStatus = ServerConnectionStatus.ONLINE;
			}
			// Quality should increase until it hits 5
			if (connectionQuality < 5) {
				connectionQuality++;
			}
			// Connection is marked poor if quality falls below -2 (bad)...But don't return to clean until >= 5
			if (PoorConnection && connectionQuality >= 5) {
				PoorConnection    = false;
				connectionQuality = 0;
			}
		}	

		/// <summary>
		/// Reflects only device reachability, not the server's own status.
		/// </summary>
		protected bool ServerConnectionAvailable {
			get {
				if (!CheckConnection.InternetReachable) return false;
				return true;
			}
		}
		/// <summary>
		/// True only after a reachability check in Send or two counted failures have set the status
		/// to OFFLINE.
		/// </summary>
		public bool ServerUnReachable() {
			if (connectionStatus == ServerConnectionStatus.OFFLINE) {
				return true;		
			}
			return false;
		}

		/// <summary>
		/// With ForceSingleThreaded set, the action runs immediately on the caller's thread and
		/// skips the queue and priority. Otherwise it is enqueued under the lock and the worker is
		/// woken.
		/// </summary>
		public void QueueNetworkCall(Action enumerator, double priority = NORMAL_PRIORITY) {
			if (ForceSingleThreaded) {
				enumerator();
				return;
			} 
			lock (_locker) {
				processQueue.Enqueue(enumerator, priority);
			}
			_wh.Set();
		}

		internal void SignalQueue() {
			_wh.Set();
		}

		/// <summary>
		/// Takes out one action per pass under the lock but runs it outside the lock, so actions
		/// and other threads can queue follow-up calls while it runs. An action's exception is
		/// logged and the loop goes on.
		/// </summary>
		internal void runQueue() {
            if (Game.IsDebugBuild) Debug.Log("<color=green>Network thread started</color> " + GetType());
			while (shouldRun) {
				Action action = null;
				lock (_locker) {
					if (processQueue.Count > 0) {
						action = processQueue.Dequeue();
					}
				}
				if (action != null) {
					processingNetwork = true;
					try {
						action();
					} catch (Exception e) {
						Debug.LogError("Networking error: " + e);
					}
				} else {
					// Marks the worker idle before sleeping, so IsProcessing can turn false once
					// the queue is empty.
					processingNetwork = false;
					_wh.WaitOne();
				}
			}
			// A shut down can end the loop right after an action; calls that action queued are dropped too.
			lock (_locker) {
				processQueue.Clear();
			}
			processingNetwork = false;
            if (Game.IsDebugBuild) Debug.Log("<color=olive>Network thread ended " + GetType() + "</color>");
		}

		/// <summary>
		/// Busy-waits, checking IsProcessing every 10 ms; it returns only when no action is running
		/// and none is queued.
		/// </summary>
		public void WaitUntilAllCallsFinish() {
			while (IsProcessing) {
				Thread.Sleep(NORMAL_PRIORITY);
			}
		}

		public delegate void GetLogsCallback(GraphoStatusCode result, Player player, string cursor);
		public delegate void GetServerTimeCallback(GraphoStatusCode result, DateTime serverTime);
		/// <summary>
		/// The packet is null on every failure path, so listeners check it before reading
		/// parameters.
		/// </summary>
		protected delegate void SendListener(GraphoResponsePacket packet, GraphoStatusCode resultCode);
		public delegate void SendLogsCallback(GraphoStatusCode result, User user, Player player);

		/// <summary>
		/// Uses a 10 s base timeout and always answers on the main thread, with DateTime.MinValue
		/// whenever no time was obtained.
		/// </summary>
		public void GetServerTime(GetServerTimeCallback callback) {
			if (Game.IsDebugBuild) Debug.Log("Get server time from " + serverSettings.ServerURL);
			var packet = new GraphoRequestPacket(GraphoServerCommands.GET_TIME);
			Send(null, packet, (response, serverResult) => {
				if (response == null || serverResult == GraphoStatusCode.NoConnection) {
					Loom.QueueOnMainThread(() => callback(GraphoStatusCode.NoConnection, DateTime.MinValue));
					return;
				}
				if (serverResult != GraphoStatusCode.OK) {
					Loom.QueueOnMainThread(() => callback(serverResult, DateTime.MinValue));
					return;
				}

				// Response parameters are read in order; the server time is the first one.
				DateTime serverTime = response.GetNextParameter<DateTime>();
				Loom.QueueOnMainThread(() => callback(GraphoStatusCode.OK, serverTime));
			}, 10f);
		}

		/// <summary>
		/// Sends one batch of files from LogsToSend. On OK it moves the sent files to synchedDir
		/// and removes them from the set, and if the batch hit maxBatchSize it queues the next
		/// batch as a new network call; the callback fires once, after the final batch or on the
		/// first failure.
		/// </summary>
		protected void SendLogs(GraphoServerCommands command, HashSet<FileInfo> LogsToSend, SendLogsCallback callback, Player player, string unsynchedDir, string synchedDir, bool miniLogs, User user, User.PlayerToken playerToken, int maxBatchSize) {
			lock(LogsToSend) {
				// An empty set reports OK right away, without contacting the server.
				if (LogsToSend.Count <= 0) {
					if(callback != null){
						Loom.QueueOnMainThread(() => callback(GraphoStatusCode.OK, user, player));
					}
					return; // no logs to send
				}
                Debug.Log("Sending " + LogsToSend.Count + " logs of player " + player.playerID + " " + command);
			}
			int dataSize = 0;
			var logData       = new List<byte[]>();
			var logFiles      = new List<FileInfo>();
			lock(LogsToSend) {
				foreach (var f in LogsToSend) {
					try {
						byte[] data = FileOperations.ReadBinaryFileRaw(f);
						int    size = data.Length;
						if (size > 0) {
							dataSize += data.Length;
							// Example with maxBatchSize 1000 and files of 400, 500 and 300 bytes:
							// the running total goes 400, 900, then 1200, which stops the loop.
							// Two files are sent and dataSize stays at 1200, which later signals
							// that more remain. A first file larger than the limit on its own
							// leaves the batch empty.
							if (dataSize > maxBatchSize) {
								break;
							}
							logData.Add(data);
							logFiles.Add(f);
						}
					} catch (Exception ex) {
						// A read error whose message contains "is empty" deletes the file only if
						// it is zero bytes long. Other errors are logged and the file stays in the
						// set.
						if (ex.Message.Contains("is empty")) {
							if (f.Length == 0) {
								f.Delete();
							}
						} else {
                            Debug.LogException(ex);
						}
					}
				}
			}
			// Nothing readable in this pass is reported as NoNewPlayerData.
			if (logFiles.Count == 0) {
				if(callback != null){
                    Loom.QueueOnMainThread(() => callback(GraphoStatusCode.NoNewPlayerData, user, player));
				}
				return;
			}
            if (Game.IsDebugBuild) Debug.Log(string.Format("Sending {0} logs ({1} bytes) of player {2}", logFiles.Count, dataSize, player.playerID));
			// Packet layout: auth token, player ID, optional player token, file count, then a name
			// and bytes pair for each file. Send gets a null user, so no automatic token refresh
			// happens for this request.
			var packet = new GraphoRequestPacket(command);
			packet.AddParameter(user.AuthToken);
			packet.AddParameter(player.playerID);
			if (playerToken != null) {
				packet.AddParameter(playerToken.GetToken());
			}
			packet.AddParameter(logData.Count);
			for (int i = 0; i < logData.Count; i++) {
				packet.AddParameter(logFiles[i].Name);
				packet.AddParameter(logData [i]);
			}
			Send(null, packet, (response, serverResult) => {
				if (response == null || serverResult == GraphoStatusCode.NoConnection) {
					if(callback != null){
						Loom.QueueOnMainThread(() => callback(GraphoStatusCode.NoConnection, user, player)); // Should be something like network fail
					}
					return;
				}
                // Player-token errors clear the user's player token and leave every file unsent in
                // the set.
                if (serverResult == GraphoStatusCode.ExpiredPlayerToken || serverResult == GraphoStatusCode.InvalidPlayerToken || serverResult == GraphoStatusCode.TokenError) {
					user.playerToken = null;
					if (callback != null) {
						Loom.QueueOnMainThread(() => callback(serverResult, user, player));
					}
					return;
				}

				AuthServer.Instance.AuthSuccess();

				if (serverResult != GraphoStatusCode.OK) {
                    Debug.LogWarning("Log sending failed: " + serverResult);
					if(callback != null){
                        Loom.QueueOnMainThread(() => callback(serverResult, user, player)); // Should be something like network fail
					}
					return; // something went wrong
				}
				// The server's last stamp becomes the latest-on-server mark. The downloaded mark
				// follows it only when the server's downloadedSince equals the local mark or
				// equals the time for 0 Java milliseconds.
				DateTime downloadedSince = response.GetNextParameter<DateTime>();
				DateTime lastStamp       = response.GetNextParameter<DateTime>();
				if (miniLogs) {
					player.LatestMinilogOnServer = lastStamp;
                    if (downloadedSince == player.LatestDownloadedMinilog || downloadedSince.Equals(GraphoResponsePacket.ConvertJavaMilliSecondToDateTime(0))) {
						player.LatestDownloadedMinilog = player.LatestMinilogOnServer;
					}
				} else {
					player.LatestLogOnServer = lastStamp;
                    if (downloadedSince == player.LatestDownloadedLog || downloadedSince.Equals(GraphoResponsePacket.ConvertJavaMilliSecondToDateTime(0))) {
						player.LatestDownloadedLog = player.LatestLogOnServer;
					}
				}
                Debug.Log("Logs sent successfully.");
				for (int i = 0; i < logFiles.Count; i++) {
					var logFile      = logFiles [i];
					// The destination path is made by replacing unsynchedDir with synchedDir in
					// the full path; Replace changes every occurrence.
					var logFileDest  = new FileInfo(logFile.FullName.Replace(unsynchedDir, synchedDir));
					try {
						if (logFileDest.Exists) {
							// That log has been synched before, unsynch file is a queued log...
							if (logFile.Length > logFileDest.Length) { // This log has more lines, overwrite the old one
								logFileDest.Delete(); 
								logFileDest.Refresh();
								logFile.MoveTo(logFileDest.FullName);
							} else { // The log in unsynch log dir is same or smaller, just discard it
								logFile.Delete();
							}
						} else {
							if (!logFileDest.Directory.Exists) {
								logFileDest.Directory.Create();
							}
							// File does not exist in synch folder
							try {
								logFile.MoveTo(logFileDest.FullName);
							} catch (IOException ex) {
                                Debug.LogException(ex);
								// A failed move skips removal from the set, so the file is tried
								// again in a later batch.
								continue;
							}
						}
						// A file leaves the set only after it has been moved or deleted.
						lock(LogsToSend) {
							LogsToSend.Remove(logFile);
						}
					} catch (IOException ex) {
                        Debug.LogException(ex);
					}
				}
				// A total above the limit means the read loop stopped early, so the remaining
				// files go out as another queued call with normal priority.
				if (dataSize > maxBatchSize && LogsToSend.Count > 0) {
					QueueNetworkCall(() => {
						SendLogs (command, LogsToSend, callback, player, unsynchedDir, synchedDir, miniLogs, user, playerToken, maxBatchSize);
					});
				} else {
					if (callback != null) {
						Loom.QueueOnMainThread(() => callback(serverResult, user, player));
					}
				}
			});
		}

        /// <summary>
        /// Does nothing in this class; it is meant to be overridden.
        /// </summary>
        public virtual void GetLogs(Player player, string cursor, GetLogsCallback callback, BoolDelegate logDownloadUpdate = null) { }
		/// <summary>
		/// Requests one page of download links. Request: current user's auth token, player ID,
		/// optional player token, cursor, batch size. Response: new cursor, link count, size and
		/// URL for each link, last log stamp, more-available flag. Example: starting with
		/// batchesDownloaded 0 and a maximum of 2, at most three requests run.
		/// </summary>
		internal void GetLogsInternal(Player player, List<FileInfo> newLogs, string cursor, GetLogsCallback callback, BoolDelegate DownloadUpdate, int batchSize, GraphoServerCommands command, bool minilogs, DirectoryInfo downloadDir, User.PlayerToken playerToken, int batchesDownloaded, int maxBatchesToDownload) {
			Debug.Log("Get log links for player " + player.playerID + " (batch size " + batchSize + ")");
			var packet = new GraphoRequestPacket(command);
			packet.AddParameter(UserHandler.Instance.CurrentUser.AuthToken);
			packet.AddParameter(player.playerID);
			if (playerToken != null) {
				packet.AddParameter(playerToken.GetToken());
			}
			packet.AddParameter(cursor);
			packet.AddParameter(batchSize);
			Send(null, packet, (response, serverResult) => {
				if (response == null || serverResult == GraphoStatusCode.NoConnection) {
					Loom.QueueOnMainThread(() => callback(GraphoStatusCode.NoConnection, player, null));
					return;
				}

				AuthServer.Instance.AuthSuccess();

				if (serverResult != GraphoStatusCode.OK) {
					Loom.QueueOnMainThread(() => callback(serverResult, player, null));
					return;
				}

				string newCursor = response.GetNextParameter<string>();
				int numLinks = response.GetNextParameter<int>();
				Debug.Log("Got " + numLinks + " links");
				var links = new List<FileDownload>(numLinks);
				if (numLinks > 0) {
					for (int i = 0; i < numLinks; i++) {
						int    fileSize = response.GetNextParameter<int>();
						string url      = response.GetNextParameter<string>();
						var down = new FileDownload (url, null, fileSize, null);
						links.Add(down);
					}
				}
				DateTime lastLogStamp = response.GetNextParameter<DateTime>();
				bool moreLogsAvailable = response.GetNextParameter<bool>();
				if (links.Count > 0) {
					try {
						// On success the callback gets newCursor; on download failure it gets the
						// original cursor, so the same page can be asked for again.
						DownloadLogLinks(downloadDir, links, DownloadUpdate, newLogs, (bool result) => {
							if (result) {
								if (minilogs) {
									player.LatestDownloadedMinilog = lastLogStamp;
									// The downloaded mark always takes lastLogStamp, while the
									// on-server mark only moves forward.
									if(lastLogStamp > player.LatestMinilogOnServer){
										player.LatestMinilogOnServer = lastLogStamp;
									}
								} else {
									player.LatestDownloadedLog = lastLogStamp;
									if(lastLogStamp > player.LatestLogOnServer){
										player.LatestLogOnServer = lastLogStamp;
									}
								}
								if (moreLogsAvailable && batchesDownloaded < maxBatchesToDownload) {
									Debug.Log("Downloading next batch of Logs");
									GetLogsInternal(player, newLogs, newCursor, callback, DownloadUpdate, batchSize, command, minilogs, downloadDir, playerToken, batchesDownloaded + 1, maxBatchesToDownload);
								} else {
									Loom.QueueOnMainThread(() => callback(serverResult, player, newCursor));
								}
							} else {
								Loom.QueueOnMainThread(() => callback(GraphoStatusCode.UnknownFailure, player, cursor));
							}
						});
					} catch (Exception ex) {
                        Debug.LogException(ex);
						Loom.QueueOnMainThread(() => callback(GraphoStatusCode.UnknownFailure, player, cursor));
					}
				} else {
                    // There were no new logs on the server, update latest downloaded log time to the time returned by the server
					if (minilogs) {
						// Ticks 0 means the mark was never set; it is moved to the Unix epoch, and
						// the server's stamp is not applied in this branch.
						if (player.LatestDownloadedMinilog.Ticks == 0) {
							player.LatestDownloadedMinilog = DateTimeExtensions.CreateDateTimeFromUnixTimeStampMilliSeconds(0);
						}
					} else {
						if (player.LatestDownloadedLog.Ticks == 0) {
							player.LatestDownloadedLog = DateTimeExtensions.CreateDateTimeFromUnixTimeStampMilliSeconds(0);
						}
					}
					Loom.QueueOnMainThread(() => callback(serverResult, player, newCursor));
				}
			});
		}

		/// <summary>
		/// Downloads each link into its own temporary file, then unpacks every file as a bundle of
		/// log records into downloadDir, adds the written logs to newLogs and reports one result.
		/// An empty link list never invokes the callback, which is why GetLogsInternal calls this
		/// only when links exist.
		/// </summary>
		private void DownloadLogLinks(DirectoryInfo downloadDir, List<FileDownload> downloadLinks, BoolDelegate downloadUpdate, List<FileInfo> newLogs, BoolDelegate callback) {
			if (Game.IsDebugBuild) Debug.Log("Downloading " + downloadLinks.Count + " log files");
			downloadDir.Create();
			var downloader = new AsyncFileDownloader (AsyncFileDownloader.ErrorType.throwsException, downloadUpdate);
			List<FileDownload> linksList = new List<FileDownload>(downloadLinks.Count);
			// Reverse the log downloading since most frequently we download one new log (last log in list)
			for (int i = downloadLinks.Count - 1; i >= 0; i--) {
				var download = downloadLinks[i];
				// Tick count plus a random name gives each download a separate temporary path in
				// the cache directory.
				var destFile = new FileInfo(Path.Combine (DataStorage.Instance.TemporaryCachePath, "gglogs_" + DateTime.Now.Ticks + "_" + Path.GetRandomFileName()));
				download.destinationFilePath = destFile.FullName;
				linksList.Add(download);
			}
			if (linksList.Count > 0) {
				downloader.DownloadFilesAsync (null, linksList, (bool result, int downloaded, int totalCount) => {
					try {
						if (result) {
							if (Game.IsDebugBuild) Debug.Log(string.Format(" {0} / {1} logs downloaded!", downloaded, totalCount));
							foreach (var l in linksList) {
								var logFile = new FileInfo(l.destinationFilePath);
								if (!logFile.Exists) {
									Debug.LogWarning("Log file " + logFile.FullName + " does not exist");
									continue;
								}
								using (var reader = new BinaryReader(File.OpenRead(l.destinationFilePath))) {
									// Each record holds a 4-byte big-endian name length, the UTF-8
									// name, a 4-byte big-endian content length and then the
									// content, repeated until the end of the stream.
									while (reader.BaseStream.Position != reader.BaseStream.Length) {
										int fileNameLength = BinaryReaderBigEndian.ReadInt32BE(reader);
										var fileNameBytes = reader.ReadBytes(fileNameLength);
										string logFileName = System.Text.Encoding.UTF8.GetString(fileNameBytes);
										int fileContentLength = BinaryReaderBigEndian.ReadInt32BE(reader);
										var fileContentBytes = reader.ReadBytes(fileContentLength);
										var dstLog = new FileInfo (Path.Combine (downloadDir.FullName, logFileName));
										// Path.Combine returns the second path when it is rooted,
										// and FileInfo resolves "..". Example: with downloadDir
										// /data/logs, the name "../a" resolves to /data/a and is
										// skipped.
										if (!IsInsideDirectory(downloadDir, dstLog)) {
											Debug.LogWarning("Skipping log with invalid file name " + logFileName);
											continue;
										}
										if (dstLog.Exists) {
											// A local log at least as long as the server copy is
											// kept as it is.
											if (dstLog.Length >= fileContentLength) {
												// All done - continue to next log
												continue;
											}
											// Replace the local log with the server one (could have been deleted since last app launch)
										}
										FileOperations.WriteBinaryFileRaw(dstLog, fileContentBytes);
										newLogs.Add(dstLog);
									}
								}
								// The temporary bundle is deleted only after it has been fully
								// unpacked; an exception leaves it in place.
								File.Delete(l.destinationFilePath);
							}
						} else {
							Debug.LogWarning(string.Format("Failed to download logs, {0} / {1} downloaded", downloaded, totalCount));
						}
					} catch (Exception ex) {
                        Debug.LogException(ex);
						// An exception reports false and returns, so the callback never runs twice
						// for one download.
						callback(false);
						return;
					}
					callback(result);
				});
			}
		}

		private static bool IsInsideDirectory(DirectoryInfo dir, FileInfo file) {
			// The trailing separator keeps /data/logs2/x from matching /data/logs. The comparison
			// is ordinal and therefore case-sensitive.
			string basePath = dir.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return file.FullName.StartsWith(basePath, StringComparison.Ordinal);
		}

		public enum InitializeConnectionResult
		{ 
			succeeded, connectiondown, otherfailure
		}
		public delegate void InitializeConnectionCallback (InitializeConnectionResult result);
	}
}
