/*
 * Drives the home-screen main menu. InitOnce finds child widgets by transform path, places and
 * scales them on narrow screens, loads localized button sprites and wires click handlers. OnEnter
 * and OnResume call Init, which refreshes the day and mission counters. While the tutorial is
 * unfinished, Init reads the PlayerPrefs "guidestep" value to do one of two things: lift a button
 * above the guide overlay with its own Canvas on the "popup_ui" sorting layer, or hide this view
 * and push a CompoundContext. Lib and Arena advance "guidestep", and DestroySortLayer returns
 * lifted buttons to normal sorting. Escape opens a quit dialog whose buttons call ConfirmCallBack
 * or CancelCallBack.
 */
using UnityEngine.UI;
using UnityEngine;
using ZendaRa;
using ZendaRa.StrategyGameKit;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class HomeSceneMainMenuView : BaseView {

    /// <summary>
    /// Set in OnEnable and cleared only in OnDestroy, so it still points at this view while the
    /// view is disabled behind another context.
    /// </summary>
    public static HomeSceneMainMenuView Instance;

    private Text dayText;
    private Button libButton;
    private Button arenaButton;
    private Button setupButton;
    private Button missionButton;
    private Button googlePlayButton;
    private Button buyCoinButton;

    /// <summary>
    /// Scratch value reused for each Resources.Load path in InitOnce.
    /// </summary>
    string path;

    Image libImage;
    Image arenaImage;
    Image setupImage;
    Image missionImage;
    Image googlePlayImage;

    /// <summary>
    /// Shows mission progress on the arena button, filled in by Init.
    /// </summary>
    Text displayWave;

    void OnEnable()
    {
        Instance = this;
        // The delegates built here are passed to the quit dialog in Update. The matching removal
        // in OnDisable keeps one copy per enable; without it, each re-enable would add another
        // copy.
        confirmEvent += ConfirmCallBack;
        cancelEvent += CancelCallBack;
    }

    void OnDisable()
    {
        confirmEvent -= ConfirmCallBack;
        cancelEvent -= CancelCallBack;
    }

    void OnDestroy() {
        Instance = null;
    }

    /// <summary>
    /// Assigned only when GuideManager.Instance exists. If the tutorial is already done, InitOnce
    /// destroys the object, and Unity's overloaded null check then makes the later guideCanvas !=
    /// null test in Lib false.
    /// </summary>
    private GameObject guideCanvas;

    /// <summary>
    /// Each Find path is relative to this transform. A renamed or missing child makes Find return
    /// null, and the chained GetComponent then throws.
    /// </summary>
    public override void InitOnce()
    {
        base.InitOnce();

        dayText = transform.Find("Image_survive/days").GetComponent<Text>();

        googlePlayButton = transform.Find("googleplay").GetComponent<Button>();
        arenaButton = transform.Find("arena").GetComponent<Button>();
        setupButton = transform.Find("setup").GetComponent<Button>();
        missionButton = transform.Find("mission").GetComponent<Button>();
        libButton = transform.Find("lib").GetComponent<Button>();

        buyCoinButton = transform.Find("Image_gold/Button").GetComponent<Button>();

        libImage = transform.Find("lib/Image").GetComponent<Image>();
        arenaImage = transform.Find("arena/Image").GetComponent<Image>();
        setupImage = transform.Find("setup/Image").GetComponent<Image>();
        missionImage = transform.Find("mission/Image").GetComponent<Image>();
        googlePlayImage = transform.Find("googleplay/Image").GetComponent<Image>();

        displayWave = transform.Find("arena/Text").GetComponent<Text>();

        // Below a DeviceAspect of 1.35, the five buttons get fixed anchored positions and 0.8
        // scale. At 1.35 and above, the prefab layout is kept.
        if (Utility.DeviceAspect < 1.35f)
        {
            setupButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(-211f,81f,0f);
            setupButton.transform.localScale = Vector3.one * 0.8f;

            arenaButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(2 , -225f, 0f);
            arenaButton.transform.localScale = Vector3.one * 0.8f;

            libButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(146, -232f, 0f);
            libButton.transform.localScale = Vector3.one * 0.8f;

            missionButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(-216, -174f, 0f);
            missionButton.transform.localScale = Vector3.one * 0.8f;

            googlePlayButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(137, -288f, 0f);
            googlePlayButton.transform.localScale = Vector3.one * 0.8f;
        }
        
        if(GuideManager.Instance != null)
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install counts as
            // tutorial unfinished. GameObject.Find only returns active objects.
            if (PlayerPrefs.GetInt("guide") == 0) { 
                guideCanvas = GameObject.Find("GuideCanvas").gameObject;         
            }
            else
            {
                guideCanvas = GameObject.Find("GuideCanvas").gameObject;
                Destroy(guideCanvas);
            }
        }        

        // Only CN uses the cn folder; every other language falls back to en. SetNativeSize resizes
        // each Image to its new sprite, because localized art differs in size.
        if(LTLocalization.LanguageType == LanguageType.CN) {
            path = "language/cn/Arena";
            arenaImage.sprite = Resources.Load<Sprite>(path);
            arenaImage.SetNativeSize();
            path = "language/cn/hunting";
            missionImage.sprite = Resources.Load<Sprite>(path);
            missionImage.SetNativeSize();
            path = "language/cn/lab";
            libImage.sprite = Resources.Load<Sprite>(path);
            libImage.SetNativeSize();
            path = "language/cn/ranklist";
            googlePlayImage.sprite = Resources.Load<Sprite>(path);
            googlePlayImage.SetNativeSize();
            path = "language/cn/setting";
            setupImage.sprite = Resources.Load<Sprite>(path);
            setupImage.SetNativeSize();
        } else {
            path = "language/en/Arena";
            arenaImage.sprite = Resources.Load<Sprite>(path);
            arenaImage.SetNativeSize();
            path = "language/en/hunting";
            missionImage.sprite = Resources.Load<Sprite>(path);
            missionImage.SetNativeSize();
            path = "language/en/lab";
            libImage.sprite = Resources.Load<Sprite>(path);
            libImage.SetNativeSize();
            path = "language/en/ranklist";
            googlePlayImage.sprite = Resources.Load<Sprite>(path);
            googlePlayImage.SetNativeSize();
            path = "language/en/setting";
            setupImage.sprite = Resources.Load<Sprite>(path);
            setupImage.SetNativeSize();
        }

        // Called only here because AddListener stacks; calling it again would fire every handler
        // twice per click.
        OnButtonClick();
    }



    /// <summary>
    /// Init runs on each entry so the counters and tutorial state reflect the latest profile.
    /// </summary>
    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        Init();

    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
    }

    public override void OnPause(BaseContext context)
    {
        base.OnPause(context);
    }

    /// <summary>
    /// Lib and several Init branches deactivate this GameObject before pushing CompoundContext, so
    /// resume must reactivate it. Because the block below runs after Init, libButton always ends a
    /// resume with an enabled Canvas that has overrideSorting off, plus an enabled raycaster.
    /// </summary>
    public override void OnResume(BaseContext context)
    {
        base.OnResume(context);
        gameObject.SetActive(true);
        Init();
        if (libButton.gameObject.GetComponent<Canvas>() == null)
            libButton.gameObject.AddComponent<Canvas>().overrideSorting = false;
        else
        {
            libButton.gameObject.GetComponent<Canvas>().enabled = true;
            libButton.gameObject.GetComponent<Canvas>().overrideSorting = false;
        }

        if (libButton.gameObject.GetComponent<GraphicRaycaster>() == null)
        {
            libButton.gameObject.AddComponent<GraphicRaycaster>();
        }
        else
        {
            libButton.gameObject.GetComponent<GraphicRaycaster>().enabled = true;
        }

    }

    /// <summary>
    /// Refreshes the displayed counters, then applies the tutorial step when GuideManager exists.
    /// </summary>
    void Init()
    {
        int currentDay = StrategyGameData.Instance.profile.AccumulatedDay;
        // Both counters are zero-based: AccumulatedDay 0 shows "1", and MissionDay 2 with 10
        // stages shows "3/10".
        dayText.text = (currentDay + 1) + string.Empty;

        int currentMissionNum = StrategyGameData.Instance.profile.MissionDay;
        int allMissionNum = StrategyGameData.Instance.stageDataList.Count;

        displayWave.text = (currentMissionNum + 1) + "/" + allMissionNum;

        if(GuideManager.Instance != null)
        {
            if (PlayerPrefs.GetInt("guide") == 0)
            {
                // Step 2 lifts the arena button. Steps 4, 5 and 6 hide the view and open the
                // compound view. Step 3 depends on scene history. Step 1 hides the view and starts
                // the lib guide. Any other value, 0 included, lifts the lib button.
                if (PlayerPrefs.GetInt("guidestep") == 2)
                {
                    GuideManager.Instance.OnArenaStep();
                    // A Canvas with overrideSorting on the "popup_ui" layer draws the button above
                    // the guide overlay. The GraphicRaycaster is needed because a nested Canvas
                    // only receives clicks through its own raycaster.
                    if (arenaButton.gameObject.GetComponent<Canvas>() == null)
                        arenaButton.gameObject.AddComponent<Canvas>();
                    arenaButton.gameObject.GetComponent<Canvas>().overrideSorting = true;
                    arenaButton.gameObject.GetComponent<Canvas>().sortingLayerName = "popup_ui";
                    arenaButton.gameObject.AddComponent<GraphicRaycaster>();
                }
                else if (PlayerPrefs.GetInt("guidestep") == 6)
                {
                    gameObject.SetActive(false);
                    ContextManager.Instance.Push(new CompoundContext());
                }
                else if(PlayerPrefs.GetInt("guidestep") == 5)
                {
                    gameObject.SetActive(false);
                    ContextManager.Instance.Push(new CompoundContext());
                }
                else if (PlayerPrefs.GetInt("guidestep") == 4)
                {
                    gameObject.SetActive(false);
                    ContextManager.Instance.Push(new CompoundContext());
                }
                else if (PlayerPrefs.GetInt("guidestep") == 3)
                {
                    // The branches are tested in order and the first match wins: coming back from
                    // the fight scene, then being in the home scene, then having come from the
                    // home scene.
                    if (SMSceneManager.Instance.LastScene == SceneType.FIGHTSCENE)
                    {
                        if (libButton.gameObject.GetComponent<Canvas>() == null)
                            libButton.gameObject.AddComponent<Canvas>();
                        libButton.gameObject.GetComponent<Canvas>().overrideSorting = true;
                        libButton.gameObject.GetComponent<Canvas>().sortingLayerName = "popup_ui";
                        libButton.gameObject.AddComponent<GraphicRaycaster>();
                    }
                    else if (SMSceneManager.Instance.CurrentScene == SceneType.HOMESCENE)
                    {
                        // A "uicompound12" value of 1 skips lifting the button and goes straight
                        // to the compound view with the merge guide.
                        if (PlayerPrefs.GetInt("uicompound12") == 1)
                        {
                            gameObject.SetActive(false);
                            GuideManager.Instance.OnLibClickForMerge();
                            ContextManager.Instance.Push(new CompoundContext());
                        }
                        else
                        {
                            if (libButton.gameObject.GetComponent<Canvas>() == null)
                                libButton.gameObject.AddComponent<Canvas>();
                            libButton.gameObject.GetComponent<Canvas>().overrideSorting = true;
                            libButton.gameObject.GetComponent<Canvas>().sortingLayerName = "popup_ui";
                            libButton.gameObject.AddComponent<GraphicRaycaster>();
                        }
                    }
                    else if (SMSceneManager.Instance.LastScene == SceneType.HOMESCENE)
                    {
                        gameObject.SetActive(false);
                        GuideManager.Instance.OnLibClickForMerge();
                        ContextManager.Instance.Push(new CompoundContext());
                    }
                }
                else if (PlayerPrefs.GetInt("guidestep") == 1)
                {
                    gameObject.SetActive(false);
                    GuideManager.Instance.OnLibClick();
                    ContextManager.Instance.Push(new CompoundContext());
                }
                else
                {
                    if (libButton.gameObject.GetComponent<Canvas>() == null)
                        libButton.gameObject.AddComponent<Canvas>();
                    libButton.gameObject.GetComponent<Canvas>().overrideSorting = true;
                    libButton.gameObject.GetComponent<Canvas>().sortingLayerName = "popup_ui";
                    libButton.gameObject.AddComponent<GraphicRaycaster>();
                }
            }
            else
            {
                // Once the tutorial is done, libButton keeps its Canvas but sorts normally with
                // its parent.
                if (libButton.gameObject.GetComponent<Canvas>() == null)
                    libButton.gameObject.AddComponent<Canvas>().overrideSorting = false;
                else
                {
                    libButton.gameObject.GetComponent<Canvas>().enabled = true;
                    libButton.gameObject.GetComponent<Canvas>().overrideSorting = false;
                }
                libButton.gameObject.AddComponent<GraphicRaycaster>();
            }            
        }        
    }

    private void Update()
    {
        // The quit dialog (text key "49", two buttons) opens only after the tutorial is finished.
        // The interstitial request is made on every Escape press, tutorial or not.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
             
            if(PlayerPrefs.GetInt("guide") != 0) { 
                ContextManager.Instance.Push(new UiCommonViewContext("49", confirmEvent, cancelEvent, UiLayoutType.normal_twoBtn));
            }
            PluginManager.Instance.RequestInterstitial(AdsPosition.GameEnd);
        }

    }

    void OnButtonClick()
    {
        buyCoinButton.onClick.AddListener(BuyCoin);
        googlePlayButton.onClick.AddListener(DisplayGooglePlay);
        setupButton.onClick.AddListener(Setup);
        libButton.onClick.AddListener(Lib);
        arenaButton.onClick.AddListener(Arena);
        missionButton.onClick.AddListener(Bounty);
    }

    /// <summary>
    /// Combined with the callbacks in OnEnable and handed to the dialog context as its button
    /// actions.
    /// </summary>
    public UnityAction confirmEvent;
    public UnityAction cancelEvent;

    public void ConfirmCallBack()
    {
        AudioManager.Instance.StopMusic();
        // Music is stopped first, then the process is terminated at once.
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    public void CancelCallBack()
    {
        // Pops the top context, which is the quit dialog pushed from Update.
        ContextManager.Instance.Pop();
    }

        

    void BuyCoin()
    {
        AudioManager.Instance.PlayTone(ToneType.UI_Click);
        // Records that the coin view was opened from the home button, before pushing it.
        HomeSceneManager.Instance.lastViewEnterType = LastViewEnterType.HomeButton;
        ContextManager.Instance.Push(new BuyCoinContext());
    }

    void DisplayGooglePlay()
    {
        AudioManager.Instance.PlayTone(ToneType.UI_Click);
        PluginManager.Instance.ShowLeaderBoard();
    }

    void Setup()
    {
        AudioManager.Instance.PlayTone(ToneType.UI_Click);
        ContextManager.Instance.Push(new SettingContext());
    }

    void Lib()
    {
        AudioManager.Instance.PlayTone(ToneType.UI_Click);
        // During the tutorial, the guide canvas is shown and the step decides which guide call
        // runs. Coming back from the fight scene with a stored step forces step 3. Step 0 advances
        // to 1. The scene check is tested before the step value.
        if (GuideManager.Instance != null) { 
            if (PlayerPrefs.GetInt("guide") == 0) {
                guideCanvas.SetActive(true);
                if (SMSceneManager.Instance.LastScene == SceneType.FIGHTSCENE)
                {
                    if (PlayerPrefs.HasKey("guidestep"))
                    {
                        PlayerPrefs.SetInt("guidestep", 3);
                        GuideManager.Instance.OnLibClickForMerge();
                    }
                }                
                else if (PlayerPrefs.GetInt("guidestep") == 3)
                {
                    GuideManager.Instance.OnLibClickForMerge();
                }
                else if (PlayerPrefs.GetInt("guidestep") == 2)
                {
                    GuideManager.Instance.OnCompoundReturn();
                }
                else if (PlayerPrefs.GetInt("guidestep") == 1)
                {
                    GuideManager.Instance.OnLibClick();
                }
                else if (PlayerPrefs.GetInt("guidestep") == 0)
                {
                    PlayerPrefs.SetInt("guidestep", 1);
                    GuideManager.Instance.OnLibClick();
                }
            }
            else if (guideCanvas != null)
            {
                guideCanvas.SetActive(false);
            }
        }
        // Every path ends here: the menu hides and the compound view opens. OnResume later
        // reactivates the menu.
        gameObject.SetActive(false);
        ContextManager.Instance.Push(new CompoundContext());
    }

    void Arena()
    {
        // Written before the team check, so even a rejected click sets the tutorial to step 3.
        PlayerPrefs.SetInt("guidestep", 3);
        AudioManager.Instance.PlayTone(ToneType.UI_Click);

        //首先检查角色数组 如果是什么都没有的时候会提示您要右小数量的角色才可以进入任务和竞技场
        string[] teams = StrategyGameData.Instance.profile.CurrentPlayerTeam;
        // Four team slots are read, with "-1" marking an empty slot; the array needs at least four
        // entries. If all four are empty, toast "98" is shown and no scene loads.
        if (teams[0] == "-1" && teams[1] == "-1" && teams[2] == "-1" && teams[3] == "-1") {
            ContextManager.Instance.Push(new ToastContext(LTLocalization.GetText("98"), ToastStyle.JUMP));
            return;
        }

        // Game mode must be set before LoadScreen so the fight scene starts the main mission.
        StrategyGameData.Instance.missionConfig.currentGameMode = GameMode.MainMission;
        SMSceneManager.Instance.LoadScreen(SceneType.FIGHTSCENE);
    }

    void Bounty()
    {
        AudioManager.Instance.PlayTone(ToneType.UI_Click);

        //首先检查角色数组 如果是什么都没有的时候会提示您要右小数量的角色才可以进入任务和竞技场
        string[] teams = StrategyGameData.Instance.profile.CurrentPlayerTeam;
        if (teams[0] == "-1" && teams[1] == "-1" && teams[2] == "-1" && teams[3] == "-1")
        {
            ContextManager.Instance.Push(new ToastContext(LTLocalization.GetText("98"), ToastStyle.JUMP));
            return;
        }


        // Same empty-team guard as Arena, but it starts Hunt mode and leaves "guidestep"
        // unchanged.
        StrategyGameData.Instance.missionConfig.currentGameMode = GameMode.Hunt;
        SMSceneManager.Instance.LoadScreen(SceneType.FIGHTSCENE);

    }

    /// <summary>
    /// Keeps the Canvas and raycaster components but turns overrideSorting off, so buttons return
    /// to their parent's draw order. At guidestep 2 both arena and lib are reset; at any other step
    /// only lib is.
    /// </summary>
    public void DestroySortLayer() {
        if(PlayerPrefs.GetInt("guidestep") != 2)
        {
            if (libButton.gameObject.GetComponent<GraphicRaycaster>() != null)
            {
                libButton.gameObject.GetComponent<GraphicRaycaster>().enabled = true;
            }
            if (libButton.gameObject.GetComponent<Canvas>() != null)
            {
                libButton.gameObject.GetComponent<Canvas>().enabled = true;
                libButton.gameObject.GetComponent<Canvas>().overrideSorting = false;
            }
        }
        else
        {
            if (arenaButton.gameObject.GetComponent<GraphicRaycaster>() != null)
            {
                arenaButton.gameObject.GetComponent<GraphicRaycaster>().enabled = true;
            }
            if (arenaButton.gameObject.GetComponent<Canvas>() != null)
            {
                arenaButton.gameObject.GetComponent<Canvas>().enabled = true;
                arenaButton.gameObject.GetComponent<Canvas>().overrideSorting = false;
            }
            if (libButton.gameObject.GetComponent<GraphicRaycaster>() != null)
            {
                libButton.gameObject.GetComponent<GraphicRaycaster>().enabled = true;
            }
            if (libButton.gameObject.GetComponent<Canvas>() != null)
            {
                libButton.gameObject.GetComponent<Canvas>().enabled = true;
                libButton.gameObject.GetComponent<Canvas>().overrideSorting = false;
            }
        }

        // When "guideskip" is 1, the lib reset is applied as well, whatever the step.
        if (PlayerPrefs.GetInt("guideskip") == 1)
        {
            if (libButton.gameObject.GetComponent<GraphicRaycaster>() != null)
            {
                libButton.gameObject.GetComponent<GraphicRaycaster>().enabled = true;
            }
            if (libButton.gameObject.GetComponent<Canvas>() != null)
            {
                libButton.gameObject.GetComponent<Canvas>().enabled = true;
                libButton.gameObject.GetComponent<Canvas>().overrideSorting = false;
            }
        }

    }
}
