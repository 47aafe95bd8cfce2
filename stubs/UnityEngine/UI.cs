// Stand-in for Unity's UI (UnityEngine.UI, .Events, .EventSystems) and SceneManagement: the
// components hold what they show and raise their events; nothing is drawn (the player's `show`
// prints what the screen holds).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem instance;

        public static EventSystem current
        {
            get
            {
                // When no EventSystem exists, one is created and kept across scene loads; Unity
                // returns null in that case.
                if (!instance)
                {
                    GameObject go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<EventSystem>();
                }
                return instance;
            }
            internal set { instance = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }

    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>At the end of the frame every object not kept by DontDestroyOnLoad goes and the scene is built.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>
        /// fillAmount is a plain field with no clamping; Unity clamps it to the range 0 to 1.
        /// </summary>
        public float fillAmount = 1;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public struct TextGenerationSettings { }

    /// <summary>Breaks lines at '\n' only (there is no renderer to measure widths).</summary>
    public class TextGenerator
    {
        private readonly List<UILineInfo> lineInfos = new List<UILineInfo>();
        public IList<UILineInfo> lines { get { return lineInfos; } }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            lineInfos.Clear();
            lineInfos.Add(new UILineInfo { startCharIdx = 0 });
            for (int i = 0; i < (str ?? "").Length; i++)
                if (str[i] == '\n' && i + 1 < str.Length) lineInfos.Add(new UILineInfo { startCharIdx = i + 1 });
            return true;
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        public Font font;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public TextGenerator cachedTextGenerator { get; } = new TextGenerator();
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) { return new TextGenerationSettings(); }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Image image { get { return GetComponent<Image>(); } }
        public void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// isOn is a plain field and setting it raises no event; Unity's Toggle fires
        /// onValueChanged when isOn changes.
        /// </summary>
        public bool isOn;
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] private string m_Text = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChange { get { return onValueChanged; } }

        /// <summary>The child "Text" that shows the field's text.</summary>
        public Text textComponent { get { return transform.Find("Text").GetComponent<Text>(); } }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value == m_Text) return;
                m_Text = value;
                textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition;
        public float verticalNormalizedPosition { get { return normalizedPosition.y; } set { normalizedPosition.y = value; } }
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode verticalFit;
    }
}
