/*
 * Runs the on-screen controls of a crane game at a chosen cs_ufo spot. f_activate binds a spot,
 * reads its price and zeroes the local credit count, and f_buy_credits turns money into credits.
 * When the crane reports state 7, a direction or A press spends a credit to start a play;
 * otherwise the presses drive the crane. Update repeats held controls each frame while gui_state
 * is "ufo", and f_btn_reset restores a button's color on release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class cs_gui_ufo : MonoBehaviour {

	private GameObject obj_credits_text;
	private int credits;
	public GameObject btn_buy;
	public GameObject btn_up, btn_right, btn_a;
	/// <summary>
	/// Holds -1, 0 or 1 for the left, centre and right views; f_activate sets it to 0.
	/// </summary>
	private int camera_angle;
	public GameObject ufo_spot;
	private string btn_hold = "none";
	/// <summary>
	/// Price per credit, replaced by the bound spot's ufo_price in f_activate.
	/// </summary>
	private int ufo_price = 100;

	/// <summary>
	/// Clears btn_hold and restores the button's color. Only the A button waits 0.1 s first, so its
	/// grey pressed look stays visible briefly.
	/// </summary>
	private IEnumerator f_btn_reset(GameObject btn){
		if(btn == btn_a){
			yield return new WaitForSeconds(0.1f);
		}
		btn_hold = "none";
		btn.GetComponent<Image>().color = Color.white;
	}

	public void f_activate(GameObject tmp_spot){
		camera_angle = 0;
		obj_credits_text = btn_buy.transform.Find("cell_credits").gameObject;
		credits = 0;
		obj_credits_text.GetComponent<Text>().text = credits.ToString();
		ufo_spot = tmp_spot;
		ufo_price = ufo_spot.GetComponent<cs_ufo>().ufo_price;
		ufo_spot.GetComponent<cs_ufo>().f_activate();
		GameObject obj_price_text = btn_buy.transform.Find("cell_price").gameObject;
		obj_price_text.GetComponent<Text>().text = ufo_price.ToString() +" ¥";
	}

	/// <summary>
	/// The camera has three yaws relative to the spot: -90, -180 and -270 degrees. Left steps from
	/// centre to -90 or from right to centre and does nothing at the left end; f_camera_right
	/// mirrors this.
	/// </summary>
	public void f_camera_left(){
		if(camera_angle == 0){
			camera_angle = -1;
			Camera.main.GetComponent<cs_camera>().camera_x_target = ufo_spot.transform.eulerAngles.y - 90;
		}else if(camera_angle == 1){
			camera_angle = 0;
			Camera.main.GetComponent<cs_camera>().camera_x_target = ufo_spot.transform.eulerAngles.y - 180;
		}
	}

	public void f_camera_right(){
		if(camera_angle == -1){
			camera_angle = 0;
			Camera.main.GetComponent<cs_camera>().camera_x_target = ufo_spot.transform.eulerAngles.y - 180;
		}else if(camera_angle == 0){
			camera_angle = 1;
			Camera.main.GetComponent<cs_camera>().camera_x_target = ufo_spot.transform.eulerAngles.y - 270;
		}
	}

	public void f_buy_credits(){

		btn_buy.GetComponent<cs_shop_btn>().f_simple_btn();

		// At the cap of 99 credits a purchase does nothing, so no money is taken without a play.
		if(cs_main.player.money < ufo_price){
			cs_message.f_gui_message("nomoney");
		}else if(credits < 99){
			cs_sfx.f_gui_sfx("sfx_cash");
			cs_main.f_money_update(-1 * ufo_price);
			credits++;
			obj_credits_text.GetComponent<Text>().text = credits.ToString();
		}
	}

	public void f_btn_right(){
		// In crane state 7 with a credit left, a press spends one credit and sets the state to 0
		// instead of moving the crane.
		if(ufo_spot.GetComponent<cs_ufo>().crane_state == 7 && credits > 0){
			ufo_spot.GetComponent<cs_ufo>().crane_state = 0;
			credits--;
			obj_credits_text.GetComponent<Text>().text = credits.ToString();
		}else{
			ufo_spot.GetComponent<cs_ufo>().f_crane_right();
		}
		btn_hold = "right";
		btn_right.GetComponent<Image>().color = Color.gray;
	}

	public void f_btn_up(){
		if(ufo_spot.GetComponent<cs_ufo>().crane_state == 7 && credits > 0){
			ufo_spot.GetComponent<cs_ufo>().crane_state = 0;
			credits--;
			obj_credits_text.GetComponent<Text>().text = credits.ToString();
		}else{
			ufo_spot.GetComponent<cs_ufo>().f_crane_up();
		}
		btn_hold = "up";
		btn_up.GetComponent<Image>().color = Color.gray;
	}

	public void f_btn_a(){
		if(ufo_spot.GetComponent<cs_ufo>().crane_state == 7 && credits > 0){
			ufo_spot.GetComponent<cs_ufo>().crane_state = 0;
			credits--;
			obj_credits_text.GetComponent<Text>().text = credits.ToString();
		}
		// This check runs after the spend, so a single press can both start a play and trigger the
		// crane action.
		if(ufo_spot.GetComponent<cs_ufo>().crane_state == 0){
			ufo_spot.GetComponent<cs_ufo>().f_crane_action();
		}
		btn_a.GetComponent<Image>().color = Color.gray;
		StartCoroutine(f_btn_reset(btn_a));
	}

	void Update(){

		if(cs_main.gui_state == "ufo"){
			// The arrow key, or a mouse hold that started on the button, repeats the move every
			// frame; on release the button is reset.
			if(Input.GetKey("right") || (btn_hold == "right" && Input.GetKey("mouse 0"))){
				f_btn_right();
			}else if(btn_hold == "right"){
				StartCoroutine(f_btn_reset(btn_right));
			}
			if(Input.GetKey("up") || (btn_hold == "up" && Input.GetKey("mouse 0"))){
				f_btn_up();
			}else if(btn_hold == "up"){
				StartCoroutine(f_btn_reset(btn_up));
			}
			if(Input.GetKeyDown("a")){
				f_btn_a();
			}
		}
	}
}
