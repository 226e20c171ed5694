/*
 * Drives a damped swing of a four-link rope. f_rope_start arms the swing, and FixedUpdate steps
 * one shared angle toward a target that flips sign and shrinks by 1.5 at each end of a pass.
 * Update writes that angle to the links. The count of passes left, rope_swing, also scales the
 * step, so later passes are slower as well as shorter. After the last pass the angle eases to zero
 * and the links are reset.
 */
using UnityEngine;

public class cs_rope : MonoBehaviour
{
    public GameObject link0;
    public GameObject link1;
    public GameObject link2;
    public GameObject link3;
    private float rope_angle_target;
    private float rope_angle;
    private int rope_swing;
    private float swing_full;
    public AnimationCurve curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
    public int rope_steps = 5;
    public float rope_speed = 0.1f;

    public void f_rope_start()
    {
        // Restarts are accepted only when fewer than three passes remain: with rope_steps 5 that
        // is after the third turn, so calls during the big early swings are ignored.
        if (rope_swing < 3)
        {
            GetComponent<AudioSource>().Play();
            rope_angle_target = -8;
            rope_angle = 0;
            rope_swing = rope_steps;
            swing_full = Mathf.Abs(rope_angle_target);
        }
    }

    void FixedUpdate()
    {
        if (rope_swing > 0)
        {
            float dist_left = Mathf.Abs(rope_angle - rope_angle_target);
            // The least curve factor, so the step never drops to nothing and each swing reaches
            // its target.
            float curve_factor = 0.1f;
            if (swing_full != 0.0f)
            {
                // dist_left/swing_full runs from about 1 at the start of a pass to 0 at its
                // target, so the curve shapes speed across the pass.
                curve_factor = Mathf.Max(curve_factor, Mathf.Abs(curve.Evaluate(dist_left / swing_full)));
            }
            if (rope_angle_target == 0)
            {
                if (Mathf.Abs(rope_angle - rope_angle_target) > 1E-03f)
                {
                    rope_angle = Mathf.Lerp(rope_angle, rope_angle_target, 0.05f);
                }
                else
                {
                    rope_swing = 0;
                    rope_angle_target = 0.0f;
                    rope_angle = 0.0f;
                    // Zeroed here because Update stops writing the links once rope_swing is 0.
                    link0.transform.localRotation = Quaternion.Euler(0, 0, 0*0);
                    link1.transform.localRotation = Quaternion.Euler(0, 0, 0*0);
                    link2.transform.localRotation = Quaternion.Euler(0, 0, 0*0);
                    link3.transform.localRotation = Quaternion.Euler(0, 0, 0*0);
                }
            }
            else if (rope_angle_target < 0 && rope_angle > rope_angle_target)
            {
                // At rope_swing 5, speed 0.1 and factor 1 the step is 0.5 degrees per tick; a step
                // can overshoot the target, and the turn then happens on the next tick.
                rope_angle -= 1 * rope_speed * rope_swing * curve_factor;
            }
            else if (rope_angle_target > 0 && rope_angle < rope_angle_target)
            {
                rope_angle += 1 * rope_speed * rope_swing * curve_factor;
            }
            else
            {
                if (rope_swing > 1)
                {
                    rope_swing -= 1;
                    swing_full = Mathf.Abs(rope_angle_target);
                    // From the start target of -8 the targets run -8, 5.33, -3.56, 2.37, -1.58,
                    // then 0. swing_full becomes the span of the coming pass, for example 8 + 5.33
                    // = 13.33.
                    rope_angle_target = (-1 * rope_angle_target) / 1.5f;
                    swing_full += Mathf.Abs(rope_angle_target);
                }
                else if (rope_swing == 1)
                {
                    swing_full = Mathf.Abs(rope_angle_target);
                    rope_angle_target = 0.0f;
                }
            }
        }
    }


    void Update()
    {
        if (rope_swing > 0)
        {
            // All links share one angle at different fractions: the first link turns least
            // (angle/1.5) and the last turns fully.
            link0.transform.localRotation = Quaternion.Euler(0, 0, rope_angle / 1.5f);
            link1.transform.localRotation = Quaternion.Euler(0, 0, rope_angle / 1.25f);
            link2.transform.localRotation = Quaternion.Euler(0, 0, rope_angle / 1.25f);
            link3.transform.localRotation = Quaternion.Euler(0, 0, rope_angle);
        }
    }
}
