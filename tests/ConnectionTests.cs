using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.shared.Script.Graphotools;
using GraphoGame;
using GraphoGame.connection;
using GraphoGame.files;
using GraphoGame.game;
using GraphoGame.http;
using GraphoGame.player;
using GraphoGame.user;
using ServerStandIn;
using UnityEngine;
using Xunit;

public class ConnectionTests : IDisposable
{
    private string url;
    private ServerStub server;
    private User user;
    private readonly Player player = new Player(7);

    // The stand-in, and the game's settings and servers on it.
    private void Start(double tokenSeconds = 3600)
    {
        TestWorld.Reset();
        server = TestWorld.StartServer(out url, tokenSeconds);
        GameSettings.LoadSettings(GameID.Debug_Android);
        TestWorld.SaveServerUser(GameID.Debug_Android);
        UserHandler.LoadUser();
        user = UserHandler.Instance.CurrentUser;
        GraphoServerConnection.InitServers(GameID.Debug_Android);
    }

    public void Dispose()
    {
        // ?. skips a connection whose Instance is already null, as after the quit test has shut
        // all three down.
        foreach (GraphoServerConnection c in new GraphoServerConnection[] { AuthServer.Instance, GameServer.Instance, LogServer.Instance })
            c?.ShutDownAndWaitToFinish();
        server?.Dispose();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
    }

    /// <summary>
    /// Hands call a callback that stores the result and sets done, then runs engine frames on this
    /// thread, up to 5000, until it fires, so work passed back to the frame loop gets to run. If
    /// the callback never fires, the test fails with "no callback" instead of hanging.
    /// </summary>
    private static T Await<T>(Action<Action<T>> call)
    {
        T result = default;
        bool done = false;
        call(r => { result = r; done = true; });
        for (int i = 0; i < 5000 && !done; i++) EngineHost.Frame();
        Assert.True(done, "no callback");
        return result;
    }

    /// <summary>
    /// Runs ValidatePlayerCode on the game server's worker; the token test shows it fetches or
    /// renews the auth token first when one is needed.
    /// </summary>
    private GraphoStatusCode Validate(string code) =>
        Await<GraphoStatusCode>(cb => GameServer.Instance.QueueNetworkCall(() => GameServer.Instance.ValidatePlayerCode(user, code, cb)));

    /// <summary>
    /// GetServerTime's two callback values are packed into one tuple so Await can carry them.
    /// </summary>
    private (GraphoStatusCode, DateTime) ServerTime() =>
        Await<(GraphoStatusCode, DateTime)>(cb => GameServer.Instance.QueueNetworkCall(() => GameServer.Instance.GetServerTime((r, t) => cb((r, t)))));

    [Fact]
    public void InitServersRunsQueuesByPriorityAndQuitShutsThemDown()
    {
        TestWorld.Reset();
        server = TestWorld.StartServer(out url);
        TestWorld.SaveServerUser(GameID.Debug_Android);
        TestWorld.StartGame(GameID.Debug_Android); // the Game's Awake inits the servers on its persistent object
        Assert.True(AuthServer.hasInstance && GameServer.hasInstance && LogServer.hasInstance);
        GameServer game = GameServer.Instance;
        var order = new List<double>();
        var gate = new ManualResetEventSlim();
        // The gate holds the worker busy, so the next three calls all wait in the queue together
        // and their priority, not the order they were queued in, decides which runs first.
        game.QueueNetworkCall(() => gate.Wait());
        foreach (double priority in new double[] { GraphoServerConnection.SEND_PLAYER_STATE_PRIORITY, GraphoServerConnection.HIGH_PRIORITY, GraphoServerConnection.NORMAL_PRIORITY })
            game.QueueNetworkCall(() => order.Add(priority), priority);
        gate.Set();
        game.WaitUntilAllCallsFinish();
        // Queued in the order player state, high, normal, they ran as high, normal, player state.
        Assert.Equal(new double[] { GraphoServerConnection.HIGH_PRIORITY, GraphoServerConnection.NORMAL_PRIORITY, GraphoServerConnection.SEND_PLAYER_STATE_PRIORITY }, order);

        // The auth server, which the others' running calls use, is shut down last. A call queued by the
        // running one, as a follow-up log batch is, is dropped.
        Thread thread = null;
        // authAtEnd is read after the 200 ms sleep, while Quit is already underway, so it shows
        // the auth server outlived the call that was still running.
        bool authAtEnd = false;
        var started = new ManualResetEventSlim();
        game.QueueNetworkCall(() => { thread = Thread.CurrentThread; started.Set(); Thread.Sleep(200); authAtEnd = AuthServer.hasInstance; game.QueueNetworkCall(() => { }); });
        Assert.True(started.Wait(5000), "call not started");
        // Quit runs on its own thread so that a hang fails the 5 second Join instead of blocking
        // the test run.
        var quit = new Thread(EngineHost.Quit);
        quit.Start();
        Assert.True(quit.Join(5000), "quit hangs");
        // The running call's thread must finish within a second once Quit has returned.
        Assert.True(thread.Join(1000));
        Assert.True(authAtEnd);
        Assert.False(AuthServer.hasInstance || GameServer.hasInstance || LogServer.hasInstance);
    }

    [Fact]
    public void GetServerTimeReadsTheServersClockOrNoConnectionWhenUnreachable()
    {
        Start();
        // The 1 ms margin keeps a server time equal to the start tick inside the range.
        DateTime before = DateTime.UtcNow.AddMilliseconds(-1);
        var (result, time) = ServerTime();
        Assert.Equal(GraphoStatusCode.OK, result);
        Assert.InRange(time, before, DateTime.UtcNow);

        // With reachability set to NotReachable, GetServerTime is called straight from this thread
        // and answers NoConnection, which also marks the server unreachable.
        EngineHost.InternetReachability = NetworkReachability.NotReachable;
        var answer = Await<GraphoStatusCode>(cb => GameServer.Instance.GetServerTime((r, t) => cb(r))); // on this thread, no queue
        Assert.Equal(GraphoStatusCode.NoConnection, answer);
        Assert.True(GameServer.Instance.ServerUnReachable());
    }

    [Fact]
    public void AuthTokenIsRenewedWhenMissingOrExpiredAndARefusedRefreshTokenLogsOut()
    {
        // Tokens from this stub expire after 0.5 s, so the 600 ms sleep below is enough to force a
        // renewal.
        Start(tokenSeconds: 0.5);
        Assert.Null(user.AuthToken);
        Assert.Equal(GraphoStatusCode.OK, Validate("CODE1"));
        string first = user.AuthToken;
        Assert.NotNull(first);
        Thread.Sleep(600);
        Assert.Equal(GraphoStatusCode.OK, Validate("CODE1"));
        Assert.NotEqual(first, user.AuthToken);

        bool loggedOut = false;
        AuthServer.LogoutListener = () => loggedOut = true;
        // With no auth token, the client must use its refresh token; the server refuses it, the
        // call reports InvalidRefreshToken and the logout listener runs.
        user.AuthToken = null;
        user.refreshToken = "stolen";
        Assert.Equal(GraphoStatusCode.InvalidRefreshToken, Validate("CODE1"));
        Assert.True(loggedOut);
    }

    [Fact]
    public void MiniAndFullLogUploadsMoveFilesInBatchesAndSetTheStamps()
    {
        Start();
        DirectoryInfo unsynched = DataStorage.Instance.GetMiniLogDir(player, false);
        File.WriteAllBytes(Path.Combine(unsynched.FullName, "a.log"), new byte[60000]);
        File.WriteAllBytes(Path.Combine(unsynched.FullName, "b.log"), new byte[60000]); // over the 100000 byte batch with a.log
        File.WriteAllBytes(Path.Combine(unsynched.FullName, "empty.log"), new byte[0]);
        File.WriteAllText(Path.Combine(DataStorage.Instance.GetLogDir(player, false).FullName, "full.log"), "log");

        var mini = Await<GraphoStatusCode>(cb => GameServer.Instance.QueueNetworkCall(() => GameServer.Instance.SendMiniLogs(user, player, (r, u, p) => cb(r))));
        var full = Await<GraphoStatusCode>(cb => LogServer.Instance.QueueNetworkCall(() => LogServer.Instance.SendLogs(user, player, (r, u, p) => cb(r))));

        Assert.Equal((GraphoStatusCode.OK, GraphoStatusCode.OK), (mini, full));
        // The unsynched folder ends up empty: a.log and b.log move to the synched folder over two
        // batches, while empty.log lands in neither folder.
        Assert.Empty(unsynched.GetFiles());
        Assert.Equal(new[] { "a.log", "b.log" }, DataStorage.Instance.GetMiniLogDir(player, true).GetFiles().Select(f => f.Name).OrderBy(n => n));
        Assert.Single(DataStorage.Instance.GetLogDir(player, true).GetFiles());
        // Both upload stamps are set, the full log's stamp is no earlier than the mini log's, and
        // each downloaded stamp is set equal to its server stamp.
        Assert.True(player.LatestMinilogOnServer > DateTime.UnixEpoch && player.LatestLogOnServer >= player.LatestMinilogOnServer);
        Assert.Equal(player.LatestMinilogOnServer, player.LatestDownloadedMinilog);
        Assert.Equal(player.LatestLogOnServer, player.LatestDownloadedLog);
    }

    [Fact]
    public void GetLogsDownloadsEveryBatchKeepsLongerLocalLogsAndSkipsNamesOutsideTheFolder()
    {
        Start();
        // CheckAuth is awaited first so that user.AuthToken exists for the raw upload packet built
        // below.
        Await<GraphoStatusCode>(cb => AuthServer.Instance.CheckAuth(user, cb));
        // Upload, as another device would: a short a.log, a name leading out of the folder, and 19 more (21 > batch of 20).
        var packet = new GraphoRequestPacket(GraphoServerCommands.SEND_MINI_LOGS);
        packet.AddParameter(user.AuthToken);
        packet.AddParameter(player.playerID);
        // The count, 21, must match the name and content pairs that follow.
        packet.AddParameter(21);
        var names = new[] { "../evil.log", "a.log" }.Concat(Enumerable.Range(0, 19).Select(i => i + ".log")).ToArray();
        foreach (string name in names)
        {
            packet.AddParameter(name);
            packet.AddParameter(new byte[] { 1, 2, 3 });
        }
        var upload = new HTTPRequest("post", url + "game", packet.GetPacket(1), "upload");
        upload.Send(10, false);
        Assert.Equal(GraphoStatusCode.OK, new GraphoResponsePacket(upload.response.bytes, GraphoServerCommands.SEND_MINI_LOGS, 1).serverResult);
        DirectoryInfo synched = DataStorage.Instance.GetMiniLogDir(player, true);
        // The local copy of a.log is longer than the 3 bytes on the server, so the download has to
        // leave it as it is.
        File.WriteAllText(Path.Combine(synched.FullName, "a.log"), "longer here");

        var (result, cursor) = Await<(GraphoStatusCode, string)>(cb => GameServer.Instance.QueueNetworkCall(() => GameServer.Instance.GetLogs(player, null, (r, p, c) => cb((r, c)))));

        Assert.Equal(GraphoStatusCode.OK, result);
        Assert.NotNull(cursor);
        // 21 uploaded names minus ../evil.log give 20 files, a.log and the 19 numbered ones, so
        // more than one batch of 20 was fetched.
        Assert.Equal(20, synched.GetFiles().Length);
        Assert.Equal("longer here", File.ReadAllText(Path.Combine(synched.FullName, "a.log")));
        Assert.False(File.Exists(Path.Combine(synched.Parent.FullName, "evil.log")));
        Assert.True(player.LatestDownloadedMinilog > DateTime.UnixEpoch);
    }

    [Fact]
    public void TwoFailuresMarkTheConnectionOfflineAndASuccessBringsItBack()
    {
        Start();
        server.Dispose();
        // The first failure is not asserted: after one failed call the server is not yet counted
        // as unreachable.
        ServerTime();
        Assert.False(GameServer.Instance.ServerUnReachable());
        Assert.Equal(GraphoStatusCode.NoConnection, ServerTime().Item1);
        Assert.True(GameServer.Instance.ServerUnReachable());
        // A new stub on the same URL brings the server back; the next successful call clears the
        // unreachable mark.
        server = ServerStub.Start(url, new string[0], new string[0]);
        Assert.Equal(GraphoStatusCode.OK, ServerTime().Item1);
        Assert.False(GameServer.Instance.ServerUnReachable());
    }

    [Fact]
    public void PacketsAreTypedBigEndian()
    {
        var packet = new GraphoRequestPacket(GraphoServerCommands.SEND_LOGS);
        packet.AddParameter(null);
        packet.AddParameter(258);
        // SetParameter replaces the null at index 0, so the string is encoded first and 258
        // second.
        packet.SetParameter(0, "é");
        Assert.Equal(new byte[] { 0, 0, 0, 3, 0, 0, 0, 5, 0, 0, 0, 2, 1, 0, 0, 0, 2, 0xC3, 0xA9, 2, 0, 0, 1, 2 }, packet.GetPacket(3));

        byte[] answer = { 0, 0, 0, 9, 3, 0, 0, 0, 0, 0, 0, 3, 0xE8, 4, 1, 5, 0xFF, 0xFF, 0xFF, 0xFF, 6, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
        var response = new GraphoResponsePacket(answer, GraphoServerCommands.SEND_LOGS, 3);
        Assert.Equal(GraphoStatusCode.InvalidPassword, response.serverResult);
        // Parameters are read in the order they were sent: a long, a bool, a null byte array, then
        // a DateTime.
        Assert.Equal(1000L, response.GetNextParameter<long>());
        Assert.True(response.GetNextParameter<bool>());
        Assert.Null(response.GetNextParameter<byte[]>());
        Assert.Equal(DateTime.UnixEpoch.AddMilliseconds(-1), response.GetNextParameter<DateTime>());
        // 0xFFFFFFFE read big-endian as a signed 32-bit integer is -2.
        Assert.Equal(-2, BinaryReaderBigEndian.ReadInt32BE(new BinaryReader(new MemoryStream(new byte[] { 0xFF, 0xFF, 0xFF, 0xFE }))));
    }
}
