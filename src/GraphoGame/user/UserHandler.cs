/*
 * Chooses the current user at startup: the server user's file wins over the local user's, and a
 * new local user with one default group is made when neither file exists. Save writes the current
 * user back to the file of its kind. LogOut is also hooked to AuthServer's logout; it deletes the
 * server file and falls back to the local user. Loading turns players that several groups share
 * back into single objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using GraphoGame.connection;
using GraphoGame.files;
using GraphoGame.player;
using GraphoGame.ui.menus;

namespace GraphoGame.user
{
    /// <summary>
    /// Keeps the current user: the saved server user when there is one, else the local user. Each is
    /// saved whole, groups and players, as JSON in DataStorage's folder.
    /// </summary>
    public class UserHandler
    {
        private const string LocalUserFile = "LocalUser.json";
        private const string ServerUserFile = "ServerUser.json";
        /// <summary>
        /// User and Group keep their data in public fields, which System.Text.Json skips unless
        /// IncludeFields is set.
        /// </summary>
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static UserHandler Instance { get; private set; }

        public User CurrentUser { get; private set; }

        public static void LoadUser()
        {
            Instance = new UserHandler();
            Instance.CurrentUser = Load(ServerUserFile) ?? Load(LocalUserFile) ?? NewLocalUser();
            AuthServer.LogoutListener = Instance.LogOut;
        }

        public void LogOut()
        {
            // File.Delete does not throw when the file is already missing, so a second logout only
            // rereads the local user from disk.
            File.Delete(FilePath(ServerUserFile));
            CurrentUser = Load(LocalUserFile) ?? NewLocalUser();
        }

        public void Save()
        {
            File.WriteAllBytes(FilePath(CurrentUser.isLocal ? LocalUserFile : ServerUserFile), JsonSerializer.SerializeToUtf8Bytes(CurrentUser, options));
        }

        private static User NewLocalUser()
        {
            User user = new User { name = "local", isLocal = true };
            user.Groups.Add(new Group { id = Group.DefaultGroupID, name = Language.Get("defaultGroup") });
            return user;
        }

        private static User Load(string file)
        {
            if (!File.Exists(FilePath(file)))
                return null;
            User user = JsonSerializer.Deserialize<User>(File.ReadAllBytes(FilePath(file)), options);
            // A player in several groups is saved in each; they become one object again.
            Dictionary<long, Player> players = new Dictionary<long, Player>();
            foreach (Group group in user.Groups)
            {
                for (int i = 0; i < group.players.Count; i++)
                {
                    // The first copy of a localPlayerID stays, and later copies are swapped for
                    // it. With player 7 saved in groups A and B, B's entry ends up as A's object,
                    // so a change made through either group shows in both.
                    if (!players.TryAdd(group.players[i].localPlayerID, group.players[i]))
                        group.players[i] = players[group.players[i].localPlayerID];
                }
            }
            return user;
        }

        private static string FilePath(string file)
        {
            return Path.Combine(DataStorage.Instance.DataPath, file);
        }
    }
}
