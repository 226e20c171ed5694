/*
 * Flickers a light: a coroutine picks a random z offset every 0.1 to 0.3 s, and Update eases
 * toward it and ties intensity to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class cs_bonfire : MonoBehaviour
{
    float pos_y = 0.0f;
    float pos_z = 0.0f;
    float new_z = 0.1f;

    Light light_comp;

    // Start is called before the first frame update
    void Start()
    {
        light_comp = GetComponent<Light>();
        pos_y = transform.localPosition.y;
        StartCoroutine(f_move());
    }

    IEnumerator f_move()
    {
        for (; ; )
        {
            yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
            new_z = Random.Range(-0.1f, 0.1f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // With deltaTime*4, at 60 fps each frame closes about 7% of the gap.
        pos_z = Mathf.Lerp(pos_z, new_z, Time.deltaTime * 4.0f);

        transform.localPosition = new Vector3(0, pos_y, pos_z);

        // The offset stays within -0.1..0.1, so intensity stays between 1.5 and 2.5.
        light_comp.intensity = 2.0f + pos_z * 5.0f;
    }
}
