/*
 * A note that falls down the screen and is judged when it crosses lines near dot_level, with
 * behaviour chosen each frame by cs_main.gui_state. dot_state runs a small state machine: 0
 * falling, 1 caught and fading while it grows, 2 judged in kiss mode and fading while it keeps
 * falling. In piano mode, crossing dot_level presses a key and passing 128 units lower reports a
 * miss. In kiss mode only the lower line judges, through cs_gui_kiss. In any other mode the dot
 * stays still.
 */
using UnityEngine;
using UnityEngine.UI;

public class cs_kiss_dot : MonoBehaviour {

    public int dot_state = 0;
    public int column = 0;
    public int color = 0;
    /// <summary>
    /// Units per 1/60 s. With speed 1, a dot starting at pos 512 reaches dot_level 0 after about
    /// 8.5 s and the lower line at -128 after about 10.7 s.
    /// </summary>
    public float speed = 1.0f;
    public float pos = 512;

    GameObject gui_kiss;
    GameObject gui_piano;

    float dot_level = 0;
    float alpha = 0.0f;
    Color tmp_col = Color.white;

    /// <summary>
    /// Only a falling dot can be caught. Calls in state 1 or 2 are ignored, so a dot is not caught
    /// twice or after it was judged.
    /// </summary>
    public void f_catch() {
        if (dot_state==0) {
            dot_state = 1;
        }
    }
	// Use this for initialization
	void Start () {
        gui_kiss = cs_main.gui_ref.GetComponent<cs_main>().gui_kiss;
        gui_piano = cs_main.gui_ref.GetComponent<cs_main>().gui_piano;

        // Keeps a copy of the image colour. Later frames write only alpha into this copy, so the
        // RGB read here is what stays on screen.
        tmp_col = GetComponent<UnityEngine.UI.Image>().color;
        tmp_col.a = alpha;
        GetComponent<UnityEngine.UI.Image>().color = tmp_col;
	}
	
	// Update is called once per frame
	void Update () {
        if (cs_main.gui_state=="piano") {
            //ピアノの場合

            if (dot_state==0) {
                //上から降ってきてる

                if (alpha<1) {
                    // The fade-in is per frame, not scaled by time, so it takes about ten frames
                    // at any frame rate.
                    alpha+=0.1f;
                    tmp_col.a = alpha;
                    GetComponent<UnityEngine.UI.Image>().color = tmp_col;
                }
                pos-=speed*Time.deltaTime*60f;
                GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x, pos);
                if (pos<dot_level && cs_main.player.gfref!=8 && cs_main.player.gfref!=0 && column>8) {
                    //一定ラインについたら消える。
                    //ojamanの時は反応しない。カラー選択中も反応しない。
                    GameObject tmp_chara = cs_main.gui_ref.GetComponent<cs_main>().obj_chara;
                    gui_piano.GetComponent<cs_piano>().f_piano_key(tmp_chara, column);
                    dot_state = 1;
                }
                // A dot whose key was triggered is not also reported as a miss, even when one frame
                // carries it below both lines.
                if (dot_state==0 && pos<dot_level-128f) {
                    //遠くにいってしまった。
                    gui_piano.GetComponent<cs_piano>().f_miss_dot();
                    Destroy(gameObject);
                }
            } else if (dot_state==1) {
                //押された
                if (alpha>0) {
                    // Alpha drops by 5 per second and the scale grows by the same amount, so a
                    // fully visible dot vanishes in about 0.2 s while its scale grows by about 1.
                    alpha-=0.1f*Time.deltaTime*50f;
                    tmp_col.a = alpha;
                    GetComponent<UnityEngine.UI.Image>().color = tmp_col;
                    GetComponent<RectTransform>().localScale += new Vector3(0.1f*Time.deltaTime*50f, 0.1f*Time.deltaTime*50f, 0);
                } else {
                    Destroy(gameObject);
                }
            }
        } else if (cs_main.gui_state=="kiss") {
            //キスの場合
            if (dot_state==0) {
                //上から降ってきてる
                if (alpha<1) {
                    alpha+=0.1f;
                    tmp_col.a = alpha;
                    GetComponent<UnityEngine.UI.Image>().color = tmp_col;
                }
                pos-=speed*Time.deltaTime*60f;
                GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x, pos);

                if (pos<dot_level-128f) {
                    //タイミングを外してしまった
                    bool tmp_miss = gui_kiss.GetComponent<cs_gui_kiss>().f_check_dot(column, color);

                    if (tmp_miss) {
                        gui_kiss.GetComponent<cs_gui_kiss>().f_miss_dot();
                    } else {
                        gui_kiss.GetComponent<cs_gui_kiss>().f_plus_dot();
                    }
                    dot_state = 2;
                }


            } else if (dot_state==1) {
                // ノーツ（丸）正しく押された
                // alpha が０になるまでは消えない。
                if (alpha>0) {
                    alpha-=0.1f*Time.deltaTime*50f;
                    tmp_col.a = alpha;
                    GetComponent<UnityEngine.UI.Image>().color = tmp_col;
                    GetComponent<RectTransform>().localScale += new Vector3(0.1f*Time.deltaTime*50f, 0.1f*Time.deltaTime*50f, 0);
                } else {
                    Destroy(gameObject);
                }
            } else if (dot_state==2) {
                // ノーツ（丸）押したけどタイミングがおかしくてミス
                pos-=speed*Time.deltaTime*60f;
                GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x, pos);
                if (alpha>0) {
                    alpha-=0.1f;
                    tmp_col.a = alpha;
                    GetComponent<UnityEngine.UI.Image>().color = tmp_col;
                } else {
                    Destroy(gameObject);
                }
            }
        }
	}
}
