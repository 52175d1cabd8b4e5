using GraphoGame.user;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GraphoGame.ui.menus
{
  /// <summary>
  /// A toggle per group of the user; the toggles edit SelectedGroups in place.
  /// </summary>
  public class PlayerGroupAssignDialog : MonoBehaviour
  {
    public enum GroupDialogType
    {
      NewPlayerGroupAssignment
    }

    public GroupDialogType DialogPurpose { get; set; }
    public List<long> SelectedGroups { get; set; }
    public bool ShowDefaultGroup { get; set; }
    public bool ShouldSelectCurrentGroup { get; set; }

    // An inactive toggle with a text, cloned once per group.
    public Toggle groupToggleTemplate;

    private void Start()
    {
      User user = UserHandler.Instance.CurrentUser;
      if (ShouldSelectCurrentGroup && !SelectedGroups.Contains(user.currentGroupID))
      {
        SelectedGroups.Add(user.currentGroupID);
      }
      // The current group is preselected only on the first opening for a new player.
      if (DialogPurpose == GroupDialogType.NewPlayerGroupAssignment)
      {
        NewPlayerAssignGroupsButton.ShouldSelectCurrentGroup = false;
      }

      foreach (Group group in user.Groups)
      {
        if (group.id == Group.DefaultGroupID && !ShowDefaultGroup)
        {
          continue;
        }
        Toggle toggle = Instantiate(groupToggleTemplate, groupToggleTemplate.transform.parent);
        toggle.name = group.name;
        toggle.GetComponentInChildren<TMP_Text>(true).text = group.name;
        toggle.isOn = SelectedGroups.Contains(group.id);
        toggle.onValueChanged.AddListener(delegate (bool on)
        {
          if (on)
          {
            SelectedGroups.Add(group.id);
          }
          else
          {
            SelectedGroups.Remove(group.id);
          }
        });
        toggle.gameObject.SetActive(true);
      }
    }

    public void Close()
    {
      Destroy(gameObject);
    }
  }
}
