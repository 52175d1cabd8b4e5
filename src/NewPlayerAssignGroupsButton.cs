/*
 * Opens the group assignment dialog for a player still being created. It hands the dialog
 * BasePlayerCreationForm's own static list, so groups chosen there are the ones the form keeps,
 * plus whether to preselect the current group.
 */
using GraphoGame.playercreation;
using GraphoGame.ui.menus;
using UnityEngine;

public class NewPlayerAssignGroupsButton : MonoBehaviour
{
  public static bool ShouldSelectCurrentGroup;

  public void ChooseNewPlayerGroups()
  {
    MenuManager.Instance.SwitchMenu("PlayerGroupAssignDialog", delegate (GameObject dialogObj)
    {
      PlayerGroupAssignDialog dialog = dialogObj.GetComponent<PlayerGroupAssignDialog>();
      dialog.DialogPurpose = PlayerGroupAssignDialog.GroupDialogType.NewPlayerGroupAssignment;
      dialog.SelectedGroups = BasePlayerCreationForm.SelectedGroupsForNewPlayer;
      dialog.ShowDefaultGroup = true;
      dialog.ShouldSelectCurrentGroup = ShouldSelectCurrentGroup;
    });
  }
}
