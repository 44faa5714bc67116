// Stand-in for UnityEngine.UI (Unity package, not served by any registry).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;

        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public struct ColorBlock
    {
        public Color normalColor;
    }

    // interactable is a flag: whoever clicks checks it.
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white };
        [SerializeField] Graphic target;

        // Unset, it is the Graphic on the same object (what the editor assigns when the component is added).
        public Graphic targetGraphic
        {
            get => target ? target : (target = GetComponent<Graphic>());
            set => target = value;
        }
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Outline : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }
}
