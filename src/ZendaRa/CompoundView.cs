/*
 * Runs the screen where two owned characters are combined into a new one. Every occupied slot is a
 * PlayerPrefs string key holding a character id: Bag_1 to Bag_12 across two bag pages, Compound_1
 * and Compound_2 for the two materials, and Team_1 to Team_4. SitInTheRightSeat rebuilds all icon
 * objects from those keys after each change. The material pair is matched in either order against
 * composeList to get the result id, success rate and gold price. A merge plays a Spine animation
 * on skeletonGraphic, and its timeline events, handled in ActionListener, spawn the result icon,
 * charge gold, delete both materials and fly the icon to the first free team or bag slot when one
 * exists. InitOnce must run before OnEnter, because it resolves the child objects and the
 * composeList that the lookups read; a tutorial step stored under guidestep lifts chosen panels
 * above the guide overlay with extra Canvas and GraphicRaycaster components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZendaRa.StrategyGameKit;
using Spine;

namespace ZendaRa
{
    /// <summary>
    /// Screen view driven through the BaseView hooks OnEnter, OnExit, OnPause, OnResume and
    /// InitOnce. All slot contents live in PlayerPrefs rather than in fields, so each method reads
    /// the keys afresh, and any icon objects are disposable copies that can be rebuilt at any time.
    /// </summary>
    public class CompoundView : BaseView
    {
        /// <summary>
        /// Set in both Awake and OnEnable and cleared in OnDestroy. The "feizou" animation event
        /// reaches the gold panel through it rather than through this.
        /// </summary>
        public static CompoundView Instance;
        /// <summary>
        /// Cloned for every icon on the screen. The code expects an Image on the root for the head
        /// sprite, an Image on child 0 for the quality frame, and a MonsterItem component on the
        /// root.
        /// </summary>
        public GameObject monsterIconPrefab;
        /// <summary>
        /// Two anchors for the shop icons, indexed by shopIndex 0 and 1 in Instantiate, HideColor
        /// and RecoveColor; shop icons survive SitInTheRightSeat because their isShopMoster flag is
        /// set.
        /// </summary>
        public List<Transform> shopPoint;
        /// <summary>
        /// Six anchors shared by both bag pages: bagPoint[k] shows Bag_(k+1) on page 0 and
        /// Bag_(k+7) on page 1, depending on bagTapIndex.
        /// </summary>
        public List<Transform> bagPoint;
        /// <summary>
        /// Four anchors matching the keys Team_1 to Team_4 in order; CheckNearestEmptySlot always
        /// offers these before any bag slot.
        /// </summary>
        public List<Transform> teamPoint;
        /// <summary>
        /// Indexes 0 and 1 hold the two materials (Compound_1 and Compound_2); index 2 is where the
        /// merge result icon is spawned and where its flight starts.
        /// </summary>
        public List<Transform> compoundPoint;
        /// <summary>
        /// Fly targets on the two bag tab buttons, used when the result lands on the bag page that
        /// is not currently shown: index 0 for page 0 and index 1 for page 1.
        /// </summary>
        public List<Transform> bagTabspecPoint;

        //私有成员
        private List<CharacterComposeData> composeList;
        private Button craftBook;
        private Button buyCoin;
        private Button quit;
        private Button bag1tabspec;
        private Button bag2tabspec;
        /// <summary>
        /// Resolved in InitOnce from the "Sale/Image" child.
        /// </summary>
        public GameObject sellBright;

        private GameObject shopItem1;
        private GameObject shopItem2;
        /// <summary>
        /// Resolved in InitOnce; the quit button clears it before the view leaves.
        /// </summary>
        public DetailPanel detailPanel;
        private SkeletonGraphic skeletonGraphic;
        private Image preview;
        private GameObject blackMask;
        private Text cost;
        private Button remix;
        private GameObject screenMask;
        /// <summary>
        /// Resolved and initialised in InitOnce; it animates the gold total from the old value to
        /// the new one when a merge charges gold.
        /// </summary>
        public GoldPanel goldPanel;
        public Transform sale;
        public GameObject finger;
        /// <summary>
        /// Shows the localised success-rate line written by ShowRate and is cleared when a merge
        /// starts.
        /// </summary>
        public Text tip;
        /// <summary>
        /// Scratch reference to the most recently instantiated icon. It is overwritten both by the
        /// "bianliang" event and by SitInTheRightSeat, so it is not a stable handle.
        /// </summary>
        private GameObject item;
        /// <summary>
        /// The merge result icon. It is created by "bianliang", routed by "feizou", moved each
        /// frame by Update while flying, and reparented by WaitSecond or WaitSecondTabspec.
        /// </summary>
        private MonsterItem monsterItem;
        /// <summary>
        /// Current flight target read by Update's interpolation and by WaitSecond; for a result
        /// that goes to the hidden bag page it is the tab anchor, not the real slot.
        /// </summary>
        private Transform slot;

        /// <summary>
        /// Latched by Update on the first held frame over a shop spawn area and released on
        /// mouse-up, so RecoveColor runs once per press instead of every frame.
        /// </summary>
        private bool borning;
        /// <summary>
        /// Subscribed to BuyCoin in OnEnable and passed to the two-button dialog shown when gold is
        /// short; OnDisable removes it, so handlers never stack across enable cycles.
        /// </summary>
        public UnityAction confirmEvent;
        /// <summary>
        /// Subscribed to CancelCallBack, which pops the top context; it is handed to the same
        /// two-button dialog as the cancel action.
        /// </summary>
        public UnityAction cancelEvent;
        /// <summary>
        /// Resources folder prefix; a model id is appended to it to load the head sprite, so each
        /// model id needs a sprite of that exact name under this path.
        /// </summary>
        private string headIconPath = "Texture/HeadIcon/";
        
        //引导的一些属性
        private GameObject guideCanvas;
        private GameObject shopPanel;
        private GameObject teamPanel;
        private GameObject compoundPanel;
        /// <summary>
        /// Parent for icons being dragged or parked. SitInTheRightSeat destroys all its children,
        /// and the guide code gives it its own Canvas so those icons draw above the overlay.
        /// </summary>
        public Transform itemCache;
        /// <summary>
        /// Makes Update's switch to guide step 5 happen only once per view instance, even though
        /// its condition stays true on every later frame.
        /// </summary>
        private bool isOnce=true;
        /// <summary>
        /// Checked by Update only at guide step 3 once all four team keys exist; while it is true,
        /// Update returns before reaching the flight interpolation.
        /// </summary>
        private bool initOnce=true;
        private GameObject lib1Obj;
        private GameObject lib2Obj;
        private GameObject libviewlib1;
        private GameObject libviewlib2;
        /// <summary>
        /// Start positions of the guide's team hint objects, captured before CombatFingerAni
        /// starts, so every loop restarts from the same place instead of from where the last move
        /// ended.
        /// </summary>
        private Vector3 libviewlib1Pos;
        private Vector3 libviewlib2Pos;
        /// <summary>
        /// Start positions of the guide's material hint objects, captured before CompoundFingerAni
        /// starts for the same reset on every loop.
        /// </summary>
        private Vector3 lib1ObjPos;
        private Vector3 lib2ObjPos;
        
        /// <summary>
        /// True while Update is interpolating monsterItem toward slot; it is set by each routing
        /// branch of "feizou" and cleared when the x distance drops below 0.03.
        /// </summary>
        private bool flying;
        /// <summary>
        /// World x and y being interpolated, seeded from compoundPoint[2] at the start of a flight;
        /// z is forced to 0 each frame.
        /// </summary>
        private float lerpPositionX;
        private float lerpPositionY;

        private GameObject x;
        private Outline bag1;
        private Outline bag2;
        /// <summary>
        /// Selected bag page, 0 or 1. It decides which six of the twelve bag keys bagPoint displays
        /// and is persisted under "bagIndex" so the page survives leaving the screen.
        /// </summary>
        public int bagTapIndex;
        /// <summary>
        /// Reloaded on each SwitchTabspecImage call; the tab whose index equals bagTapIndex gets
        /// element 1 and the other tab gets element 0.
        /// </summary>
        private Sprite[] tabspecSprites;
        /// <summary>
        /// Outline colour given to the label of the tab that matches bagTapIndex; blue goes to the
        /// other tab.
        /// </summary>
        private Color yellow = new Color(0.4862745f, 0.24705882f, 0f);
        private Color blue = new Color(0f, 0.32156864f, 0.49411765f);
        /// <summary>
        /// Price passed to StartCompound. The value -1 tells "feizou" to deduct the recipe gold
        /// from the profile itself; any other value only drives the gold panel's counting
        /// animation.
        /// </summary>
        private int goldCost;

        /// <summary>
        /// Runs on every activation, including the SetActive(true) in OnEnter, so music is
        /// restarted each time the view becomes visible.
        /// </summary>
        private void OnEnable()
        {
            Instance = this;

            confirmEvent += BuyCoin;
            cancelEvent += CancelCallBack;

            AudioManager.Instance.StopMusic();
            AudioManager.Instance.PlayMusic(MusicType.Music_CompoundView);
        }

        /// <summary>
        /// Removing exactly what OnEnable added keeps each handler subscribed once, however often
        /// the view is toggled.
        /// </summary>
        private void OnDisable()
        {

            confirmEvent -= BuyCoin;
            cancelEvent -= CancelCallBack;
        }

        private void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            
        }

        void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// Applies bagTapIndex to both tab buttons and saves it. For example, with bagTapIndex 1,
        /// Bag2Tabspec gets sprite 1 and the yellow outline, Bag1Tabspec gets sprite 0 and blue,
        /// and "bagIndex" becomes 1. Any value other than 0 or 1 only reloads the sprite array. It
        /// relies on bag1tabspec, bag2tabspec, bag1 and bag2 set in InitOnce.
        /// </summary>
        void SwitchTabspecImage()
        {
            tabspecSprites = MonsterCraftGameData.Instance.UISpriteArray.TabspecSpriteArray;
            if (bagTapIndex == 0)
            {
                bag1tabspec.GetComponent<Image>().sprite = tabspecSprites[1];
                bag2tabspec.GetComponent<Image>().sprite = tabspecSprites[0];
                bag1.effectColor = yellow;
                bag2.effectColor = blue;
                PlayerPrefs.SetInt("bagIndex",0);
            }
            if (bagTapIndex == 1)
            {
                bag1tabspec.GetComponent<Image>().sprite = tabspecSprites[0];
                bag2tabspec.GetComponent<Image>().sprite = tabspecSprites[1];
                bag1.effectColor = blue;
                bag2.effectColor = yellow;
                PlayerPrefs.SetInt("bagIndex",1);
            }
        }

        /// <summary>
        /// Entry sequence: restore the saved bag page, copy the profile team into Team_n keys,
        /// refresh the recipe preview, then rebuild every icon. Keeping this order matters, because
        /// SitInTheRightSeat reads the Team keys written just before it.
        /// </summary>
        public override void OnEnter(BaseContext context)
        {
            base.OnEnter(context);
            goldPanel.tip.DestroyAll();          
            this.gameObject.SetActive(true);


            // First visit has no saved page, so page 0 is stored and used.
            if (!PlayerPrefs.HasKey("bagIndex"))
            {
                PlayerPrefs.SetInt("bagIndex",0);
                bagTapIndex = 0;
            }
            else
            {
                bagTapIndex = PlayerPrefs.GetInt("bagIndex");
            }
            SwitchTabspecImage();

            //此处重新检查一下player当前队伍是否为空，如果不为空，就保存到PlayerPrefs
            string[] currentTeam = StrategyGameData.Instance.profile.CurrentPlayerTeam;
            // Any team array shorter than four is replaced by four "-1" entries, so the fixed
            // indexes 0 to 3 below stay in range.
            if (currentTeam.Length < 4)
            {
                currentTeam = new string[]
                {
                    "-1",
                    "-1",
                    "-1",
                    "-1"
                };
            }
            // Only real ids are copied; a "-1" entry leaves any existing Team key untouched rather
            // than deleting it, so a key left from earlier stays in PlayerPrefs.
            if (!currentTeam[0].Equals("-1"))
            {
                PlayerPrefs.SetString("Team_1",currentTeam[0]);
            }
            if (!currentTeam[1].Equals("-1"))
            {
                PlayerPrefs.SetString("Team_2",currentTeam[1]);
            }
            if (!currentTeam[2].Equals("-1"))
            {
                PlayerPrefs.SetString("Team_3",currentTeam[2]);
            }
            if (!currentTeam[3].Equals("-1"))
            {
                PlayerPrefs.SetString("Team_4",currentTeam[3]);
            }

            //检查是否有配方
            if (GetModelIdByCompoundMaterial().Equals(String.Empty))
            {
                //没有配方
                ShowCompoundPreview(false,String.Empty);
            }
            else
            {
                // The lookup runs a second time to get the result id; the preview loads its head
                // sprite and price from that id.
                ShowCompoundPreview(true,GetModelIdByCompoundMaterial());
            }

            // Rebuilds the bag, compound and team icons from PlayerPrefs so the screen matches the
            // keys just written.
            SitInTheRightSeat();
            // Restarts the hint animation on the finger; whether it is visible is decided by its
            // Image, which InitOnce and StartCompound toggle.
            finger.GetComponent<Animator>().Play("FingerMove");
            AudioManager.Instance.StopMusic();
            AudioManager.Instance.PlayMusic(MusicType.Music_CompoundView);
        }

        /// <summary>
        /// Hides the whole view after the base hook runs; OnDisable then removes the dialog
        /// handlers.
        /// </summary>
        public override void OnExit(BaseContext context)
        {
            base.OnExit(context);
            this.gameObject.SetActive(false);
        }

        public override void OnPause(BaseContext context)
        {
            base.OnPause(context);
        }

        /// <summary>
        /// At guide step 100, turns back on any Canvas and GraphicRaycaster that the guide code
        /// added. The craft book canvas returns to the "UI" layer at order -1, so it no longer
        /// draws above its siblings.
        /// </summary>
        public override void OnResume(BaseContext context)
        {
            base.OnResume(context);
            if(PlayerPrefs.GetInt("guidestep")==100)
            {
                if(this.craftBook.gameObject.GetComponent<GraphicRaycaster>()!=null)
                {
                    this.craftBook.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                }
                if(this.craftBook.GetComponent<Canvas>()!=null)
                {
                    this.craftBook.GetComponent<Canvas>().enabled=true;
                    this.craftBook.GetComponent<Canvas>().sortingLayerName="UI";
                    this.craftBook.GetComponent<Canvas>().sortingOrder=-1;
                }
                if(this.teamPanel.gameObject.GetComponent<GraphicRaycaster>()!=null)
                {
                    this.teamPanel.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                }
                if(this.itemCache.gameObject.GetComponent<GraphicRaycaster>()!=null)
                {
                    this.itemCache.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                }
                if(this.teamPanel.GetComponent<Canvas>()!=null)
                {
                    this.teamPanel.GetComponent<Canvas>().enabled=true;
                }
                if(this.itemCache.GetComponent<Canvas>()!=null)
                {
                    this.itemCache.GetComponent<Canvas>().enabled=true;
                }
            }
        }

        /// <summary>
        /// Resolves every child by hierarchy path, so renaming or moving a child in the prefab
        /// makes Find return null here. It also adds all button listeners and the Spine event
        /// handler with +=, so a second call would make every click and event run twice.
        /// </summary>
        public override void InitOnce()
        {
			
            itemCache = transform.Find("ItemCache");
            craftBook = transform.Find("CraftBook").GetComponent<Button>();
            buyCoin = transform.Find("GoldPanel/Buy").GetComponent<Button>();
            quit = transform.Find("Returnmain").GetComponent<Button>();
            bag1tabspec = transform.Find("BagPanel/Bag1Tabspec").GetComponent<Button>();
            bag2tabspec = transform.Find("BagPanel/Bag2Tabspec").GetComponent<Button>();
            sellBright = transform.Find("Sale/Image").gameObject;
            detailPanel = transform.Find("DetailPanel").GetComponent<DetailPanel>();
            goldPanel = transform.Find("GoldPanel").GetComponent<GoldPanel>();
            skeletonGraphic = transform.Find("CompoundPanel/CompoundMachine").GetComponent<SkeletonGraphic>();
            preview = transform.Find("CompoundPanel/Preview").GetComponent<Image>();
            cost = transform.Find("CompoundPanel/Price").GetComponent<Text>();
            blackMask = transform.Find("CompoundPanel/BlackMask").gameObject;
            remix = transform.Find("CompoundPanel/Remix").GetComponent<Button>();
            screenMask = transform.Find("ScreenMask").gameObject;
            sale = transform.Find("Sale");
            
            shopPanel = transform.Find("ShopPanel").gameObject;
            teamPanel = transform.Find("TeamPanel").gameObject;
            compoundPanel = transform.Find("CompoundPanel").gameObject;
            finger = transform.Find("CompoundPanel/Finger").gameObject;
            tip = transform.Find("CompoundPanel/Tip").GetComponent<Text>();

            bag1 = transform.Find("BagPanel/Bag1Tabspec/Text").GetComponent<Outline>();
            bag2= transform.Find("BagPanel/Bag2Tabspec/Text").GetComponent<Outline>();

            x = transform.Find("CompoundPanel/x").gameObject;

            // Shrinks the children for narrower screens. An aspect of 1.6 (16:10) falls between
            // 1.45 and 1.61, giving scale 0.85 and moving Sale 20 units left; 1.333 (4:3) gives
            // 0.78 and 40 units; 1.777 (16:9) changes nothing. The loop skips the first and the
            // last child.
            if (Camera.main.aspect < 1.61 && Camera.main.aspect > 1.45)
            {
                for (int i = 1; i < transform.childCount-1; i++)
                {
                    transform.GetChild(i).localScale = Vector3.one *0.85f;
                }
                sale.localPosition = new Vector3(sale.localPosition.x - 20, sale.localPosition.y, sale.localPosition.z);
            }

            // The boundary 1.45 itself lands in this branch and not the previous one, since that
            // test is strictly greater than 1.45.
            if (Camera.main.aspect <= 1.45)
            {
                for (int i = 1; i < transform.childCount-1; i++)
                {
                    transform.GetChild(i).localScale = Vector3.one *0.78f;
                }
                sale.localPosition = new Vector3(sale.localPosition.x - 40, sale.localPosition.y, sale.localPosition.z);
            }

            // The gold panel is initialised before any merge can animate it.
            goldPanel.Init();
            screenMask.SetActive(false);
            // Must be assigned before any Get...ByCompoundMaterial call finds both material keys,
            // because those methods loop over this list.
            composeList = StrategyGameData.Instance.characterComposeDataList;
            
            //检查remix按钮是否可用
            if (!GetModelIdByCompoundMaterial().Equals(String.Empty) && CheckCurrentBagIsFull() != 0 && StrategyGameData.Instance.profile.Gold >= GetGoldNeedByCompoundMaterial())
            {
                // Same three conditions the remix button checks: a recipe exists,
                // CheckCurrentBagIsFull reports somewhere free, and the profile has at least the
                // recipe gold.
                finger.GetComponent<Image>().enabled = true;
            }
            else
            {
                finger.GetComponent<Image>().enabled = false;
            }
            
            #region  opration
            
            // Guide setup runs only when a GuideManager exists and "guide" is 0. Steps 3, 4, 5 and
            // 6 each lift their own set of panels; every other step value, including 0, falls into
            // the final else.
            if(GuideManager.Instance!=null&&PlayerPrefs.GetInt("guide")==0)
            {
                    if(PlayerPrefs.GetInt("guidestep")==3)
                    {

                        // Pattern repeated for each lifted panel: a nested Canvas with
                        // overrideSorting on the "popup_ui" layer draws the panel above the guide
                        // overlay, and a GraphicRaycaster is added so the lifted panel still
                        // receives clicks. An existing component is re-enabled rather than
                        // duplicated.
                        if(this.compoundPanel.GetComponent<Canvas>()==null)
                        {
                            this.compoundPanel.AddComponent<Canvas>().overrideSorting=true;
                        }
                        else
                        {
                            this.compoundPanel.GetComponent<Canvas>().enabled=true;
                            this.compoundPanel.GetComponent<Canvas>().overrideSorting=true;
                        }
                        if(this.compoundPanel.GetComponent<GraphicRaycaster>()==null)
                        {
                            this.compoundPanel.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            this.compoundPanel.GetComponent<GraphicRaycaster>().enabled=true;
                        }
                        this.compoundPanel.GetComponent<Canvas>().sortingLayerName="popup_ui";

                        if(this.teamPanel.GetComponent<Canvas>()==null)
                        {
                            this.teamPanel.AddComponent<Canvas>().overrideSorting=true;  
                        }
                        else
                        {
                            this.teamPanel.GetComponent<Canvas>().enabled=true;
                            this.teamPanel.GetComponent<Canvas>().overrideSorting=true;
                        }
                        if(this.teamPanel.GetComponent<GraphicRaycaster>()==null)
                        {
                            this.teamPanel.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            this.teamPanel.GetComponent<GraphicRaycaster>().enabled=true;      
                        }
                        this.teamPanel.GetComponent<Canvas>().sortingLayerName="popup_ui";


                        if(this.itemCache.gameObject.GetComponent<Canvas>()==null)
                        {
                            this.itemCache.gameObject.AddComponent<Canvas>().overrideSorting=true;  
                        }
                        else
                        {
                            this.itemCache.gameObject.GetComponent<Canvas>().enabled=true;
                            this.itemCache.gameObject.GetComponent<Canvas>().overrideSorting=true;
                        }
                        if(this.itemCache.gameObject.GetComponent<GraphicRaycaster>()==null)
                        {
                            this.itemCache.gameObject.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            this.itemCache.gameObject.GetComponent<GraphicRaycaster>().enabled=true;      
                        }
                        this.itemCache.gameObject.GetComponent<Canvas>().sortingLayerName="popup_ui";
                        // Order 1 puts dragged or parked icons above the compound and team panels,
                        // which share the same layer at the default order.
                        this.itemCache.gameObject.GetComponent<Canvas>().sortingOrder=1;



                        // True as soon as either material key exists, in which case the material
                        // hints are hidden and "uicompound12" is set; only with both slots empty
                        // does the hint loop start.
                        if(PlayerPrefs.HasKey("Compound_1")||PlayerPrefs.HasKey("Compound_2")||(PlayerPrefs.HasKey("Compound_1")&&PlayerPrefs.HasKey("Compound_2")))
                        {
                                 PlayerPrefs.SetInt("uicompound12",1);
                                 GuideManager.Instance.libviewlib1.SetActive(false);
                                 GuideManager.Instance.lib1Obj.SetActive(false);
                                 GuideManager.Instance.lib2Obj.SetActive(false);
                        }
                        else
                        {
                                // Positions are cached before CompoundFingerAni runs, because each
                                // loop iteration resets the hint objects to these values.
                                lib1Obj = GuideManager.Instance.lib1Obj;
                                lib2Obj = GuideManager.Instance.lib2Obj;
                                lib1ObjPos = lib1Obj.transform.position;
                                lib2ObjPos = lib2Obj.transform.position;
                              
                                this.CompoundFingerAni();
                        }
                    }
                    else if(PlayerPrefs.GetInt("guidestep")==4)
                    {
                            // Step 4 hides the home scene hint, signals the guide, and lifts only
                            // the craft book button so it is the one control above the overlay.
                            GuideManager.Instance.homeScene_lib.SetActive(false);
                            GuideManager.Instance.OnMergeDone();
                            if(this.craftBook.gameObject.GetComponent<Canvas>()==null)
                            {
                                this.craftBook.gameObject.AddComponent<Canvas>().overrideSorting=true;
                            }
                            else
                            {
                                this.craftBook.gameObject.GetComponent<Canvas>().enabled=true;
                                this.craftBook.gameObject.GetComponent<Canvas>().overrideSorting=true;
                            }
                            if(this.craftBook.gameObject.GetComponent<GraphicRaycaster>()==null)
                            {
                                this.craftBook.gameObject.AddComponent<GraphicRaycaster>();
                            }
                            else
                            {
                                this.craftBook.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                            }
                            this.craftBook.GetComponent<Canvas>().sortingLayerName="popup_ui";
                    }
                    else if(PlayerPrefs.GetInt("guidestep")==5)
                    {
                        // Step 5 lifts the quit button together with the team panel and the icon
                        // cache.
                        GuideManager.Instance.OnReturnStep();

                        if(this.quit.gameObject.GetComponent<Canvas>()==null)
                        {
                            this.quit.gameObject.AddComponent<Canvas>().overrideSorting=true;
                        }
                        else
                        {
                            this.quit.gameObject.GetComponent<Canvas>().enabled=true;
                            this.quit.gameObject.GetComponent<Canvas>().overrideSorting=true;
                        }
                        if(this.quit.gameObject.GetComponent<GraphicRaycaster>()==null)
                        {
                            this.quit.gameObject.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            this.quit.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                        }
                        this.quit.GetComponent<Canvas>().sortingLayerName="popup_ui";
                        if(this.teamPanel.gameObject.GetComponent<Canvas>()==null)
                        {
                            this.teamPanel.gameObject.AddComponent<Canvas>().overrideSorting=true;   
                        }
                        else
                        {
                            this.teamPanel.gameObject.GetComponent<Canvas>().enabled=true;
                            this.teamPanel.gameObject.GetComponent<Canvas>().overrideSorting=true;
                        }

                        if(this.teamPanel.gameObject.GetComponent<GraphicRaycaster>()==null)
                        {
                            this.teamPanel.gameObject.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            this.teamPanel.gameObject.GetComponent<GraphicRaycaster>().enabled=true;  
                        }
                        this.teamPanel.GetComponent<Canvas>().sortingLayerName="popup_ui";


                        if(this.itemCache.gameObject.GetComponent<Canvas>()==null)
                        {
                            this.itemCache.gameObject.AddComponent<Canvas>().overrideSorting=true;  
                        }
                        else
                        {
                            this.itemCache.gameObject.GetComponent<Canvas>().enabled=true;
                            this.itemCache.gameObject.GetComponent<Canvas>().overrideSorting=true;
                        }
                        if(this.itemCache.gameObject.GetComponent<GraphicRaycaster>()==null)
                        {
                            this.itemCache.gameObject.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            this.itemCache.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                        }
                        this.itemCache.gameObject.GetComponent<Canvas>().sortingLayerName="popup_ui";
                        this.itemCache.gameObject.GetComponent<Canvas>().sortingOrder=1;
                    }
                    else if(PlayerPrefs.GetInt("guidestep")==6)
                    {
                        // Step 6 lifts the same trio as step 3 (compound panel, team panel and
                        // icon cache) without starting any hint animation.
                        if(this.compoundPanel.gameObject.GetComponent<Canvas>()==null)
                        {
                            this.compoundPanel.gameObject.AddComponent<Canvas>().overrideSorting=true;
                        }
                        else
                        {
                            this.compoundPanel.gameObject.GetComponent<Canvas>().enabled=true;
                            this.compoundPanel.gameObject.GetComponent<Canvas>().overrideSorting=true;
                        }
                        if(this.compoundPanel.gameObject.GetComponent<GraphicRaycaster>()==null)
                        {
                            this.compoundPanel.gameObject.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            this.compoundPanel.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                        }
                        this.compoundPanel.GetComponent<Canvas>().sortingLayerName="popup_ui";

                        if(this.teamPanel.gameObject.GetComponent<Canvas>()==null)
                        {
                            this.teamPanel.gameObject.AddComponent<Canvas>().overrideSorting=true;   
                        }
                        else{
                            this.teamPanel.gameObject.GetComponent<Canvas>().enabled=true;
                            this.teamPanel.gameObject.GetComponent<Canvas>().overrideSorting=true;
                        }
                        if(this.teamPanel.gameObject.GetComponent<GraphicRaycaster>()==null)
                        {
                            this.teamPanel.gameObject.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            this.teamPanel.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                        }
                        this.teamPanel.GetComponent<Canvas>().sortingLayerName="popup_ui";


                        if(this.itemCache.gameObject.GetComponent<Canvas>()==null)
                        {
                            this.itemCache.gameObject.AddComponent<Canvas>().overrideSorting=true;  
                        }
                        else
                        {
                            this.itemCache.gameObject.GetComponent<Canvas>().enabled=true;
                            this.itemCache.gameObject.GetComponent<Canvas>().overrideSorting=true;
                        }
                        if(this.itemCache.gameObject.GetComponent<GraphicRaycaster>()==null)
                        {
                            this.itemCache.gameObject.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            this.itemCache.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                        }
                        this.itemCache.gameObject.GetComponent<Canvas>().sortingLayerName="popup_ui";
                        this.itemCache.gameObject.GetComponent<Canvas>().sortingOrder=1;
                    }
                    else
                    {
                        // Any other step shows the guide's skip button, lifts the shop and team
                        // panels, and loops the hint that moves from the shop toward the first two
                        // team slots.
                        GuideManager.Instance.skipGuide.gameObject.SetActive(true);
                        if(shopPanel.gameObject.GetComponent<Canvas>()==null)
                        {
                            shopPanel.gameObject.AddComponent<Canvas>().overrideSorting=true;
                        }
                        else
                        {
                            shopPanel.gameObject.GetComponent<Canvas>().enabled=true;
                            shopPanel.gameObject.GetComponent<Canvas>().overrideSorting=true;
                        }
                        if(shopPanel.gameObject.GetComponent<GraphicRaycaster>()==null)
                        {
                            shopPanel.gameObject.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            shopPanel.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                        }
                        shopPanel.GetComponent<Canvas>().sortingLayerName="popup_ui";
                        
                        // Positions are cached before CombatFingerAni starts so each loop returns
                        // the hint objects to the same place.
                        libviewlib1=GuideManager.Instance.libviewlib1;
                        libviewlib2=GuideManager.Instance.libviewlib2;

                        libviewlib1Pos=libviewlib1.transform.position;
                        libviewlib2Pos=libviewlib2.transform.position;
                        this.CombatFingerAni();
                        if(teamPanel.gameObject.GetComponent<Canvas>()==null)
                        {
                            teamPanel.gameObject.AddComponent<Canvas>().overrideSorting=true;
                        }
                        else
                        {
                            teamPanel.gameObject.GetComponent<Canvas>().enabled=true;
                            teamPanel.gameObject.GetComponent<Canvas>().overrideSorting=true;
                        }
                        if(teamPanel.gameObject.GetComponent<GraphicRaycaster>()==null)
                        {
                            teamPanel.gameObject.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            teamPanel.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                        }
                        teamPanel.GetComponent<Canvas>().sortingLayerName="popup_ui";


                        if(this.itemCache.gameObject.GetComponent<Canvas>()==null)
                        {
                            this.itemCache.gameObject.AddComponent<Canvas>().overrideSorting=true;  
                        }
                        else
                        {
                            this.itemCache.gameObject.GetComponent<Canvas>().enabled=true;
                            this.itemCache.gameObject.GetComponent<Canvas>().overrideSorting=true;
                        }
                        if(this.itemCache.gameObject.GetComponent<GraphicRaycaster>()==null)
                        {
                            this.itemCache.gameObject.AddComponent<GraphicRaycaster>();
                        }
                        else
                        {
                            this.itemCache.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                        }
                        this.itemCache.gameObject.GetComponent<Canvas>().sortingLayerName="popup_ui";
                        this.itemCache.gameObject.GetComponent<Canvas>().sortingOrder=1;
                    }

            }

              #endregion

            // Sets x active only when both material keys exist but no recipe matches them.
            CheckCompound();


            // The Spine timeline events of the merge animation drive the actual data changes, so
            // they happen in step with the animation rather than when the button is pressed.
            skeletonGraphic.AnimationState.Event += ActionListener;

            // Opens the craft book context; at guide step 4 it also removes the guide canvas,
            // since this click completes that step.
            craftBook.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.UI_Click);
                Singleton<ContextManager>.Instance.Push(new CraftBookContext());
                if(GuideManager.Instance!=null)
                {
                   if(PlayerPrefs.GetInt("guidestep")==4)
                   {
                        GuideManager.Instance.DestroyGuideCanvas();   
                   }
                }
            });

            

            // Switching the page saves it and rebuilds the icons so bagPoint shows Bag_1 to Bag_6.
            bag1tabspec.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.UI_Click);
                bagTapIndex = 0;
                SwitchTabspecImage();
                SitInTheRightSeat();
            });

            // Same for page 1, after which bagPoint shows Bag_7 to Bag_12.
            bag2tabspec.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.UI_Click);
                bagTapIndex = 1;
                SwitchTabspecImage();
                SitInTheRightSeat();
            });

			buyCoin.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.UI_Click);
                Singleton<ContextManager>.Instance.Push(new BuyCoinContext());
            });
            // Leaving requires at least one Team key. The keys are then copied into the profile
            // and the context popped; with none, a one-button dialog with text key "98" is pushed,
            // and its callback pops one context.
            quit.onClick.AddListener(() =>
            {
                detailPanel.Clear();  
                if(GuideManager.Instance!=null)
                {
                        HomeSceneMainMenuView.Instance.DestroySortLayer();
                        GuideManager.Instance.OnCompoundReturn();
                }
                if(PlayerPrefs.HasKey("Team_1")||PlayerPrefs.HasKey("Team_2")||PlayerPrefs.HasKey("Team_3")||PlayerPrefs.HasKey("Team_4"))
                {
                    this.SaveCurrentPlayerTeam();
                     AudioManager.Instance.StopMusic();
                                AudioManager.Instance.PlayMusic(MusicType.Music_HomeScene);
                                        Singleton<ContextManager>.Instance.Pop();    
                }
                else
                {
                        AudioManager.Instance.PlayTone(ToneType.UI_Warning);
                        Singleton<ContextManager>.Instance.Push(new UiCommonViewContext("98", () =>
                                                        {

                                                               Singleton<ContextManager>.Instance.Pop();
                                                               
                                                        },UiLayoutType.normal_oneBtn));
                }
            });

            // Merge entry point. It needs a matching recipe and a free slot; when gold covers the
            // price, it either starts a guaranteed merge or asks through the probability context,
            // and when gold is short it shows the buy dialog.
            remix.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.UI_Click);
                if (!GetModelIdByCompoundMaterial().Equals(String.Empty) && CheckCurrentBagIsFull() != 0)
                {
                    //检查能否扣金币
                    if (StrategyGameData.Instance.profile.Gold >= GetGoldNeedByCompoundMaterial())
                    {
                        if(GuideManager.Instance!=null)
                        {

                            if(PlayerPrefs.GetInt("guidestep")==3)
                            {
                                // At guide step 3, the merge ends that step: the craft book is
                                // lifted for the next one, while the compound panel, team panel
                                // and icon cache are put back on "UI" without override sorting.
                                GuideManager.Instance.OnMergeDone();
                                if(this.craftBook.gameObject.GetComponent<Canvas>()==null)
                                {
                                    this.craftBook.gameObject.AddComponent<Canvas>().overrideSorting=true;
                                }
                                else
                                {
                                    this.craftBook.gameObject.GetComponent<Canvas>().enabled=true;
                                    this.craftBook.gameObject.GetComponent<Canvas>().overrideSorting=true;
                                }
                                if(this.craftBook.gameObject.GetComponent<GraphicRaycaster>()==null)
                                {
                                    this.craftBook.gameObject.AddComponent<GraphicRaycaster>();
                                }
                                else
                                {
                                    this.craftBook.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                                }
                                this.craftBook.GetComponent<Canvas>().sortingLayerName="popup_ui";


                                this.compoundPanel.GetComponent<Canvas>().enabled=true;
                                this.teamPanel.GetComponent<Canvas>().enabled=true;
                                this.itemCache.GetComponent<Canvas>().enabled=true;

                                // Assumes every child of itemCache carries its own Canvas;
                                // GetComponent on a child without one would return null here.
                                for(int i=0;i<this.itemCache.childCount;i++)
                                {
                                    this.itemCache.GetChild(i).GetComponent<Canvas>().sortingLayerName="UI";
                                }
                                
                                this.compoundPanel.GetComponent<Canvas>().sortingLayerName="UI";
                                this.compoundPanel.GetComponent<Canvas>().overrideSorting=false;
                                this.teamPanel.GetComponent<Canvas>().overrideSorting=false;
                                this.itemCache.GetComponent<Canvas>().overrideSorting=false;

                               
                            }
                            
                        }

                        // A rate below 1 (for example 0.5) pushes CompoundProbabilityContext with
                        // the result id and rate, which decides the outcome itself. A rate of
                        // exactly 1 starts a successful merge at once, with goldCost -1 so the
                        // recipe price is deducted during "feizou".
                        if (GetSuccessRateByCompoundMaterial() < 1)
                        {
                                Singleton<ContextManager>.Instance.Push(new CompoundProbabilityContext(GetModelIdByCompoundMaterial(), GetSuccessRateByCompoundMaterial()));
                        }
                        else
                        {
                            StartCompound(true,-1);
                        }
                    }
                    else
                    {
                            // Not enough gold: the two-button dialog with text key "51" receives
                            // confirmEvent (buy coins) and cancelEvent (pop).
                            AudioManager.Instance.PlayTone(ToneType.UI_Warning);
                            Singleton<ContextManager>.Instance.Push(new UiCommonViewContext("51", confirmEvent, cancelEvent, UiLayoutType.normal_twoBtn));
                    }

                }
            });
            // Rebuilds slot icons, then creates both shop icons and makes them transparent until a
            // press on their spawn area. All slot highlights are cleared, and the rate text is
            // filled a frame later.
            SitInTheRightSeat();
            Instantiate(0);
            Instantiate(1);
            HideColor(0);
            HideColor(1);
            RefreshLight(false,BelongTo.NONE,-1);

            StartCoroutine("ShowRate");
        }

        /// <summary>
        /// Copies the four Team keys back into the profile, writing "-1" for each missing key; this
        /// reverses the mirroring in OnEnter. For example, with only Team_2 set to "7", the profile
        /// team becomes "-1","7","-1","-1".
        /// </summary>
        public void SaveCurrentPlayerTeam()
        {
            string[] playerTeam = new string[4];
            if (PlayerPrefs.HasKey("Team_1"))
            {
               playerTeam[0]=PlayerPrefs.GetString("Team_1");
            }
            else
            {
               playerTeam[0]="-1";
            }
            
            if (PlayerPrefs.HasKey("Team_2"))
            {
               playerTeam[1]=PlayerPrefs.GetString("Team_2");
            }
            else
            {
               playerTeam[1]="-1";
            }
            
            if (PlayerPrefs.HasKey("Team_3"))
            {
                playerTeam[2]=PlayerPrefs.GetString("Team_3");
            }
            else
            {
                playerTeam[2]="-1";
            }
            
            if (PlayerPrefs.HasKey("Team_4"))
            {
                playerTeam[3]=PlayerPrefs.GetString("Team_4");
            }
            else
            {
                playerTeam[3]="-1";
            }
            StrategyGameData.Instance.profile.CurrentPlayerTeam=playerTeam;
        }


        /// <summary>
        /// Controls x from the material keys alone: active when both are present and
        /// GetModelIdByCompoundMaterial finds no recipe, inactive otherwise, including when either
        /// slot is empty.
        /// </summary>
        public void CheckCompound()
        {
            if (GetModelIdByCompoundMaterial().Equals(String.Empty)&&PlayerPrefs.HasKey("Compound_1") && PlayerPrefs.HasKey("Compound_2"))
            {
                x.SetActive(true);
            }
            else
            {
                x.SetActive(false);
            }
        }

        /// <summary>
        /// Waits one frame before reading the rate. For example, a rate of 0.75 shows the text for
        /// key "99", a space and "75%"; the -1 returned when no recipe matches clears the text.
        /// </summary>
        IEnumerator ShowRate()
        {
            yield return null;
            float rate = GetSuccessRateByCompoundMaterial();

            if (rate != -1)
            {
                tip.text = LTLocalization.GetText("99") + " " + rate * 100f + "%";
            }
            else
            {
                tip.text = String.Empty;
            }
        }
        
        /// <summary>
        /// Marks why the buy screen was opened, so it can be checked through HomeSceneManager, then
        /// pushes the buy context.
        /// </summary>
        void BuyCoin()
        {
            HomeSceneManager.Instance.lastViewEnterType = LastViewEnterType.NoCoin;
            Singleton<ContextManager>.Instance.Push(new BuyCoinContext());
        }

        void CancelCallBack()
        {
            Singleton<ContextManager>.Instance.Pop();
        }

        /// <summary>
        /// Shows the screen mask to block input for the whole animation and hides the finger and
        /// rate text. On failure, both materials are removed and their keys deleted right away; on
        /// success, removal waits for the "feizou" event. Each call subscribes ResetAnimation,
        /// which removes itself after the first completed track.
        /// </summary>
        public void StartCompound(bool success, int goldCost)
        {
            screenMask.SetActive(true);
            finger.GetComponent<Image>().enabled = false;
            tip.text = string.Empty;

            this.goldCost = goldCost;
            
            if (success)
            {
                // Clearing the tracks first makes the queued result animation start immediately
                // instead of after whatever was playing.
                skeletonGraphic.AnimationState.ClearTracks();
                skeletonGraphic.AnimationState.Complete += ResetAnimation;
                skeletonGraphic.AnimationState.AddAnimation(0, "Successful", false, 0);
                AudioManager.Instance.PlayTone(ToneType.UI_ComposeSuccess);
            }
            else
            {
                skeletonGraphic.AnimationState.ClearTracks();
                skeletonGraphic.AnimationState.Complete += ResetAnimation;
                skeletonGraphic.AnimationState.AddAnimation(0, "Failure", false, 0);
                AudioManager.Instance.PlayTone(ToneType.UI_ComposeFail);
                StrategyGameData.Instance.characterDataConfig.RemoveCharacter(PlayerPrefs.GetString("Compound_1"));
                StrategyGameData.Instance.characterDataConfig.RemoveCharacter(PlayerPrefs.GetString("Compound_2"));
                PlayerPrefs.DeleteKey("Compound_1");
                PlayerPrefs.DeleteKey("Compound_2");
                
            }
        }

        /// <summary>
        /// Queues the idle pose after the result animation finishes, then unsubscribes so only the
        /// next StartCompound call adds it again.
        /// </summary>
        void ResetAnimation(TrackEntry entry)
        {
            skeletonGraphic.AnimationState.AddAnimation(0, "IDLE", false, 0);
            skeletonGraphic.AnimationState.Complete -= ResetAnimation;
        }
        
        /// <summary>
        /// Handles the named events fired from the merge animation. "shibai" ends a failed merge,
        /// "bianliang" spawns the result icon at compoundPoint[2], and "feizou" pays, consumes the
        /// materials and sends the icon to its slot; other event names are ignored.
        /// </summary>
        void ActionListener(TrackEntry trackEntry, Spine.Event e)
        {
            switch (e.Data.name)
            {
                case "shibai":
                    // On failure the materials were already deleted in StartCompound, so
                    // rebuilding removes their icons, unlocks input and clears the preview.
                    SitInTheRightSeat();
                    screenMask.SetActive(false);
                    ShowCompoundPreview(false,String.Empty);
                    break;
                case "bianliang":
                    ShowCompoundPreview(false,String.Empty);
                    // Read while both material keys still exist; once "feizou" deletes them, this
                    // lookup would return an empty string.
                    string modelId = GetModelIdByCompoundMaterial();
                    item = Instantiate(monsterIconPrefab, compoundPoint[2]);
                    item.transform.localPosition = Vector3.zero;
                    item.transform.localRotation = Quaternion.identity;
                    // Starts at 0.9 scale; each routing branch then tweens it to 1, or to 0 when
                    // it heads for a tab.
                    item.transform.localScale = Vector3.one*0.9f;
                    item.name = "MonsterItem";
                    item.GetComponent<Image>().sprite = Resources.Load<Sprite>(headIconPath + modelId);
                    monsterItem = item.GetComponent<MonsterItem>();
                    // The next event removes this character and gives the icon the id of a second
                    // AddCharacter call, so the icon's final id is the one assigned there.
                    monsterItem.id = StrategyGameData.Instance.characterDataConfig.AddCharacter(modelId);
                    monsterItem.transform.GetChild(0).GetComponent<Image>().sprite =
                        MonsterCraftGameData.Instance.UISpriteArray.QualityBoxSpriteArray[
                            StrategyGameData.Instance.characterDataConfig.characterDataDictionary[monsterItem.id]
                                .quality];
                    break;
                case "feizou":
                    // With goldCost -1, the recipe price is both animated and deducted; for
                    // example, 1000 gold with a price of 200 animates 1000 to 800 and stores 800.
                    // Any other goldCost only animates and leaves the profile total unchanged
                    // here.
                    if (goldCost == -1)
                    {
                        Instance.goldPanel.Play(StrategyGameData.Instance.profile.Gold,
                            StrategyGameData.Instance.profile.Gold - GetGoldNeedByCompoundMaterial());
                        StrategyGameData.Instance.profile.Gold -= GetGoldNeedByCompoundMaterial();
                    }
                    else
                    {
                        Instance.goldPanel.Play(StrategyGameData.Instance.profile.Gold,
                            StrategyGameData.Instance.profile.Gold - goldCost);
                    }

                    // Recomputed while Compound_1 and Compound_2 still exist, since they are
                    // deleted just below.
                    modelId = GetModelIdByCompoundMaterial();

                    StrategyGameData.Instance.characterDataConfig.RemoveCharacter(
                        PlayerPrefs.GetString("Compound_1"));
                    StrategyGameData.Instance.characterDataConfig.RemoveCharacter(
                        PlayerPrefs.GetString("Compound_2"));
                    PlayerPrefs.DeleteKey("Compound_1");
                    PlayerPrefs.DeleteKey("Compound_2");

                    StrategyGameData.Instance.characterDataConfig.RemoveCharacter(monsterItem.id);
                    monsterItem.id = StrategyGameData.Instance.characterDataConfig.AddCharacter(modelId);

                    // Team slots are filled first in order. With Team_1 and Team_2 set, the icon
                    // flies to teamPoint[2] and its id is stored as Team_3; WaitSecond then
                    // parents it after the 0.5 second scale tween.
                    if (!PlayerPrefs.HasKey("Team_1"))
                    {
                        slot = teamPoint[0];
                        flying = true;
                        lerpPositionX = compoundPoint[2].position.x;
                        lerpPositionY = compoundPoint[2].position.y;
                        monsterItem.transform.DOScale(1f, 0.5f);
                        PlayerPrefs.SetString("Team_1", monsterItem.id);
                        StartCoroutine("WaitSecond");
                    }
                    else if (!PlayerPrefs.HasKey("Team_2"))
                    {
                        slot = teamPoint[1];
                        flying = true;
                        lerpPositionX = compoundPoint[2].position.x;
                        lerpPositionY = compoundPoint[2].position.y;
                        monsterItem.transform.DOScale(1f, 0.5f);
                        PlayerPrefs.SetString("Team_2", monsterItem.id);
                        StartCoroutine("WaitSecond");
                    }
                    else if (!PlayerPrefs.HasKey("Team_3"))
                    {
                        slot = teamPoint[2];
                        flying = true;
                        lerpPositionX = compoundPoint[2].position.x;
                        lerpPositionY = compoundPoint[2].position.y;
                        monsterItem.transform.DOScale(1f, 0.5f);
                        PlayerPrefs.SetString("Team_3", monsterItem.id);
                        StartCoroutine("WaitSecond");
                    }
                    else if (!PlayerPrefs.HasKey("Team_4"))
                    {
                        slot = teamPoint[3];
                        flying = true;
                        lerpPositionX = compoundPoint[2].position.x;
                        lerpPositionY = compoundPoint[2].position.y;
                        monsterItem.transform.DOScale(1f, 0.5f);
                        PlayerPrefs.SetString("Team_4", monsterItem.id);
                        StartCoroutine("WaitSecond");
                    }
                    else
                    {
                        
                        
                        // Reached only when all four team keys exist, so CheckCurrentBagIsFull
                        // reports on the bag keys alone: 1 when a first-page slot is free, 2 when
                        // only the second page has room, 0 when both are full, in which case no
                        // branch runs and the icon stays where it was spawned.
                        int canBag = CheckCurrentBagIsFull();

                        if (canBag == 2)
                        {
                            if (bagTapIndex == 1)
                            {
                                slot = CheckNearestEmptySlot(1);
                                flying = true;
                                lerpPositionX = compoundPoint[2].position.x;
                                lerpPositionY = compoundPoint[2].position.y;
                                monsterItem.transform.DOScale(1f, 0.5f);
                                // With all team keys present, the slot returned is one of
                                // bagPoint; bagPoint[k] on this page is stored as Bag_(k+7), so
                                // bagPoint[2] writes Bag_9.
                                if (slot.Equals(bagPoint[0]))
                                {
                                    PlayerPrefs.SetString("Bag_7", monsterItem.id);
                                }
                                else if (slot.Equals(bagPoint[1]))
                                {
                                    PlayerPrefs.SetString("Bag_8", monsterItem.id);
                                }
                                else if (slot.Equals(bagPoint[2]))
                                {
                                    PlayerPrefs.SetString("Bag_9", monsterItem.id);
                                }
                                else if (slot.Equals(bagPoint[3]))
                                {
                                    PlayerPrefs.SetString("Bag_10", monsterItem.id);
                                }
                                else if (slot.Equals(bagPoint[4]))
                                {
                                    PlayerPrefs.SetString("Bag_11", monsterItem.id);
                                }
                                else if (slot.Equals(bagPoint[5]))
                                {
                                    PlayerPrefs.SetString("Bag_12", monsterItem.id);
                                }
                                else if (slot.Equals(compoundPoint[0]))
                                {
                                    PlayerPrefs.SetString("Compound_0", monsterItem.id);
                                }
                                else if (slot.Equals(compoundPoint[1]))
                                {
                                    PlayerPrefs.SetString("Compound_1", monsterItem.id);
                                }
                                else if (slot.Equals(teamPoint[0]))
                                {
                                    PlayerPrefs.SetString("Team_1", monsterItem.id);
                                }
                                else if (slot.Equals(teamPoint[1]))
                                {
                                    PlayerPrefs.SetString("Team_2", monsterItem.id);
                                }
                                else if (slot.Equals(teamPoint[2]))
                                {
                                    PlayerPrefs.SetString("Team_3", monsterItem.id);
                                }
                                else if (slot.Equals(teamPoint[3]))
                                {
                                    PlayerPrefs.SetString("Team_4", monsterItem.id);
                                }

                                StartCoroutine("WaitSecond");
                            }

                            // The free slot is on the hidden page 2. The icon flies to the page-2
                            // tab and shrinks to 0 while its key is written for the real slot, and
                            // WaitSecondTabspec then parks it there hidden.
                            if (bagTapIndex == 0)
                            {
                                slot = bagTabspecPoint[1];
                                Transform realSlot = CheckNearestEmptySlot(1);
                                flying = true;
                                lerpPositionX = compoundPoint[2].position.x;
                                lerpPositionY = compoundPoint[2].position.y;
                                monsterItem.transform.DOScale(0f, 0.5f);
                                // The same mapping is applied to the real slot rather than to the
                                // tab target, so the stored key points at an actual bag position.
                                if (realSlot.Equals(bagPoint[0]))
                                {
                                    PlayerPrefs.SetString("Bag_7", monsterItem.id);
                                }
                                else if (realSlot.Equals(bagPoint[1]))
                                {
                                    PlayerPrefs.SetString("Bag_8", monsterItem.id);
                                }
                                else if (realSlot.Equals(bagPoint[2]))
                                {
                                    PlayerPrefs.SetString("Bag_9", monsterItem.id);
                                }
                                else if (realSlot.Equals(bagPoint[3]))
                                {
                                    PlayerPrefs.SetString("Bag_10", monsterItem.id);
                                }
                                else if (realSlot.Equals(bagPoint[4]))
                                {
                                    PlayerPrefs.SetString("Bag_11", monsterItem.id);
                                }
                                else if (realSlot.Equals(bagPoint[5]))
                                {
                                    PlayerPrefs.SetString("Bag_12", monsterItem.id);
                                }
                                else if (realSlot.Equals(compoundPoint[0]))
                                {
                                    PlayerPrefs.SetString("Compound_0", monsterItem.id);
                                }
                                else if (realSlot.Equals(compoundPoint[1]))
                                {
                                    PlayerPrefs.SetString("Compound_1", monsterItem.id);
                                }
                                else if (realSlot.Equals(teamPoint[0]))
                                {
                                    PlayerPrefs.SetString("Team_1", monsterItem.id);
                                }
                                else if (realSlot.Equals(teamPoint[1]))
                                {
                                    PlayerPrefs.SetString("Team_2", monsterItem.id);
                                }
                                else if (realSlot.Equals(teamPoint[2]))
                                {
                                    PlayerPrefs.SetString("Team_3", monsterItem.id);
                                }
                                else if (realSlot.Equals(teamPoint[3]))
                                {
                                    PlayerPrefs.SetString("Team_4", monsterItem.id);
                                }
                                StartCoroutine("WaitSecondTabspec",realSlot);
                            }
                        }

                        // A first-page slot is free; bagPoint[k] maps to Bag_(k+1), so bagPoint[0]
                        // writes Bag_1.
                        if (canBag == 1)
                        {
                            if (bagTapIndex == 0)
                            {
                                slot = CheckNearestEmptySlot(0);
                                flying = true;
                                lerpPositionX = compoundPoint[2].position.x;
                                lerpPositionY = compoundPoint[2].position.y;
                                monsterItem.transform.DOScale(1f, 0.5f);
                                if (slot.Equals(bagPoint[0]))
                                {
                                    PlayerPrefs.SetString("Bag_1", monsterItem.id);
                                }
                                else if (slot.Equals(bagPoint[1]))
                                {
                                    PlayerPrefs.SetString("Bag_2", monsterItem.id);
                                }
                                else if (slot.Equals(bagPoint[2]))
                                {
                                    PlayerPrefs.SetString("Bag_3", monsterItem.id);
                                }
                                else if (slot.Equals(bagPoint[3]))
                                {
                                    PlayerPrefs.SetString("Bag_4", monsterItem.id);
                                }
                                else if (slot.Equals(bagPoint[4]))
                                {
                                    PlayerPrefs.SetString("Bag_5", monsterItem.id);
                                }
                                else if (slot.Equals(bagPoint[5]))
                                {
                                    PlayerPrefs.SetString("Bag_6", monsterItem.id);
                                }
                                else if (slot.Equals(compoundPoint[0]))
                                {
                                    PlayerPrefs.SetString("Compound_0", monsterItem.id);
                                }
                                else if (slot.Equals(compoundPoint[1]))
                                {
                                    PlayerPrefs.SetString("Compound_1", monsterItem.id);
                                }
                                else if (slot.Equals(teamPoint[0]))
                                {
                                    PlayerPrefs.SetString("Team_1", monsterItem.id);
                                }
                                else if (slot.Equals(teamPoint[1]))
                                {
                                    PlayerPrefs.SetString("Team_2", monsterItem.id);
                                }
                                else if (slot.Equals(teamPoint[2]))
                                {
                                    PlayerPrefs.SetString("Team_3", monsterItem.id);
                                }
                                else if (slot.Equals(teamPoint[3]))
                                {
                                    PlayerPrefs.SetString("Team_4", monsterItem.id);
                                }
                                
                                StartCoroutine("WaitSecond");
                            }    
                            // The free slot is on page 1 while page 2 is showing, so the icon
                            // flies to the page-1 tab and is stored under its real Bag_1 to Bag_6
                            // key.
                            if (bagTapIndex == 1)
                            {
                                slot = bagTabspecPoint[0];
                                Transform realSlot = CheckNearestEmptySlot(0);
                                flying = true;
                                lerpPositionX = compoundPoint[2].position.x;
                                lerpPositionY = compoundPoint[2].position.y;
                                monsterItem.transform.DOScale(0f, 0.5f);
                                if (realSlot.Equals(bagPoint[0]))
                                {
                                    PlayerPrefs.SetString("Bag_1", monsterItem.id);
                                }
                                else if (realSlot.Equals(bagPoint[1]))
                                {
                                    PlayerPrefs.SetString("Bag_2", monsterItem.id);
                                }
                                else if (realSlot.Equals(bagPoint[2]))
                                {
                                    PlayerPrefs.SetString("Bag_3", monsterItem.id);
                                }
                                else if (realSlot.Equals(bagPoint[3]))
                                {
                                    PlayerPrefs.SetString("Bag_4", monsterItem.id);
                                }
                                else if (realSlot.Equals(bagPoint[4]))
                                {
                                    PlayerPrefs.SetString("Bag_5", monsterItem.id);
                                }
                                else if (realSlot.Equals(bagPoint[5]))
                                {
                                    PlayerPrefs.SetString("Bag_6", monsterItem.id);
                                }
                                else if (realSlot.Equals(compoundPoint[0]))
                                {
                                    PlayerPrefs.SetString("Compound_0", monsterItem.id);
                                }
                                else if (realSlot.Equals(compoundPoint[1]))
                                {
                                    PlayerPrefs.SetString("Compound_1", monsterItem.id);
                                }
                                else if (realSlot.Equals(teamPoint[0]))
                                {
                                    PlayerPrefs.SetString("Team_1", monsterItem.id);
                                }
                                else if (realSlot.Equals(teamPoint[1]))
                                {
                                    PlayerPrefs.SetString("Team_2", monsterItem.id);
                                }
                                else if (realSlot.Equals(teamPoint[2]))
                                {
                                    PlayerPrefs.SetString("Team_3", monsterItem.id);
                                }
                                else if (realSlot.Equals(teamPoint[3]))
                                {
                                    PlayerPrefs.SetString("Team_4", monsterItem.id);
                                }
                                StartCoroutine("WaitSecondTabspec",realSlot);
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Writes guide step 4 on every call, whether or not the guide is running. After the tween
        /// delay it parents the icon into slot and rebuilds; the rebuild destroys that icon and
        /// recreates it from the keys just written, then unlocks input.
        /// </summary>
        IEnumerator WaitSecond()
        {
            PlayerPrefs.SetInt("guidestep",4);
            
            yield return new WaitForSeconds(0.5f);
            
            monsterItem.selfTransform = slot;
            monsterItem.transform.SetParent(slot);
            monsterItem.transform.localPosition = Vector3.zero;
            monsterItem.transform.localRotation = Quaternion.identity;
            monsterItem.transform.localScale = Vector3.one;
            SitInTheRightSeat();
            screenMask.SetActive(false);
        }

        /// <summary>
        /// Parents the icon under its real, currently hidden slot and deactivates it. The rebuild
        /// that follows destroys it, and the icon appears again once its page is selected.
        /// </summary>
        IEnumerator WaitSecondTabspec(Transform realSlot)
        {
            yield return new WaitForSeconds(0.5f);
            
            monsterItem.selfTransform = realSlot;
            monsterItem.transform.SetParent(realSlot);
            monsterItem.transform.localPosition = Vector3.zero;
            monsterItem.transform.localRotation = Quaternion.identity;
            monsterItem.transform.localScale = Vector3.one;
            monsterItem.gameObject.SetActive(false);
            SitInTheRightSeat();
            screenMask.SetActive(false);
        }

        /// <summary>
        /// Creates shop icon shopIndex from the model entry keyed "100" plus the index: shopIndex 0
        /// uses key "100" and 1 uses "101". Index 0 is stored in shopItem1 and any other index in
        /// shopItem2. isShopMoster keeps it alive through SitInTheRightSeat.
        /// </summary>
        public void Instantiate(int shopIndex)
        {
            GameObject item = Instantiate(monsterIconPrefab, shopPoint[shopIndex]);
            item.transform.localPosition = Vector3.zero;
            item.transform.localRotation = Quaternion.identity;
            item.transform.localScale = Vector3.one;
            item.name = "MonsterItem";
            item.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(headIconPath +
                                       StrategyGameData.Instance.characterDataConfig
                                           .characterDataModelDictionary[(100 + shopIndex).ToString()].modelId);
            var monsterItem = item.GetComponent<MonsterItem>();
            monsterItem.selfTransform = shopPoint[shopIndex];
            monsterItem.isShopMoster = true;
            monsterItem.inShopIndex = shopIndex;
            item.transform.GetChild(0).GetComponent<Image>().sprite =
                MonsterCraftGameData.Instance.UISpriteArray.QualityBoxSpriteArray[
                    StrategyGameData.Instance.characterDataConfig.characterDataModelDictionary[
                        (100 + shopIndex).ToString()].quality];
            if (shopIndex == 0)
            {
                this.shopItem1 = item;
            }
            else
            {
                this.shopItem2 = item;
            }
            
        }

        /// <summary>
        /// Makes the shop icon and its frame fully transparent while leaving the object in place;
        /// RecoveColor makes it visible again.
        /// </summary>
        public void HideColor(int shopIndex)
        {
            if (shopIndex == 0)
            {
                shopItem1.GetComponent<Image>().color = Color.clear;
                shopItem1.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            }
            else
            {
                shopItem2.GetComponent<Image>().color = Color.clear;
                shopItem2.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            }
        }

        /// <summary>
        /// Restores white tint on both images of shop icon shopIndex, so the sprites display with
        /// their own colours.
        /// </summary>
        public void RecoveColor(int shopIndex)
        {
            if (shopIndex == 0)
            {
                shopItem1.GetComponent<Image>().color = Color.white;
                shopItem1.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            }
            else
            {
                shopItem2.GetComponent<Image>().color = Color.white;
                shopItem2.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            }
        }

        /// <summary>
        /// Each frame this handles three things: revealing a shop icon when a press lands on its
        /// spawn area, switching the guide to step 5 once the team is full, and moving a flying
        /// result icon.
        /// </summary>
        void Update()
        {
            // Uses the EventSystem's selected object, so a spawn area only counts once it has
            // become selected; with nothing selected, the press is ignored.
            if (Input.GetMouseButton(0) && !borning && EventSystem.current.currentSelectedGameObject != null)
            {
                if (EventSystem.current.currentSelectedGameObject.name.Equals("BornArea1"))
                {
                    borning = true;
                    RecoveColor(0);
                }

                if (EventSystem.current.currentSelectedGameObject.name.Equals("BornArea2"))
                {
                    borning = true;
                    RecoveColor(1);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                borning = false;
            }
            // Tests the team keys every frame; the guide notification repeats on each frame while
            // all four exist.
            if(PlayerPrefs.HasKey("Team_1")&&PlayerPrefs.HasKey("Team_2")&&PlayerPrefs.HasKey("Team_3")&&PlayerPrefs.HasKey("Team_4"))
            {
                if(GuideManager.Instance!=null)
                {
                    GuideManager.Instance.CombatSlot4();
                    if(PlayerPrefs.GetInt("guidestep")==3)
                    {
                        if(initOnce)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // For any step other than 3, the first frame with a full team lifts the
                        // quit button (unless already at step 5) and moves the guide to step 5.
                        if(isOnce)
                        {
                            if(PlayerPrefs.GetInt("guidestep")!=5)
                            {
                                if(this.quit.gameObject.GetComponent<Canvas>()==null)
                                {
                                    this.quit.gameObject.AddComponent<Canvas>().overrideSorting=true;
                                    this.quit.gameObject.GetComponent<Canvas>().sortingLayerName="popup_ui";
                                }
                                else
                                {
                                    this.quit.gameObject.GetComponent<Canvas>().enabled=true;
                                    this.quit.gameObject.GetComponent<Canvas>().overrideSorting=true;
                                    this.quit.gameObject.GetComponent<Canvas>().sortingLayerName="popup_ui";
                                }
                                if(this.quit.gameObject.GetComponent<GraphicRaycaster>()==null)
                                {
                                    this.quit.gameObject.AddComponent<GraphicRaycaster>();
                                }
                                else
                                {
                                    this.quit.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                                }
                            }
   
                            PlayerPrefs.SetInt("guidestep",5);
                            isOnce=false;
                        }
                    }
                    

                }
                
              
            }
            #region Dangerous
            // Moves 20% of the remaining gap each frame, so speed depends on frame rate: a gap of
            // 1 shrinks to 0.8, then 0.64, and drops below 0.03 after 16 frames (0.8^16 is about
            // 0.028). Only the x gap is tested; assigning the slot position snaps y and z.
            if (flying && monsterItem != null)
            {
                lerpPositionX = Mathf.Lerp(lerpPositionX, slot.position.x, 0.2f);
                lerpPositionY = Mathf.Lerp(lerpPositionY, slot.position.y, 0.2f);
                monsterItem.transform.position = new Vector3(lerpPositionX,lerpPositionY,0);

                if (Mathf.Abs(lerpPositionX - slot.position.x) < 0.03f)//这里很危险！！！
                {
                    flying = false;
                    monsterItem.transform.position = slot.position;
                }
            }
            #endregion
        }

        /// <summary>
        /// Discards every non-shop icon and rebuilds them from PlayerPrefs. idList slots 0 to 5
        /// hold Bag_1 to Bag_6, 6 and 7 the materials, 8 to 11 the team and 12 to 17 Bag_7 to
        /// Bag_12. A missing key reads as an empty string and is skipped; every present id must be
        /// a key of characterDataDictionary.
        /// </summary>
        public void SitInTheRightSeat()
        {
            string[] idList = new string[18];
            idList[0] = PlayerPrefs.GetString("Bag_1");
            idList[1] = PlayerPrefs.GetString("Bag_2");
            idList[2] = PlayerPrefs.GetString("Bag_3");
            idList[3] = PlayerPrefs.GetString("Bag_4");
            idList[4] = PlayerPrefs.GetString("Bag_5");
            idList[5] = PlayerPrefs.GetString("Bag_6");
            idList[6] = PlayerPrefs.GetString("Compound_1");
            idList[7] = PlayerPrefs.GetString("Compound_2");
            idList[8] = PlayerPrefs.GetString("Team_1");
            idList[9] = PlayerPrefs.GetString("Team_2");
            idList[10] = PlayerPrefs.GetString("Team_3");
            idList[11] = PlayerPrefs.GetString("Team_4");
            idList[12] = PlayerPrefs.GetString("Bag_7");
            idList[13] = PlayerPrefs.GetString("Bag_8");
            idList[14] = PlayerPrefs.GetString("Bag_9");
            idList[15] = PlayerPrefs.GetString("Bag_10");
            idList[16] = PlayerPrefs.GetString("Bag_11");
            idList[17] = PlayerPrefs.GetString("Bag_12");
            //小兵肯定不是
            for (int i = 0; i < shopPoint.Count; i++)
            {
                // Only non-shop icons are removed from the shop anchors, so the two shop icons
                // made by Instantiate(int) stay.
                for (int j = 0; j < shopPoint[i].childCount; j++)
                {
                    if (shopPoint[i].GetChild(j).gameObject.name.Equals("MonsterItem") &&
                        !shopPoint[i].GetChild(j).GetComponent<MonsterItem>().isShopMoster)
                    {
                        Destroy(shopPoint[i].GetChild(j).gameObject);
                    }
                }
            }

            for (int i = 0; i < bagPoint.Count; i++)
            {
                for (int j = 0; j < bagPoint[i].childCount; j++)
                {
                    // Destroy is deferred to the end of the frame, so the child count does not
                    // shrink during the loop and every child is reached.
                    Destroy(bagPoint[i].GetChild(j).gameObject);
                }
            }

            for (int i = 0; i < compoundPoint.Count; i++)
            {
                for (int j = 0; j < compoundPoint[i].childCount; j++)
                {
                    Destroy(compoundPoint[i].GetChild(j).gameObject);
                }
            }

            for (int i = 0; i < teamPoint.Count; i++)
            {
                for (int j = 0; j < teamPoint[i].childCount; j++)
                {
                    Destroy(teamPoint[i].GetChild(j).gameObject);
                }
            }
			// Icons parked in the drag cache are dropped as well, so no stale copy survives the
			// rebuild.
			for(int i = 0; i < itemCache.childCount; i ++)
            {
            	Destroy(itemCache.GetChild(i).gameObject);
            }
            // Page 0 maps idList 0 to 5 onto bagPoint 0 to 5, with inBagIndex equal to the slot
            // number.
            if (bagTapIndex == 0)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (!idList[i].Equals(String.Empty))
                    {
                        item = Instantiate(monsterIconPrefab, bagPoint[i]);
                        item.transform.localPosition = Vector3.zero;
                        item.transform.localRotation = Quaternion.identity;
                        item.transform.localScale = Vector3.one;
                        item.name = "MonsterItem";
                        item.GetComponent<Image>().sprite = Resources.Load<Sprite>(headIconPath + StrategyGameData.Instance.characterDataConfig.characterDataDictionary[idList[i]].modelId);
                        MonsterItem monsterItem = item.GetComponent<MonsterItem>();
                        monsterItem.selfTransform = bagPoint[i];
                        monsterItem.id = idList[i];
                        monsterItem.transform.GetChild(0).GetComponent<Image>().sprite =
                            MonsterCraftGameData.Instance.UISpriteArray.QualityBoxSpriteArray[
                                StrategyGameData.Instance.characterDataConfig.characterDataDictionary[idList[i]].quality];
                        monsterItem.isBagMonster = true;
                        monsterItem.inBagIndex = i;
                    }
                }
            }
            // Page 1 reuses the same six anchors. For idList 14 (Bag_9), the icon goes to
            // bagPoint[2] with inBagIndex 8; RefreshLight takes 8 % 6 = 2 to find the same anchor.
            if (bagTapIndex == 1)
            {
                for (int i = 12; i < 18; i++)
                {
                    if (!idList[i].Equals(String.Empty))
                    {
                        item = Instantiate(monsterIconPrefab, bagPoint[i-12]);
                        item.transform.localPosition = Vector3.zero;
                        item.transform.localRotation = Quaternion.identity;
                        item.transform.localScale = Vector3.one;
                        item.name = "MonsterItem";
                        item.GetComponent<Image>().sprite = Resources.Load<Sprite>(headIconPath + StrategyGameData.Instance.characterDataConfig.characterDataDictionary[idList[i]].modelId);
                        MonsterItem monsterItem = item.GetComponent<MonsterItem>();
                        monsterItem.selfTransform = bagPoint[i-12];
                        monsterItem.id = idList[i];
                        monsterItem.transform.GetChild(0).GetComponent<Image>().sprite =
                            MonsterCraftGameData.Instance.UISpriteArray.QualityBoxSpriteArray[
                                StrategyGameData.Instance.characterDataConfig.characterDataDictionary[idList[i]].quality];
                        monsterItem.isBagMonster = true;
                        monsterItem.inBagIndex = i - 6;
                    }
                }
            }

            // idList 6 and 7 become compoundPoint 0 and 1; compoundPoint[2] is never filled here,
            // since it only holds the temporary result icon.
            for (int i = 6; i < 8; i++)
            {
                if (!idList[i].Equals(String.Empty))
                {
                    item = Instantiate(monsterIconPrefab, compoundPoint[i-6]);
                    item.transform.localPosition = Vector3.zero;
                    item.transform.localRotation = Quaternion.identity;
                    item.transform.localScale = Vector3.one;
                    item.name = "MonsterItem";
                    item.GetComponent<Image>().sprite = Resources.Load<Sprite>(headIconPath + StrategyGameData.Instance.characterDataConfig.characterDataDictionary[idList[i]].modelId);
                    MonsterItem monsterItem = item.GetComponent<MonsterItem>();
                    monsterItem.selfTransform = compoundPoint[i-6];
                    monsterItem.id = idList[i];
                    monsterItem.transform.GetChild(0).GetComponent<Image>().sprite =
                        MonsterCraftGameData.Instance.UISpriteArray.QualityBoxSpriteArray[
                            StrategyGameData.Instance.characterDataConfig.characterDataDictionary[idList[i]].quality];
                    monsterItem.isCompoundMonster = true;
                    monsterItem.inCompoundIndex = i-6;
                }
            }

            // idList 8 to 11 become teamPoint 0 to 3 with inTeamIndex 0 to 3.
            for (int i = 8; i < 12; i++)
            {
                if (!idList[i].Equals(String.Empty))
                {
                    item = Instantiate(monsterIconPrefab, teamPoint[i-8]);
                    item.transform.localPosition = Vector3.zero;
                    item.transform.localRotation = Quaternion.identity;
                    item.transform.localScale = Vector3.one;
                    item.name = "MonsterItem";
                    item.GetComponent<Image>().sprite = Resources.Load<Sprite>(headIconPath + StrategyGameData.Instance.characterDataConfig.characterDataDictionary[idList[i]].modelId);
                    MonsterItem monsterItem = item.GetComponent<MonsterItem>();
                    monsterItem.selfTransform = teamPoint[i-8];
                    monsterItem.id = idList[i];
                    monsterItem.transform.GetChild(0).GetComponent<Image>().sprite =
                        MonsterCraftGameData.Instance.UISpriteArray.QualityBoxSpriteArray[
                            StrategyGameData.Instance.characterDataConfig.characterDataDictionary[idList[i]].quality];
                    monsterItem.isTeamMoster = true;
                    monsterItem.inTeamIndex = i-8;
                }
            }
        }

        /// <summary>
        /// Resolves both material ids to model ids and returns the first recipe whose pair matches
        /// in either order: a recipe (A, B) matches materials B then A. It returns an empty string
        /// when a key is missing or nothing matches. Both stored ids must exist in
        /// characterDataDictionary, because the Dictionary indexer throws for an unknown key.
        /// </summary>
        public string GetModelIdByCompoundMaterial()
        {
            if (PlayerPrefs.HasKey("Compound_1") && PlayerPrefs.HasKey("Compound_2"))
            {
                string monster1Model =
                    StrategyGameData.Instance.characterDataConfig
                        .characterDataDictionary[PlayerPrefs.GetString("Compound_1")].modelId;
                string monster2Model =
                    StrategyGameData.Instance.characterDataConfig
                        .characterDataDictionary[PlayerPrefs.GetString("Compound_2")].modelId;
                for (int i = 0; i < composeList.Count; i++)
                {
                    if ((composeList[i].characterCompose1.Equals(monster1Model) &&
                         composeList[i].characterCompose2.Equals(monster2Model)) ||
                        (composeList[i].characterCompose1.Equals(monster2Model) &&
                         composeList[i].characterCompose2.Equals(monster1Model)))
                    {
                        return composeList[i].characterId;
                    }
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Same matching as GetModelIdByCompoundMaterial, returning the recipe's successRate
        /// instead; -1 means no recipe, which callers test with != -1 or as a value below 1.
        /// </summary>
        public float GetSuccessRateByCompoundMaterial()
        {
            if (PlayerPrefs.HasKey("Compound_1") && PlayerPrefs.HasKey("Compound_2"))
            {
                string monster1Model =
                    StrategyGameData.Instance.characterDataConfig
                        .characterDataDictionary[PlayerPrefs.GetString("Compound_1")].modelId;
                string monster2Model =
                    StrategyGameData.Instance.characterDataConfig
                        .characterDataDictionary[PlayerPrefs.GetString("Compound_2")].modelId;
                for (int i = 0; i < composeList.Count; i++)
                {
                    if ((composeList[i].characterCompose1.Equals(monster1Model) &&
                         composeList[i].characterCompose2.Equals(monster2Model)) ||
                        (composeList[i].characterCompose1.Equals(monster2Model) &&
                         composeList[i].characterCompose2.Equals(monster1Model)))
                    {
                        return composeList[i].successRate;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Same matching again, returning the recipe's gold price, or -1 when no recipe applies.
        /// </summary>
        public int GetGoldNeedByCompoundMaterial()
        {
            if (PlayerPrefs.HasKey("Compound_1") && PlayerPrefs.HasKey("Compound_2"))
            {
                string monster1Model =
                    StrategyGameData.Instance.characterDataConfig
                        .characterDataDictionary[PlayerPrefs.GetString("Compound_1")].modelId;
                string monster2Model =
                    StrategyGameData.Instance.characterDataConfig
                        .characterDataDictionary[PlayerPrefs.GetString("Compound_2")].modelId;
                for (int i = 0; i < composeList.Count; i++)
                {
                    if ((composeList[i].characterCompose1.Equals(monster1Model) &&
                         composeList[i].characterCompose2.Equals(monster2Model)) ||
                        (composeList[i].characterCompose1.Equals(monster2Model) &&
                         composeList[i].characterCompose2.Equals(monster1Model)))
                    {
                        return composeList[i].gold;
                    }
                }
            }

           return -1;
        }

        /// <summary>
        /// Without a recipe, it hides the preview, shows "$0" and hides the black mask. With one,
        /// the price is read from characterComposeDataList at position modelId minus 100, so "105"
        /// reads entry 5, rather than from the recipe matched by GetGoldNeedByCompoundMaterial.
        /// </summary>
        public void ShowCompoundPreview(bool can, string modelId)
        {
            if (!can)
            {
                preview.gameObject.SetActive(false);
                cost.text = "$0";
                blackMask.SetActive(false);
            }
            else
            {
                preview.gameObject.SetActive(true);
                cost.text = "$" + StrategyGameData.Instance.characterComposeDataList[int.Parse(modelId) - 100].gold;
                blackMask.SetActive(true);
                preview.sprite = Resources.Load<Sprite>(headIconPath + modelId);
            }
        }

        /// <summary>
        /// Returns 0 when neither page has a free slot, 2 when only page 2 does, and 1 otherwise.
        /// Both page searches check the team keys first, so any empty team slot yields 1 even with
        /// both bag pages full.
        /// </summary>
        public int CheckCurrentBagIsFull()
        {
            if (CheckNearestEmptySlot(0) == null && CheckNearestEmptySlot(1) == null)
            {
                return 0;
            }

            if (CheckNearestEmptySlot(0) == null)
            {
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Returns the first empty anchor in order Team_1 to Team_4, then the six bag keys of the
        /// page (Bag_1 to Bag_6 for 0, Bag_7 to Bag_12 for 1), or null when all are taken; any
        /// other tapIndex returns null.
        /// </summary>
        public Transform CheckNearestEmptySlot(int tapIndex)
        {
            if (tapIndex == 0)
            {
                if (!PlayerPrefs.HasKey("Team_1"))
                {
                    return teamPoint[0];
                }

                if (!PlayerPrefs.HasKey("Team_2"))
                {
                    return teamPoint[1];
                }

                if (!PlayerPrefs.HasKey("Team_3"))
                {
                    return teamPoint[2];
                }

                if (!PlayerPrefs.HasKey("Team_4"))
                {
                    return teamPoint[3];
                }

                if (!PlayerPrefs.HasKey("Bag_1"))
                {
                    return bagPoint[0];
                }

                if (!PlayerPrefs.HasKey("Bag_2"))
                {
                    return bagPoint[1];
                }

                if (!PlayerPrefs.HasKey("Bag_3"))
                {
                    return bagPoint[2];
                }

                if (!PlayerPrefs.HasKey("Bag_4"))
                {
                    return bagPoint[3];
                }

                if (!PlayerPrefs.HasKey("Bag_5"))
                {
                    return bagPoint[4];
                }

                if (!PlayerPrefs.HasKey("Bag_6"))
                {
                    return bagPoint[5];
                }

                return null;
            }
            else if (tapIndex == 1)
            {
                if (!PlayerPrefs.HasKey("Team_1"))
                {
                    return teamPoint[0];
                }

                if (!PlayerPrefs.HasKey("Team_2"))
                {
                    return teamPoint[1];
                }

                if (!PlayerPrefs.HasKey("Team_3"))
                {
                    return teamPoint[2];
                }

                if (!PlayerPrefs.HasKey("Team_4"))
                {
                    return teamPoint[3];
                }

                if (!PlayerPrefs.HasKey("Bag_7"))
                {
                    return bagPoint[0];
                }

                if (!PlayerPrefs.HasKey("Bag_8"))
                {
                    return bagPoint[1];
                }

                if (!PlayerPrefs.HasKey("Bag_9"))
                {
                    return bagPoint[2];
                }

                if (!PlayerPrefs.HasKey("Bag_10"))
                {
                    return bagPoint[3];
                }

                if (!PlayerPrefs.HasKey("Bag_11"))
                {
                    return bagPoint[4];
                }

                if (!PlayerPrefs.HasKey("Bag_12"))
                {
                    return bagPoint[5];
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// With show set, the source slot's parent Image is lit, and each slot's grandparent Image
        /// is enabled only where its key is missing, marking empty drop targets. For a bag icon
        /// with selfIndex 8 the source is bagPoint[2]. With show cleared, both highlight layers are
        /// turned off on all twelve anchors.
        /// </summary>
        public void RefreshLight(bool show,BelongTo belongTo,int selfIndex)
        {
            if (show)
            {
                if (belongTo == BelongTo.BAG)
                {
                    bagPoint[selfIndex % 6].parent.GetComponent<Image>().enabled = true;
                }

                if (belongTo == BelongTo.COMBAT_TEAM)
                {
                    teamPoint[selfIndex].parent.GetComponent<Image>().enabled = true;
                }

                if (belongTo == BelongTo.COMPOUND_BOX)
                {
                    compoundPoint[selfIndex].parent.GetComponent<Image>().enabled = true;
                }

                // Bag markers follow the page in view, so the same six anchors reflect Bag_1 to
                // Bag_6 or Bag_7 to Bag_12.
                if (bagTapIndex == 0)
                {
                    if (PlayerPrefs.HasKey("Bag_1"))
                    {
                        bagPoint[0].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[0].parent.parent.GetComponent<Image>().enabled = true;
                    }

                    if (PlayerPrefs.HasKey("Bag_2"))
                    {
                        bagPoint[1].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[1].parent.parent.GetComponent<Image>().enabled = true;
                    }

                    if (PlayerPrefs.HasKey("Bag_3"))
                    {
                        bagPoint[2].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[2].parent.parent.GetComponent<Image>().enabled = true;
                    }

                    if (PlayerPrefs.HasKey("Bag_4"))
                    {
                        bagPoint[3].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[3].parent.parent.GetComponent<Image>().enabled = true;
                    }

                    if (PlayerPrefs.HasKey("Bag_5"))
                    {
                        bagPoint[4].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[4].parent.parent.GetComponent<Image>().enabled = true;
                    }

                    if (PlayerPrefs.HasKey("Bag_6"))
                    {
                        bagPoint[5].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[5].parent.parent.GetComponent<Image>().enabled = true;
                    }
                }
                if (bagTapIndex == 1)
                {
                    if (PlayerPrefs.HasKey("Bag_7"))
                    {
                        bagPoint[0].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[0].parent.parent.GetComponent<Image>().enabled = true;
                    }
                    if (PlayerPrefs.HasKey("Bag_8"))
                    {
                        bagPoint[1].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[1].parent.parent.GetComponent<Image>().enabled = true;
                    }
                    if (PlayerPrefs.HasKey("Bag_9"))
                    {
                        bagPoint[2].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[2].parent.parent.GetComponent<Image>().enabled = true;
                    }
                    if (PlayerPrefs.HasKey("Bag_10"))
                    {
                        bagPoint[3].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[3].parent.parent.GetComponent<Image>().enabled = true;
                    }
                    if (PlayerPrefs.HasKey("Bag_11"))
                    {
                        bagPoint[4].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[4].parent.parent.GetComponent<Image>().enabled = true;
                    }
                    if (PlayerPrefs.HasKey("Bag_12"))
                    {
                        bagPoint[5].parent.parent.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        bagPoint[5].parent.parent.GetComponent<Image>().enabled = true;
                    }
                }

                if (PlayerPrefs.HasKey("Compound_1"))
                {
                    compoundPoint[0].parent.parent.GetComponent<Image>().enabled = false;
                }
                else
                {
                    compoundPoint[0].parent.parent.GetComponent<Image>().enabled = true;
                }

                if (PlayerPrefs.HasKey("Compound_2"))
                {
                    compoundPoint[1].parent.parent.GetComponent<Image>().enabled = false;
                }
                else
                {
                    compoundPoint[1].parent.parent.GetComponent<Image>().enabled = true;
                }
                
                if (PlayerPrefs.HasKey("Team_1"))
                {
                    teamPoint[0].parent.parent.GetComponent<Image>().enabled = false;
                }
                else
                {
                    teamPoint[0].parent.parent.GetComponent<Image>().enabled = true;
                }

                if (PlayerPrefs.HasKey("Team_2"))
                {
                    teamPoint[1].parent.parent.GetComponent<Image>().enabled = false;
                }
                else
                {
                    teamPoint[1].parent.parent.GetComponent<Image>().enabled = true;
                }
                
                if (PlayerPrefs.HasKey("Team_3"))
                {
                    teamPoint[2].parent.parent.GetComponent<Image>().enabled = false;
                }
                else
                {
                    teamPoint[2].parent.parent.GetComponent<Image>().enabled = true;
                }

                if (PlayerPrefs.HasKey("Team_4"))
                {
                    teamPoint[3].parent.parent.GetComponent<Image>().enabled = false;
                }
                else
                {
                    teamPoint[3].parent.parent.GetComponent<Image>().enabled = true;
                }
            }
            else
            {
                teamPoint[0].parent.parent.GetComponent<Image>().enabled = false;
                teamPoint[1].parent.parent.GetComponent<Image>().enabled = false;
                teamPoint[2].parent.parent.GetComponent<Image>().enabled = false;
                teamPoint[3].parent.parent.GetComponent<Image>().enabled = false;

                compoundPoint[0].parent.parent.GetComponent<Image>().enabled = false;
                compoundPoint[1].parent.parent.GetComponent<Image>().enabled = false;
                
                bagPoint[0].parent.parent.GetComponent<Image>().enabled = false;
                bagPoint[1].parent.parent.GetComponent<Image>().enabled = false;
                bagPoint[2].parent.parent.GetComponent<Image>().enabled = false;
                bagPoint[3].parent.parent.GetComponent<Image>().enabled = false;
                bagPoint[4].parent.parent.GetComponent<Image>().enabled = false;
                bagPoint[5].parent.parent.GetComponent<Image>().enabled = false;
                
                teamPoint[0].parent.GetComponent<Image>().enabled = false;
                teamPoint[1].parent.GetComponent<Image>().enabled = false;
                teamPoint[2].parent.GetComponent<Image>().enabled = false;
                teamPoint[3].parent.GetComponent<Image>().enabled = false;
                
                compoundPoint[0].parent.GetComponent<Image>().enabled = false;
                compoundPoint[1].parent.GetComponent<Image>().enabled = false;
                
                bagPoint[0].parent.GetComponent<Image>().enabled = false;
                bagPoint[1].parent.GetComponent<Image>().enabled = false;
                bagPoint[2].parent.GetComponent<Image>().enabled = false;
                bagPoint[3].parent.GetComponent<Image>().enabled = false;
                bagPoint[4].parent.GetComponent<Image>().enabled = false;
                bagPoint[5].parent.GetComponent<Image>().enabled = false;
            }
            
        }

        /// <summary>
        /// Undoes the guide lifting for the current step: each added Canvas stays enabled but drops
        /// overrideSorting, so the panel draws in its parent's order again. The team panel and icon
        /// cache are restored for every step, and each icon-cache child must carry a Canvas.
        /// </summary>
        public void DestoryLayer()
        {
            #region Dangerou
            if(PlayerPrefs.GetInt("guidestep")==1)
            {
                if(this.shopPanel.gameObject.GetComponent<GraphicRaycaster>()!=null)
                {
                    this.shopPanel.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                }
                if(this.shopPanel.GetComponent<Canvas>()!=null)
                {
                    this.shopPanel.GetComponent<Canvas>().enabled=true;
                    this.shopPanel.GetComponent<Canvas>().overrideSorting=false;
                }
                
                if(this.quit.gameObject.GetComponent<GraphicRaycaster>()!=null)
                {
                    this.quit.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                }
                if(this.quit.GetComponent<Canvas>()!=null)
                {
                    this.quit.GetComponent<Canvas>().enabled=true;
                    this.quit.GetComponent<Canvas>().overrideSorting=false;
                }
                
            }
            else if(PlayerPrefs.GetInt("guidestep")==3)
            {
                
                if(this.compoundPanel.gameObject.GetComponent<GraphicRaycaster>()!=null)
                {
                    this.compoundPanel.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                }
                if(this.compoundPanel.GetComponent<Canvas>()!=null)
                {
                    this.compoundPanel.GetComponent<Canvas>().enabled=true;
                    this.compoundPanel.GetComponent<Canvas>().overrideSorting=false;
                }
                if(this.quit.gameObject.GetComponent<GraphicRaycaster>()!=null)
                {
                    this.quit.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                }
                if(this.quit.GetComponent<Canvas>()!=null)
                {
                    this.quit.GetComponent<Canvas>().enabled=true;
                    this.quit.GetComponent<Canvas>().overrideSorting=false;
                }
            }
            else if(PlayerPrefs.GetInt("guidestep")==4)
            {
                if(this.craftBook.gameObject.GetComponent<GraphicRaycaster>()!=null)
                {
                    this.craftBook.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                }
                if(this.craftBook.GetComponent<Canvas>()!=null)
                {
                    this.craftBook.GetComponent<Canvas>().enabled=true;
                    this.craftBook.GetComponent<Canvas>().overrideSorting=false;
                }
            }
            else if(PlayerPrefs.GetInt("guidestep")==5)
            {
                if(this.shopPanel.gameObject.GetComponent<GraphicRaycaster>()!=null)
                {
                    this.shopPanel.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                }
               if(this.shopPanel.GetComponent<Canvas>()!=null)
               {
                    this.shopPanel.GetComponent<Canvas>().enabled=true;
                    this.shopPanel.GetComponent<Canvas>().overrideSorting=false;
               }
                if(this.quit.gameObject.GetComponent<GraphicRaycaster>()!=null)
                {
                    this.quit.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
                }
               if(this.quit.GetComponent<Canvas>()!=null)
               {
                   this.quit.GetComponent<Canvas>().enabled=true;
                   this.quit.GetComponent<Canvas>().overrideSorting=false;
               }
            }
            
            
            if(this.teamPanel.gameObject.GetComponent<GraphicRaycaster>()!=null)
            {
                this.teamPanel.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
            }
            if(this.itemCache.gameObject.GetComponent<GraphicRaycaster>()!=null)
            {
                this.itemCache.gameObject.GetComponent<GraphicRaycaster>().enabled=true;
            }
            
            
            if(this.teamPanel.GetComponent<Canvas>()!=null)
            {
                this.teamPanel.GetComponent<Canvas>().enabled=true;
                this.teamPanel.GetComponent<Canvas>().overrideSorting=false;

            }
            if(this.itemCache.GetComponent<Canvas>()!=null)
            {
                this.itemCache.GetComponent<Canvas>().enabled=true;
                for(int i=0;i<this.itemCache.childCount;i++)
                {
                    this.itemCache.GetChild(i).GetComponent<Canvas>().overrideSorting=false;
                }
                this.itemCache.GetComponent<Canvas>().overrideSorting=false;
            }
             #endregion
        }
        /// <summary>
        /// Endless hint loop: it resets both hint objects, tilts the first to 15 degrees in 0.5
        /// seconds and moves it to teamPoint[0] in 2 seconds, then does the same for the second
        /// toward teamPoint[1], and calls itself from the last callback. One cycle takes 5 seconds,
        /// and it keeps running until the tweens are killed or the objects destroyed.
        /// </summary>
        private void CombatFingerAni()
        {
            

            libviewlib1.transform.position=libviewlib1Pos;
            libviewlib2.transform.position=libviewlib2Pos;
            libviewlib1.SetActive(true);
            libviewlib1.transform.DOLocalRotate(new Vector3(libviewlib1.transform.localRotation.x,
                    libviewlib1.transform.localRotation.y,15f), 0.5f, RotateMode.Fast).OnComplete(()=>
            {
                 libviewlib1.transform.DOMove(teamPoint[0].position, 2.0f).OnComplete(()=>
                {
                    libviewlib1.SetActive(false);
                    libviewlib2.SetActive(true);
                    libviewlib2.transform.DOLocalRotate(new Vector3(libviewlib2.transform.localRotation.x,
                        libviewlib2.transform.localRotation.y,15f), 0.5f, RotateMode.Fast).OnComplete(()=>
                    {
                        libviewlib2.transform.DOMove(teamPoint[1].position, 2.0f).OnComplete(()=>
                        {
                            libviewlib2.SetActive(false);
                            this.CombatFingerAni();
                        });
                    });
                     
                });
            });
                   
        }
        /// <summary>
        /// Same five-second loop for the material hint, moving the two guide objects to
        /// compoundPoint[0] and compoundPoint[1] in turn and restarting from the cached positions
        /// each time.
        /// </summary>
        private void CompoundFingerAni()
        {
            
                    lib1Obj.transform.position=lib1ObjPos;
                    lib2Obj.transform.position=lib2ObjPos;
                    lib1Obj.SetActive(true);
                    
                    lib1Obj.transform.DOLocalRotate(new Vector3(lib1Obj.transform.localRotation.x,
                        lib1Obj.transform.localRotation.y,15f), 0.5f, RotateMode.Fast).OnComplete(()=>
                    {
                        lib1Obj.transform.DOMove(compoundPoint[0].position, 2.0f).OnComplete(()=>
                        {
                            lib1Obj.SetActive(false);
                            lib2Obj.SetActive(true);
                            lib2Obj.transform.DOLocalRotate(new Vector3(lib2Obj.transform.localRotation.x,
                                lib2Obj.transform.localRotation.y,15f), 0.5f, RotateMode.Fast).OnComplete(()=>
                            {
                                lib2Obj.transform.DOMove(compoundPoint[1].position, 2.0f).OnComplete(()=>
                                {
                                    lib2Obj.SetActive(false);
                                    this.CompoundFingerAni();
                                });
                            });
                        });
                    });
            
        }
    }
}
