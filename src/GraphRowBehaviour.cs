using GraphoGame.player.stats;
using TMPro;
using UnityEngine;

/// <summary>
/// Draws a GraphData: one bar or point per graph point, placed by its date and raised by y / yMax.
/// </summary>
public class GraphRowBehaviour : MonoBehaviour
{
    [SerializeField]
    private TMP_Text yNameText;

    [SerializeField]
    private TMP_Text yMaxText;

    [SerializeField]
    private RectTransform plotArea;

    [SerializeField]
    private GameObject barTemplate;

    [SerializeField]
    private GameObject pointTemplate;

    [SerializeField]
    private Vector2 plotSize = new Vector2(600, 200);

    public void PopulateWithGraph(GraphData graph, float height)
    {
        yNameText.text = graph.yName;
        yMaxText.text = Mathf.RoundToInt(graph.yMax).ToString();

        bool bars = graph.graphType == GraphData.GraphType.bars;
        double days = (graph.lastDate - graph.firstDate).TotalDays;
        foreach (GraphData.GraphPoint point in graph.graphPoints)
        {
            GameObject item = Instantiate(bars ? barTemplate : pointTemplate);
            item.transform.SetParent(plotArea, false);
            item.SetActive(true);

            // A graph of one day puts its point in the middle.
            float x = plotSize.x * (days > 0 ? (float)((point.date - graph.firstDate).TotalDays / days) : 0.5f);
            float y = plotSize.y * height * point.y / graph.yMax;
            RectTransform rt = (RectTransform)item.transform;
            if (bars)
            {
                rt.anchoredPosition = new Vector2(x, 0);
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, y);
            }
            else
            {
                rt.anchoredPosition = new Vector2(x, y);
            }

            item.GetComponentInChildren<TMP_Text>().text = Mathf.RoundToInt(point.y).ToString();
            item.GetComponentInChildren<TouchTooltipTrigger>().tooltipText = (point.date.ToString("d.M.yyyy") + " " + point.extraInfo).Trim();
        }
    }
}
