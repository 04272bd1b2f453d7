// Stand-in for Unity's UI (UnityEngine.UI), its event system (UnityEngine.EventSystems) and the
// video player (UnityEngine.Video). There is no drawing: these hold what the game sets on them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public struct SpriteState
    {
        public Sprite pressedSprite;
    }

    public class Selectable : MonoBehaviour
    {
        public SpriteState spriteState;
    }

    public class Button : Selectable { }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class ScrollRect : MonoBehaviour { }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}


namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public int pixelDragThreshold = 10;
    }

    public class PointerEventData { }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.Video
{
    /// <summary>Plays while enabled (play on awake); the frame advances at frameRate and loops
    /// after frameCount frames.</summary>
    public class VideoPlayer : MonoBehaviour
    {
        public bool playOnAwake = true;
        public float frameRate = 30f;
        public long frameCount = 180;
        public long frame;
        public bool isPlaying { get; private set; }
        float position;

        void OnEnable() { if (playOnAwake) Play(); }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; frame = 0; position = 0; }

        void Update()
        {
            if (!isPlaying) return;
            position += Time.deltaTime * frameRate;
            frame = (long)position % frameCount;
        }
    }
}
