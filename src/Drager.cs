/*
 * Drags a copy of a UI element: on drag start a clone is put last under the canvas root, follows
 * the pointer on each drag event and is destroyed when the drag ends, while dragOutDelegate
 * supplies the data a Droper receives on drop.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Drager : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private GameObject dragObj;
    private RectTransform rootRect;
    public DragOutDelegate dragOutDelegate;

    void Start()
    {
        rootRect = transform.root as RectTransform;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragObj = GameObject.Instantiate(gameObject);
        dragObj.transform.SetParent(transform.root, false);
        dragObj.transform.SetAsLastSibling();
        // The clone must not catch raycasts, or it would sit under the pointer and hide the drop
        // target beneath it.
        dragObj.GetComponent<Image>().raycastTarget = false;
        Debug.Log("OnBeginDrag " + dragObj.GetComponent<RectTransform>().sizeDelta);
        ObjFollowMouse(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        ObjFollowMouse(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (dragObj != null)
        {
            Debug.Log("OnEndDrag");
            Destroy(dragObj);
        }
    }

    private void ObjFollowMouse(PointerEventData eventData)
    {
        if (dragObj != null)
        {
            var dragObjRect = dragObj.GetComponent<RectTransform>();
            Vector3 globalMousePos;
            // The pointer is projected onto the root's plane, and the clone copies the root's
            // rotation so it lies flat in it.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rootRect, eventData.position, eventData.pressEventCamera, out globalMousePos))
            {
                dragObjRect.position = globalMousePos;
                dragObjRect.rotation = rootRect.rotation;
            }
        }
    }

    public delegate object[] DragOutDelegate();
}
