/*
 * Sort button on a header of the player list; each click sets or flips the direction and asks the
 * manager to sort by this button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerManagerSort: MonoBehaviour
{
    public enum SortField
    {
        None = -1,
        PlayerName,
        PlayTime,
        CreationDate,
        LastPlayedDate,
        TotalCorrectPercentage,
        AlertLevel
    }
    
    public SortField sortField;
    public PlayerManager manager;

    public Image up;
    public Image down;
    /// <summary>
    /// 0 hides both arrows, 1 shows up, -1 shows down; any other value leaves the arrows as they
    /// were.
    /// </summary>
    public int sortValue;
    public TMP_Text buttonText;
    
    /// <summary>
    /// playerName == who would have guessed, 0 anyway
    /// </summary>
    public int defaultSortDirection = 1;
    
    void Start () {
		//set button state
		SetSortValue(0);
    }

    public void SetSortValue(int value){
			
		sortValue = value;
		if (sortValue == 0){
			up.gameObject.SetActive(false);
			down.gameObject.SetActive(false);
		} else if (sortValue == 1){
			up.gameObject.SetActive(true);
			down.gameObject.SetActive(false);
		} else if (sortValue == -1){
			up.gameObject.SetActive(false);
			down.gameObject.SetActive(true);
		}
    }

    public void Clicked()
    {
        // The first click uses defaultSortDirection; later clicks flip it, for example 1, -1, 1.
        if (sortValue == 0)
        {
            sortValue = defaultSortDirection;
        }
        else
        {
            //flip
            sortValue = -sortValue;
        }
		
		manager.Sort(this, sortValue, buttonText.text);
    }
}
