// Stand-in for the engine's renderers, animation and sound. Nothing is drawn or played: textures
// keep their bytes, renderers their sorting order, the animator records its parameters and the
// audio source logs the clip it plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public byte[] bytes;

        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class ParticleSystem : Component { }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out object value) && (bool)value;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            Debug.Log("[audio] " + (clip == null ? "no clip" : clip.name));
        }
    }
}
