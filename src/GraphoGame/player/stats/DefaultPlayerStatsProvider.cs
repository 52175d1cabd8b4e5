/*
 * Supplies default statistics and data-processing behaviour for a player. Alerts come straight
 * from the player's alert collection, main progress is reported as unsupported, and the per-log
 * and per-trial hooks return fixed values. UpdatePlayerStatsIfRequired compares the player's saved
 * stats version with CurrentStatsVersion. When the stats are stale, or an update is forced, it
 * loads the game state from the server. Then, on the main thread, it runs the shared player data
 * processor, refreshes the progress overview and reports a progress change before calling back.
 * Subclasses must supply the alert and basic stat rows.
 */
using System.Collections.Generic;
using GraphoGame.player.alerts;
using GraphoGame.Protobuf.Logging;
using static PlayerManagerExpandedElement;

namespace GraphoGame.player.stats
{
  public abstract class DefaultPlayerStatsProvider : IPlayerStatsProvider, IProcessPlayerData
  {
    public bool showCorrectPercentageSorting { get; set; }

    /// <summary>
    /// With the base value 0, any saved version of 0 or more counts as current, so the server
    /// reload only happens when forced unless a subclass raises this number.
    /// </summary>
    protected virtual int CurrentStatsVersion
    {
      get { return 0; }
    }

    public virtual PlayerAlertLevel GetPlayerAlertLevel(Player player)
    {
      return player.Alerts.GetHighestAlertLevel();
    }

    public virtual int GetPlayerAlertsCount(Player player)
    {
      return player.Alerts.AlertCount;
    }

    public virtual bool SupportsAlerts()
    {
      return true;
    }

    public virtual bool SupportsPlayerMainProgress()
    {
      return false;
    }

    public virtual float GetPlayerMainProgress(Player player)
    {
      return 0.0f;
    }

    public virtual string GetPlayerMainProgressText(Player player)
    {
      return null;
    }

    public abstract List<AlertRow> GetAlertRows(Player player);

    public abstract List<BasicStatRow> GetBasicStatRows(Player player);

    public virtual void OnPlayerDataProcessBegin(Player player)
    {

    }

    /// <summary>
    /// Accepts every trial by default; subclasses override this to gather their own trial
    /// statistics while the processor walks the logs.
    /// </summary>
    public virtual bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
    {
      return true;
    }

    public virtual void OnPlayerDataProcessEnd(Player player)
    {

    }

    public virtual bool OnPlayerDataProcessLog(Player player, ProtoMiniLog log)
    {
      return false;
    }

    public virtual bool OnPlayerDataEndProcessLog(Player player, ProtoMiniLog log)
    {
      return false;
    }

    public virtual void UpdatePlayerStatsIfRequired(Player player, BoolDelegate finishedCallback, bool forceUpdate)
    {
      // Example: saved version 2 with CurrentStatsVersion 3 takes the reload path, while saved
      // version 3 calls back true at once on the caller's thread.
      if (!forceUpdate && player.progressOverview.PlayerStatsVersion >= CurrentStatsVersion)
      {
        finishedCallback(true);
      }
      else
      {
        // Both outcomes of the load are queued onto the main thread through Loom, so processing
        // and the callback run there rather than wherever the load result is delivered.
        PlayerHandler.LoadGameStateFromServer(player, null, delegate (bool success)
        {
          if (success)
          {
            Loom.QueueOnMainThread(() =>
            {
              StartDataProcessing(player, finishedCallback);
            });
          }
          else
          {
            Loom.QueueOnMainThread(() =>
            {
              finishedCallback(false);
            });
          }
        });
      }
    }

    /// <summary>
    /// Order matters: logs are processed first so the overview update and the change notification
    /// see the freshly computed stats, and the callback reports success only after all three steps.
    /// </summary>
    private void StartDataProcessing(Player player, BoolDelegate finishedCallback)
    {
      // Go through the logs for stat processing
      GraphoGame.game.GameSettings.PlayerDataProcessor.ProcessPlayerData(player);

      // Save PlayerStatsVersion and max unlocked level
      player.UpdateProgressOverview();

      player.ProgressChanged(DataChangeImportance.Normal);

      finishedCallback(true);
    }
  }
}
