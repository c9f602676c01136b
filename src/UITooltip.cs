/*
 * Shows the first child as a tooltip while the pointer is over the parent by adding pointer-enter
 * and pointer-exit entries to the parent's EventTrigger, which is created if the parent has none.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UITooltip : MonoBehaviour {
	public GameObject tooltipObject;


	// Use this for initialization
	void Start () {
		var trigger = transform.parent.GetComponent<EventTrigger>();
		if (trigger == null) {
			trigger = transform.parent.gameObject.AddComponent<EventTrigger>();
		}
		trigger.triggers.Add(Util.CreateEntry(EventTriggerType.PointerEnter, OnPointerEnter));
		trigger.triggers.Add(Util.CreateEntry(EventTriggerType.PointerExit, OnPointerExit));
		// Any tooltipObject set in the Inspector is replaced here by the first child, which must
		// exist.
		tooltipObject = transform.GetChild(0).gameObject;
		tooltipObject.SetActive(false);
	}
	

	public void OnPointerEnter() {
		tooltipObject.SetActive(true);
	}

	public void OnPointerExit() {
		tooltipObject.SetActive(false);
	}
}
