// Stand-in for the Unity UI Extensions package's HorizontalScrollSnap (the skins list's snapping
// scroll view). The game only holds a reference to it.
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour { }
}
