/*
 * Forwards the four UI pointer events (down, up, enter and exit) to the matching methods of a
 * cs_inv_cell on the same GameObject. That component is looked up again on every event, so it must
 * be attached alongside this one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class class_pointer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public void OnPointerDown(PointerEventData eventData) {
		this.GetComponent<cs_inv_cell>().f_pointer_down();
	}

	public void OnPointerUp(PointerEventData eventData) {
		this.GetComponent<cs_inv_cell>().f_pointer_up();
	}

	public void OnPointerEnter(PointerEventData eventData) {
		this.GetComponent<cs_inv_cell>().f_pointer_enter();
	}

	public void OnPointerExit(PointerEventData eventData) {
		this.GetComponent<cs_inv_cell>().f_pointer_exit();
	}
}
