// Stand-in for the Unity engine: UI and event system components keep state only.
using UnityEngine.UI;

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic { }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor;
    }

    public struct Navigation
    {
        public Selectable selectOnUp, selectOnDown;
    }

    public class Selectable : Behaviour
    {
        public Navigation navigation;
        public ColorBlock colors;
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Slider : Selectable
    {
        public float value;
    }

    public class Dropdown : Selectable { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public GameObject currentSelectedGameObject;

        /// <summary>
        /// Only stores the object; Unity's version also sends deselect and select events.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }

    public class StandaloneInputModule : Behaviour { }
}
