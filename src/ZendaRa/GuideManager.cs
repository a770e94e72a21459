using UnityEngine;
using UnityEngine.UI;

namespace ZendaRa
{
    /// <summary>
    /// The tutorial for a new player, on the home scene's GuideCanvas overlay. "guide" is 0 while
    /// it runs and "guidestep" says how far it is: 0 the lab button, 1 a monster from the shop into
    /// the team, 2 the arena, 3 a merge, 4 the craft book, 5 leaving the lab with a full team. The
    /// menu and the lab move the steps and call in here to show each step's hint; the overlay goes
    /// when the tutorial ends or is skipped.
    /// </summary>
    public class GuideManager : MonoBehaviour
    {
        public static GuideManager Instance;

        /// <summary>
        /// The hands of the merge-box hint.
        /// </summary>
        public GameObject lib1Obj;
        public GameObject lib2Obj;

        /// <summary>
        /// The hands of the shop-to-team hint.
        /// </summary>
        public GameObject libviewlib1;
        public GameObject libviewlib2;

        /// <summary>
        /// The hint at the lab button.
        /// </summary>
        public GameObject homeScene_lib;

        public GameObject homeScene_arena;
        public GameObject libview_craftBook;
        public GameObject libview_return;
        public Button skipGuide;

        private void Awake()
        {
            Instance = this;
            skipGuide.onClick.AddListener(SkipGuide);
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// The lab is entered for the team step.
        /// </summary>
        public void OnLibClick()
        {
            homeScene_lib.SetActive(false);
        }

        /// <summary>
        /// The lab is entered for the merge step.
        /// </summary>
        public void OnLibClickForMerge()
        {
            homeScene_lib.SetActive(false);
            homeScene_arena.SetActive(false);
        }

        /// <summary>
        /// The merge is done: the craft book is next.
        /// </summary>
        public void OnMergeDone()
        {
            Destroy(lib1Obj);
            Destroy(lib2Obj);
            libview_craftBook.SetActive(true);
        }

        /// <summary>
        /// Back on the menu for the arena step.
        /// </summary>
        public void OnArenaStep()
        {
            homeScene_lib.SetActive(false);
            homeScene_arena.SetActive(true);
        }

        /// <summary>
        /// The team is full: leaving the lab is next.
        /// </summary>
        public void OnReturnStep()
        {
            homeScene_lib.SetActive(false);
            HideHands(libviewlib1, libviewlib2);
            libview_return.SetActive(true);
        }

        /// <summary>
        /// The team is full, so the shop-to-team hint is over.
        /// </summary>
        public void CombatSlot4()
        {
            Destroy(libviewlib1);
            Destroy(libviewlib2);
        }

        /// <summary>
        /// The lab is left, or entered again from the arena step. After the team step, once the
        /// team has a member, the arena comes next.
        /// </summary>
        public void OnCompoundReturn()
        {
            int step = PlayerPrefs.GetInt("guidestep");
            bool teamHasMember = PlayerPrefs.HasKey("Team_1") || PlayerPrefs.HasKey("Team_2") || PlayerPrefs.HasKey("Team_3") || PlayerPrefs.HasKey("Team_4");
            if ((step == 1 || step == 5) && teamHasMember)
            {
                PlayerPrefs.SetInt("guidestep", 2);
            }
            HideHands(libviewlib1, libviewlib2);
            libview_return.SetActive(false);
        }

        /// <summary>
        /// The craft book is open: the tutorial is done and the overlay goes.
        /// </summary>
        public void DestroyGuideCanvas()
        {
            PlayerPrefs.SetInt("guide", 1);
            PlayerPrefs.SetInt("guidestep", 100);
            Destroy(gameObject);
        }

        /// <summary>
        /// Ends the tutorial at any step and lowers what it raised.
        /// </summary>
        private void SkipGuide()
        {
            PlayerPrefs.SetInt("guide", 1);
            PlayerPrefs.SetInt("guideskip", 1);
            Destroy(gameObject);
            HomeSceneMainMenuView.Instance.DestroySortLayer();
            if (CompoundView.Instance != null && CompoundView.Instance.gameObject.activeInHierarchy)
            {
                CompoundView.Instance.DestoryLayer();
            }
        }

        private static void HideHands(GameObject first, GameObject second)
        {
            if (first != null)
            {
                first.SetActive(false);
            }
            if (second != null)
            {
                second.SetActive(false);
            }
        }
    }
}
