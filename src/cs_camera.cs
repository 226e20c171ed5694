using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class cs_camera : MonoBehaviour
{
    public GameObject gui_main;
    public GameObject gui_toolbar;
    public GameObject camera_target;
    public GameObject obj_player;
    public GameObject obj_chara;

    public static float details_y_target = 0;
    public static float details_x_target = 0;

    public static float mouse_pos_x = 0f;
    public static float mouse_pos_y = 0f;

    private float lerp_time = 0f;

    //camera object
    private float camera_dist_current = 3.3f;
    public float camera_dist_target = 3.3f;
    private float camera_dist_remember = 3.3f;
    public int zoom_restore_counter = 0;
    public float camera_x_current = 0f;
    public float camera_x_target = 0f;
    public float camera_y_target = 5f;
    public float camera_y_current = 5f;
    public float camera_y_wgun = 0f;
    public GameObject cam3_rem;
    private GameObject cam3_pos;
    private float camera3_size_z;
    private float camera3_size_x;
    private bool camera3_move_x = false;
    private bool camera3_move_z = false;
    //raycast stuff
    private bool ray_check = false;
    private bool sphere_check = false;
    private float inv_offset = 0f;
    private float inv_offset_target = 0f;
    public float camera_offset_debug = 0f;
    public int camera_angled = 0;
    public bool mouse_click = false;
    //rotation offset fix
    private Quaternion camera_rot = Quaternion.Euler(0f, 0f, 0f);
    private Vector3 player_pos;

    //kissing targeter
    public GameObject cam_inv_target;

    //camera mode change
    public GameObject camera_phone;
    public static int camera_lock = 0;
    private float min_dist = 1f;
    private float max_dist = 15f;
    private float min_angle = -15f;
    private float max_angle = 85f;
    public float target_height = 1.5f;
    public float current_height = 1.5f;
    public float default_height = 1.5f;
    private int mask_no_player = ~((1 << 17) + (1 << 13) + (1 << 8) + (1 << 2));
    private int mask_no_camblock = ~((1 << 17) + (1 << 15) + (1 << 14) + (1 << 13) + (1 << 12) + (1 << 11) + (1 << 9) + (1 << 8) + (1 << 2));
    public static bool mouse_rb_active;
    public int selfie_cooldown = 15;

    public void f_wgun_lock(int id)
    {
        camera_y_wgun = 0f;
        if (id == 2)
        {
            max_dist = 3f;
            max_angle = 30f;
            camera_angled = 5;
        }
        camera_dist_target = Mathf.Clamp(camera_dist_target, min_dist, max_dist);
        camera_y_target = Mathf.Clamp(camera_y_target, min_angle, max_angle);
    }

    public void f_wgun_reset()
    {
        camera_y_wgun = 0f;
        max_angle = 85f;
        max_dist = 15f;
        if (camera_angled == 5)
        {
            camera_angled = 0;
        }
    }

    public void f_default_height()
    {
        StartCoroutine(f_def_height());
    }

    IEnumerator f_def_height()
    {
        yield return new WaitForFixedUpdate();
        if (cs_main.gui_state == "hair_player" || cs_main.gui_state == "exit")
        {
            yield break;
        }
        if (obj_player == null)
        {
            yield break;
        }
        if (!obj_player.activeInHierarchy)
        {
            yield break;
        }
        Transform head_bone = obj_player.GetComponent<cs_body>().head_bone;
        float body_scale = obj_player.GetComponent<cs_customize>().bscale;
        if (cs_main.gui_state == "stats_player")
        {
            if (cs_body.sit_state == 0)
                default_height = 1.25f - 1f * body_scale;
            else
                default_height = Mathf.Abs(obj_player.transform.position.y - head_bone.transform.position.y);
        }
        else if (cs_main.gui_state == "phone_selfie")
        {
            default_height = Mathf.Abs(obj_player.transform.position.y - head_bone.transform.position.y) + 0.05f;
        }
        else if (cs_body.sit_state == 0)
            default_height = 1.5f - 1f * body_scale;
        else if (cs_body.sit_state == 50)
            default_height = 1.5f - 1f * body_scale + 0.05f;
        else if (cs_body.sit_state == 58)
            default_height = Mathf.Abs(obj_player.transform.position.y - head_bone.transform.position.y) + 0.2f;
        else
            default_height = Mathf.Abs(obj_player.transform.position.y - head_bone.transform.position.y);
        target_height = default_height;
    }

    public void f_default_chara_height()
    {
        if (obj_chara != null && camera_target == obj_chara)
        {
            float calc_height = 1.3f;
            if (cs_chara.sit_state == 0)
            {
                calc_height = 1.25f - 1f * obj_chara.GetComponent<cs_customize>().bscale;
            }
            else
            {
                Transform head_bone = obj_chara.GetComponent<cs_chara>().head_bone;
                calc_height = Vector3.Distance(obj_chara.transform.position, head_bone.transform.position);
            }
            target_height = calc_height;
        }
    }

    public void f_set_ratio()
    {
        gui_main.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, 1080f);
        GameObject cam_gui = transform.Find("camera_gui").gameObject;
        GameObject cam_overlay = transform.Find("camera_overlay").gameObject;

        float res_x = Screen.width;
        float res_y = Screen.height;

        //find current ratio
        float res_ratio = 16f / 9f;
        if (cs_main.sett.aratio == 0)
        {
            res_ratio = res_x / res_y;
        }
        else if (cs_main.sett.aratio == 2)
        {
            res_ratio = 2f;
        }

        float resolution_ratio = res_x / res_y;
        float res_width = resolution_ratio / res_ratio;
        float res_offset = 1f / res_width;

        if (res_offset > 1)
        {
            float ref_height = 1080f * (res_ratio / resolution_ratio);
            gui_main.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, ref_height);
        }

        if (res_ratio >= 16f / 9f)
        {
            gui_main.GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
        }
        else
        {
            gui_main.GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
        }

        if (res_width > 1)
        {
            Rect min_rect = new Rect((1f - res_offset) / 2f, 0f, res_offset, 1f);

            GetComponent<Camera>().rect = min_rect;
            cam_gui.GetComponent<Camera>().rect = min_rect;
            cam_overlay.GetComponent<Camera>().rect = min_rect;
        }
        else
        {
            Rect max_rect = new Rect(0f, (1f - res_width) / 2f, 1f, res_width);

            GetComponent<Camera>().rect = max_rect;
            cam_gui.GetComponent<Camera>().rect = max_rect;
            cam_overlay.GetComponent<Camera>().rect = max_rect;
        }
    }

    public void f_zoom_simple(GameObject new_spot)
    {
        camera_lock = 9;
        camera_target = new_spot;
        camera_dist_remember = camera_dist_target;
        camera_dist_target = 1f;
        target_height = 0f;
        camera_x_target = new_spot.transform.eulerAngles.y;
        camera_y_target = 0f;
        transform.position = new_spot.transform.position + (new_spot.transform.forward * -1f);
        transform.LookAt(new_spot.transform.position);
        f_player_hide();
    }

    public void f_zoom_spot(GameObject new_spot)
    {
        camera_lock = 7;
        camera_target = new_spot;
        camera_dist_remember = camera_dist_target;
        if (cs_main.gui_state == "ufo")
        {
            camera_dist_target = 2.5f;
        }
        else
        {
            camera_dist_target = 1f;
        }

        float adj_dif = 0f;
        GameObject player_head = obj_player.GetComponent<cs_body>().obj_h_dummy;
        if (new_spot.GetComponent<cs_npc>())
        {
            GameObject src_head = new_spot.GetComponent<cs_npc>().obj_h_dummy;
            adj_dif = player_head.transform.position.y - obj_player.transform.position.y - (src_head.transform.position.y - new_spot.transform.position.y);
        }
        if (cs_main.gui_state == "date" || cs_main.gui_state == "final")
        {
            if (obj_chara != null && cs_main.player.gfref != 8)
            {
                GameObject src_head = obj_chara.GetComponent<cs_chara>().obj_h_dummy;
                adj_dif = player_head.transform.position.y - obj_player.transform.position.y - (src_head.transform.position.y - obj_chara.transform.position.y);
            }
        }
        adj_dif = Mathf.Clamp(adj_dif, -0.2f, 0.2f);
        if (cs_main.player.gfref == 8)
        {
            if (cs_body.sit_state == 0)
            {
                target_height = 1.3f;
            }
            else
            {
                target_height = default_height - 0.1f;
            }
        }
        else
        {
            target_height = (default_height - 0.15f) - adj_dif;
        }

        if (cs_main.gui_state == "dateinvite")
        {
            camera_x_target = new_spot.transform.eulerAngles.y + 180f;
        }
        else
        {
            camera_x_target = new_spot.transform.eulerAngles.y;
        }
        camera_y_target = 5f + (adj_dif * 50f);

        if (cs_main.gui_state == "ufo" && cs_main.player.gfref != 0 && cs_main.player.gfref != 8 && obj_chara != null)
        {
            if (cs_chara.behavior == "follow")
            {
                obj_chara.transform.position = new_spot.transform.position + (new_spot.transform.forward * -2.2f) + (new_spot.transform.right * 1.2f);
                obj_chara.transform.rotation = new_spot.transform.rotation * Quaternion.Euler(0f, -35f, 0f);
                obj_chara.GetComponentInChildren<Animator>().Play("metarig|AAAIdle", 0);
                cs_chara.sit_state = 0;

                cs_chara.behavior = "ufo";
                obj_chara.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
            }
        }

        if (cs_main.gui_state == "date" && cs_body.sit_state == 0)
        {
            obj_player.transform.position = new_spot.transform.position + (new_spot.transform.forward * -0.9f);
            obj_player.transform.rotation = new_spot.transform.rotation;
        }
        else if (cs_main.gui_state == "ufo" && cs_body.sit_state == 0)
        {
            obj_player.transform.position = new_spot.transform.position + (new_spot.transform.forward * -1.5f);
            obj_player.transform.rotation = new_spot.transform.rotation;
        }

        f_player_hide();
    }

    public void f_player_hide()
    {
        Renderer[] renderers = obj_player.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers)
        {
            rend.GetComponent<Renderer>().enabled = false;
        }
        if (obj_player.GetComponent<cs_clothes>().obj_hat != null)
        {
            obj_player.GetComponent<cs_clothes>().obj_hat.SetActive(false);
        }
        obj_player.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
        obj_player.GetComponent<Rigidbody>().isKinematic = true;
    }

    public void f_player_unhide()
    {
        obj_player.GetComponent<cs_clothes>().f_restore_hat();
        Renderer[] renderers = obj_player.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers)
        {
            rend.GetComponent<Renderer>().enabled = true;
        }
        obj_player.GetComponent<Rigidbody>().isKinematic = false;
        obj_player.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }

    public void f_phone_zoom(string mode)
    {
        if (mode == "selfie")
        {
            if (cam_inv_target == null)
            {
                cam_inv_target = new GameObject("cam_inv_target");
            }
            camera_target = obj_player.GetComponent<cs_body>().head_bone.gameObject;
            obj_player.GetComponent<cs_body>().f_idle_stop();
            target_height = 0.05f;
            current_height = target_height;
            GetComponent<Camera>().transform.position = new Vector3(camera_target.transform.position.x, camera_target.transform.position.y + target_height, camera_target.transform.position.z + 0.5f);
            cam_inv_target.transform.position = GetComponent<Camera>().transform.position;
            camera_x_target = obj_player.transform.eulerAngles.y - 180f;
            camera_y_target = Mathf.Clamp(camera_y_target, -15f, 20f);
            camera_dist_target = 1f;
            camera_dist_current = 1f;
            camera_angled = 4;
            f_player_unhide();
            obj_player.GetComponent<cs_clothes>().f_restore_hold();
            if (obj_player.GetComponent<cs_clothes>().obj_hold != null)
            {
                GameObject holder = obj_player.GetComponent<cs_clothes>().obj_hold;
                if (holder.name == "pf_pillow")
                {
                    holder.transform.position += holder.transform.right * 0.12f + holder.transform.forward * 0.01f;
                    holder.transform.rotation *= Quaternion.Euler(0, -15, -10);
                }
            }
        }
        else
        {
            camera_target = obj_player.GetComponent<cs_body>().head_bone.gameObject;
            target_height = 0f;
            current_height = target_height;
            GetComponent<Camera>().transform.position = new Vector3(camera_target.transform.position.x, camera_target.transform.position.y + target_height, camera_target.transform.position.z);
            camera_dist_target = 0f;
            camera_dist_current = 0f;
            camera_angled = 0;
            f_player_hide();
        }
    }

    public void f_cam_restore()
    {
        camera_dist_target = camera_dist_remember;
        if (camera_dist_current < 1)
        {
            GetComponent<Camera>().transform.position += (GetComponent<Camera>().transform.forward * -1f);
            camera_dist_current++;
        }
    }

    public void f_zoom_disable()
    {
        target_height = default_height;
        if (camera_target != obj_player)
        {
            current_height = 1.25f;
        }
        camera_target = obj_player;

        f_cam_restore();

        inv_offset = 0f;

        camera_rot = Quaternion.Euler(camera_y_current, camera_x_current + inv_offset, 0);
        //reposition camera
        GetComponent<Camera>().transform.rotation = camera_rot;
        GetComponent<Camera>().transform.position = camera_rot * new Vector3(0, 0, -camera_dist_current) + player_pos;
        camera_y_target = 0;
        f_player_unhide();
        if (cs_chara.behavior == "ufo")
        {
            cs_chara.behavior = "follow";
        }
        gui_toolbar.SetActive(true);
    }

    public void f_fix_camheight(GameObject old_target, GameObject new_target)
    {
        if (old_target != null && new_target != null)
        {
            float oldpos = old_target.transform.position.y;
            float newpos = new_target.transform.position.y;

            float dif = oldpos - newpos;

            current_height += dif;
        }
    }

    public void f_camera_lock(int id, GameObject new_target)
    {
        if (new_target == null)
        {
            new_target = obj_player;
        }
        if (!(id == 4 || id == 8))
        {
            cam3_rem = null;
        }
        f_fix_camheight(camera_target, new_target);

        if (id == 1 || id == 11) //invespect
        {
            bool other_target = false;
            if (new_target != obj_player && new_target != obj_chara)
            {
                other_target = true;
                new_target = obj_player;
            }
            camera_target = new_target;
            float check_height = 0.8f;
            float y = 10f;
            float z = 3.3f;
            float offset = 0f;
            player_pos = new Vector3(camera_target.transform.position.x, camera_target.transform.position.y + check_height, camera_target.transform.position.z);
            Quaternion rayRotation = Quaternion.Euler(y, camera_x_current + offset, 0);
            Vector3 endPos = rayRotation * new Vector3(0f, 0f, -z) + player_pos;
            ray_check = Physics.Linecast(player_pos, endPos, 2, QueryTriggerInteraction.Ignore);
            sphere_check = Physics.CheckSphere(endPos, 0.25f);

            while (offset < 360 && (ray_check || sphere_check))
            {
                offset += 30;
                rayRotation = Quaternion.Euler(y, camera_x_current + offset, 0);
                endPos = rayRotation * new Vector3(0f, 0f, -z) + player_pos;
                ray_check = Physics.Linecast(player_pos, endPos, 2, QueryTriggerInteraction.Ignore);
                sphere_check = Physics.CheckSphere(endPos, 0.25f);
            }
            if (ray_check || sphere_check)
            {
                camera_target = obj_player;
                cs_message.f_gui_message("poslock");
            }
            else
            {
                target_height = check_height;
                camera_dist_target = z;
                camera_x_target = camera_x_current + offset;
                camera_y_target = y;
                camera_x_current = camera_x_target;
                camera_y_current = camera_y_target;
                camera_lock = id;
                camera_angled = 2;
                if (id == 1 && camera_target == obj_player)
                {
                    gui_main.GetComponent<cs_main>().f_inv_success("inv_player");
                }
                else if (id == 1 && camera_target == obj_chara)
                {
                    gui_main.GetComponent<cs_main>().f_inv_success("inv_chara");
                }
                else if (id == 11 && other_target == true)
                {
                    gui_main.GetComponent<cs_main>().f_stats_success("stats_pillow");
                    gui_main.GetComponent<cs_main>().f_pillow_stats();
                    f_player_hide();
                    target_height = 0.1f;
                    camera_dist_target = 1.5f;
                }
                else if (id == 11 && camera_target == obj_player)
                {
                    gui_main.GetComponent<cs_main>().f_stats_success("stats_player");
                    camera_dist_target = 1.5f;
                }
                else if (id == 11)
                {
                    gui_main.GetComponent<cs_main>().f_stats_success("stats_chara");
                    f_default_chara_height();
                    camera_dist_target = 1.5f;
                }
            }
        }
        else if (id == 2 && camera_lock != 3)
        {
            camera_target = new_target;
            camera_dist_target = 3f;
            camera_y_target = 10f;
            camera_lock = 2;
            camera_angled = 1;
            if (camera_target.name == "arrest_spot")
            {
                camera_dist_target = 4f;
                target_height = 1.25f;
                camera_x_target = new_target.transform.eulerAngles.y + 180f + 15f;
                camera_y_target = 5f;
                camera_angled = 0;
            }
            else if (camera_target.name == "trigger_hair")
            {
                camera_target = new_target;
                camera_dist_target = 2.7f;
                camera_x_target = new_target.transform.eulerAngles.y + 180f - 30f;
                camera_y_target = 15f;
                target_height = 0.9f;
                camera_angled = 3;
            }
            else if (camera_target != obj_player)
            {
                target_height = 1.5f;
                camera_x_target = new_target.transform.eulerAngles.y;
                camera_y_target = 5f;
                camera_angled = 0;
            }
        }
        else if (id == 3 || id == 9)
        {
            camera_y_wgun = 0f;
            cam3_rem = new_target;
            cam3_pos = new_target.transform.Find("cam_pos").gameObject;
            if (cam3_pos != null)
            {
                camera_target = obj_player;
                current_height = default_height;
                target_height = default_height;
                camera3_size_z = new_target.GetComponent<BoxCollider>().size.z / 2;
                camera3_size_x = new_target.GetComponent<BoxCollider>().size.x / 2;
                camera3_move_x = new_target.GetComponent<cs_cam_ctrl>().can_move_x;
                camera3_move_z = new_target.GetComponent<cs_cam_ctrl>().can_move_z;

                camera_dist_target = 3.3f;
                camera_lock = id;
                transform.position = cam3_pos.transform.position;
                player_pos = new Vector3(camera_target.transform.position.x, camera_target.transform.position.y + current_height, camera_target.transform.position.z);
                transform.LookAt(player_pos);
            }
        }
        else if (id == 4 && camera_lock != 3)
        {
            camera_dist_remember = camera_dist_target;
            camera_dist_target = 1.5f;
            if (cs_body.sit_state == 0)
            {
                target_height = default_height - 0.2f;
            }
            camera_lock = 4;
            camera_angled = 1;
        }
        else if (id == 5)
        {
            if (cam_inv_target != null)
            {
                Destroy(cam_inv_target);
            }
            cam_inv_target = new GameObject("cam_inv_target");
            if (cs_gui_kiss.kiss_mode == 0)
            {
                cam_inv_target.transform.position = obj_chara.transform.position + (obj_chara.transform.forward * 0.2f);
                cam_inv_target.transform.rotation = obj_chara.transform.rotation;
            }
            else if (cs_gui_kiss.kiss_mode == 2)
            {
                cam_inv_target.transform.position = obj_chara.transform.position + (obj_chara.transform.forward * 0.3f);
                cam_inv_target.transform.rotation = obj_chara.transform.rotation;
            }
            else if (cs_gui_kiss.kiss_mode == 4)
            {
                cam_inv_target.transform.position = obj_chara.transform.position + (obj_chara.transform.right * 0.2f) + (obj_chara.transform.forward * -0.3f);
                cam_inv_target.transform.rotation = obj_chara.transform.rotation;
            }
            else if (cs_body.sit_state == 1)
            {
                cam_inv_target.transform.position = obj_player.transform.position + (obj_player.transform.forward * -0.2f);
                cam_inv_target.transform.rotation = obj_player.transform.rotation;
            }
            else
            {
                cam_inv_target.transform.position = obj_player.transform.position + (obj_player.transform.forward * 0.1f);
                cam_inv_target.transform.rotation = obj_player.transform.rotation;
            }
            camera_target = cam_inv_target;
            target_height = default_height - 0.2f;
            camera_dist_target = 1.3f;
            camera_y_target = 10f;
            camera_lock = 5;
        }
        else if (id == 0)
        {
            if (cam_inv_target != null)
            {
                Destroy(cam_inv_target);
            }

            transform.parent = null;
            DontDestroyOnLoad(gameObject);

            camera_target = obj_player;
            f_cam_restore();
            target_height = default_height;
            camera_lock = 0;
            camera_angled = 0;
            if (camera_y_target > 90f || camera_y_target < -90f)
            {
                camera_y_target = 10f;
            }
        }
        else if (id == 6)
        {
            camera_target = new_target;
            target_height = 0.8f;
            current_height = 0.8f;
            camera_dist_target = 3.8f;
            camera_dist_current = 3.8f;
            camera_y_target = 9f;
            camera_y_current = 9f;
            camera_x_target = new_target.transform.eulerAngles.y;
            camera_angled = 6;
            camera_lock = 6;
            camera_rot = Quaternion.Euler(camera_y_current, camera_x_current, 0);
            player_pos = new Vector3(camera_target.transform.position.x, camera_target.transform.position.y + target_height, camera_target.transform.position.z);
            transform.position = camera_rot * new Vector3(0, 0, -camera_dist_target) + player_pos;
        }
        else if (id == 7)
        {
            camera_lock = 7;
        }
        else if (id == 8)
        {
            cs_main.gui_ref.GetComponent<cs_main>().f_gui_simple();
            GetComponent<BlurOptimized>().enabled = true;
            details_x_target = 180f;
            details_y_target = 0f;
            if (camera_lock != 3)
            {
                camera_lock = id;
            }
        }
        else if (id == 10)
        {
            camera_target = new_target;
            camera_x_target = camera_target.transform.eulerAngles.y;
            camera_y_target = camera_target.transform.eulerAngles.x + 25f;
            camera_dist_target = 1.1f;
            target_height = 0.2f;
            camera_lock = id;
        }
        else if (id == 12)
        {
            camera_target = new_target;
            camera_x_target = camera_target.transform.eulerAngles.y;
            camera_y_target = camera_target.transform.eulerAngles.x + 10f;
            camera_dist_target = 1.5f;
            target_height = 0.2f;
            camera_lock = id;
            camera_rot = Quaternion.Euler(camera_y_target, camera_x_target, 0);
            player_pos = new Vector3(camera_target.transform.position.x, camera_target.transform.position.y + target_height, camera_target.transform.position.z);
            transform.position = (camera_rot * new Vector3(0, 0, -camera_dist_target) + player_pos) + (camera_target.transform.right * 0.25f);
            transform.rotation = camera_rot;
            transform.parent = new_target.transform;
        }
        else if (id == 13)
        {
            camera_lock = id;
        }
        else if (id == 14)
        {
            camera_target = new_target;
            camera_x_target = camera_target.transform.eulerAngles.y + 10f;
            camera_y_target = camera_target.transform.eulerAngles.x + 20f;
            camera_dist_target = 2.2f;
            target_height = 0.4f;
            camera_lock = id;
        }
    }

    public void f_cam_start()
    {
        if (obj_player == null)
        {
            f_find_player();
        }
        if (obj_player != null)
        {
            camera_target = obj_player;
            camera_y_target = 5f;
            camera_y_current = 5f;

            current_height = default_height;
            target_height = default_height;
            player_pos = new Vector3(camera_target.transform.position.x, camera_target.transform.position.y + target_height, camera_target.transform.position.z);
            transform.position = camera_rot * new Vector3(0, 0, -camera_dist_current) + player_pos;
            transform.rotation = camera_rot;
            f_default_height();
        }
    }

    public void f_find_player()
    {
        if (obj_player == null)
        {
            obj_player = GameObject.Find("obj_player");
        }
    }

    public void f_mouse_rb()
    {
        mouse_rb_active = true;
        if (!mouse_click)
        {
            mouse_click = true;
            StartCoroutine(f_mouse_cooldown());
        }
    }

    IEnumerator f_mouse_cooldown()
    {
        yield return new WaitForSeconds(0.2f);
        mouse_click = false;
    }

    public void f_mouse_up()
    {
        if (obj_player == null || !mouse_click)
        {
            return;
        }
        if (cs_body.wgun == 2)
        {
            obj_player.GetComponent<cs_body>().f_wgun_use();
        }
        else if (cs_body.wgun == 3)
        {
            StartCoroutine(obj_player.GetComponent<cs_body>().f_tennis_use());
        }
        else if (cs_body.wgun == 4)
        {
            StartCoroutine(obj_player.GetComponent<cs_body>().f_broom_use());
        }
        else if (cs_body.wgun == 5)
        {
            StartCoroutine(obj_player.GetComponent<cs_body>().f_wcan_use());
        }
    }

    void Start()
    {
        f_find_player();
    }

    void Update()
    {
        if (zoom_restore_counter > 0)
        {
            zoom_restore_counter--;
        }

        if (!Input.GetKey("mouse 1") && !Input.GetKey("mouse 0"))
        {
            mouse_rb_active = false;
        }

        if (obj_player == null)
        {
            f_find_player();
        }
        if (obj_player != null)
        {
            //input and calculate mouse variables
            float mouse_axis_x = 0;
            float mouse_axis_y = 0;
            //mobile fallback
            if (Input.touchCount > 0)
            {
                bool exclude_touch = true;
                if (cs_main.gui_state == "none" || cs_main.gui_state == "nogui" || cs_main.gui_state == "message")
                {
                    exclude_touch = false;
                }
                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (!exclude_touch && Input.touches[i].position.x <= (Screen.width / 2.5f))
                    {
                        continue;
                    }
                    mouse_axis_x = Input.touches[i].deltaPosition.x / 20f * cs_main.sett.sensitivity;
                    mouse_axis_y = Input.touches[i].deltaPosition.y / 20f * cs_main.sett.sensitivity;
                }
            }
            else
            {
                mouse_axis_x = Input.GetAxis("Mouse X") * cs_main.sett.sensitivity;
                mouse_axis_y = Input.GetAxis("Mouse Y") * cs_main.sett.sensitivity;
            }

            if (camera_target != null)
            {
                player_pos = new Vector3(camera_target.transform.position.x, camera_target.transform.position.y + current_height, camera_target.transform.position.z);
            }

            float mouse_scroll = CnControls.CnInputManager.GetAxis("Mouse ScrollWheel");
            if (Input.GetAxis("Mouse ScrollH") != 0)
            {
                mouse_scroll = Input.GetAxis("Mouse ScrollH");
            }

            if (Input.touchCount > 0)
            {
                mouse_scroll /= 20f;
            }

            //add extra scrolling power
            mouse_scroll += (mouse_scroll / 1.5f) * cs_main.sett.scroll;


            if (cs_main.debug && ((camera_lock == 0 || camera_lock == 5) && Input.GetAxis("Fire2") != 0))
            {
                target_height = Mathf.Clamp(target_height - mouse_scroll * -0.5f, 0.05f, 1.5f);
            }
            else if (camera_lock == 0 && mouse_scroll != 0)
            {
                float temp_dist = Mathf.Clamp(camera_dist_target - mouse_scroll * 2, min_dist, max_dist);
                Vector3 temp_pos = camera_rot * new Vector3(0, 0, -temp_dist) + player_pos;
                ray_check = Physics.Linecast(player_pos, temp_pos, mask_no_camblock, QueryTriggerInteraction.Ignore);
                sphere_check = Physics.CheckSphere(temp_pos, 0.2f, mask_no_player, QueryTriggerInteraction.Ignore);
                if (!ray_check && !sphere_check)
                {
                    camera_dist_target = temp_dist;
                    camera_dist_remember = camera_dist_target;
                }
            }

            if (camera_lock == 1 || camera_lock == 6)
            {
                if (camera_dist_target < 1.5f)
                {
                    target_height = Mathf.Clamp(target_height - mouse_scroll * -0.5f, 0.1f, 1.5f);
                }
            }

            //adjust camera if mouse button is held down
            if (cs_main.action_details != null)
            {
                if (mouse_rb_active)
                {
                    details_y_target += mouse_axis_y * -6f;
                    details_x_target += mouse_axis_x * -8f;
                }
                else if (cs_main.gui_state == "obtain")
                {
                    details_x_target += 0.5f;
                }
                cs_main.action_details.transform.rotation = Quaternion.Euler(details_y_target, details_x_target, 0f);
            }
            else if (cs_main.gui_state == "phone_zoom" || cs_main.gui_state == "phone_selfie")
            {
                if (mouse_rb_active)
                {
                    if (mouse_axis_x != 0 || mouse_axis_y != 0)
                    {
                        camera_x_target = camera_x_target + mouse_axis_x * 5;
                        camera_y_target = camera_y_target + mouse_axis_y * -3;
                        camera_y_target = Mathf.Clamp(camera_y_target, -35f, 65f);
                        if (cs_main.gui_state == "phone_selfie")
                        {
                            camera_y_target = Mathf.Clamp(camera_y_target, -15f, 20f);
                            camera_x_target = Mathf.Clamp(camera_x_target, obj_player.transform.eulerAngles.y - 180f - 20f, obj_player.transform.eulerAngles.y - 180f + 10f);
                        }
                    }
                }
                float reg_zoom = GetComponent<Camera>().fieldOfView - mouse_scroll * 5;
                reg_zoom = Mathf.Clamp(reg_zoom, 10f, 30f);
                GetComponent<Camera>().fieldOfView = reg_zoom;
            }
            else
            {
                //adjust camera during right mouse hold
                if (mouse_rb_active && camera_lock == 0)
                {
                    if (mouse_axis_x != 0 || mouse_axis_y != 0)
                    {
                        //image collision checking
                        float ray_dist = camera_dist_target;
                        Vector3 endPos = camera_rot * new Vector3(0, 0, -ray_dist) + player_pos;


                        //calculate mouse-camera 
                        float new_camera_x = camera_x_target + mouse_axis_x * 5;
                        float new_camera_y = camera_y_target + mouse_axis_y * -3;
                        new_camera_y = Mathf.Clamp(new_camera_y, min_angle, max_angle);

                        //update real values
                        Quaternion temp_rot = Quaternion.Euler(new_camera_y, new_camera_x, 0);
                        Vector3 temp_end = temp_rot * new Vector3(0, 0, -camera_dist_current) + player_pos;
                        ray_check = Physics.Linecast(player_pos, temp_end, mask_no_camblock, QueryTriggerInteraction.Ignore);
                        sphere_check = Physics.CheckSphere(temp_end, 0.2f, mask_no_player, QueryTriggerInteraction.Ignore);

                        //always update values, only collision will die, somewhat fixes habreaker
                        if (cs_main.gui_state == "phone_zoom" || cs_main.gui_state == "phone_selfie")
                        {
                            camera_y_target = new_camera_y;
                            camera_x_target = new_camera_x;
                            camera_y_wgun = camera_y_target;
                        }
                        //check collision
                        else if (!ray_check && !sphere_check)
                        {
                            camera_y_target = new_camera_y;
                            camera_x_target = new_camera_x;
                            camera_y_wgun = camera_y_target;
                        }
                        //otherwise adust camera
                        else if (ray_check || sphere_check)
                        {
                            ray_dist = camera_dist_target;
                            while (ray_dist > min_dist && (ray_check || sphere_check))
                            {
                                ray_dist = Mathf.Clamp(ray_dist - 0.1f, min_dist, max_dist);
                                endPos = temp_rot * new Vector3(0, 0, -ray_dist) + player_pos;
                                ray_check = Physics.Linecast(player_pos, endPos, mask_no_camblock, QueryTriggerInteraction.Ignore);
                                sphere_check = Physics.CheckSphere(endPos, 0.2f, mask_no_player, QueryTriggerInteraction.Ignore);
                            }
                            if (!ray_check && !sphere_check)
                            {
                                camera_dist_target = ray_dist;
                                zoom_restore_counter = 20;
                            }
                        }

                        //reset to default zoom
                        if (!ray_check && !sphere_check && camera_dist_remember > camera_dist_target && zoom_restore_counter == 0 && camera_dist_remember <= max_dist)
                        {
                            ray_dist = camera_dist_target;
                            ray_dist = Mathf.Clamp(ray_dist + 0.25f, camera_dist_target, camera_dist_remember);
                            endPos = temp_rot * new Vector3(0, 0, -ray_dist) + player_pos;
                            ray_check = Physics.Linecast(player_pos, endPos, mask_no_camblock, QueryTriggerInteraction.Ignore);
                            sphere_check = Physics.CheckSphere(endPos, 0.2f, mask_no_player, QueryTriggerInteraction.Ignore);
                            if (!ray_check && !sphere_check)
                            {
                                camera_dist_target = ray_dist;
                            }
                        }
                    }
                }
                else if (camera_lock == 10) //pillow debug
                {
                    camera_x_target = camera_target.transform.eulerAngles.y;
                    camera_y_target = camera_target.transform.eulerAngles.x + 10f;
                }
                else if (mouse_rb_active && camera_lock == 3)
                {
                    camera_y_wgun = camera_y_wgun + mouse_axis_y * -3;
                    camera_y_wgun = Mathf.Clamp(camera_y_wgun, min_angle, max_angle);
                }
            }


            //head height = 1.5
            float fly_height = Mathf.Abs(current_height - target_height);
            if (fly_height < 0.01f)
            {
                fly_height = 0;
            }
            if (current_height < target_height)
            {
                current_height += ((fly_height / 10f) * Time.deltaTime * 50);
            }
            if (current_height > target_height)
            {
                current_height -= ((fly_height / 10f) * Time.deltaTime * 50);
            }
            camera_dist_current = Mathf.Lerp(camera_dist_current, camera_dist_target, Time.deltaTime * 10);
            camera_x_current = Mathf.LerpAngle(camera_x_current, camera_x_target, Time.deltaTime * 7);
            camera_y_current = Mathf.LerpAngle(camera_y_current, camera_y_target, Time.deltaTime * 5);

            //clamps the camera away from walls
            if (camera_lock == 0 || camera_lock == 1 || camera_lock == 2 || camera_lock == 4)
            {
                if (cs_main.gui_state != "phone_zoom" && cs_main.gui_state != "phone_selfie")
                {
                    int sphere_mask = mask_no_player;
                    if (camera_lock == 1)
                    {
                        sphere_mask = -9984;
                    }

                    Quaternion rayRotation = Quaternion.Euler(camera_y_current, camera_x_current, 0);
                    Vector3 endPos = rayRotation * new Vector3(0, 0, -camera_dist_current) + player_pos;
                    ray_check = Physics.Linecast(player_pos, endPos, mask_no_camblock, QueryTriggerInteraction.Ignore);
                    sphere_check = Physics.CheckSphere(endPos, 0.2f, sphere_mask, QueryTriggerInteraction.Ignore);

                    if (ray_check || sphere_check)
                    {
                        float calc_x = camera_x_current;
                        float offset_x = 0.05f;
                        while (offset_x < 50 && (ray_check || sphere_check))
                        {
                            camera_x_current = calc_x + offset_x;
                            camera_x_target = camera_x_current;

                            camera_rot = Quaternion.Euler(camera_y_current, camera_x_current, 0);
                            GetComponent<Camera>().transform.position = camera_rot * new Vector3(0, 0, -camera_dist_current) + player_pos;

                            ray_check = Physics.Linecast(player_pos, GetComponent<Camera>().transform.position, mask_no_camblock, QueryTriggerInteraction.Ignore);
                            sphere_check = Physics.CheckSphere(GetComponent<Camera>().transform.position, 0.2f, sphere_mask, QueryTriggerInteraction.Ignore);

                            if (offset_x > 0)
                            {
                                offset_x *= -1;
                            }
                            else
                            {
                                offset_x = Mathf.Abs(offset_x) + 0.05f;
                            }
                        }
                    }
                    if (ray_check || sphere_check)
                    {
                        //while statements
                        while (camera_dist_current > min_dist && (ray_check || sphere_check))
                        {
                            camera_dist_current = Mathf.Clamp(camera_dist_current - 0.25f, min_dist, max_dist);
                            camera_dist_target = camera_dist_current;
                            GetComponent<Camera>().transform.position = camera_rot * new Vector3(0, 0, -camera_dist_current) + player_pos;
                            ray_check = Physics.Linecast(player_pos, GetComponent<Camera>().transform.position, mask_no_camblock, QueryTriggerInteraction.Ignore);
                            sphere_check = Physics.CheckSphere(GetComponent<Camera>().transform.position, 0.2f, sphere_mask, QueryTriggerInteraction.Ignore);
                        }
                    }
                    if (ray_check || sphere_check)
                    {
                        //shouldn't be here cuz of limits
                        while (camera_dist_current < max_dist && (ray_check || sphere_check))
                        {
                            camera_dist_current = Mathf.Clamp(camera_dist_current + 0.25f, min_dist, max_dist);
                            camera_dist_target = camera_dist_current;
                            GetComponent<Camera>().transform.position = camera_rot * new Vector3(0, 0, -camera_dist_current) + player_pos;
                            ray_check = Physics.Linecast(player_pos, GetComponent<Camera>().transform.position, mask_no_camblock, QueryTriggerInteraction.Ignore);
                            sphere_check = Physics.CheckSphere(GetComponent<Camera>().transform.position, 0.2f, sphere_mask, QueryTriggerInteraction.Ignore);
                        }
                    }
                    if (ray_check || sphere_check)
                    {
                        int fallback_pitch = 30;
                        Quaternion fallback_rot = Quaternion.Euler(fallback_pitch, camera_x_current, 0);
                        Vector3 endPos2 = fallback_rot * new Vector3(0, 0, -camera_dist_current) + player_pos;
                        ray_check = Physics.Linecast(player_pos, endPos2, mask_no_camblock, QueryTriggerInteraction.Ignore);
                        sphere_check = Physics.CheckSphere(endPos2, 0.2f, sphere_mask, QueryTriggerInteraction.Ignore);
                        if (!ray_check && !sphere_check)
                        {
                            camera_y_current = fallback_pitch;
                            camera_y_target = fallback_pitch;
                            camera_rot = fallback_rot;
                            GetComponent<Camera>().transform.position = endPos2;
                        }
                        else
                        {
                            camera_x_current = 0f;
                            camera_x_target = 0f;
                            camera_y_current = 60f;
                            camera_y_target = 60f;
                            camera_dist_current = min_dist + 1;
                            camera_dist_target = camera_dist_current;
                        }
                    }
                }
            }

            //rotates camera variable for other stuff
            if (cs_main.gui_state == "date")
            {
                if (mouse_rb_active && !mouse_click)
                {
                    if (cam_inv_target == null)
                    {
                        cam_inv_target = new GameObject("cam_inv_target");
                    }
                    Vector3 mouse_view = Camera.main.ScreenToViewportPoint(Input.mousePosition);
                    mouse_view.x = Mathf.Clamp(mouse_view.x, 0, 1) - 0.5f;
                    mouse_view.y = Mathf.Clamp(mouse_view.y, 0, 1) - 0.5f;
                    cam_inv_target.transform.position = transform.position + transform.right * mouse_view.x + transform.up * (mouse_view.y - 0.1f);
                    mouse_pos_x = mouse_view.x;
                    mouse_pos_y = mouse_view.y;
                }
                else if (cam_inv_target != null)
                {
                    Destroy(cam_inv_target);
                }
            }

            //apply invspect offset
            if (camera_lock != 3 && camera_lock != 9 && camera_lock != 12 || (cs_main.gui_state == "phone_zoom" || cs_main.gui_state == "phone_selfie"))
            {
                if (cam_inv_target != null && cs_main.gui_state == "phone_selfie")
                {
                    if (selfie_cooldown > 0)
                    {
                        selfie_cooldown--;
                    }
                    if (Mathf.Abs(Mathf.DeltaAngle(camera_x_target, camera_x_current)) < 0.25f)
                    {
                        cam_inv_target.transform.position = transform.position;
                    }
                    else
                    {
                        selfie_cooldown = 15;
                    }
                }

                //stop vision cone when dragging from sides
                float inv_offset_mult = 0f;
                if (camera_angled != 0)
                {
                    float res_x = Screen.width;
                    float res_y = Screen.height;
                    float res_ratio = res_x / res_y;
                    if (cs_main.sett.aratio == 1)
                    {
                        res_ratio = 16f / 9f;
                    }
                    else if (cs_main.sett.aratio == 2)
                    {
                        res_ratio = 2f;
                    }
                    inv_offset_mult = (16f / 9f) - res_ratio;
                    if (inv_offset_mult < 0)
                    {
                        inv_offset_mult *= 14;
                    }
                    else if (inv_offset_mult > 0)
                    {
                        inv_offset_mult *= 7;
                    }
                }

                if (camera_angled == 7)
                {
                    inv_offset_target = camera_offset_debug;
                }
                else if (camera_angled == 6)
                {
                    inv_offset_target = -8;
                }
                else if (camera_angled == 5)
                {
                    inv_offset_target = -12 + inv_offset_mult / 2;
                }
                else if (camera_angled == 4)
                {
                    inv_offset_target = -9;
                }
                else if (camera_angled == 3)
                {
                    inv_offset_target = -20 + inv_offset_mult;
                }
                else if (camera_angled == 2)
                {
                    inv_offset_target = -13 + inv_offset_mult;
                }
                else if (camera_angled == 1)
                {
                    inv_offset_target = -11;
                }
                else
                {
                    inv_offset_target = 0;
                }

                if (Mathf.Abs(inv_offset_target - inv_offset) > 0.01f)
                {
                    lerp_time += Time.deltaTime;
                    inv_offset = Mathf.Lerp(inv_offset, inv_offset_target, lerp_time);
                }
                else
                {
                    lerp_time = 0;
                    inv_offset = inv_offset_target;
                }

                camera_rot = Quaternion.Euler(camera_y_current, camera_x_current, 0);
                Vector3 new_pos = camera_rot * new Vector3(0, 0, -camera_dist_current) + player_pos;
                camera_rot = Quaternion.Euler(camera_y_current, camera_x_current + inv_offset, 0);
                GetComponent<Camera>().transform.rotation = camera_rot;
                GetComponent<Camera>().transform.position = new_pos;
            }
            else if (camera_lock == 3)
            {
                // only allowed to move camera inside trigger
                if (camera3_move_z)
                {
                    float pos_diff_z = Mathf.Abs(cam3_pos.transform.position.z - camera_target.transform.position.z);
                    pos_diff_z = Mathf.Clamp(pos_diff_z, 0, camera3_size_z);
                    if (cam3_pos.transform.position.z < camera_target.transform.position.z)
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, cam3_pos.transform.position.z - pos_diff_z);
                    }
                    else
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, cam3_pos.transform.position.z + pos_diff_z);
                    }
                }
                if (camera3_move_x)
                {
                    float pos_diff_x = Mathf.Abs(cam3_pos.transform.position.x - camera_target.transform.position.x);
                    pos_diff_x = Mathf.Clamp(pos_diff_x, 0, camera3_size_x);
                    if (cam3_pos.transform.position.x < camera_target.transform.position.x)
                    {
                        transform.position = new Vector3(cam3_pos.transform.position.x - pos_diff_x, transform.position.y, transform.position.z);
                    }
                    else
                    {
                        transform.position = new Vector3(cam3_pos.transform.position.x + pos_diff_x, transform.position.y, transform.position.z);
                    }
                }

                transform.LookAt(player_pos);
                camera_x_current = transform.rotation.eulerAngles.y;
            }

            if (camera_lock == 5)
            {
                if (cam_inv_target != null && obj_chara != null && cs_main.player.gfref != 8 && cs_gui_kiss.kiss_mode == 0)
                {
                    cam_inv_target.transform.position = obj_chara.transform.position + (obj_chara.transform.forward * 0.2f);
                }
                else if (cam_inv_target != null && obj_chara != null && cs_main.player.gfref != 8 && cs_gui_kiss.kiss_mode == 2)
                {
                    cam_inv_target.transform.position = obj_chara.transform.position + (obj_chara.transform.forward * 0.4f);
                }
                else if (cam_inv_target != null && obj_chara != null && cs_main.player.gfref != 8 && cs_gui_kiss.kiss_mode == 4)
                {
                    cam_inv_target.transform.position = obj_chara.transform.position + (obj_chara.transform.right * 0.2f) + (obj_chara.transform.forward * -0.3f);
                }
                else if (cam_inv_target != null && cs_body.sit_state == 1)
                {
                    cam_inv_target.transform.position = obj_player.transform.position + (obj_player.transform.forward * -0.2f);
                }
                else if (cam_inv_target != null)
                {
                    cam_inv_target.transform.position = obj_player.transform.position + (obj_player.transform.forward * 0.1f);
                }

                if (cs_body.sit_state == 11 && target_height != 0.55f)
                {
                    target_height = 0.55f;
                }
                else if (cs_body.sit_state == 1 && target_height != 1f)
                {
                    target_height = 1f;
                }

                if (cs_gui_kiss.kiss_state == 0 || cs_gui_kiss.kiss_state > 9)
                {
                    camera_x_target = camera_x_target + 0.1f * Time.deltaTime * 50;
                    camera_x_current = camera_x_current + 0.1f * Time.deltaTime * 50;
                    camera_dist_target = 1.6f;
                    camera_y_target = 15f;
                }
                else if (cs_gui_kiss.kiss_state == 1)
                {
                    if (cs_gui_kiss.kiss_mode == 4)
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 90f + 90;
                    }
                    else
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 90f;
                    }
                    camera_dist_target = 1.3f;
                    camera_y_target = 5;
                }
                else if (cs_gui_kiss.kiss_state == 2)
                {
                    if (cs_gui_kiss.kiss_mode == 4)
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 75f + 90;
                    }
                    else
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 75f;
                    }
                    camera_dist_target = 1.5f;
                    camera_y_target = 15;
                }
                else if (cs_gui_kiss.kiss_state == 3)
                {
                    if (cs_gui_kiss.kiss_mode == 4)
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 110f + 90;
                    }
                    else
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 110f;
                    }
                    camera_dist_target = 2.1f;
                    camera_y_target = 35;
                }
                else if (cs_gui_kiss.kiss_state == 4 || cs_gui_kiss.kiss_state == 5)
                {
                    camera_x_target = camera_x_target + 0.1f * Time.deltaTime * 50;
                    camera_x_current = camera_x_current + 0.1f * Time.deltaTime * 50;
                    camera_dist_target = 2.1f;
                    camera_y_target = 35;
                }
                else if (cs_gui_kiss.kiss_state == 6 || cs_gui_kiss.kiss_state == 9)
                {
                    if (cs_gui_kiss.kiss_mode == 4)
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 285f + 90;
                    }
                    else
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 285f;
                    }
                    camera_dist_target = 1.3f;
                    camera_y_target = 15;
                }
                else if (cs_gui_kiss.kiss_state == 7 || cs_gui_kiss.kiss_state == 8)
                {
                    if (cs_gui_kiss.kiss_mode == 4)
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 300f + 90;
                    }
                    else
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 300f;
                    }
                    camera_dist_target = 2.1f;
                    camera_y_target = 35;
                }
                else if (cs_gui_kiss.kiss_state == -1)
                {
                    if ((cs_gui_kiss.kiss_mode != 4) && target_height < 1f)
                    {
                        target_height = 1.2f;
                    }
                    if (cs_gui_kiss.kiss_mode == 4)
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 330f - 90;
                    }
                    else
                    {
                        camera_x_target = obj_player.transform.eulerAngles.y + 330f;
                    }
                    camera_dist_target = 1.6f;
                    camera_y_target = 10f;
                }
            }
        }
    }
}
