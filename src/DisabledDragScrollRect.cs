/*
 * A ScrollRect with empty drag handlers, so pointer dragging never scrolls it; scroll-wheel and
 * scrollbar input stay with the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DisabledDragScrollRect : ScrollRect
{
    public override void OnBeginDrag(PointerEventData eventData) { return; }
    public override void OnDrag(PointerEventData eventData) { return; }
	public override void OnEndDrag(PointerEventData eventData) { return; }
}
