/*
 * Marks an interactive spot whose box collider and optional obj_ico child icon are switched on or
 * off together, with the icon turned toward the main camera every frame. For the "curtains"
 * action, it eases blend shape 0 on the parent's skinned mesh toward a target clamped to 0..100.
 */
using UnityEngine;

public class cs_action : MonoBehaviour
{
	public string action;
	public string obtain;
	public string message;
	public int stamina;
	private GameObject obj_ico;
	public GameObject parent_obj;
	private float cweight;
	private float cweight_target;

	public void f_curtains(int cweight_new) {
		cweight_new = Mathf.Clamp(cweight_new, 0, 100);
		cweight_target = cweight_new;
	}

	/// <summary>
	/// Sets the current weight and the target together and applies the weight at once, so no easing
	/// follows.
	/// </summary>
	public void f_curtains_start(int cweight_new) {
		cweight_new = Mathf.Clamp(cweight_new, 0, 100);
		cweight = cweight_new;
		cweight_target = cweight_new;
		this.transform.parent.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, cweight);
	}

	public void f_destroy() {
		if (this.transform.parent != null) {
			Destroy(this.transform.parent.gameObject);
		}
	}

	public void f_deactivate() {
		// Without a BoxCollider nothing changes, and the icon is left as it is too.
		if (this.GetComponent<BoxCollider>()) {
			this.GetComponent<BoxCollider>().enabled = false;
			if (obj_ico != null) {
				obj_ico.SetActive(false);
			}
		}
	}

	public void f_activate() {
		if (this.GetComponent<BoxCollider>()) {
			this.GetComponent<BoxCollider>().enabled = true;
			if (obj_ico != null) {
				obj_ico.SetActive(true);
			}
		}
	}

	void Start() {
		if (this.transform.Find("obj_ico") != null) {
			obj_ico = this.transform.Find("obj_ico").gameObject;
		}
	}

	void Update() {
		if ((action == "curtains") && (Mathf.Abs(cweight - cweight_target) > 0.1f)) {
			// Each frame closes about 5*deltaTime of the remaining gap, and updates stop once the
			// weight is within 0.1 of the target.
			cweight = Mathf.Lerp(cweight, cweight_target, Time.deltaTime * 5f);
			this.transform.parent.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, cweight);
		}
		if (obj_ico != null) {
			obj_ico.transform.LookAt(Camera.main.transform.position, Vector3.up);
		}
	}
}
