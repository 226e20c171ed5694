/*
 * Runs one full revolution of a carousel ride. f_activate starts it from step 0 and fades in the
 * fair music. FixedUpdate turns the platform, bobs six horses in alternating phase, turns the
 * camera and fades the music out. When rot_y reaches 360, f_deactivate ends the ride.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class cs_mgr : MonoBehaviour
{
    private float rot_y;
    private float horse_y;
    private float horse_y_start;
    private float bgm_vol;

    /// <summary>
    /// 0 means idle, 1 means horses rising and 2 means horses falling; FixedUpdate does nothing at
    /// 0.
    /// </summary>
    public int step;

    /// <summary>
    /// Filled in Start from children horses/obj_horse0 to obj_horse5; a missing child throws there.
    /// </summary>
    private GameObject[] horses = new GameObject[6];

    public void f_activate()
    {
        // Calls made while a ride is running are ignored.
        if (step == 0)
        {
            cs_main.f_date_prepare();
            this.rot_y = 0;
            this.step = 1;
            bgm_vol = 0;
            cs_sfx.f_gui_bgm("bgm_fair");
            cs_sfx.f_bgm_volume(bgm_vol);

        }
    }

    void f_deactivate()
    {
        this.rot_y = 0f;
        this.step = 0;

        cs_main.gui_ref.GetComponent<cs_main>().f_ride_end(2);
        cs_sfx.f_bgm_stop();
        cs_sfx.f_resume_bgm();
    }


    void Start()
    {
        this.step = 0;
        this.rot_y = 0;
        for (int i = 0; i < 6; i++)
        {
            this.horses[i] = this.transform.Find("horses/obj_horse" + i.ToString()).gameObject;
        }
        // All six horses bob around horse 0's starting height.
        horse_y_start = this.horses[0].transform.position.y;

    }

    void FixedUpdate()
    {
        if (this.step == 1 || this.step == 2)
        {
            // At 0.2 degrees per physics step, 350 degrees take 1750 steps, and the last 10
            // degrees take 100 steps at half speed. With a 0.02 s fixed step that is about 35 s
            // plus 2 s.
            if (this.rot_y > 350f)
            {
                this.rot_y += 0.1f;
            }
            else
            {
                this.rot_y += 0.2f;
            }

            this.transform.rotation = Quaternion.Euler(new Vector3(0f, this.rot_y, 0f));


            // horse_y moves between about +0.15 and -0.15, 0.002 per step, so a full swing takes
            // about 150 steps at normal speed.
            if (this.step == 1 && this.horse_y < 0.15f)
            {
                if (this.rot_y > 350f)
                {
                    this.horse_y += 0.001f;
                }
                else
                {
                    this.horse_y += 0.002f;
                }
            }
            else if (this.step == 1)
            {
                this.step = 2;
            }
            else if (this.step == 2 && this.horse_y > -0.15f)
            {
                if (this.rot_y > 350f)
                {
                    this.horse_y -= 0.001f;
                }
                else
                {
                    this.horse_y -= 0.002f;
                }
            }
            else if (this.step == 2)
            {
                
                this.step = 1;
            }



            // Even-numbered horses rise while odd-numbered ones fall.
            this.horses[0].transform.position = new Vector3(this.horses[0].transform.position.x, this.horse_y_start + this.horse_y, this.horses[0].transform.position.z);
            this.horses[1].transform.position = new Vector3(this.horses[1].transform.position.x, this.horse_y_start - this.horse_y, this.horses[1].transform.position.z);
            this.horses[2].transform.position = new Vector3(this.horses[2].transform.position.x, this.horse_y_start + this.horse_y, this.horses[2].transform.position.z);
            this.horses[3].transform.position = new Vector3(this.horses[3].transform.position.x, this.horse_y_start - this.horse_y, this.horses[3].transform.position.z);
            this.horses[4].transform.position = new Vector3(this.horses[4].transform.position.x, this.horse_y_start + this.horse_y, this.horses[4].transform.position.z);
            this.horses[5].transform.position = new Vector3(this.horses[5].transform.position.x, this.horse_y_start - this.horse_y, this.horses[5].transform.position.z);

            // The fade-in reaches volume 1 after 100 steps, at about 20 degrees, and the fade-out
            // takes the last 100 steps, past 350.
            if (this.rot_y < 100f && this.bgm_vol < 1)
            {
                this.bgm_vol += 0.01f;
                cs_sfx.f_bgm_volume(this.bgm_vol);
            }
            if (this.rot_y > 350f && this.bgm_vol > 0)
            {
                this.bgm_vol -= 0.01f;
                cs_sfx.f_bgm_volume(this.bgm_vol);
            }

            // Moves the camera at the platform's own rate (0.2 per step, 0.1 past 350 degrees) so
            // the view turns with the ride.
            float cam_step = this.rot_y > 350f ? 0.1f : 0.2f;
            Camera.main.GetComponent<cs_camera>().camera_x_target += cam_step;
            Camera.main.GetComponent<cs_camera>().camera_x_current += cam_step;
            // horse_y is not reset here, so the next ride starts bobbing from wherever this one
            // stopped.
            if (this.rot_y >= 360)
            {
                this.f_deactivate();
            }

        }
    }


}
