using GraphoGame.Protobuf.Logging;

namespace GraphoGame.player.stats
{
    /// <summary>
    /// A listener of PlayerDataProcessor: Begin, then per log ProcessLog, its trials and EndProcessLog, then End.
    /// </summary>
    public interface IProcessPlayerData
    {
        void OnPlayerDataProcessBegin(Player player);
        /// <summary>
        /// True skips the trials of this log.
        /// </summary>
        bool OnPlayerDataProcessLog(Player player, ProtoMiniLog log);
        /// <summary>
        /// False skips the rest of the trials of this log.
        /// </summary>
        bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log);
        bool OnPlayerDataEndProcessLog(Player player, ProtoMiniLog log);
        void OnPlayerDataProcessEnd(Player player);
    }
}
