/*
 * Holds the user and group data that UserHandler saves as JSON: a user owns groups, each group
 * lists players, and currentGroupID picks the group in use.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using GraphoGame.player;

namespace GraphoGame.user
{
    /// <summary>
    /// The local user, or a server user known by its name and refresh token; owns the groups of players.
    /// </summary>
    public class User
    {
        public class PlayerToken
        {
            private string token;

            public PlayerToken(string token)
            {
                this.token = token;
            }

            public string GetToken()
            {
                return token;
            }
        }

        public string name;
        public string refreshToken;
        public bool isLocal;
        /// <summary>
        /// AuthToken and playerToken are left out of the saved JSON, so they live only in memory
        /// and are null after loading.
        /// </summary>
        [JsonIgnore]
        public string AuthToken;
        [JsonIgnore]
        public PlayerToken playerToken;
        public List<Group> Groups = new List<Group>();
        /// <summary>
        /// Starts at DefaultGroupID, 0, which is the id NewLocalUser gives the default group.
        /// </summary>
        public long currentGroupID = Group.DefaultGroupID;

        [JsonIgnore]
        public Group CurrentGroup
        {
            // Null when no group in Groups has that id.
            get { return Groups.Find(g => g.id == currentGroupID); }
        }
    }

    public class Group
    {
        public const long DefaultGroupID = 0;

        public long id;
        public string name;
        public List<Player> players = new List<Player>();

        public bool ContainsPlayerName(string playerName)
        {
            return players.Exists(p => p.playerName.EqualsIgnoreCase(playerName));
        }
    }
}
