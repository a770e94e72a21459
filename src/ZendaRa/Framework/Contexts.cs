/*
 * Context types for ContextManager's stack, each passing the Resources path of its view's prefab
 * to BaseContext. UIManager keeps one view per path, so all instances of one type share a single
 * view object. The types that take arguments keep them as read-only properties, set once in the
 * constructor, for their views to read.
 */
using UnityEngine.Events;

namespace ZendaRa
{
    public class HomeSceneMainMenuContext : BaseContext
    {
        public HomeSceneMainMenuContext() : base("View/HomeSceneMainMenuView") { }
    }

    public class CompoundContext : BaseContext
    {
        public CompoundContext() : base("View/CompoundView") { }
    }

    public class BuyCoinContext : BaseContext
    {
        public BuyCoinContext() : base("View/BuyCoinView") { }
    }

    public class SettingContext : BaseContext
    {
        public SettingContext() : base("View/SettingView") { }
    }

    public class CraftBookContext : BaseContext
    {
        public CraftBookContext() : base("View/CraftBookView") { }
    }

    public enum UiLayoutType
    {
        normal_oneBtn,
        normal_twoBtn
    }

    /// <summary>
    /// A message from the text table with a confirm button, and a cancel button in the two-button layout.
    /// </summary>
    public class UiCommonViewContext : BaseContext
    {
        public string TextId { get; private set; }
        /// <summary>
        /// Confirm and Cancel take no arguments, so anything they need must be captured by the
        /// caller's delegate.
        /// </summary>
        public UnityAction Confirm { get; private set; }
        public UnityAction Cancel { get; private set; }
        public UiLayoutType LayoutType { get; private set; }

        public UiCommonViewContext(string textId, UnityAction confirm, UnityAction cancel, UiLayoutType layoutType) : base("View/UiCommonView")
        {
            TextId = textId;
            Confirm = confirm;
            Cancel = cancel;
            LayoutType = layoutType;
        }

        /// <summary>
        /// For the one-button layout: Cancel is left null, and the layout is still given explicitly
        /// rather than inferred.
        /// </summary>
        public UiCommonViewContext(string textId, UnityAction confirm, UiLayoutType layoutType) : this(textId, confirm, null, layoutType) { }
    }

    public enum ToastStyle
    {
        /// <summary>
        /// The only style, so every toast uses it.
        /// </summary>
        JUMP
    }

    public class ToastContext : BaseContext
    {
        public string Text { get; private set; }
        public ToastStyle Style { get; private set; }

        public ToastContext(string text, ToastStyle style) : base("View/ToastView")
        {
            Text = text;
            Style = style;
        }
    }

    /// <summary>
    /// Asks whether to try a recipe that may fail: the result's model and its success rate.
    /// </summary>
    public class CompoundProbabilityContext : BaseContext
    {
        public string ModelId { get; private set; }
        /// <summary>
        /// Stored as given, with no range check.
        /// </summary>
        public float Rate { get; private set; }

        public CompoundProbabilityContext(string modelId, float rate) : base("View/CompoundProbabilityView")
        {
            ModelId = modelId;
            Rate = rate;
        }
    }
}
