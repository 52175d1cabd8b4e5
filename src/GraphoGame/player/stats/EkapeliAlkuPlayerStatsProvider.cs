using System.Collections.Generic;
using GraphoGame.player.alerts;
using GraphoGame.ui.menus;
using static PlayerManagerExpandedElement;

namespace GraphoGame.player.stats
{
  /// <summary>
  /// The totals of GGPlayerStatsProvider, with the share of letters learned as the main progress,
  /// the letter and reading graphs, and letter mistakes drawn by the LetterMistakeAlert prefab.
  /// </summary>
  public class EkapeliAlkuPlayerStatsProvider : GGPlayerStatsProvider
  {
    private string[] letters;

    public EkapeliAlkuPlayerStatsProvider(string[] letters)
    {
      this.letters = letters;
    }

    public override bool SupportsPlayerMainProgress()
    {
      return true;
    }

    public override float GetPlayerMainProgress(Player player)
    {
      return (float)LettersLearned(player) / letters.Length;
    }

    public override string GetPlayerMainProgressText(Player player)
    {
      return LettersLearned(player) + " / " + letters.Length;
    }

    /// <summary>
    /// The last point of the letter graph holds the letters learned by the last day played.
    /// </summary>
    private static int LettersLearned(Player player)
    {
      GraphData graph = LetterLearnedGraph.GetLetterGraphDataFromPlayer(player);
      return graph == null || graph.graphPoints.Count == 0 ? 0 : (int)graph.graphPoints[graph.graphPoints.Count - 1].y;
    }

    public override List<BasicStatRow> GetBasicStatRows(Player player)
    {
      List<BasicStatRow> rows = base.GetBasicStatRows(player);
      rows.Add(new BasicStatRow(Language.Get("playerManager_lettersLearned"), GetPlayerMainProgressText(player)));
      AddGraphRow(rows, LetterLearnedGraph.GetLetterGraphDataFromPlayer(player), "playerManager_lettersLearned");
      AddGraphRow(rows, ReadingLevelGraph.GetReadingGraphDataFromPlayer(player), "playerManager_readingLevel");
      return rows;
    }

    private static void AddGraphRow(List<BasicStatRow> rows, GraphData graph, string nameKey)
    {
      if (graph != null)
      {
        graph.yName = Language.Get(nameKey);
        rows.Add(new BasicStatRow(Language.Get(nameKey), null));
        rows.Add(new GraphRow("LetterLearningGraph", graph, 1f));
      }
    }

    public override List<AlertRow> GetAlertRows(Player player)
    {
      return player.Alerts.alerts.ConvertAll(alert => alert.Letters != null ? new CustomAlertRow(alert, "LetterMistakeAlert") : new AlertRow(alert.Text, alert.AlertLevel, alert.Timestamp));
    }
  }
}
