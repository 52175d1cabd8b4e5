using GraphoGame.player.alerts;
using TMPro;

/// <summary>
/// The letter mistake alert row: its text and the letters the player often gets wrong.
/// </summary>
public class LetterMistakeAlertBehaviour : CustomAlertBehaviour
{
    public TMP_Text alertText;
    public TMP_Text lettersText;

    public override void PopulateWithAlert(Alert alert)
    {
        alertText.text = alert.Text;
        lettersText.text = string.Join(" ", alert.Letters);
    }
}
