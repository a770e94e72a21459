using UnityEngine.SceneManagement;

namespace ZendaRa
{
    public enum SceneType
    {
        HOMESCENE,
        FIGHTSCENE
    }

    /// <summary>
    /// Loads the game's scenes and remembers the one before. The game starts in the home scene.
    /// </summary>
    public class SMSceneManager : Singleton<SMSceneManager>
    {
        public SceneType CurrentScene { get; private set; }
        public SceneType LastScene { get; private set; }

        public SMSceneManager()
        {
            CurrentScene = SceneType.HOMESCENE;
            LastScene = SceneType.HOMESCENE;
        }

        public void LoadScreen(SceneType sceneType)
        {
            LastScene = CurrentScene;
            CurrentScene = sceneType;
            SceneManager.LoadScene(sceneType == SceneType.HOMESCENE ? "HomeScene" : "FightScene");
        }
    }
}
