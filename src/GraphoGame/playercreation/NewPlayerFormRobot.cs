/*
 * Automated driver for the player creation form. When enabled, it fills the name with a
 * timestamp-based robot name, marks the player excluded from analysis and puts a fixed value in
 * the extra data field. It clicks create once the button becomes interactable. It passes the same
 * name to PlayerSelectorRobot so a later robot can pick this player. If the button is still
 * disabled after one second it restarts itself. After the click it waits two seconds, and until
 * the avatar customization scene is active, before handing over to the next robot.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GraphoGame.contentmanagement.scenemanagement;
using GraphoGame.playercreation;
using GraphoGame.playerselector;

namespace GraphoGame.playercreation
{
  public class NewPlayerFormRobot : Robot
  {
    [SerializeField]
    private BasePlayerCreationForm module;

    [SerializeField]
    private InputField additionalDataField;

    public override void Awake()
    {
      base.Awake();

      if (module != null)
      {
        GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
        if (gameController != null)
        {
          module = gameController.GetComponent<BasePlayerCreationForm>();

          // For the research form, the extra field is looked up inside its info object when none
          // is assigned.
          if (additionalDataField == null && module is NewPlayerFormResearch)
          {
            var dataObj = ((NewPlayerFormResearch)module).additionalInfoObject;
            if (dataObj != null)
            {
              additionalDataField = dataObj.GetComponentInChildren<InputField>();
            }
          }
        }
      }
    }

    private void OnEnable()
    {
      StartCoroutine(RunRobot());
    }

    static string GetRobotName()
    {
      System.DateTime now = System.DateTime.Now;

      // Every part is zero-padded, giving robot_YYYYMMDD_hhmmss, so names sort by creation time
      // and repeat only within the same second.
      return string.Format("robot_{0}{1}{2}_{3}{4}{5}", now.Year.ToString("D4"), now.Month.ToString("D2"), now.Day.ToString("D2"), now.Hour.ToString("D2"), now.Minute.ToString("D2"), now.Second.ToString("D2"));
    }

    IEnumerator RunRobot()
    {
      string robotName = GetRobotName();

      module.playerNameField.text = robotName;
      PlayerSelectorRobot.selectPlayerName = robotName;

      module.excludeFromAnalysisToggle.isOn = true;

      if (additionalDataField != null)
      {
        additionalDataField.text = "robot";
      }

      float timeoutTime = Time.time + 1.0f;
      while (!module.createButton.interactable)
      {
        if (Time.time > timeoutTime)
        {
          // The restart takes a fresh name and timeout while this run ends, so only one run drives
          // the form at a time.
          StartCoroutine(RunRobot());
          yield break;
        }

        yield return null;
      }

      PointerEventData pointer = new PointerEventData(EventSystem.current);
      ExecuteEvents.Execute(module.createButton.gameObject, pointer, ExecuteEvents.pointerClickHandler);

      float ui = Time.time + 2.0f;
      while (Time.time < ui)
      {
        yield return null;
      }

      while (SceneManager.GetActiveScene().name != SceneName.AvatarCustomization.ToString())
      {
        yield return null;
      }

      // Control passes to the next robot only after the creation flow has reached avatar
      // customization.
      RobotRunner.RobotBatchRunner.CurrentRobot = RunNextRobot();
    }
  }
}
