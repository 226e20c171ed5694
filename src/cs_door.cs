/*
 * Slides a door along its local right axis, between its start position and move_target, using a
 * four-state machine that runs in FixedUpdate. f_door starts a move, and a player or character
 * entering the trigger reverses a closing door.
 */
using UnityEngine;

// DOOR TOGGLE

public class cs_door : MonoBehaviour 
{
	// 0 close, 1 opening, 2 open, 3 closing
	public int door_state;
	public float move_target = -1.4f; // open
	public string door_lock = "0";

	float move_current;
	public float move_speed = 30f;
	float move_step;
	Vector3 pos_start;
	int cooldown;

    public void f_door ()
    {
		// A move_target of 0 or a door_lock other than "0" blocks toggling; cooldown makes repeat
		// calls within 10 fixed steps do nothing.
		if (cooldown == 0 && move_target != 0f && door_lock == "0" ) 
		{	
			cooldown = 10;
			if ( door_state == 0 ) 
			{
				door_state = 1;
			} 
			else if ( door_state == 2 ) 
			{
				door_state = 3;
			}
		}
    }

    void Start () 
	{
		pos_start = transform.position;
		// With the defaults, -1.4 / 30 gives about -0.047 per fixed step, so a full move takes
		// roughly 30 steps before the snap.
		move_step = move_target / move_speed;
	}

	void FixedUpdate () 
	{
		if (cooldown > 0) {cooldown -= 1;}

		if (door_state == 1)
		{
			if (Mathf.Abs(move_current) < Mathf.Abs(move_target)-Mathf.Abs(move_step))
			{
				transform.position += transform.right * move_step;
				move_current += Mathf.Abs(move_step);
			}
			
			else
			{
				door_state = 2;
				move_current = Mathf.Abs(move_target);
				transform.position = pos_start + transform.right * move_target;
			}
		}

        if (door_state == 3)
        {
            if (move_current - Mathf.Abs(move_step) > 0f)
            {
                transform.position -= transform.right * move_step;
                move_current -= Mathf.Abs(move_step);
            }
            else
            {
                door_state = 0;
                transform.position = pos_start;
            }
        }
	}	

    void OnTriggerEnter(Collider other)
    {
		if (other.tag == "Player" || other.tag == "Chara")
		{
			if (door_state == 3) 
			{
				door_state = 1;
			}
		}
	}
}
