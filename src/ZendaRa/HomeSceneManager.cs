/*
 * Bootstraps the home scene. Start initializes the context and UI managers and pushes the main
 * menu context. Enabling and disabling the object start and stop the home music. lastViewEnterType
 * holds the entry source that menu handlers set before opening views.
 */
using UnityEngine;
using UnityEngine.UI;
using ZendaRa.StrategyGameKit;
using LitJson;

namespace ZendaRa
{
    public class HomeSceneManager : MonoBehaviour
    {
        public Color maskColor;

        public static HomeSceneManager Instance;
        private float screenWidthInWorld;
        private Vector2 screenLimit;

        [HideInInspector]
        public LastViewEnterType lastViewEnterType;

        void Awake()
        {
            Instance = this;
        }



        void OnDestroy()
        {
            Instance = null;
        }

        private void Start()
        {
            Init();
        }

        public void Init()
        {

            // Both managers are initialized before the push so the main menu context has a UI to
            // show in.
            Singleton<ContextManager>.Instance.Init();
            Singleton<UIManager>.Instance.Init();

            Singleton<ContextManager>.Instance.Push(new HomeSceneMainMenuContext());  //推入主菜单Context

        }

        void OnEnable()
        {
            AudioManager.Instance.PlayMusic(MusicType.Music_HomeScene);
        }

        void OnDisable()
        {
            AudioManager.Instance.StopMusic();
        }

        

    }
}
