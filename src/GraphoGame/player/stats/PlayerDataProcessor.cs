using System.Collections.Generic;
using System.IO;
using GraphoGame.files;
using GraphoGame.Protobuf.Logging;
using ProtoBuf;

namespace GraphoGame.player.stats
{
    /// <summary>
    /// Reads a player's mini logs and hands them, oldest first, to each listener in turn.
    /// </summary>
    public class PlayerDataProcessor
    {
        private List<IProcessPlayerData> listeners = new List<IProcessPlayerData>();
        private bool hasAlertListeners;

        public void AddListener(IProcessPlayerData listener, bool raisesAlerts = false)
        {
            listeners.Add(listener);
            hasAlertListeners |= raisesAlerts;
        }

        public void ProcessPlayerData(Player player)
        {
            List<ProtoMiniLog> logs = ReadMiniLogs(player);
            // Alerts are raised anew by each run, so the old ones go first.
            if (hasAlertListeners)
                player.Alerts.alerts.Clear();

            foreach (IProcessPlayerData listener in listeners)
            {
                listener.OnPlayerDataProcessBegin(player);
                foreach (ProtoMiniLog log in logs)
                {
                    if (!listener.OnPlayerDataProcessLog(player, log))
                    {
                        foreach (ProtoMiniLogTrial trial in log.trials)
                        {
                            if (!listener.OnPlayerDataProcessTrial(player, trial, log))
                                break;
                        }
                    }
                    listener.OnPlayerDataEndProcessLog(player, log);
                }
                listener.OnPlayerDataProcessEnd(player);
            }
        }

        /// <summary>
        /// A log in both folders is read once, from the longer file (the one the next sync keeps).
        /// </summary>
        private static List<ProtoMiniLog> ReadMiniLogs(Player player)
        {
            Dictionary<string, FileInfo> files = new Dictionary<string, FileInfo>();
            foreach (DirectoryInfo dir in new[] { DataStorage.Instance.GetMiniLogDir(player, true), DataStorage.Instance.GetMiniLogDir(player, false) })
            {
                foreach (FileInfo file in dir.GetFiles())
                {
                    FileInfo other;
                    // Empty files are logs never written; the sync drops them too.
                    if (file.Length > 0 && (!files.TryGetValue(file.Name, out other) || file.Length > other.Length))
                        files[file.Name] = file;
                }
            }

            List<ProtoMiniLog> logs = new List<ProtoMiniLog>();
            foreach (FileInfo file in files.Values)
            {
                using (FileStream stream = file.OpenRead())
                {
                    logs.Add(Serializer.Deserialize<ProtoMiniLog>(stream));
                }
            }
            logs.Sort((a, b) => a.timestamp.CompareTo(b.timestamp));
            return logs;
        }
    }
}
