/*
 * Adds, on top of the processing callbacks, queries for a player's alert level and count, main
 * progress and stat rows, plus a stats refresh that reports through a callback.
 */
using System.Collections.Generic;
using GraphoGame.player.alerts;
using static PlayerManagerExpandedElement;

namespace GraphoGame.player.stats
{
    public interface IPlayerStatsProvider : IProcessPlayerData
    {
        bool showCorrectPercentageSorting { get; set; }
        PlayerAlertLevel GetPlayerAlertLevel(Player player);
        int GetPlayerAlertsCount(Player player);
        bool SupportsAlerts();
        /// <summary>
        /// EkapeliAlkuPlayerStatsProvider answers true and computes progress as letters learned
        /// over all letters.
        /// </summary>
        bool SupportsPlayerMainProgress();
        float GetPlayerMainProgress(Player player);
        string GetPlayerMainProgressText(Player player);
        List<AlertRow> GetAlertRows(Player player);
        List<BasicStatRow> GetBasicStatRows(Player player);
        void UpdatePlayerStatsIfRequired(Player player, BoolDelegate finishedCallback, bool forceUpdate);
    }
}
