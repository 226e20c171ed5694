/*
 * Applies a character's appearance settings and layers procedural bone rotations over its
 * animation. f_initialize runs once to store the starting scale, the bone transforms and the body
 * mesh. f_body_rebuild and f_hair_rebuild then read hair, eyes, scale, mouth and expression from
 * one of three sources: the player record, a girls entry chosen by cs_ref, or the object's own
 * fields. They apply these through the hair, eye, scale and f_emotion setters. f_emotion maps an
 * expression id to blend-shape indices, face textures and a pose frame cross-faded on animator
 * layer 1. FixedUpdate counts ticks for expression resets, talking and blinking, and LateUpdate
 * bends bones from the sit state, the parent trigger's name and static state held in cs_main,
 * cs_body, cs_camera and cs_gui_kiss.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine; 

public class cs_customize : MonoBehaviour {
// =============================================================================
  private Transform head_bone;
  /// <summary>
  /// Bone transforms are looked up by path under body/metarig in f_initialize. LateUpdate rotates
  /// them every frame, so f_initialize has to run before the first LateUpdate.
  /// </summary>
  private Transform neck_bone;
  private Transform spine_bone;
  private Transform chest_bone;
  private Transform armr_bone;
  private Transform arml_bone;
  private Transform forearmr_bone;
  private Transform forearml_bone;
  private Transform thighr_bone;
  private Transform thighl_bone;
  private Transform skirtr_bone;
  private Transform skirtl_bone;
  private Transform legr_bone;
  private Transform legl_bone;
  /// <summary>
  /// The foot bones are filled by f_initialize the same way as the private bones. They are bent in
  /// the saw-trigger and shoe-height cases of LateUpdate.
  /// </summary>
  public Transform footr_bone;
  public Transform footl_bone;

  /// <summary>
  /// f_hair_type applies this tint to both hair materials when it builds new hair. f_hair_color
  /// works on a local string of the same name and leaves this field unchanged, so every rebuild
  /// tints with this value first and then with the chosen color.
  /// </summary>
  private Color hair_hex = new Color32(76, 49, 49, 255);
  /// <summary>
  /// hair is a uid looked up in the hair XML, and hcolor is a key of the f_hair_color switch.
  /// hcolor is only updated when the chosen color string parses.
  /// </summary>
  public string hair = "medium";
  public string hcolor = "brown";
  
  /// <summary>
  /// f_emotion swaps these textures into body material slots 4 and 5. tex_empty fills the blush
  /// texture of slot 5 for expressions that show no blush.
  /// </summary>
  public Texture tex_eyes_std;
  public Texture tex_eyes_round;
  public Texture tex_eyes_small;
  public Texture tex_eyes_light;
  public Texture tex_eyes_light_r;
  public Texture tex_eyes_light_s;
  public Texture tex_ebrows_std;
  public Texture tex_ebrows_angry;
  public Texture tex_ebrows_sad;
  public Texture tex_blush;
  public Texture tex_blush2;
  public Texture tex_blush3;
  public Texture tex_blush_eyes;
  public Texture tex_empty;

  /// <summary>
  /// Arm lift in degrees, used only while bscale &gt; 0. LateUpdate eases it toward a target that
  /// depends on the sit state, and sets it to exactly 0 once it decays to 0.01 or less.
  /// </summary>
  private float hands_angle_current;
  
  /// <summary>
  /// Forearm offsets in degrees for the piano. f_piano_left and f_piano_right set them to 4 for
  /// 0.15 seconds on each press, and LateUpdate applies them only while seated at the piano.
  /// </summary>
  private float piano_left;
  private float piano_right;
  /// <summary>
  /// Leg spread in degrees for the swim-ring pose. LateUpdate eases legs_angle_current toward
  /// legs_angle_target.
  /// </summary>
  private float legs_angle_target;
  private float legs_angle_current;
  /// <summary>
  /// Smoothed aim angle for the water-gun pose, eased toward half of the clamped camera pitch.
  /// </summary>
  private float wgun_current;

  public GameObject obj_hair;
  private GameObject mesh_body;
  private Texture tex_hair;
  public Material mat_hair;
  public Material mat_hair_top;
  /// <summary>
  /// Working arrays read from a renderer, edited, and then assigned back to that renderer.
  /// </summary>
  private Material[] hair_materials;
  private Material[] body_materials;

  /// <summary>
  /// Weight of the current eye blend shape during a blink. It steps from 75 down to 0 and back up
  /// to 100.
  /// </summary>
  private int blink_state;
  /// <summary>
  /// FixedUpdate ticks left before the next blink. Counts 8 down to 1 are the blink itself, and the
  /// starting value of 300 delays the first blink.
  /// </summary>
  private int blink_count = 300;  
  /// <summary>
  /// Index of the mouth blend shape currently raised to 100. A value of 0 means no mouth shape, so
  /// f_emotion neither clears nor raises it.
  /// </summary>
  private int mouth_shape; 
  public  int mouth_default; 
  /// <summary>
  /// Body shrink factor. At 0 the body has its stored size; a positive value shrinks the body and
  /// enlarges the head in LateUpdate, and a negative value enlarges the body.
  /// </summary>
  public  float bscale = 0;
  /// <summary>
  /// talk_counter counts ticks since f_talk, with 0 meaning silent. talk_state cycles 0 to 10 to
  /// open and close the mouth. talk_time is the tick count after which talking stops.
  /// </summary>
  private int talk_counter;
  private int talk_state;
  private int talk_time;

  /// <summary>
  /// Pose id last chosen by f_emotion. "none" means no pose on layer 1. f_restr_pose sets "remove"
  /// so that the next f_emotion sees a change and replays the pose.
  /// </summary>
  public string pose_shape = "none"; 
  /// <summary>
  /// Eye blend-shape indices. eyes_shape is the shape raised now and the one blinking animates.
  /// eyes_default is what most expressions fall back to. f_eyes_type sets both.
  /// </summary>
  public int eyes_default = 4;
  private int eyes_shape  = 4;
  public string eye_color = "blue";
  
  /// <summary>
  /// FixedUpdate counts this down and resets the expression on the tick it reaches 1.
  /// f_reset_emotion sets it.
  /// </summary>
  public int emotion_counter;
  public string emotion_state = "std";
  public string emotion_default = "std";
  /// <summary>
  /// LateUpdate clears this flag once the kiss angle is back at 0, closing the mouth shape at the
  /// same time.
  /// </summary>
  public bool kiss_activated;
  
  /// <summary>
  /// Scale stored by f_initialize. Vector3.zero marks a component that is not yet initialized.
  /// f_body_scale and f_hair_type both compute sizes from this value.
  /// </summary>
  public Vector3 default_scale = Vector3.zero;

  private static Dictionary<string,int> eo;

// =============================================================================
// =============================================================================
  public void f_rot_reset() {
    // Only chest and head are set back to identity; every other bone keeps its current rotation.
    chest_bone.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
    head_bone.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
  }

// =============================================================================
  public IEnumerator f_piano_left() {
    // A key press moves the forearm only when nothing is held. The 4-degree offset lasts 0.15
    // seconds, then drops to 0.
    if (gameObject.GetComponent<cs_clothes>().obj_hold == null) {
      piano_left = 4f;
      yield return new WaitForSeconds(0.15f);
      piano_left = 0f;
    }
  }

// =============================================================================
  public IEnumerator f_piano_right() {
    // Mirrors f_piano_left for the right forearm.
    if (gameObject.GetComponent<cs_clothes>().obj_hold == null) {
      piano_right = 4f;
      yield return new WaitForSeconds(0.15f);
      piano_right = 0f;
    }
  }

// =============================================================================
  public void f_body_scale(float new_scale) {
    // Each axis loses bscale times the stored y scale. For example, a stored scale of (1,1,1) with
    // bscale 0.1 gives (0.9,0.9,0.9), and bscale -0.1 gives (1.1,1.1,1.1).
    bscale = new_scale;
    transform.localScale = new Vector3(default_scale.x - bscale * default_scale.y, default_scale.y - bscale * default_scale.y, default_scale.z - bscale * default_scale.y);

    // Positive scales raise body blend shape 16 and clear shape 8 and shirt shape 0. Zero or
    // negative scales do the reverse.
    if (new_scale > 0f) {
      if (new_scale >= 0.1f) {
        mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(16, 100f);
      } else {
        // Below 0.1 the weight grows linearly, so 0.05 gives 50 and 0.1 or more gives 100.
        mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(16, new_scale * 1000f);
      }
      mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(8, 0f);

      // The shirt is optional; its first blend shape follows shape 8 of the body.
      if (gameObject.GetComponent<cs_clothes>().obj_shirt != null) {
        gameObject.GetComponent<cs_clothes>().obj_shirt.GetComponentInChildren<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 0f);
      }
    }
    else {
      mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(16, 0f);
      mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(8, 100f);

      if (gameObject.GetComponent<cs_clothes>().obj_shirt != null) {
        gameObject.GetComponent<cs_clothes>().obj_shirt.GetComponentInChildren<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 100f);
      }
    }
  }

// =============================================================================
  public void f_talk(int id) {
    // The mouth moves for id + 15 ticks. For example, id 0 makes talk_time 15, and FixedUpdate
    // stops the talking when talk_counter reaches 16.
    talk_time = id + 15;
    talk_counter = 1;
  }

// =============================================================================
  public void f_reset_emotion(int counter) {
    // During a date or the final screen the main character keeps its expression, so no reset or
    // countdown takes place.
    if (cs_main.gui_state == "date" || cs_main.gui_state == "final") {
      if (gameObject.name == "obj_chara") return;
    }

    string e_ref = emotion_default;
    // Only the main character takes its mood into account. Hungry, angry, overeat and kiss moods
    // replace the default expression.
    if (gameObject.name == "obj_chara") {
      if (cs_chara.mood == "hungry" || cs_chara.mood == "angry" || cs_chara.mood == "overeat") {
        e_ref = cs_chara.mood;
      }
      else if (cs_chara.mood == "kiss") e_ref = "kiss";
      // Sit state 58 overrides any mood and selects the "sleep" expression.
      if (cs_chara.sit_state == 58) e_ref = "sleep";
    }

    // A positive counter only schedules the reset, which FixedUpdate performs on the tick the
    // counter reaches 1. Zero or a negative value applies it now.
    if (counter > 0) {
      emotion_counter = counter;
    }
    else {
      emotion_counter = 0;
      f_emotion(e_ref);
    }
  }

// =============================================================================
  public void f_emotion(string id) {
    // The earlier pose decides further down whether the animator gets a cross-fade, a snap to
    // HoldNone, or no change.
    string pose_shape_prior = pose_shape;

    // The previous eye and mouth shapes are lowered first so that only the new ones end at 100.
    // Index 0 is never lowered here.
    if (eyes_shape > 0) {
      mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(eyes_shape, 0f);
    }
    if (mouth_shape > 0) {
      mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(mouth_shape, 0f);
    }

    // Slot 4 holds the eye textures and slot 5 the blush and eyebrow textures. The array is
    // assigned back to the renderer after the branches.
    body_materials = mesh_body.GetComponent<Renderer>().materials;
    // Each branch sets a mouth index (0, 15 or mouth_default), an eye index (0, 1, 3, 4, 12, 17 or
    // eyes_default) and a pose id. It also sets four textures: eye and eye light in slot 4, blush
    // or empty and brows in slot 5.
    if (id == "std") {
      mouth_shape = mouth_default;
      eyes_shape = eyes_default; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "neutral") {
      mouth_shape = 15;
      eyes_shape = eyes_default; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "happy") {
      mouth_shape = 0;
      eyes_shape = eyes_default; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "angry") {
      mouth_shape = 15;
      eyes_shape = 1; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_blush2);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_angry);
    }
    else if (id == "shock") {
      mouth_shape = 0;
      eyes_shape = 17; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_small);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light_s);
      body_materials[5].SetTexture("_MainTex2", tex_blush3);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "surprize") {
      mouth_shape = 15;
      eyes_shape = 17; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "scared") {
      mouth_shape = 15;
      eyes_shape = 17; pose_shape = "scared";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "sad") {
      mouth_shape = 15;
      eyes_shape = 3; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_sad);
    }
    else if (id == "sly") {
      mouth_shape = 0;
      eyes_shape = 12; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_round);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light_r);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "unhappy") {
      mouth_shape = 15;
      eyes_shape = 12; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_round);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light_r);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "blush") {
      mouth_shape = 0;
      eyes_shape = 4; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_blush);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "think") {
      mouth_shape = 15;
      eyes_shape = eyes_default; pose_shape = "think";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "sleep") {
      mouth_shape = mouth_default;
      eyes_shape = 0; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "kiss") {
      mouth_shape = 0;
      eyes_shape = 0; pose_shape = "kiss";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_blush2);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "sitkiss") {
      mouth_shape = 0;
      eyes_shape = 0; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_blush2);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "kissangry") {
      mouth_shape = 0;
      eyes_shape = 1; pose_shape = "kiss";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_blush2);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_angry);
    }
    else if (id == "camera") {
      mouth_shape = mouth_default;
      eyes_shape = eyes_default; pose_shape = "camera";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "hungry") {
      mouth_shape = 15;
      eyes_shape = 3; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_blush3);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_angry);
    }
    else if (id == "overeat") {
      mouth_shape = 0;
      eyes_shape = 12; pose_shape = "none";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_small);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light_s);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "shy") {
      mouth_shape = 0;
      eyes_shape = 0; pose_shape = "shy";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_blush2);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "hide") {
      mouth_shape = 0;
      eyes_shape = 0; pose_shape = "hide";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "crossarms") {
      mouth_shape = 15;
      eyes_shape = 1; pose_shape = "crossarms";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_angry);
    }
    else if (id == "foldarms") {
      mouth_shape = 0;
      eyes_shape = eyes_default; pose_shape = "kiss";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "nyan") {
      mouth_shape = 0;
      eyes_shape = 0; pose_shape = "nyan";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_blush);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "commander") {
      mouth_shape = 0;
      eyes_shape = 1; pose_shape = "commander";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_angry);
    }
    else if (id == "rc") {
      mouth_shape = mouth_default;
      eyes_shape = eyes_default; pose_shape = "rc";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "dolphin") {
      mouth_shape = mouth_default;
      eyes_shape = eyes_default; pose_shape = "dolphin";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else if (id == "bicycle") {
      mouth_shape = mouth_default;
      eyes_shape = eyes_default; pose_shape = "bicycle";
      body_materials[4].SetTexture("_MainTex2", tex_eyes_std);
      body_materials[4].SetTexture("_MainTex3", tex_eyes_light);
      body_materials[5].SetTexture("_MainTex2", tex_empty);
      body_materials[5].SetTexture("_MainTex3", tex_ebrows_std);
    }
    else {
      Debug.Log("emotion not set: " + id);
    }
    mesh_body.GetComponent<Renderer>().materials = body_materials;
    // The eye index is raised even when it is 0; shape 0 is the one f_eyes_type keeps at 100.
    mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(eyes_shape, 100f);
    if (mouth_shape > 0) {
      mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(mouth_shape, 100f);
    }

    // The sit state comes from cs_body for the player and from cs_chara for the main character.
    // Any other object uses its cs_npc component, or 0 if it has none.
    int sit_state_current = 0;
    if (gameObject.name == "obj_player") {
      sit_state_current = cs_body.sit_state;
    }
    else if (gameObject.name == "obj_chara") {
      sit_state_current = cs_chara.sit_state;
    }
    else if (gameObject.GetComponent<cs_npc>() != null) {
      sit_state_current = gameObject.GetComponent<cs_npc>().sit_state;
    }

    GameObject obj_hold = gameObject.GetComponent<cs_clothes>().obj_hold;
    // Layer 1 changes only when the character stands, is in sit state 99, or the pose is a ride or
    // "none", and only when nothing is held. Otherwise pose_shape changes but the animator does
    // not.
    if (sit_state_current == 0 || sit_state_current == 99 || pose_shape == "rc" || pose_shape == "dolphin" || pose_shape == "bicycle" || pose_shape == "none") {
      if (obj_hold == null) {
        // While seated in a state other than 0, 2 or 56, a ride pose (rc, dolphin or bicycle) is
        // kept over the pose the expression asks for.
        if (sit_state_current != 0 && sit_state_current != 2 && sit_state_current != 56) {
          if (pose_shape_prior == "rc" || pose_shape_prior == "dolphin" || pose_shape_prior == "bicycle") {
            pose_shape = pose_shape_prior;
          }
        }

        // Moving from a pose to "none" blends layer 1 back to HoldNone over 0.2 seconds. Going
        // from "none" to "none" leaves it alone.
        if (pose_shape == "none") {
          if (pose_shape_prior != "none") {
            gameObject.GetComponentInChildren<Animator>().CrossFadeInFixedTime("metarig|HoldNone", 0.2f, 1);
          }
        }
        else if (pose_shape != pose_shape_prior) {
          // When switching directly between two poses, layer 1 first snaps to HoldNone and is
          // evaluated at once, so the cross-fade starts from the neutral pose.
          if (pose_shape_prior != "none") {
            gameObject.GetComponentInChildren<Animator>().Play("metarig|HoldNone", 1);
            gameObject.GetComponentInChildren<Animator>().Update(0f);
          }

          // All poses are frames of one clip, started at normalized time index / total_poses. For
          // example, with 12 poses "hide" starts at 3/12 = 0.25.
          int num_poses = cs_main.total_poses;
          if (pose_shape == "kiss") {
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, 1f/num_poses*1);
          }
          else if (pose_shape == "hide") {
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, 1f/num_poses*3);
          }
          else if (pose_shape == "shy") {
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, 1f/num_poses*4);
          }
          else if (pose_shape == "crossarms") {
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, 1f/num_poses*5);
          }
          else if (pose_shape == "commander") {
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, 1f/num_poses*6);
          }
          else if (pose_shape == "camera") {
            // Random.Range(0, 2) returns 0 or 1, so the camera pose is frame 0 or frame 1 with
            // equal chance.
            var rnd_pose = 1f/num_poses*0f;
            if(UnityEngine.Random.Range(0, 2) == 1) rnd_pose = 1f/num_poses*1f;
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, rnd_pose);
          }
          else if (pose_shape == "think") {
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, 1f/num_poses*2);
          }
          else if (pose_shape == "nyan") {
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, 1f/num_poses*7);
          }
          else if (pose_shape == "rc") {
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, 1f/num_poses*8);
          }
          else if (pose_shape == "dolphin") {
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, 1f/num_poses*9);
          }
          else if (pose_shape == "scared") {
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, 1f/num_poses*10);
          }
          else if (pose_shape == "bicycle") {
            gameObject.GetComponentInChildren<Animator>().CrossFade("metarig|Pose", 0.2f, 1, 1f/num_poses*11);
          }
        }        
      }
    }

    // The new id is stored even when it was unknown. A blink count of 10 starts a blink two ticks
    // later, and that blink ends with the new eye shape at full weight.
    emotion_state = id;
    blink_count = 10;
  }

// =============================================================================
  public void f_restore_pose () {
    // The delay runs in a coroutine, so the caller returns immediately.
    StartCoroutine(f_restr_pose ());
  }

// =============================================================================
  private IEnumerator f_restr_pose () {
    yield return new WaitForSeconds(1f);
    // Setting "remove" makes the previous pose differ from "kiss". f_emotion then snaps to
    // HoldNone and replays the kiss pose instead of skipping it as unchanged.
    if (cs_main.gui_state == "kiss") { pose_shape = "remove";
      f_emotion("kiss");
    }
  }

// =============================================================================
  public void f_hair_type(string id) {
    // Hair entries come from the XML asset on cs_main's GUI object. Each item gives a resource
    // path for the prefab (file) and for the texture (tex).
    TextAsset xmlItems_hair = cs_main.gui_ref.GetComponent<cs_main>().xml_hair;

    XmlDocument xmlDoc = new XmlDocument();
    xmlDoc.LoadXml(xmlItems_hair.text);

    // An id with no matching uid makes both lookups return null, and reading InnerText then throws
    // before any state changes.
    string item_path = "/index/item[uid='" + id + "']";
    XmlNode node_tex = xmlDoc.SelectSingleNode(item_path + "/tex");
    XmlNode node_file = xmlDoc.SelectSingleNode(item_path + "/file");

    string node_file_xml = node_file.InnerText;
    string node_tex_xml = node_tex.InnerText;

    // Object.Destroy takes effect at the end of the frame, so the old hair object stays in the
    // scene until then.
    hair = id;
    GameObject.Destroy (obj_hair);
    GameObject hair_obj = Resources.Load(node_file_xml, typeof(GameObject)) as GameObject;
    tex_hair = Resources.Load(node_tex_xml, typeof(Texture)) as Texture;

    // The head bone is looked up again here, so this also works on a character whose bones are not
    // yet stored.
    head_bone = transform.Find("body/metarig/hips/spine/chest/neck/head");
    obj_hair = Instantiate(hair_obj, head_bone.transform.position, head_bone.transform.rotation);
    // The head's scale is reset to 1 before parenting, so the new hair's local scale is computed
    // against an unscaled head. LateUpdate then scales the head by 1 + bscale.
    head_bone.localScale = new Vector3(1, 1, 1);
    // The hair takes the body's scale relative to the stored y scale. For example, a body at 0.9
    // with a stored 1.0 gives 0.9.
    obj_hair.transform.localScale = transform.localScale/default_scale.y;
    obj_hair.transform.parent = head_bone.transform;
    // The position and rotation are set after parenting, so they are relative to the head bone.
    obj_hair.transform.localPosition = new Vector3(0.0f, 0.0009f, 0.00045f);
    obj_hair.transform.localRotation = Quaternion.identity;

    // The clothes layer is copied to the hair root and its direct children only; deeper
    // descendants keep their own layer.
    int clothes_layer_id = gameObject.GetComponent<cs_clothes>().clothes_layer;
    obj_hair.layer = clothes_layer_id;
    foreach (Transform child in obj_hair.transform) {
      child.gameObject.layer = clothes_layer_id;
    }

    // The first two material slots are replaced with mat_hair and mat_hair_top, tinted with the
    // hair_hex field and given the loaded texture. The prefab needs at least two material slots.
    hair_materials = obj_hair.GetComponentInChildren<Renderer>().materials;
    hair_materials[0] = mat_hair;
    hair_materials[1] = mat_hair_top;
    hair_materials[0].SetColor("_Color", hair_hex);
    hair_materials[1].SetColor("_Color", hair_hex);
    obj_hair.GetComponentInChildren<Renderer>().materials = hair_materials;
    obj_hair.GetComponentInChildren<Renderer>().materials[0].mainTexture = tex_hair;
    obj_hair.GetComponentInChildren<Renderer>().materials[1].mainTexture = tex_hair;
    // The hair gets a cs_hair component that points back to this body.
    obj_hair.AddComponent<cs_hair>();
    
    obj_hair.GetComponent<cs_hair>().parent_body = gameObject;
    // Using the prefab's name drops the "(Clone)" suffix that Instantiate adds.
    obj_hair.name = hair_obj.name;
  }

//============================================================================
  public void f_hair_color(string color_id) {
    // The starting value equals the "brown" entry. Any id not in the switch falls through to the
    // default string.
    string hair_hex = "4C3131FF";
    switch (color_id) {
      case "pink":    hair_hex = "964774FF"; break;
      case "blue":    hair_hex = "3E5D8EFF"; break;
      case "aqua":    hair_hex = "306E69FF"; break;
      case "green":   hair_hex = "284727FF"; break;
      case "red":     hair_hex = "79293BFF"; break;
      case "black":   hair_hex = "303030FF"; break;
      case "brown":   hair_hex = "4C3131FF"; break;
      case "yellow":  hair_hex = "BA974EFF"; break;
      case "purple":  hair_hex = "524081FF"; break;
      case "violet":  hair_hex = "5A3865FF"; break;
      case "magenta": hair_hex = "803159FF"; break;
      case "lgreen":  hair_hex = "74923BFF"; break;
      case "orange":  hair_hex = "AE7447FF"; break;
      case "darkblue":hair_hex = "2E3B67FF"; break;
      case "sand":    hair_hex = "9A9278FF"; break;
      case "white":   hair_hex = "97A1ABFF"; break;
      default:        hair_hex = "6A6A6AFF"; break;
    }

    Color newCol;
    // The "#" prefix makes the string valid HTML color syntax. If parsing fails, neither the
    // materials nor hcolor change. The method needs a hair object to exist.
    if (ColorUtility.TryParseHtmlString("#" + hair_hex, out newCol)) {
      hair_materials = obj_hair.GetComponentInChildren<Renderer>().materials;
      hair_materials[0].SetColor("_Color", newCol);
      hair_materials[1].SetColor("_Color", newCol);
      obj_hair.GetComponentInChildren<Renderer>().materials = hair_materials;
      hcolor = color_id;
    }
  }

//============================================================================
  public void f_eyes_type(int id) {
    // Shape 0 is raised and eye shapes 1 to 4 and 12 are cleared before the chosen one is raised.
    // With id 0, only shape 0 stays up.
    mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 100f);
    mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(1, 0f);
    mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(2, 0f);
    mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(3, 0f);
    mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(4, 0f);
    mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(12, 0f);

    // Both fields change, so expressions that use eyes_default show the new shape from now on.
    eyes_shape = id;
    eyes_default = id;
    mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(eyes_default, 100f);
    // A blink count of 10 starts a blink two ticks later, and the blink ends with the new shape at
    // full weight.
    blink_count = 10;
  }

//============================================================================
  public void f_eye_color (string new_color) {
    // The default gray matches the "gray" entry, so unknown names show gray while eye_color still
    // stores the given name.
    Color eye_col = new Color32(159, 159, 159, 255);
    if (new_color == "aqua") {
      eye_col = new Color32(50, 193, 193, 255);
    }
    else if (new_color == "blue") {
      eye_col = new Color32(130, 158, 238, 255);
    }
    else if (new_color == "brown") {
      eye_col = new Color32(179, 90, 90, 255);
    }
    else if (new_color == "green") {
      eye_col = new Color32(142, 193, 47, 255);
    }
    else if (new_color == "gray") {
      eye_col = new Color32(159, 159, 159, 255);
    }
    else if (new_color == "red") {
      eye_col = new Color32(226, 84, 128, 255);
    }
    else if (new_color == "yellow") {
      eye_col = new Color32(241, 187, 36, 255);
    }
    // The iris tint is the _Color2 property of body material slot 4.
    body_materials = mesh_body.GetComponent<Renderer>().materials; //iris color
    body_materials[4].SetColor("_Color2", eye_col);
    mesh_body.GetComponent<Renderer>().materials = body_materials;
    eye_color = new_color;
  }

// =============================================================================
  public void f_hair_rebuild() {
    // The source matches f_body_rebuild: the player record, the girls entry for cs_ref, or the
    // object's own fields.
    if (gameObject.name == "obj_player") {
      f_hair_type(cs_main.player.hair);
      f_hair_color(cs_main.player.hcolor);

      // Equipment slot 11 is applied again after the new hair exists. "0" means the slot is empty.
      if (cs_main.player.equip[11] != "0") {
        GetComponent<cs_clothes>().f_change_acc(cs_main.player.equip[11]);
      }
    }
    else if (GetComponent<cs_ref>()) {
      int ref_id = GetComponent<cs_ref>().ref_id;
      f_hair_type(cs_main.girls[ref_id].hair);
      f_hair_color(cs_main.girls[ref_id].hcolor);

      if (cs_main.girls[ref_id].equip[11] != "0") {
        GetComponent<cs_clothes>().f_change_acc(cs_main.girls[ref_id].equip[11]);
      }
    }
    else {
      // This branch reads cs_npc.clothes_array, so objects without cs_ref need a cs_npc component.
      f_hair_type(hair);
      f_hair_color(hcolor);

      if (GetComponent<cs_npc>().clothes_array[11] != "0") {
        GetComponent<cs_clothes>().f_change_acc(GetComponent<cs_npc>().clothes_array[11]);
      }
    }
  }

// =============================================================================
  public void f_body_rebuild() {
    // The body mesh is fetched first because the eye, scale and emotion setters all write to it.
    // f_initialize must already have run, since f_body_scale and f_hair_type compute from
    // default_scale.
    mesh_body = transform.Find("body/mesh_body").gameObject;

    if (mouth_default == 9) mouth_default = 0; //fix for old save data
    // Hair type comes before hair color, and mouth_default is set before f_emotion, because
    // expressions such as "std" copy mouth_default.
    if (gameObject.name == "obj_player") {
      f_hair_type(cs_main.player.hair);
      f_hair_color(cs_main.player.hcolor);
      f_eyes_type(cs_main.player.eyes);
      f_eye_color(cs_main.player.ecolor);
      f_body_scale(cs_main.player.bscale);
      mouth_default = cs_main.player.mouth;
      f_emotion(cs_main.player.emotion);
    }
    else if (GetComponent<cs_ref>()) {
      int ref_id = GetComponent<cs_ref>().ref_id;
      f_hair_type(cs_main.girls[ref_id].hair);
      f_hair_color(cs_main.girls[ref_id].hcolor);
      f_eyes_type(cs_main.girls[ref_id].eyes);
      f_eye_color(cs_main.girls[ref_id].ecolor);
      f_body_scale(cs_main.girls[ref_id].bscale);
      mouth_default = cs_main.girls[ref_id].mouth;
      f_emotion(cs_main.girls[ref_id].emotion);
    }
    else {
      // Objects without a record keep their own fields, including the mouth_default set on the
      // component.
      f_hair_type(hair);
      f_hair_color(hcolor);
      f_eyes_type(eyes_default);
      f_eye_color(eye_color);
      f_body_scale(bscale);
      f_emotion(emotion_default);
    }
  }

//============================================================================
  public void f_initialize() {
    // A non-zero default_scale means initialization already ran. This keeps a later call from
    // storing a scale that f_body_scale has already shrunk.
    if (default_scale != Vector3.zero) return;
    default_scale = transform.localScale;

    head_bone = transform.Find("body/metarig/hips/spine/chest/neck/head");
    armr_bone = transform.Find("body/metarig/hips/spine/chest/shoulder.R/upper_arm.R");
    arml_bone = transform.Find("body/metarig/hips/spine/chest/shoulder.L/upper_arm.L");
    forearmr_bone = transform.Find("body/metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R");
    forearml_bone = transform.Find("body/metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L");
    thighr_bone = transform.Find("body/metarig/hips/hips.001/thigh.R");
    thighl_bone = transform.Find("body/metarig/hips/hips.001/thigh.L");
    legr_bone = transform.Find("body/metarig/hips/hips.001/thigh.R/shin.R");
    legl_bone = transform.Find("body/metarig/hips/hips.001/thigh.L/shin.L");
    skirtr_bone = transform.Find("body/metarig/hips/bone_skirt_r");
    skirtl_bone = transform.Find("body/metarig/hips/bone_skirt_l");
    footr_bone = transform.Find("body/metarig/hips/hips.001/thigh.R/shin.R/foot.R");
    footl_bone = transform.Find("body/metarig/hips/hips.001/thigh.L/shin.L/foot.L");

    neck_bone = transform.Find("body/metarig/hips/spine/chest/neck");
    spine_bone = transform.Find("body/metarig/hips/spine");
    chest_bone = transform.Find("body/metarig/hips/spine/chest");
    mesh_body = transform.Find("body/mesh_body").gameObject;
  }

//============================================================================
  void FixedUpdate () {
    // Example: f_reset_emotion(100) sets 100. It reaches 1 after 99 ticks, and then the reset
    // applies.
    if (emotion_counter > 0) {
      emotion_counter--;
    }
    if (emotion_counter == 1) {
      f_reset_emotion(0);
    }

    // A counter above 0 means talking is active. talk_counter keeps rising until it passes
    // talk_time.
    if (talk_counter > 0) {
      talk_counter++; talk_state++;
      // talk_state cycles through 11 values. At 1 the mouth (shape 13) opens to a random 20 to 89,
      // and at 5 it closes.
      if (talk_state > 10) talk_state = 0;

      if (talk_state == 1) { //start
        mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(13, UnityEngine.Random.Range(20,90));
      }
      else if (talk_state == 5) { //end talk
        mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(13, 0);
      }

      // When the time runs out, the mouth closes and both counters return to 0.
      if (talk_counter > talk_time) { //stop talking
        mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(13, 0);
        talk_counter = 0;
        talk_state = 0;
      }
    }

    // When the count reaches 0, the next blink is set 180 to 599 ticks ahead.
    if (blink_count > 0) {
      blink_count--;
    }
    else {
      blink_count = UnityEngine.Random.Range(180, 600);
    }

    // Counts 8 to 5 give weights 75, 50, 25, 0, and counts 4 to 1 give 25, 50, 75, 100. Eye index
    // 0 is skipped.
    if (blink_count > 4 && blink_count <= 8) {
      blink_state = 100 - 25 * (9 - blink_count); //% approach eyes shut
      if (eyes_shape != 0) mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(eyes_shape, blink_state);
    }
    else if (blink_count > 0 && blink_count <= 4) {
      blink_state = 125 - 25 * blink_count; //% return to open eyes
      if (eyes_shape != 0) mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(eyes_shape, blink_state);
    }
  }

// =============================================================================
  void LateUpdate () {
    // NPCs are matched by name here, so only objects named npc_customer or npc_girl read cs_npc;
    // other objects count as sit state 0.
    int sit_state = 0;
    if (gameObject.name == "obj_player") {
      sit_state = cs_body.sit_state;
    }
    else if (gameObject.name == "obj_chara") {
      sit_state = cs_chara.sit_state;
    }
    else if (gameObject.name == "npc_customer" || gameObject.name == "npc_girl") {
      sit_state = gameObject.GetComponent<cs_npc>().sit_state;
    }

    string trigger_name = string.Empty;
    // The parent's name tells which seat or ride the character is attached to.
    if (transform.parent != null) { trigger_name = transform.parent.gameObject.name; }

    // This offsets the body shrink. For example, bscale 0.1 gives a body at 0.9 and a head scaled
    // by 1.1, about 0.99 overall. Every Rotate below is relative to the pose the animator just
    // wrote.
    head_bone.localScale = new Vector3(1f + bscale, 1f + bscale, 1f + bscale);
    if (bscale > 0) {
      float arml_angle_target = 0;
      // Each of these sit states has its own target arm angle: 150 times bscale by default, 50 for
      // 54 and 55, 40 for 9 unless on trigger_rc, and 170 for 23.
      if (sit_state == 6 || sit_state == 7 || sit_state == 8 || sit_state == 9 || sit_state == 23 || sit_state == 55 || sit_state == 54) {
        arml_angle_target = bscale * 150f;

        if (sit_state == 55 || sit_state == 54) {
          arml_angle_target = bscale * 50f;
        }
        else if (sit_state == 9 && trigger_name == "trigger_rc") {
          arml_angle_target = bscale * 150f;
        }
        else if (sit_state == 9) {
          arml_angle_target = bscale * 40f;
        }
        else if (sit_state == 23) {
          arml_angle_target = bscale * 170f;
        }

        // Holding anything other than the pencil pulls the arms back to 0.
        GameObject obj_hold = gameObject.GetComponent<cs_clothes>().obj_hold;
        if (obj_hold != null && obj_hold.name != "obj_pencil") arml_angle_target = 0;

        // Each frame the angle moves by deltaTime × 6 of the remaining gap, about a tenth per
        // frame at 60 frames per second.
        hands_angle_current = Mathf.Lerp(hands_angle_current, arml_angle_target, Time.deltaTime * 6f);
      }
      else {
        // Outside those states the angle decays toward 0 and is set to exactly 0 once it reaches
        // 0.01 or less.
        if (hands_angle_current > 0.01f) {
          hands_angle_current = Mathf.Lerp(hands_angle_current, arml_angle_target, Time.deltaTime * 6f);
        }
        else if (hands_angle_current > 0f) {
          hands_angle_current = 0;
        }
      }

      if (hands_angle_current > 0f) {
        // On the swing the forearms bend instead of the upper arms, in mirrored z directions.
        if (sit_state == 9 && trigger_name == "trigger_swing") {
          forearmr_bone.Rotate(2*hands_angle_current, 0f, 2*hands_angle_current);
          forearml_bone.Rotate(2*hands_angle_current, 0f, 2*-hands_angle_current);
        }
        else if (sit_state == 9 && (trigger_name == "trigger_saw" || trigger_name == "trigger_horse" || trigger_name == "trigger_rhorse")) {
          armr_bone.Rotate(hands_angle_current, 0f, 1f*-hands_angle_current);
          arml_bone.Rotate(hands_angle_current, 0f, 1f*hands_angle_current);
        }
        else {
          // On trigger_rc the arms lift only at cart steps 2 and 3. The cart is read from the
          // great-grandparent's cs_cart component.
          if (sit_state == 9 && trigger_name == "trigger_rc" && transform.parent != null) {
            int cart_step = transform.parent.parent.parent.gameObject.GetComponent<cs_cart>().cart_step;
            if (cart_step == 2 || cart_step == 3) {
              armr_bone.Rotate(hands_angle_current, 0f, 0f);
              arml_bone.Rotate(hands_angle_current, 0f, 0f);
            }
          }
          else if (trigger_name != "trigger_rc") {
            armr_bone.Rotate(hands_angle_current, 0f, 0f);
            arml_bone.Rotate(hands_angle_current, 0f, 0f);
          }
        }
      }
    }

    // The player on swimring2 in sit state 54 or 55 eases the thighs and skirt bones apart toward
    // 10 degrees each.
    if (gameObject.name == "obj_player" && trigger_name == "trigger_swimring2" && (sit_state == 55 || sit_state == 54)) {
      legs_angle_target = 10f;
      legs_angle_current = Mathf.Lerp(legs_angle_current, legs_angle_target, Time.deltaTime * 6f);
      thighr_bone.Rotate(0f, 0f, -1f*legs_angle_current);
      thighl_bone.Rotate(0f, 0f, 1f*legs_angle_current);

      skirtr_bone.Rotate(0f, 0f, -1f*legs_angle_current);
      skirtl_bone.Rotate(0f, 0f, 1f*legs_angle_current);
    }
    else if (sit_state == 56 && legs_angle_current != 0f) {
        legs_angle_target = 0f;
        legs_angle_current = Mathf.Lerp(legs_angle_current, legs_angle_target, Time.deltaTime * 6f);
        thighr_bone.Rotate(0f, 0f, -1f*legs_angle_current);
        thighl_bone.Rotate(0f, 0f, 1f*legs_angle_current);

        skirtr_bone.Rotate(0f, 0f, -1f*legs_angle_current);
        skirtl_bone.Rotate(0f, 0f, 1f*legs_angle_current);
    }
    else {
      // In other states the spread is set straight to 0.
      if (sit_state != 55 && sit_state != 54 && sit_state != 56 && legs_angle_current != 0f) {
        legs_angle_target = 0f;
        legs_angle_current = 0f;
        thighr_bone.Rotate(0f, 0f, 0f);
        thighl_bone.Rotate(0f, 0f, 0f);

        skirtr_bone.Rotate(0f, 0f, 0f);
        skirtl_bone.Rotate(0f, 0f, 0f);
      }
    }

    // Forearm offsets from the piano coroutines apply only in sit state 6 on the piano screens.
    // For example, 4 gives -4 degrees about x and 2 about z on the right forearm.
    if (sit_state == 6 && (cs_main.gui_state == "piano" || cs_main.gui_state == "pianotest")) {
      forearmr_bone.Rotate(-1f*piano_right, 0f, piano_right/2f);
      forearml_bone.Rotate(-1f*piano_left, 0f, -1f*piano_left/2f);
    }
    else {
      if (piano_left != 0f || piano_right != 0f) {
        piano_left = 0f;
        piano_right = 0f;
        forearmr_bone.Rotate(0f, 0f, 0f);
        forearml_bone.Rotate(0f, 0f, 0f);
      }
    }

    // The water-gun aim needs wgun above 1 and camera lock 0 or 3, but only wgun 2 rotates bones.
    if (gameObject.name == "obj_player" && cs_body.wgun > 1) {
      if (cs_camera.camera_lock == 0 || cs_camera.camera_lock == 3) {
        // The camera pitch is clamped to -20..30 and halved, giving a target of -10..15 that is
        // eased at deltaTime × 10 and then clamped again.
        float wgun_angle_target = Mathf.Clamp(Camera.main.GetComponent<cs_camera>().camera_y_wgun, -20f, 30f) / 2f;
        wgun_current = Mathf.Lerp(wgun_current, wgun_angle_target, Time.deltaTime * 10f);
        float wgun_angle = Mathf.Clamp(wgun_current, -10f, 15f);

        float spine_angle = 0;
        // Euler angles run from 0 to 360, so a slight backward tilt such as 355 / 1.25 = 284 is
        // treated as 0. The arms aim by the difference between this and the gun angle.
        spine_angle = spine_bone.transform.rotation.eulerAngles.x / 1.25f;
        if (spine_angle > 90) spine_angle = 0; //bounds fix
        float wgun_angle2 = wgun_current - spine_angle;

        if (cs_body.wgun == 2) {
          spine_bone.Rotate(wgun_angle/1.5f, 0f, 0f);
          head_bone.Rotate(wgun_angle, 0f, 0f);
          armr_bone.Rotate(wgun_angle2/-10f, 0f, wgun_angle2);
          arml_bone.Rotate(wgun_angle2/-10f, 0f, -1f*wgun_angle2);
        }
      }
    }

    // On the saw, the ride's x tilt bends the legs. Readings above 180 become negative, so 350
    // becomes -10, and the tilt is clamped to ±12.
    if (sit_state == 9 && transform.parent != null && trigger_name == "trigger_saw") {
      float trigger_angle = transform.parent.transform.rotation.eulerAngles.x;
      if (trigger_angle > 180) trigger_angle -= 360;
      trigger_angle = Mathf.Clamp(trigger_angle, -12f, 12f);

      // Only negative tilt bends the legs. For example, -10 rotates the thighs by -10, the shins
      // by 30 about x and ∓10 about z, and the feet by -15.
      if (trigger_angle < 0f) {
        thighr_bone.Rotate(1f*trigger_angle, 0f, 0f);
        thighl_bone.Rotate(1f*trigger_angle, 0f, 0f);
        skirtr_bone.Rotate(.25f*trigger_angle, 0f, 1f*trigger_angle);
        skirtl_bone.Rotate(.25f*trigger_angle, 0f, -1f*trigger_angle);

        legr_bone.Rotate(-3f*trigger_angle, 0f, 1f*trigger_angle);
        legl_bone.Rotate(-3f*trigger_angle, 0f, -1f*trigger_angle);

        footr_bone.Rotate(1.5f*trigger_angle, 0f, 0f);
        footl_bone.Rotate(1.5f*trigger_angle, 0f, 0f);
      }
    }

    // In sit state 57 the shrunken main character lifts both arms by 25 × bscale, so bscale 0.1
    // gives 2.5 degrees.
    if (bscale > 0f && sit_state == 57 && gameObject.name == "obj_chara") {
      float bscale_current = bscale * 25f;
      armr_bone.Rotate(bscale_current, 0f, -1f*bscale_current);
      arml_bone.Rotate(bscale_current, 0f, 1f*bscale_current);
    }

    // At the bicycle bench the main character in sit state 57 spreads thighs and shins by 10
    // degrees, and the shrunken player in sit state 9 or 5 bends both forearms.
    if (cs_main.bench_spot != null && cs_main.bench_spot.name == "trigger_bicycle") {
      if (gameObject.name == "obj_chara" && sit_state == 57) {
        thighr_bone.Rotate(0f, 0f, 10f);
        thighl_bone.Rotate(0f, 0f, -10f);
        legr_bone.Rotate(0f, 0f, 10f);
        legl_bone.Rotate(0f, 0f, -10f);
        forearmr_bone.Rotate(bscale*20f, 0f, 0f);
        forearml_bone.Rotate(bscale*20f, 0f, 0f);
      }
      else if (gameObject.name == "obj_player") {
        if (sit_state == 9 || sit_state == 5) {
          if (bscale > 0f) {
            // Example: bscale 0.1 gives 18 degrees about x and 4.5 about z.
            float bscale_current = bscale * 10 * 18;
            forearmr_bone.Rotate(bscale_current, 0f, -1f*bscale_current/4);
            forearml_bone.Rotate(bscale_current, 0f, bscale_current/4);
          }
        }
      }
    }

    // For a selfie, the left arm is posed to hold the phone toward the camera.
    if (gameObject.name == "obj_player" && cs_main.gui_state == "phone_selfie") {
      float player_angle = (transform.rotation.eulerAngles.y + 180f) - Camera.main.GetComponent<cs_camera>().camera_x_current;
      float camera_angle = Camera.main.GetComponent<cs_camera>().camera_y_current;
      camera_angle = Mathf.Clamp(camera_angle, -30f, 30f);

      // DeltaAngle folds the yaw difference into -180..180. The arm is posed only when the camera
      // is within 35 degrees of the character's front.
      if (Mathf.Abs(Mathf.DeltaAngle(0f, player_angle)) < 35f) {
        // These assignments replace the animated local rotation outright instead of adding to it.
        // The camera pitch shifts the upper arm's yaw by up to ±30.
        arml_bone.transform.localRotation = Quaternion.Euler(-5f, -30f + camera_angle, 60f - player_angle);
        forearml_bone.transform.localRotation = Quaternion.Euler(1f, 60f, 40f);
      }
    }

    // && binds tighter than ||, so the player always enters this block, while the main character
    // enters only when kiss_mode is not 3.
    if (gameObject.name == "obj_player" || gameObject.name == "obj_chara" && cs_gui_kiss.kiss_mode != 3) {
      // Example: a height difference of 0.05 gives npc_height 0.5.
      float npc_height = Mathf.Abs(cs_main.height_diff * 10f);

      // In kiss mode 3 before the kiss starts, eat_speed is set to 0 once layer 1 passes 40% of
      // its state.
      if ((cs_main.gui_state == "kiss" && cs_gui_kiss.kiss_mode == 3) && cs_gui_kiss.kiss_state == 0) {
        if (gameObject.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(1).normalizedTime > .4f) {
          gameObject.GetComponentInChildren<Animator>().SetFloat("eat_speed", 0);
        }
      }

      // Each mode scales spine, head, neck and arm offsets from kiss_angle. The defaults are spine
      // = kiss_angle and head = -2.1 × kiss_angle.
      if (cs_body.kiss_angle > 0f) {
        float spine_add = cs_body.kiss_angle;
        float head_add = -2.1f * cs_body.kiss_angle;
        float neck_add = 0f;
        float arms_add = 0f;

        // Example: kiss_angle 10 gives spine 15, head -21, neck -10 and arms about 9.09.
        if (cs_gui_kiss.kiss_mode == 1) {
          spine_add = cs_body.kiss_angle * 1.5f;
          head_add = -2.1f*cs_body.kiss_angle;
          neck_add = -1*cs_body.kiss_angle;
          arms_add = cs_body.kiss_angle/1.1f;
        }
        else if (cs_gui_kiss.kiss_mode == 2) {
          spine_add = 0f;
          head_add = 0f; neck_add = 0f; arms_add = 0f;
          if ((cs_main.height_diff < 0f && gameObject.name == "obj_player") || (cs_main.height_diff > 0f && gameObject.name == "obj_chara")) {
            head_add = -0.4f * cs_body.kiss_angle * npc_height; neck_add = 1.3f * cs_body.kiss_angle * npc_height; 
          }
          else if ((cs_main.height_diff > 0f && gameObject.name == "obj_player") || (cs_main.height_diff < 0f && gameObject.name == "obj_chara")) {
            head_add = -0.6f * cs_body.kiss_angle * npc_height; neck_add = -0.6f * cs_body.kiss_angle * npc_height;
          }
        }
        else if (cs_gui_kiss.kiss_mode == 3) {
          spine_add = cs_body.kiss_angle;
          head_add = -1f * cs_body.kiss_angle / 5f;
          neck_add = 1f * cs_body.kiss_angle / 1.5f;
          // The arm offset is picked by exact bscale values 0, 0.05 and 0.1; any other value keeps
          // 0.
          if (bscale == 0) {
            arms_add = cs_body.kiss_angle * .7f;
          }
          if (bscale == 0.1f) {
            arms_add = cs_body.kiss_angle * .55f;
          }
          else if (bscale == 0.05f) {
            arms_add = cs_body.kiss_angle * .625f;
          }
        }
        else if (cs_gui_kiss.kiss_mode == 4) {
          spine_add = 0f;
          head_add = 0f;
          neck_add = 0f;
          arms_add = 0f;
          if ((cs_main.height_diff < 0f && gameObject.name == "obj_player") || (cs_main.height_diff > 0f && gameObject.name == "obj_chara")) {
            spine_add = 0.1f * cs_body.kiss_angle * npc_height;
            head_add = -0.5f * cs_body.kiss_angle * npc_height;
            neck_add = 1.3f * cs_body.kiss_angle * npc_height;
          }
          else if ((cs_main.height_diff > 0f && gameObject.name == "obj_player") || (cs_main.height_diff < 0f && gameObject.name == "obj_chara")) {
            spine_add = -0.1f * cs_body.kiss_angle * npc_height;
            head_add = -0.5f * cs_body.kiss_angle * npc_height;
            neck_add = -0.5f * cs_body.kiss_angle * npc_height;
          }
        }
        else if (cs_gui_kiss.kiss_mode == 0) {
          float kiss_angle = cs_body.kiss_angle;
          arms_add = cs_body.kiss_angle/7f;
          if (cs_main.height_diff == -0.1f && gameObject.name == "obj_player" || cs_main.height_diff == 0.1f && gameObject.name == "obj_chara") {
            spine_add = kiss_angle * 2.1f;
            head_add = -2.5f * cs_body.kiss_angle;
            neck_add = cs_body.kiss_angle;
            arms_add = cs_body.kiss_angle/1.5f;
          }
          else if (cs_main.height_diff == -0.05f && gameObject.name == "obj_player" || cs_main.height_diff == 0.05f && gameObject.name == "obj_chara") {
            spine_add = kiss_angle * 1.43f;
            head_add = -2.3f * cs_body.kiss_angle;
            neck_add = cs_body.kiss_angle/1.5f;
            arms_add = cs_body.kiss_angle/3f;
          }
          else if (cs_main.height_diff == 0.1f && gameObject.name == "obj_player" || cs_main.height_diff == -0.1f && gameObject.name == "obj_chara") {
            spine_add = kiss_angle / 5f;
            head_add = -2.4f * cs_body.kiss_angle;
            neck_add = -1*cs_body.kiss_angle;
          }
          else if (cs_main.height_diff == 0.05f && gameObject.name == "obj_player" || cs_main.height_diff == -0.05f && gameObject.name == "obj_chara") {
            spine_add = kiss_angle / 1.5f;
            neck_add = -1 * cs_body.kiss_angle / 1.5f;
            head_add = -2.2f * cs_body.kiss_angle;
            if (bscale == 0.1f) {
              head_add = -2 * cs_body.kiss_angle;
            }
          }
        }

        // The extra head roll from kissp_angle starts at kiss_state 1 without a pocky and at
        // kiss_state 2 with one.
        float head_cur = 0f;
        if (cs_gui_kiss.kiss_state > 0 && cs_gui_kiss.pocky_kind == string.Empty) {
          head_cur = cs_body.kissp_angle;
        }
        else if (cs_gui_kiss.kiss_state > 1 && cs_gui_kiss.pocky_kind != string.Empty) {
          head_cur = cs_body.kissp_angle;
        }

        // During the pocky step (kiss_state 1) in modes 2 and 4, the spine rolls back and the neck
        // forward by a quarter of kissp_angle.
        float spine_offset = 0.0f;
        float neck_offset = 0.0f;
        if (cs_gui_kiss.kiss_mode == 2 && cs_gui_kiss.kiss_state == 1 && cs_gui_kiss.pocky_kind != string.Empty) {
          spine_offset = -1 * cs_body.kissp_angle / 4; neck_offset = cs_body.kissp_angle / 4;
        }
        else if (cs_gui_kiss.kiss_mode == 4 && cs_gui_kiss.kiss_state == 1 && cs_gui_kiss.pocky_kind != string.Empty) {
          spine_offset = -1 * cs_body.kissp_angle / 4; neck_offset = cs_body.kissp_angle / 4;
        }

        // The head and neck also roll by -kiss_angle and kiss_angle / 5 on top of their pitch. The
        // two arms rotate in opposite z directions.
        spine_bone.Rotate(spine_add + spine_offset/3, 0f, spine_offset);
        head_bone.Rotate(head_add, 0f, -1 * cs_body.kiss_angle + head_cur);
        neck_bone.Rotate(neck_add, 0f, cs_body.kiss_angle/5 + neck_offset);
        armr_bone.Rotate(0, 0f, -1*arms_add);
        arml_bone.Rotate(0, 0f, arms_add);

        // Forearms follow the arm offset by 1.75 times in mode 1 and 0.25 times in mode 3.
        if (cs_gui_kiss.kiss_mode == 1) {
          forearmr_bone.Rotate(0, 0f, -1.75f*arms_add);
          forearml_bone.Rotate(0, 0f, 1.75f*arms_add);
        }
        else if (cs_gui_kiss.kiss_mode == 3) {
          forearmr_bone.Rotate(0, 0f, -.25f*arms_add);
          forearml_bone.Rotate(0, 0f, .25f*arms_add);
        }

        // In mode 0, the side with shoe_diff 1 for the player or -1 for the main character tilts
        // both feet by half the kiss angle.
        if (cs_gui_kiss.kiss_mode == 0) {
          if ((gameObject.name == "obj_player" && cs_main.shoe_diff == 1f) || (gameObject.name == "obj_chara" && cs_main.shoe_diff == -1f)) {
            footr_bone.Rotate(cs_body.kiss_angle/2, 0f, 0f);
            footl_bone.Rotate(cs_body.kiss_angle/2, 0f, 0f);
          }
        }

        // Mouth shape 13 stays half open for the main character holding a pocky before kiss_state
        // 2. From kiss_state 2 it follows head_cur × 11, so 5 gives 55; otherwise it is closed.
        if (gameObject.name == "obj_chara" && cs_gui_kiss.pocky_kind != string.Empty && cs_gui_kiss.kiss_state < 2) {
          mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(13, 50);
        }
        else if (cs_body.kiss_angle_target > 0 && cs_gui_kiss.pocky_kind != string.Empty && cs_gui_kiss.kiss_state > 1) {
          mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(13, head_cur * 11);
        }
        else {
          mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(13, 0);
        }
      }
      else if (kiss_activated) { kiss_activated = false;
        spine_bone.Rotate(0f, 0f, 0f);
        head_bone.Rotate(0f, 0f, 0f);
        neck_bone.Rotate(0f, 0f, 0f);
        armr_bone.Rotate(0, 0f, 0f);
        arml_bone.Rotate(0, 0f, 0f);
        forearmr_bone.Rotate(0, 0f, 0f);
        forearml_bone.Rotate(0, 0f, 0f);
        footr_bone.Rotate(0, 0f, 0f);
        footl_bone.Rotate(0, 0f, 0f);
        mesh_body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(13, 0);
      }
    }
  }
}
