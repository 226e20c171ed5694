/*
 * Makes the material glow more as the scene's directional light dims: intensity 1 gives power 0,
 * and intensity 0.25 gives 1.5.
 */
using UnityEngine;

public class cs_gitd : MonoBehaviour 
{
    public GameObject dir_light;
    private Light lk;
    private float lk_intens;
    private Renderer rend;

	void OnEnable () 
	{
        dir_light = GameObject.Find("dir_light");
        lk = dir_light.GetComponent<Light>();
        rend = GetComponent<Renderer>();
        // Changing sharedMaterial affects every renderer that uses that material.
        rend.sharedMaterial.shader = Shader.Find("Cel/GITD");
	}
	
	void Update () 
	{
        lk_intens = lk.intensity;
        rend.sharedMaterial.SetFloat("_IllumPower", (1f - lk_intens) * 2f);
    }
}
