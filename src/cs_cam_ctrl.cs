using UnityEngine;

/// <summary>
/// A fixed camera box: a BoxCollider trigger with a "cam_pos" child. While the player is inside it
/// the camera stands at cam_pos (lock 3) and follows only along the axes allowed here, within the
/// box size.
/// </summary>
public class cs_cam_ctrl : MonoBehaviour
{
	public bool can_move_x = false;
	public bool can_move_z = false;

	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.name == "obj_player" && cs_camera.camera_lock == 0)
		{
			Camera.main.GetComponent<cs_camera>().f_camera_lock(3, gameObject);
		}
	}

	void OnTriggerExit (Collider other)
	{
		// Only the box that holds the camera gives it back.
		if (other.gameObject.name == "obj_player" && cs_camera.camera_lock == 3 && Camera.main.GetComponent<cs_camera>().cam3_rem == gameObject)
		{
			Camera.main.GetComponent<cs_camera>().f_camera_lock(0, null);
		}
	}
}
