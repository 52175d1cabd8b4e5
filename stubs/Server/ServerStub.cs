// Stand-in for the game's servers (auth, game and log server, one Java service each): one small HTTP
// server on a loopback prefix with the paths auth, game and log. It reads the request packets that
// GraphoRequestPacket writes and answers as GraphoResponsePacket reads, with its own codec below, and
// keeps users, auth tokens, player codes and every uploaded log in memory.
// Usage: Server PREFIX [-user NAME:PASSWORD:REFRESHTOKEN]... [-code PLAYERCODE]... [-tokenSeconds N]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace ServerStandIn
{
	public class ServerStub : IDisposable
	{
		// The numbers of the game's GraphoStatusCode and GraphoServerCommands.
		enum Status { OK, UnknownFailure, NoConnection, InvalidAuthToken, InvalidRefreshToken, NoNewPlayerData,
			ExpiredPlayerToken, InvalidPlayerToken, TokenError, InvalidPassword, InvalidPlayerCode }
		enum Command { GET_TIME, REFRESH_AUTH_TOKEN, CHECK_PASSWORD, VALIDATE_PLAYER_CODE, SEND_MINI_LOGS, SEND_LOGS, GET_MINI_LOG_LINKS }
		static readonly string[] PathOf = { null, "auth", "auth", "game", "game", "log", "game" };
		record Log(string name, byte[] data, DateTime stamp);

		readonly HttpListener listener = new HttpListener();
		readonly string prefix;
		readonly TimeSpan tokenLifetime;
		readonly Dictionary<string, string[]> users = new Dictionary<string, string[]>(); // name -> password, refresh token
		readonly HashSet<string> codes;
		readonly Dictionary<string, (string user, DateTime expires)> tokens = new Dictionary<string, (string, DateTime)>();
		readonly Dictionary<string, List<Log>> logs = new Dictionary<string, List<Log>>(); // kind/user/player -> oldest first
		readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

		public static void Main(string[] args) {
			var users = new List<string>();
			var codes = new List<string>();
			double tokenSeconds = 3600;
			for (int i = 1; i + 1 < args.Length; i += 2) {
				if (args[i] == "-user") users.Add(args[i + 1]);
				else if (args[i] == "-code") codes.Add(args[i + 1]);
				else if (args[i] == "-tokenSeconds") tokenSeconds = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
				else throw new ArgumentException("Unknown option " + args[i]);
			}
			Start(args[0], users, codes, tokenSeconds);
			Console.WriteLine("Game server stand-in listening on " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// prefix like http://127.0.0.1:5000/ (GAME_SERVER_URL); users as name:password:refreshToken.
		/// </summary>
		public static ServerStub Start(string prefix, IEnumerable<string> users, IEnumerable<string> codes, double tokenSeconds = 3600) {
			var server = new ServerStub(prefix, codes, tokenSeconds);
			foreach (var u in users) {
				var parts = u.Split(':');
				server.users[parts[0]] = new[] { parts[1], parts[2] };
			}
			server.listener.Prefixes.Add(prefix);
			server.listener.Start();
			Task.Run(server.Listen);
			return server;
		}

		ServerStub(string prefix, IEnumerable<string> codes, double tokenSeconds) {
			this.prefix   = prefix;
			this.codes    = new HashSet<string>(codes);
			tokenLifetime = TimeSpan.FromSeconds(tokenSeconds);
		}

		public void Dispose() {
			listener.Close();
		}

		async Task Listen() {
			while (true) {
				HttpListenerContext context;
				try {
					context = await listener.GetContextAsync();
				} catch (Exception) {
					return; // closed
				}
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context) {
			byte[] answer = null;
			try {
				string path = context.Request.Url.AbsolutePath.Trim('/');
				lock (this) {
					if (context.Request.HttpMethod == "GET") {
						files.TryGetValue(path, out answer);
					} else {
						var body = new MemoryStream();
						context.Request.InputStream.CopyTo(body);
						answer = Answer(path, body.ToArray());
					}
				}
				context.Response.StatusCode = answer == null ? 404 : 200;
			} catch (Exception e) {
				Console.WriteLine("Bad request: " + e.Message);
				context.Response.StatusCode = 400;
				answer = null;
			}
			if (answer != null) context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}

		static DateTime Now() {
			return DateTime.UnixEpoch.AddMilliseconds((long)(DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds);
		}

		byte[] Answer(string path, byte[] request) {
			var reader = new BinaryReader(new MemoryStream(request));
			ReadInt(reader); // protocol version
			var command = (Command)ReadInt(reader);
			var p = new List<object>();
			for (int n = ReadInt(reader); n > 0; n--) p.Add(ReadParameter(reader));
			if (PathOf[(int)command] != null && PathOf[(int)command] != path) return null;
			DateTime now = Now();
			if (command == Command.GET_TIME) return Write(Status.OK, now);
			if (command == Command.REFRESH_AUTH_TOKEN) {
				string user = users.Keys.FirstOrDefault(u => users[u][1] == (string)p[0]);
				if (user == null) return Write(Status.InvalidRefreshToken);
				string token = Guid.NewGuid().ToString("N");
				tokens[token] = (user, now + tokenLifetime);
				return Write(Status.OK, token);
			}
			if (p[0] == null || !tokens.TryGetValue((string)p[0], out var auth) || auth.expires <= now) return Write(Status.InvalidAuthToken);
			switch (command) {
			case Command.CHECK_PASSWORD:
				return Write(users[auth.user][0] == (string)p[1] ? Status.OK : Status.InvalidPassword);
			case Command.VALIDATE_PLAYER_CODE:
				return Write(codes.Contains((string)p[1]) ? Status.OK : Status.InvalidPlayerCode);
			}
			// Log calls: auth token, player id, [player token], then count and name/data pairs, or cursor and batch size.
			int i = command == Command.GET_MINI_LOG_LINKS ? p.Count - 2 : p[2] is string ? 3 : 2;
			string key = (command == Command.SEND_LOGS ? "logs/" : "minilogs/") + auth.user + "/" + p[1];
			if (!logs.TryGetValue(key, out var list)) logs[key] = list = new List<Log>();
			DateTime last = list.Count > 0 ? list[^1].stamp : DateTime.UnixEpoch;
			if (command != Command.GET_MINI_LOG_LINKS) {
				// Answers the newest stamp before this upload and the newest after it; a log sent again replaces the old one.
				for (int n = (int)p[i]; n > 0; n--) {
					string name = (string)p[++i];
					list.RemoveAll(l => l.name == name);
					if (list.Count > 0 && now <= list[^1].stamp) now = list[^1].stamp.AddMilliseconds(1);
					list.Add(new Log(name, (byte[])p[++i], now));
				}
				return Write(Status.OK, last, list.Count > 0 ? list[^1].stamp : last);
			}
			// Mini log links: the cursor is the stamp (Java ms) of the last log already given; one link holds the batch as records.
			long cursor = p[i] == null ? long.MinValue : long.Parse((string)p[i]);
			var newer = list.Where(l => Millis(l.stamp) > cursor).ToList();
			var batch = newer.Take((int)p[i + 1]).ToList();
			if (batch.Count == 0) return Write(Status.OK, p[i], 0, last, false);
			var file = new MemoryStream();
			foreach (var log in batch) {
				WriteBytes(file, System.Text.Encoding.UTF8.GetBytes(log.name));
				WriteBytes(file, log.data);
			}
			string id = "files/" + Guid.NewGuid().ToString("N");
			files[id] = file.ToArray();
			DateTime stamp = batch[^1].stamp;
			return Write(Status.OK, Millis(stamp).ToString(), 1, files[id].Length, prefix + id, stamp, newer.Count > batch.Count);
		}

		static long Millis(DateTime d) {
			return (long)(d - DateTime.UnixEpoch).TotalMilliseconds;
		}

		// Codec: big-endian; a request is int version, int command, int count, parameters; an answer is int
		// status, parameters. A parameter is a type byte (1 string, 2 int, 3 long, 4 bool, 5 bytes, 6 date
		// as long Java ms) and its value; string and bytes are an int length (-1 null) and the bytes.
		static int ReadInt(BinaryReader r) {
			return (int)ReadNumber(r, 4);
		}

		static long ReadNumber(BinaryReader r, int size) {
			long v = 0;
			for (int i = 0; i < size; i++) v = (v << 8) | r.ReadByte();
			return size == 4 ? (int)v : v;
		}

		static object ReadParameter(BinaryReader r) {
			switch (r.ReadByte()) {
			case 1: { int n = ReadInt(r); return n < 0 ? null : System.Text.Encoding.UTF8.GetString(r.ReadBytes(n)); }
			case 2: return ReadInt(r);
			case 3: return ReadNumber(r, 8);
			case 4: return r.ReadByte() != 0;
			case 5: { int n = ReadInt(r); return n < 0 ? null : r.ReadBytes(n); }
			case 6: return DateTime.UnixEpoch.AddMilliseconds(ReadNumber(r, 8));
			default: throw new InvalidDataException("parameter type");
			}
		}

		static byte[] Write(Status status, params object[] parameters) {
			var s = new MemoryStream();
			WriteNumber(s, (int)status, 4);
			foreach (var p in parameters) {
				switch (p) {
				case null: s.WriteByte(1); WriteNumber(s, -1, 4); break;
				case string str: s.WriteByte(1); WriteBytes(s, System.Text.Encoding.UTF8.GetBytes(str)); break;
				case int n: s.WriteByte(2); WriteNumber(s, n, 4); break;
				case long l: s.WriteByte(3); WriteNumber(s, l, 8); break;
				case bool b: s.WriteByte(4); s.WriteByte(b ? (byte)1 : (byte)0); break;
				case byte[] bytes: s.WriteByte(5); WriteBytes(s, bytes); break;
				case DateTime d: s.WriteByte(6); WriteNumber(s, Millis(d), 8); break;
				}
			}
			return s.ToArray();
		}

		static void WriteBytes(Stream s, byte[] bytes) {
			WriteNumber(s, bytes.Length, 4);
			s.Write(bytes, 0, bytes.Length);
		}

		static void WriteNumber(Stream s, long v, int size) {
			for (int i = size - 1; i >= 0; i--) s.WriteByte((byte)(v >> (8 * i)));
		}
	}
}
