/*
 * Drags a UI window with the pointer, keeping the grab point fixed under it by storing the
 * pointer-to-window offset at drag start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragableWindow : MonoBehaviour, IBeginDragHandler, IDragHandler
{

    public Vector3 offset;


    public void OnBeginDrag(PointerEventData eventData)
    {
        offset = transform.position - (Vector3)eventData.position;
    }


    public void OnDrag(PointerEventData eventData)
    {

        transform.position = (Vector3)eventData.position + offset;

    }
}
