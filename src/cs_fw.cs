/*
 * Spins the wheel about its local X axis each frame and moves sixteen separate cabin objects to
 * the matching anchor positions, so the cabins follow the rim without taking its rotation.
 */
using UnityEngine;

// Firework Wheel

public class cs_fw : MonoBehaviour 
{
    private Transform[] anchors = new Transform[16];
    private GameObject[] cabins = new GameObject[16]; 
    private float rot_x;
    private float fw_speed = 0.01f;

    // Frames
	private int m_frameCounter = 0;
	private float m_timeCounter = 0.0f;
	private float m_lastFramerate = 0.0f;

    void Start () 
	{   
        for (int i = 0; i < 16; i++)
        {
            anchors[i] = transform.Find("anchor" + i.ToString());
            cabins[i] = transform.parent.transform.Find("cabins/obj_cabin" + i.ToString()).gameObject;
        }
	}    

    void Update () 
    {
        if( m_timeCounter < 1.0f )
		{
			m_timeCounter += Time.deltaTime;
			m_frameCounter++;
		}
		else
		{
			m_lastFramerate = m_frameCounter/m_timeCounter;
			m_frameCounter = 0;
			m_timeCounter = 0.0f;
		}
        if (m_lastFramerate < 30f){m_lastFramerate = 30f;} 
        // The step scales with the measured framerate, floored at 30: 0.01 per frame at 60 fps and
        // 0.02 per frame at 30 fps both give 0.6 degrees per second.
        rot_x += fw_speed / (m_lastFramerate / 60);
        transform.localRotation = Quaternion.Euler(rot_x, 0f, 0f);

        for (int i = 0; i < 16; i++)
        {
            cabins[i].transform.position = anchors[i].position; 
        }
    }
}
