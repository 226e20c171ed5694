/*
 * Slides four gates between local zero and move_target when f_activate is called with "open" or
 * "close". FixedUpdate counts 50 steps, then snaps all gates to the end position and sets the new
 * state; Update moves them each frame in between.
 */
using UnityEngine;

// Firework Entrance Gates

public class cs_fw_gates : MonoBehaviour
{
    public GameObject gate1;
    public GameObject gate2;
    public GameObject gate3;
    public GameObject gate4;

    private int move_current;
    /// <summary>
    /// Uses the same four values as cs_fw_trigger.step.
    /// </summary>
    private int step = 2; // 0 - inactive, 1 - opening, 2 - open, 3 - closing
    private Vector3 move_target = new Vector3(-0.01f, 0f, 0f);

    // Functions //
    public void f_activate(string id)
    {
        // The sound plays on every call, even for ids other than "open" or "close", which leave
        // the state unchanged.
        GetComponent<AudioSource>().Play();
        if (id == "open") { step = 1; }
        else if (id == "close") { step = 3; }
    }

    // MAIN //
    void Start () 
	{
		gate1.transform.localPosition = new Vector3(0f, 0f, 0f);
		gate2.transform.localPosition = new Vector3(0f, 0f, 0f);
		gate3.transform.localPosition = new Vector3(0f, 0f, 0f);
		gate4.transform.localPosition = new Vector3(0f, 0f, 0f);
	}

	void FixedUpdate () 
	{
		if (step == 1 || step == 3)
		{
			// Timing runs on fixed steps: 50 steps is one second at a 0.02 s fixed timestep.
			if (move_current < 50)
			{
				move_current += 1;
			}
			else
			{
				if (step == 1)
				{
					step = 2;
					move_current = 0;
					gate1.transform.localPosition = move_target;
					gate2.transform.localPosition = move_target;
					gate3.transform.localPosition = move_target;
					gate4.transform.localPosition = move_target;
				}
				else
				{
					step = 0;
					move_current = 0;
					gate1.transform.localPosition = new Vector3(0f, 0f, 0f);
					gate2.transform.localPosition = new Vector3(0f, 0f, 0f);
					gate3.transform.localPosition = new Vector3(0f, 0f, 0f);
					gate4.transform.localPosition = new Vector3(0f, 0f, 0f);
				}
			}
		}
	}

    void Update()
    {
        if (step == 1 && move_current < 50)
        {
            // The /50 and *50 cancel, so the gates travel move_target per second of frame time;
            // the snap in FixedUpdate corrects any drift.
            gate1.transform.localPosition += move_target / 50 * Time.deltaTime * 50; 
            gate2.transform.localPosition += move_target / 50 * Time.deltaTime * 50;
            gate3.transform.localPosition += move_target / 50 * Time.deltaTime * 50;
            gate4.transform.localPosition += move_target / 50 * Time.deltaTime * 50;
        }

        else if (step == 3 && move_current < 50)
        {
            gate1.transform.localPosition -= move_target / 50 * Time.deltaTime * 50; 
            gate2.transform.localPosition -= move_target / 50 * Time.deltaTime * 50;
            gate3.transform.localPosition -= move_target / 50 * Time.deltaTime * 50;
            gate4.transform.localPosition -= move_target / 50 * Time.deltaTime * 50;
        }
    }
}
