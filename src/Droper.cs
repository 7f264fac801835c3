/*
 * Receives drops: when the dragged object has a Drager, it calls dropDelegate with that object and
 * the array its dragOutDelegate returns.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Droper : MonoBehaviour, IDropHandler
{
    public delegate void DropDelegate(GameObject sender, params object[] datas);
    public DropDelegate dropDelegate;

    public void OnDrop(PointerEventData eventData)
    {
        if (eventData.pointerDrag != null)
        {
            Debug.Log("OnDrop");
            Drager drager = eventData.pointerDrag.GetComponent<Drager>();
            // Drops from objects without a Drager, or with no dropDelegate set, are ignored.
            if (drager != null && dropDelegate != null)
            {
                dropDelegate(eventData.pointerDrag, drager.dragOutDelegate());
            }
        }
    }
}
