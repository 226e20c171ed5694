/*
 * Drives rain through the static weather value: 0 clear, 1 fog and clouds build, 2 rain particles
 * and audio ramp up, 3 full rain held for a random time, 4 clearing, and f_rain_clear returns to
 * 0. f_rain_start caches the TOD_Sky and particle system that Update relies on. Update advances by
 * fixed per-frame steps, so transitions run faster at higher frame rates. The emitter follows the
 * player every fourth frame, and in states 3 and 4 a linecast from it to the player's head sets
 * the static under_roof, which lowers rain volume; f_pos_wet asks the same for any point.
 */
using UnityEngine;
using System.Collections;

public class cs_weather : MonoBehaviour
{
    public AudioSource audio_rain;
    public AudioSource audio_thunder;
    public static int weather = 0;
    public GameObject pf_splash;
    public static GameObject pf_ground_splash;
    public GameObject pf_ripple;
    public static GameObject pf_water_ripple;
    public WindZone wind_zone;

    /// <summary>
    /// Cycles 3, 2, 1, 0; the player follow and roof check run on the 0 frame, once every four
    /// frames.
    /// </summary>
    private int upd_counter = 3;
    private int rain_rate = 0;
    private GameObject obj_player;
    private TOD_Sky sky_comp;
    private ParticleSystem rain_ps;
    private float rain_vol = 0;
    private float weather_y = 45;
    /// <summary>
    /// Starts true and only the states 3 and 4 linecast changes it, so during build-up the volume
    /// target is 0.7.
    /// </summary>
    public static bool under_roof = true;

    private float clouds_default = 0.3f;
    private float clouds_max = 0.8f;

    public void f_set_wind(float force)
    {
        wind_zone.windMain = force;
    }

    /// <summary>
    /// Linecast from 50 units above pos down to 1.8 above it; a hit means something overhead, so
    /// the point is dry. Outside states 3 and 4 every point reads dry. The mask excludes layers 8,
    /// 11, 12, 14, 15 and 18.
    /// </summary>
    public static bool f_pos_wet(Vector3 pos)
    {
        bool is_dry = true;
        if (weather == 3 || weather == 4)
        {
            int layerMask = ~(1 << 8 | 1 << 11 | 1 << 12 | 1 << 14 | 1 << 15 | 1 << 18);
            is_dry = Physics.Linecast(pos + Vector3.up * 50, pos + Vector3.up * 1.8f, layerMask, QueryTriggerInteraction.Ignore);

        }
        if (is_dry)
        {
            return false;
        }
        return true;
    }

    public void f_rain_start()
    {
        // Rain is skipped while player mode is 2 and daycount exceeds 6.
        if (cs_main.player.mode == 2 && cs_main.player.daycount > 6)
        {
            return;
        }
        // Only starts from clear, so repeat calls during rain do nothing; emission begins at 0 and
        // ramps in Update.
        if (weather == 0)
        {
            weather = 1;
            under_roof = true;
            rain_rate = 0;
            sky_comp = GetComponentInParent<TOD_Sky>();
            rain_ps = GetComponent<ParticleSystem>();
            audio_thunder.Play();
            audio_rain.volume = 0;
            var emission = rain_ps.emission;
            emission.rateOverTime = rain_rate;
            rain_ps.Play();
        }
    }

    IEnumerator f_rain_wait()
    {
        // Integer overload: 120 to 299 seconds of full rain before clearing begins.
        int wait_time = Random.Range(120, 300);
        yield return new WaitForSeconds(wait_time);
        f_rain_stop();
    }

    public void f_weather_reset()
    {
        f_rain_clear();
    }

    /// <summary>
    /// Re-fetches components so it works even if f_rain_start never ran, then restores the clear
    /// sky values.
    /// </summary>
    public void f_rain_clear()
    {
        rain_ps = GetComponent<ParticleSystem>();
        sky_comp = GetComponentInParent<TOD_Sky>();
        weather = 0;
        under_roof = true;
        rain_ps.Stop();
        audio_rain.Stop();
        sky_comp.Atmosphere.Fogginess = 0;
        sky_comp.Clouds.Coverage = clouds_default;
        sky_comp.Atmosphere.Contrast = 1.5f;
        sky_comp.Day.AmbientMultiplier = 1;
    }

    public void f_rain_stop()
    {
        // Ignored unless rain is full, so a timer firing after a reset changes nothing.
        if (weather == 3)
        {
            audio_thunder.Play();
            weather = 4;
        }
    }

    void Start()
    {
        pf_ground_splash = pf_splash;
        pf_water_ripple = pf_ripple;
    }

    void Update()
    {
        if (weather > 0)
        {
            if (obj_player == null)
            {
                obj_player = GameObject.Find("obj_player");
            }
            if (weather < 3)
            {
                // At 0.001 per frame, fog passes 0.3 about 300 frames after starting from 0, and
                // clouds go from 0.3 to 0.8 in about 500.
                if (sky_comp.Atmosphere.Fogginess < 0.4f)
                {
                    sky_comp.Atmosphere.Fogginess += 0.001f;
                }
                if (sky_comp.Clouds.Coverage < clouds_max)
                {
                    sky_comp.Clouds.Coverage += 0.001f;
                }
            }
            if ((weather == 1 && sky_comp.Atmosphere.Fogginess > 0.3f))
            {
                weather = 2;
                audio_rain.Play();
            }
            if ((weather == 2 && rain_rate < 2000))
            {
                // +5 per frame reaches 2000 in 400 frames.
                rain_rate += 5;
                var emission = rain_ps.emission;
                emission.rateOverTime = rain_rate;
            }
            // Full rain needs both maximum emission and full cloud cover.
            if (weather == 2 && rain_rate > 1999 && sky_comp.Clouds.Coverage >= clouds_max)
            {
                weather = 3;
                StartCoroutine(f_rain_wait());
            }
            if (weather == 4)
            {
                if (sky_comp.Atmosphere.Fogginess > 0)
                {
                    sky_comp.Atmosphere.Fogginess -= 0.001f;
                }
                if (sky_comp.Clouds.Coverage > clouds_default)
                {
                    sky_comp.Clouds.Coverage -= 0.001f;
                }
            }
            if (weather == 4 && rain_rate > 0)
            {
                rain_rate -= 5;
                var emission = rain_ps.emission;
                emission.rateOverTime = rain_rate;
            }
            // Clearing ends only after emission, volume, fog and clouds have all returned to clear
            // values.
            if (weather == 4 && rain_rate < 1 && audio_rain.volume < 0.01f && sky_comp.Atmosphere.Fogginess < 0.0001f && sky_comp.Clouds.Coverage <= clouds_default)
            {
                f_rain_clear();
            }
            // At exactly 150 the previous target is kept.
            if (rain_rate < 150)
            {
                rain_vol = 0;
            }
            else if (rain_rate > 150)
            {
                rain_vol = 1;
            }
            if (rain_vol > 0 && under_roof)
            {
                rain_vol = 0.7f;
            }
            // Volume steps 0.005 per frame toward rain_vol, but rises only while the rate is above
            // 150.
            if (rain_rate > 150 && audio_rain.volume < rain_vol)
            {
                audio_rain.volume += 0.005f;
            }
            else if (audio_rain.volume > rain_vol)
            {
                audio_rain.volume -= 0.005f;
            }
            if (upd_counter > 0)
            {
                upd_counter -= 1;
            }
            else
            {
                upd_counter = 3;
            }
            if (obj_player != null && upd_counter == 0)
            {
                int layerMask = ~(1 << 8 | 1 << 11 | 1 << 12 | 1 << 14 | 1 << 15 | 1 << 18);
                // The emitter keeps a fixed height of 45 over the player's x and z.
                transform.position = new Vector3(obj_player.transform.position.x, weather_y, obj_player.transform.position.z);
                if (weather == 3 || weather == 4)
                {
                    // Anything on the unmasked layers between the emitter and 1.8 units along the
                    // player's up axis counts as a roof.
                    under_roof = Physics.Linecast(transform.position, obj_player.transform.position + obj_player.transform.up * 1.8f, layerMask, QueryTriggerInteraction.Ignore);
                }
            }
        }
    }
}
