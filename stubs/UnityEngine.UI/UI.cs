// Stand-in for the engine's UI components: Button (interactable) and Image (sprite, fill, colour).
using UnityEngine;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public Color color = Color.white;
    }
}
