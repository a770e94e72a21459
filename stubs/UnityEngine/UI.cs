// Stand-in for the Unity engine's UI (UnityEngine.UI: Image, Text, Outline, Button,
// GraphicRaycaster) and the Canvas and Animator components. Nothing is drawn: the player
// stand-in's "screen" command prints what these hold.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [DisallowMultipleComponent]
    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    /// <summary>Plays a state by name; nothing is animated.</summary>
    public class Animator : Behaviour
    {
        public void Play(string stateName) { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if (sprite != null)
            {
                rectTransform.sizeDelta = new Vector2(sprite.width, sprite.height);
            }
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Outline : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        /// <summary>Pressing a selectable selects it.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled)
            {
                onClick.Invoke();
            }
        }
    }

    public class GraphicRaycaster : Behaviour
    {
    }
}
