using GraphoGame.connection;
using GraphoGame.contentmanagement.scenemanagement;
using GraphoGame.game;
using GraphoGame.sound;
using GraphoGame.user;
using GraphoGame.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GraphoGame
{
  /// <summary>
  /// The start: lives on the first scene's persistent object, loads the settings of its GameID and
  /// the user, then opens the player selector.
  /// </summary>
  public class Game : MonoBehaviour
  {
    public static Game Instance { get; private set; }

    public static GameObject PersistentObject { get { return Instance.gameObject; } }

    public static bool IsDebugBuild { get { return Debug.isDebugBuild; } }

    public static bool IsMobile { get { return Application.isMobilePlatform; } }

    [SerializeField]
    private GameID gameID = GameID.Ekapeli;

    [SerializeField]
    private bool runRobotBatch;

    public static bool PersistentObjectExists()
    {
      return Instance != null;
    }

    private void Awake()
    {
      Instance = this;
      DontDestroyOnLoad(gameObject);
      gameObject.AddOrGetComponent<GInput>();
      gameObject.AddOrGetComponent<SoundEngine>();
      Loom.Initialize();

      GameSettings.LoadSettings(gameID);
      if (GameSettings.useServers)
      {
        GraphoServerConnection.InitServers(gameID);
      }
      UserHandler.LoadUser();

      RobotRunner.RobotBatchRunner.isRunning = runRobotBatch;
      ActivateModule(SceneName.PlayerSelector);
    }

    public void ActivateModule(SceneName module)
    {
      // A module that blocked input while waiting (the research code check) leaves it blocked.
      GInput.inputEnabled = true;
      SceneManager.LoadScene(module.ToString());
    }
  }
}
