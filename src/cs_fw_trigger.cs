/*
 * Runs one wheel cabin's sliding doors and carries riders along with it. A coroutine polls the
 * distance to the entrance four times a second. It opens the gates and the cabin doors together
 * within 0.9, and closes both once farther away and fully open. FixedUpdate slides the two door
 * halves over 30 fixed steps; after closing, f_check_inside warps the character if only the player
 * is aboard.
 */
using UnityEngine;
using System.Collections;

// Firework Entrance Door

public class cs_fw_trigger : MonoBehaviour
{
    private GameObject obj_entrance;
    private GameObject door;
    private GameObject door1;

    public int step; // 0 - closed, 1 - opening, 2 - open, 3 - close
    private int move_current;
    /// <summary>
    /// door moves by this offset and door1 by its negative, so the two halves part in opposite
    /// directions.
    /// </summary>
    private Vector3 move_target = new Vector3(0.1f, 0f, 1.45f);

    private void f_check_inside()
    {
        // Check only if door closed
        Transform player = transform.parent.Find("obj_player");
        Transform chara = transform.parent.Find("obj_chara");
        // Player and character count as aboard once OnTriggerEnter has parented them under the
        // cabin; if the player is aboard and the character is not, the scene's obj_chara is warped
        // through f_fw_warp.
        if (player != null && chara == null) 
        {
            GameObject chara_object = GameObject.Find("obj_chara");
            if (chara_object != null) {chara_object.GetComponent<cs_chara>().f_fw_warp(); }
        }
    }

    IEnumerator f_door_update ()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.25f);
            float dist = Vector3.Distance(transform.position, obj_entrance.transform.position);
            // The step checks mean a moving door ignores distance changes until it reaches state 0
            // or 2; a distance of exactly 0.9 triggers nothing.
            if (dist < 0.9f && step == 0)
            {
                obj_entrance.GetComponent<cs_fw_gates>().f_activate("open");
                step = 1;
            }
            else if (dist > 0.9f && step == 2)
            {
                obj_entrance.GetComponent<cs_fw_gates>().f_activate("close");
                step = 3;
            }
        }
    }
   
	void Start () 
	{
        // Expects obj_entrance two levels up and both door objects as siblings under the same
        // parent.
        obj_entrance = transform.parent.parent.Find("obj_entrance").gameObject;

        door = transform.parent.Find("obj_fw_door").gameObject;
        door1 = transform.parent.Find("obj_fw_door1").gameObject;
        door.SetActive(true);
        door1.SetActive(true);

        StartCoroutine(f_door_update());
    }


	void FixedUpdate () 
	{
        if (step == 1)
        {
            if (move_current < 30)
            {
                door.transform.localPosition += move_target / 30;
                door1.transform.localPosition -= move_target / 30;
                move_current += 1;
            }
            else
            {
                step = 2;
                move_current = 0;
                door.transform.localPosition = move_target;
                door1.transform.localPosition = -1f * move_target;
            }
        }
        else if (step == 3)
        {
            if (move_current < 30)
            {
                door.transform.localPosition -= move_target / 30;
                door1.transform.localPosition += move_target / 30;
                move_current += 1;
            }
            else
            {
                step = 0;
                move_current = 0;
                door.transform.localPosition = new Vector3(0f, 0f, 0f);
                door1.transform.localPosition = new Vector3(0f, 0f, 0f);
                f_check_inside();
            }
        }
	}

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.GetComponent<Rigidbody>() != null &&
            coll.gameObject.GetComponent<Rigidbody>().isKinematic == false)
        {
            coll.gameObject.transform.parent = transform.parent;
            // Interpolation is off while the body is carried by the cabin's transform, and it is
            // restored when the body leaves.
            coll.gameObject.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.None;
        }
    }
    void OnTriggerExit(Collider coll)
    {
        if (coll.gameObject.GetComponent<Rigidbody>() != null &&
            coll.gameObject.GetComponent<Rigidbody>().isKinematic == false)
        {
            coll.gameObject.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
            coll.gameObject.transform.parent = null;
        }
    }
}
