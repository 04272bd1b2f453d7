/*
 * Exposes whether a UI element is held down, set on pointer down and cleared on pointer up, for
 * polling.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonInputer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool isPressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
    }
}
