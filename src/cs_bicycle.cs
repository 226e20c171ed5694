/*
 * Drives a rideable bicycle with a front and a rear wheel collider. While active, Update reads the
 * Horizontal and Vertical axes from CnControls each frame, eases the front wheel's steer angle
 * toward the input, applies motor torque, spins the wheel meshes from collider rpm and fades a
 * rolling sound with speed. f_activate and f_deactivate switch riding on and off: they toggle
 * collision between layers 9 and 17, reset the crank, and move the pedal bones between the rider's
 * foot bones and the bicycle rig. Start has to run before f_deactivate so the pedal rest positions
 * it restores are filled in.
 */
using UnityEngine;

public class cs_bicycle : MonoBehaviour {
	public bool active;
	public float steer_angle;
	public bool frontWheelDrive = true;
	public bool rearWheelDrive = true;

	public Transform pedal_axis;
	public Transform pedal_left;
	public Transform pedal_right;
	public Transform pedal_bone_left;
	public Transform pedal_bone_right;
	public Transform footl_bone;
	public Transform footr_bone;
	public GameObject[] wheelMeshes = new GameObject[2];
	public WheelCollider[] wheelColliders = new WheelCollider[2];
	public GameObject steeringWheelMesh;
	public Transform rig_bicycle;
	public Transform seat;
	public Transform centerOfMass;
	public Transform paddleReferenceRotation;
	public ParticleSystem dustParticles;
	public AudioSource audio_src;

	/// <summary>
	/// Rest local positions of the pedal bones under the rig, captured in Start and restored by
	/// f_deactivate after the bones are parented back from the feet.
	/// </summary>
	Vector3 pedal_left_pos = new Vector3(0, 0, 0);
	Vector3 pedal_right_pos = new Vector3(0, 0, 0);

	public float max_steer = 35;
	public float max_speed = 10;

	/// <summary>
	/// The seat drops by 0.004 * bscale, e.g. bscale 2 puts it at y -0.008. The pedal bones are
	/// posed to the crank's rest angle before being parented to the feet, so they keep that pose
	/// relative to the feet. Audio is silenced so Update's speed check starts it again.
	/// </summary>
	public void f_activate(float bscale) {
		active = true;
		Physics.IgnoreLayerCollision(9, 17, false);
		pedal_axis.localEulerAngles = new Vector3(180, 0, 0);
		pedal_bone_left.rotation = pedal_axis.transform.rotation * Quaternion.Euler(-180, 0, 90);
		pedal_bone_right.rotation = pedal_axis.transform.rotation * Quaternion.Euler(-90, 0, -90);
		pedal_bone_left.parent = footl_bone;
		pedal_bone_right.parent = footr_bone;
		seat.localPosition = new Vector3(0, -0.0004f * (bscale * 10.0f), 0);
		cs_main.gui_ref.GetComponent<cs_main>().f_hold_update();

		audio_src.volume = 0;
		audio_src.Stop();
	}

	/// <summary>
	/// Update stops calling f_steer and f_ride once active is false, so they are called here:
	/// f_ride(0) clears the torque and f_steer(0) eases the steer angle one step toward zero.
	/// </summary>
	public void f_deactivate() {
		active = false;
		Physics.IgnoreLayerCollision(9, 17, true);
		pedal_axis.localEulerAngles = new Vector3(180, 0, 0);
		pedal_bone_left.rotation = pedal_axis.transform.rotation * Quaternion.Euler(-180, 0, 90);
		pedal_bone_right.rotation = pedal_axis.transform.rotation * Quaternion.Euler(-90, 0, -90);
		pedal_bone_left.parent = rig_bicycle;
		pedal_bone_right.parent = rig_bicycle;
		pedal_bone_left.localPosition = pedal_left_pos;
		pedal_bone_right.localPosition = pedal_right_pos;
		f_steer(0);
		f_ride(0);
		seat.localPosition = new Vector3(0, 0, 0);
		cs_main.gui_ref.GetComponent<cs_main>().f_hold_update();

		audio_src.volume = 0;
		audio_src.Stop();
	}

	void Start() {
		Rigidbody m_Rigidbody = GetComponent<Rigidbody>();
		if (m_Rigidbody)
			m_Rigidbody.centerOfMass = centerOfMass.localPosition;

		// Read before any re-parenting, because f_deactivate writes these values back.
		pedal_left_pos = pedal_bone_left.localPosition;
		pedal_right_pos = pedal_bone_right.localPosition;
	}
	
	void Update() {
		if (active) {
			f_steer(CnControls.CnInputManager.GetAxis("Horizontal"));
			f_ride(CnControls.CnInputManager.GetAxis("Vertical"));
			
			// Sound plays above 0.1 units per second, and volume rises linearly to full at 5: a
			// speed of 2.5 gives volume 0.5.
			float speed = Mathf.Abs(GetComponent<Rigidbody>().velocity.magnitude);

			if (speed > 0.1f && !audio_src.isPlaying) {
				audio_src.Play();
			}
			else if (speed < 0.1f && audio_src.isPlaying) {
				audio_src.Stop();
			}

			if (audio_src.isPlaying) {
				audio_src.volume = Mathf.Clamp((speed / 5.0f), 0.0f, 1.0f);
			}
		}
	}

	/// <summary>
	/// The target angle is value * max_steer, and each call closes deltaTime * 15 of the remaining
	/// gap: about a quarter per frame at 60 fps. The full gap is closed at once when deltaTime
	/// exceeds 1/15 s, because Lerp clamps t to 1.
	/// </summary>
	void f_steer(float value) {
		float target_angle = value * max_steer;
		steer_angle = Mathf.Lerp(steer_angle, target_angle, Time.deltaTime * 15);
		wheelColliders[0].steerAngle = steer_angle;
		
		for (int i = 0; i < wheelColliders.Length; i++) {
			Quaternion rotation;
			Vector3 position;
			wheelColliders[i].GetWorldPose(out position, out rotation);
			if (i == 0) {
				// A mesh turns about its local x axis by rpm / 10 * 50 * deltaTime degrees: rpm 60
				// at 60 fps gives 5 degrees per frame.
				wheelMeshes[i].transform.Rotate((wheelColliders[i].rpm / 10.0f) * Time.deltaTime * 50, 0, 0);
			} else if (i == 1) {
				// The rear mesh reads the front collider's rpm, not its own.
				wheelMeshes[i].transform.Rotate((wheelColliders[0].rpm / 10.0f) * Time.deltaTime * 50, 0, 0); //rear wheel must sync with pedals
			} else {
				wheelMeshes[i].transform.Rotate((wheelColliders[i].rpm / 10.0f) * Time.deltaTime * 25, 0, 0);
			}
		}

		// The handlebar rotation is rebuilt every frame from the bike's world Euler angles, turned
		// by steer_angle about its own up axis, with a fixed -19 degree tilt on x.
		steeringWheelMesh.transform.rotation = Quaternion.AngleAxis(steer_angle, steeringWheelMesh.transform.up) * Quaternion.Euler(transform.eulerAngles) * Quaternion.Euler(-19, 0, 0);
	}

	/// <summary>
	/// An anim_time from 0 to 1 maps to one full crank turn starting at 180 degrees, so 0.25 gives
	/// 270. Both pedals copy the bike's rotation so they stay level while the crank turns.
	/// </summary>
	public void f_pedals(float anim_time) {
		pedal_axis.localEulerAngles = new Vector3(anim_time * 360 + 180, 0, 0);
		pedal_left.rotation = transform.rotation;
		pedal_right.rotation = transform.rotation;
		pedal_bone_left.rotation = pedal_axis.transform.rotation * Quaternion.Euler(-180, 0, 90);
		pedal_bone_right.rotation = pedal_axis.transform.rotation * Quaternion.Euler(-90, 0, -90);
	}

	/// <summary>
	/// Torque is value * max_speed, so full input at the default of 10 puts 10 on each driven
	/// wheel, and by default both front and rear are driven.
	/// </summary>
	void f_ride(float value) {
		float motorTorque = value * max_speed;

		if (frontWheelDrive) {
			wheelColliders[0].motorTorque = motorTorque;
		}
		if (rearWheelDrive) {
			wheelColliders[1].motorTorque = motorTorque;
		}
	}
}
