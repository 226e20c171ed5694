/*
 * Runs a claw-crane machine as an integer state machine in crane_state. 7 is idle at rest and 0 is
 * idle after manual moves; 8 and 9 slide the crane along -x and -z while input keeps arriving.
 * f_crane_action starts the grab cycle: 1 descends, 2 closes the claws, 3 raises and tries a
 * catch, 4 and 5 return along z then x and drop the toy, 6 reopens the claws, then 7. FixedUpdate
 * runs the timers that end manual moves and cap the descent, while Update moves the transforms.
 * f_activate must run before the cycle, since only it finds the claws and caches home.
 */
using UnityEngine;

public class cs_ufo : MonoBehaviour
{
    private GameObject obj_ufo_crane;
    private GameObject obj_ufo_crane_b;
    private GameObject obj_ufo_clawr;
    private GameObject obj_ufo_clawl;

    /// <summary>
    /// Home x and z of the crane and home height of crane_b, cached by f_activate; states 4 and 5
    /// return toward these.
    /// </summary>
    private float pos_x;
    private float pos_z;
    private float posb_y;
    /// <summary>
    /// Live height of crane_b during descent and raise; Update writes it into the transform every
    /// non-idle frame.
    /// </summary>
    private float posb_y_current;
    /// <summary>
    /// Shared z rotation of both claws in degrees: 0 is open, down to -35 when closed.
    /// </summary>
    private float claw_angle = 0;
    /// <summary>
    /// Toy currently carried, or null; at most one is held at a time.
    /// </summary>
    private GameObject new_toy;
    /// <summary>
    /// Home local position of crane_b with x and z zeroed, restored when the cycle ends.
    /// </summary>
    private Vector3 start_pos;

    /// <summary>
    /// Fixed-step countdown set by f_crane_action; if it reaches 0 while still descending,
    /// FixedUpdate forces raising, so 300 steps is about 6 s at Unity's default 0.02 s step.
    /// </summary>
    public int down_counter = 0;
    /// <summary>
    /// Fixed steps left before a manual move in state 8 or 9 lapses to 0; each f_crane_right or
    /// f_crane_up call refills it to 5, so repeated input keeps the move alive.
    /// </summary>
    private int crane_counter = 0;

    public GameObject[] toy_array = new GameObject[5];
    public float down_dist = 0.38f;
    /// <summary>
    /// Starts at 7, and manual moves only take effect from 0, 8 or 9.
    /// </summary>
    public int crane_state = 7;
    public int ufo_price = 150;

    public void f_activate()
    {
        obj_ufo_crane = transform.Find("obj_ufo_crane").gameObject;
        obj_ufo_crane_b = transform.Find("obj_ufo_crane/crane_b").gameObject;
        obj_ufo_clawr = transform.Find("obj_ufo_crane/crane_b/obj_ufo_clawr").gameObject;
        obj_ufo_clawl = transform.Find("obj_ufo_crane/crane_b/obj_ufo_clawl").gameObject;

        // Caches home only while pos_x is still 0, so a later call made while the crane is
        // displaced keeps the first home; a home x of exactly 0 is re-read on each call.
        if (pos_x == 0)
        {
            pos_x = obj_ufo_crane.transform.localPosition.x;
            pos_z = obj_ufo_crane.transform.localPosition.z;
            posb_y = obj_ufo_crane_b.transform.localPosition.y;
            posb_y_current = posb_y;
            claw_angle = 0;
        }
    }

    /// <summary>
    /// Starts the grab cycle from whatever state the crane is in and arms the descent cap.
    /// </summary>
    public void f_crane_action()
    {
        crane_state = 1;
        down_counter = 300;
    }

    /// <summary>
    /// State 8 moves the crane toward lower x each frame in Update.
    /// </summary>
    public void f_crane_right()
    {
        if (crane_state == 0 || crane_state == 8 || crane_state == 9)
        {
            crane_state = 8;
            crane_counter = 5;
        }
    }

    /// <summary>
    /// State 9 moves the crane toward lower z each frame in Update.
    /// </summary>
    public void f_crane_up()
    {
        if (crane_state == 0 || crane_state == 8 || crane_state == 9)
        {
            crane_state = 9;
            crane_counter = 5;
        }
    }

    /// <summary>
    /// Hands the held toy back to physics and unparents it, so it drops where the crane has
    /// returned to.
    /// </summary>
    private void f_release_toy()
    {
        if (new_toy != null)
        {
            new_toy.GetComponent<Rigidbody>().isKinematic = false;
            new_toy.transform.parent = null;
            new_toy = null;
        }
    }

    /// <summary>
    /// Each non-null toy within 0.25 units of the right claw gets its own coin flip,
    /// Random.Range(0, 2) giving 0 or 1; the first success is parented to crane_b and made
    /// kinematic so it rides along, and later toys are skipped because new_toy is then set.
    /// </summary>
    private void f_catch_toy()
    {
        for (int i = 0; i < toy_array.Length; i++)
        {
            if (toy_array[i] != null && new_toy == null)
            {
                GameObject toy_ref = toy_array[i];
                if (Vector3.Distance(toy_ref.transform.position, obj_ufo_clawr.transform.position) < 0.25f && Random.Range(0, 2) == 0)
                {
                    toy_ref.transform.SetParent(obj_ufo_crane_b.transform);
                    toy_ref.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
                    toy_ref.GetComponent<Rigidbody>().isKinematic = true;
                    new_toy = toy_ref;
                }
            }
        }
    }

    /// <summary>
    /// Caches only the crane and crane_b; the claws come from f_activate.
    /// </summary>
    void Start()
    {
        obj_ufo_crane = transform.Find("obj_ufo_crane").gameObject;
        obj_ufo_crane_b = transform.Find("obj_ufo_crane/crane_b").gameObject;

        start_pos = new Vector3(0, obj_ufo_crane_b.transform.localPosition.y, 0);
    }

    /// <summary>
    /// Both timers count fixed steps, so their length doesn't depend on frame rate.
    /// </summary>
    void FixedUpdate()
    {
        if (down_counter > 0)
        {
            down_counter--;
        }
        // A descent that hasn't reached bottom within the cap skips claw closing and goes straight
        // to raising.
        if (down_counter == 0 && crane_state == 1)
        {
            crane_state = 3;
        }
        if (crane_counter > 0)
        {
            crane_counter--;
            // When input stops refilling the counter, the manual move ends in state 0.
            if (crane_counter == 0)
            {
                if (crane_state == 8 || crane_state == 9)
                {
                    crane_state = 0;
                }
            }
        }
    }

    /// <summary>
    /// Steps scale by Time.deltaTime * 50, so each is a per-1/50 s rate: vertical motion 0.25 units
    /// per second, claws 50 degrees per second, horizontal return 0.0025 units per second.
    /// </summary>
    void Update()
    {
        if (crane_state == 1)
        {
            // With down_dist 0.38 the descent takes about 0.38 / 0.25 = 1.5 s, unless the cap or
            // cs_ufo_stop ends it.
            if (posb_y_current > posb_y - down_dist)
            {
                posb_y_current -= 0.005f * Time.deltaTime * 50;
                obj_ufo_crane_b.transform.localPosition = new Vector3(obj_ufo_crane_b.transform.localPosition.x, posb_y_current, obj_ufo_crane_b.transform.localPosition.z);
            }
            else
            {
                crane_state = 2;
            }
        }
        else if (crane_state == 2)
        {
            // Closing from 0 to -35 degrees takes about 0.7 s; eulerAngles is world rotation, so
            // both claws get the same world z.
            if (claw_angle > -35)
            {
                claw_angle -= 1 * Time.deltaTime * 50;
                obj_ufo_clawr.transform.eulerAngles = new Vector3(obj_ufo_clawr.transform.eulerAngles.x, obj_ufo_clawr.transform.eulerAngles.y, claw_angle);
                obj_ufo_clawl.transform.eulerAngles = new Vector3(obj_ufo_clawl.transform.eulerAngles.x, obj_ufo_clawl.transform.eulerAngles.y, claw_angle);
            }
            else
            {
                crane_state = 3;
            }
        }
        else if (crane_state == 3)
        {
            // Raising stops at the cached home height, and the catch check runs once, only there.
            if (posb_y_current < posb_y)
            {
                posb_y_current += 0.005f * Time.deltaTime * 50;
                obj_ufo_crane_b.transform.localPosition = new Vector3(obj_ufo_crane_b.transform.localPosition.x, posb_y_current, obj_ufo_crane_b.transform.localPosition.z);
            }
            else
            {
                f_catch_toy();
                crane_state = 4;
                // Snaps to exact home height, removing the overshoot of the last step.
                posb_y_current = posb_y;
                obj_ufo_crane_b.transform.localPosition = new Vector3(obj_ufo_crane_b.transform.localPosition.x, posb_y, obj_ufo_crane_b.transform.localPosition.z);
            }
        }
        else if (crane_state == 4)
        {
            // Only moves toward larger z; a crane already at or past pos_z finishes at once and
            // snaps there.
            if (obj_ufo_crane.transform.localPosition.z < pos_z)
            {
                float pz = obj_ufo_crane.transform.localPosition.z + 0.00005f * Time.deltaTime * 50;
                obj_ufo_crane.transform.localPosition = new Vector3(obj_ufo_crane.transform.localPosition.x, obj_ufo_crane.transform.localPosition.y, pz);
            }
            else
            {
                crane_state = 5;
                obj_ufo_crane.transform.localPosition = new Vector3(obj_ufo_crane.transform.localPosition.x, obj_ufo_crane.transform.localPosition.y, pos_z);
            }
            
        }

        // A plain if, so a crane that just entered state 5 above starts its x return in the same
        // frame.
        if (crane_state == 5)
        {
            if (obj_ufo_crane.transform.localPosition.x < pos_x)
            {
                float px = obj_ufo_crane.transform.localPosition.x + 0.00005f * Time.deltaTime * 50;
                obj_ufo_crane.transform.localPosition = new Vector3(px, obj_ufo_crane.transform.localPosition.y, obj_ufo_crane.transform.localPosition.z);
            }
            else
            {
                f_release_toy();
                crane_state = 6;
                obj_ufo_crane.transform.localPosition = new Vector3(pos_x, obj_ufo_crane.transform.localPosition.y, obj_ufo_crane.transform.localPosition.z);
            }
        }
        else if (crane_state == 6)
        {
            if (claw_angle < 0)
            {
                claw_angle += 1 * Time.deltaTime * 50;
                obj_ufo_clawr.transform.eulerAngles = new Vector3(obj_ufo_clawr.transform.eulerAngles.x, obj_ufo_clawr.transform.eulerAngles.y, claw_angle);
                obj_ufo_clawl.transform.eulerAngles = new Vector3(obj_ufo_clawl.transform.eulerAngles.x, obj_ufo_clawl.transform.eulerAngles.y, claw_angle);
            }
            else
            {
                crane_state = 7;
                obj_ufo_clawr.transform.eulerAngles = new Vector3(obj_ufo_clawr.transform.eulerAngles.x, obj_ufo_clawr.transform.eulerAngles.y, 0);
                obj_ufo_clawl.transform.eulerAngles = new Vector3(obj_ufo_clawl.transform.eulerAngles.x, obj_ufo_clawl.transform.eulerAngles.y, 0);
                // Clears crane_b's rigidbody velocity and restores its home local position before
                // idling.
                obj_ufo_crane_b.GetComponent<Rigidbody>().velocity = Vector3.zero;
                obj_ufo_crane_b.transform.localPosition = start_pos;
            }
        }
        else if (crane_state == 8)
        {
            // Manual x travel stops 0.008 below home, about 3.2 s at 0.0025 units per second; at
            // the limit motion stops but the state stays 8.
            if (obj_ufo_crane.transform.localPosition.x > (pos_x - 0.008f))
            {
                float px = obj_ufo_crane.transform.localPosition.x - 0.00005f * Time.deltaTime * 50;
                obj_ufo_crane.transform.localPosition = new Vector3(px, obj_ufo_crane.transform.localPosition.y, obj_ufo_crane.transform.localPosition.z);
            }
        }
        else if (crane_state == 9)
        {
            // Same for z, with a 0.0083 limit.
            if (obj_ufo_crane.transform.localPosition.z > (pos_z - 0.0083f))
            {
                float pz = obj_ufo_crane.transform.localPosition.z - 0.00005f * Time.deltaTime * 50;
                obj_ufo_crane.transform.localPosition = new Vector3(obj_ufo_crane.transform.localPosition.x, obj_ufo_crane.transform.localPosition.y, pz);
            }
        }

        // Outside idle, crane_b is pinned every frame to x and z of 0 at posb_y_current,
        // overriding any offset it picked up.
        if (crane_state != 7)
        {
            obj_ufo_crane_b.transform.localPosition = new Vector3(0, posb_y_current, 0);
        }
    }
}
