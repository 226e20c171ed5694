using UnityEngine;

public class cs_bounce_sfx : MonoBehaviour
{
    private AudioSource audio_source;
    // Start is called before the first frame update
    void Start()
    {
        audio_source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Needs an AudioSource on this object; contacts slower than 2 units per second stay silent.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        // Only play the sound for hard enough impacts
        if (collision.relativeVelocity.magnitude > 2)
        {
            // Play collision sound
            audio_source.Play();
        }
    }
}
