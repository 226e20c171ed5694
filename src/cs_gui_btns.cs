/*
 * Runs the button overlay and the menus it opens: settings, language choice, the save and load
 * slots, a PC screen, crayon, grades, and the A and D buttons. f_activate is the hub. It stores
 * the requested screen id in cs_main.gui_state, hides every sub-panel, then shows only the one for
 * that id. The cancel, save and button handlers later branch on that stored state, for example to
 * go back to the phone or to the title. The A and D keys in Update go through the same handlers as
 * the on-screen buttons. f_swing decides whether the player may mount a swing, seesaw or rodeo
 * horse, and FixedUpdate then rocks the seesaw between its two ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;

public class cs_gui_btns : MonoBehaviour {
	
	/// <summary>
	/// Parsed only by the pc_screen branch of f_activate, which shows the inner XML of the first
	/// index/item node in the log text.
	/// </summary>
	public TextAsset		xml_update;	//アップデート情報
	
	public GameObject		gui_settings;		//設定画面
	public GameObject		gui_language;		//言語選択画面
	public GameObject		gui_phone;			//携帯
	public GameObject		gui_save_load;		//save_load

	/// <summary>
	/// Maps how far a seesaw stroke still has to go, as a fraction of swing_full, to its speed; the
	/// default is a straight line from 0 to 1.
	/// </summary>
	public AnimationCurve curve = AnimationCurve.Linear (0f, 0f, 1f, 1f);

	/// <summary>
	/// Static, so any script can set it; while true, FixedUpdate zeroes the seesaw's target and
	/// angle and stops rocking it.
	/// </summary>
	public static bool	swing_stop = false;

	/// <summary>
	/// Current seesaw pitch in degrees, applied as the X rotation of the bench's grandparent
	/// object; the target is +12, -12, or 0 when stopped.
	/// </summary>
	float				saw_angle;
	float				saw_angle_target;
	/// <summary>
	/// Length of the current stroke, 12 + |angle| at its start, e.g. 17 when starting from -5; it
	/// scales the speed curve and 0 means a fixed rate.
	/// </summary>
	float				swing_full;
	/// <summary>
	/// Image children of the left and right buttons; they stay null until f_activate has run once,
	/// and f_btn_a/f_btn_d do nothing while they are null.
	/// </summary>
	GameObject			btn_a;
	GameObject			btn_d;
	GameObject			obj_player;
	// The save slots' preview pictures made by f_activate; a new one for a slot destroys the one before.
	Texture2D			preview_tex1;
	Texture2D			preview_tex2;



	/// <summary>
	/// Restores white 0.1 s after a press turned the image gray, giving a short press flash.
	/// </summary>
	IEnumerator f_btn_reset (GameObject btn) {
		yield return new WaitForSeconds (0.1f);
		btn.GetComponent<Image>().color = Color.white;
	}

	//セーブボタン・ロードボタン
	public void f_save_load_btn () {
		cs_sfx.f_gui_sfx("save");
		
		// A visible phone means an in-game save; otherwise the call came from the title, which is
		// hidden and opened in load mode.
		if (gui_phone.activeInHierarchy) {
			f_activate ("phone_save");
		
		//タイトルからのセーブ
		}else{
			cs_main.gui_ref.GetComponent<cs_main>().gui_title.GetComponent<cs_gui_title>().f_title_hide();
			f_activate ("load");
		}
	}

	//セーブボタン・ロードボタン・　キャンセル
	public void f_save_load_cancel () {
		// Relies on the gui_state that f_activate stored when the save/load panel was opened.
		cs_sfx.f_gui_sfx("sfx_click");

		//携帯からのセーブの場合
		if (cs_main.gui_state == "phone_save") {
			gui_save_load.SetActive(false);
			gui_phone.GetComponent<cs_phone>().f_phone_reset();
			
		//タイトルからのキャンセルの場合
		}else{
			gui_save_load.SetActive(false);
			cs_main.gui_ref.GetComponent<cs_main>().gui_title.GetComponent<cs_gui_title>().f_title_menu();
		}
	}

	//設定ボタン
	public void f_sett_btn () {
		cs_sfx.f_gui_sfx ("sfx_click");
		gui_language.SetActive (false);

		//携帯からの設定の場合
		if(gui_phone.activeInHierarchy){
			f_activate("phone_settings");
			
		//タイトルからの設定の場合
		}else{
			cs_main.gui_ref.GetComponent<cs_main>().gui_title.GetComponent<cs_gui_title>().f_title_hide();
			f_activate("settings");
		}
		gui_settings.GetComponent<cs_settings>().f_update_sett();
	}

	//設定画面・チェックボタン
	public void f_sett_save () {
		cs_sfx.f_gui_sfx ("sfx_click");
		// Settings are persisted before the panels close, so closing from either the phone or the
		// title keeps the changes.
		cs_main.gui_ref.GetComponent<cs_save>().f_save_sett();
		gui_language.SetActive (false);
		gui_settings.SetActive (false);

		//携帯からの設定の場合
		if(cs_main.gui_state == "phone_settings"){
			// Hands control back to the phone when the settings were opened from it.
			gui_phone.GetComponent<cs_phone>().f_phone_reset();
		
		//タイトルからの設定の場合
		}else{
			cs_main.gui_ref.GetComponent<cs_main>().gui_title.GetComponent<cs_gui_title>().f_title_menu();
		}

	}

	//言語ボタン
	public void f_lang_btn () {
		cs_sfx.f_gui_sfx ("sfx_click");
		gui_settings.SetActive (false);
		gui_language.SetActive (true);
		// Highlights the language that is currently selected as soon as the panel opens.
		f_set_color ();
	}

	//言語画面・チェックボタン
	public void f_lang_save () {
		cs_sfx.f_gui_sfx ("sfx_click");
		gui_settings.GetComponent<cs_settings>().f_update_sett();
		gui_settings.SetActive (true);
		gui_language.SetActive (false);
	}

	public void f_set_lang (GameObject lang_btn) {
		// Only changes cs_main.sett in memory; the change is persisted when f_sett_save runs
		// later.
		cs_main.sett.lang = lang_btn.GetComponent<cs_plang>().lang_code;
		cs_main.sett.langfull = lang_btn.GetComponent<cs_plang>().language;
		f_set_color ();
	}

	//言語選択画面・色付け
	void f_set_color () {
		GameObject obj_wt = gui_language.transform.Find("gui_lang_legend/gui_text").gameObject;
		obj_wt.GetComponent<Text>().text = cs_message.f_gui_string("trincomplete");

		// Only direct children that hold a "gui_lang" child count as language buttons. All of them
		// are reset to white, and any whose lang_code equals sett.lang turns green.
		foreach (Transform child in gui_language.transform) {
			Transform obj_btn = child.transform.Find ("gui_lang");
			if(obj_btn){
				obj_btn.gameObject.GetComponentInChildren<Text>().color = Color.white;
				if((obj_btn.gameObject.GetComponent<cs_plang>() != null) && (obj_btn.gameObject.GetComponent<cs_plang>().lang_code == cs_main.sett.lang)){
					obj_btn.gameObject.GetComponentInChildren<Text>().color = new Color32 (48, 255, 109, 255);
				}
			}
		}
	}

	//指定された画面を有効にする
	public void f_activate (string id){

		// Order matters: the id is stored and every panel is hidden before the branch below shows
		// one. An id that matches no branch leaves every panel hidden.
		this.gameObject.SetActive (true);
		cs_main.gui_state = id;
		obj_player = GameObject.Find ("obj_player");

		btn_a = this.transform.Find ("btn_left/gui_img").gameObject;
		btn_d = this.transform.Find ("btn_right/gui_img").gameObject;

		GameObject obj_btn_a = this.transform.Find ("btn_left").gameObject;
		GameObject obj_btn_d = this.transform.Find ("btn_right").gameObject;

		GameObject obj_pc_screen 	= this.transform.Find("screen").gameObject;
		GameObject obj_crayon 		= this.transform.Find("gui_crayon").gameObject;
		GameObject obj_grades		= this.transform.Find ("gui_grades").gameObject;
		GameObject obj_gui_controls	= this.transform.Find ("gui_controls").gameObject;
		
		obj_btn_a.SetActive (false);
		obj_btn_d.SetActive (false);
				
		obj_pc_screen.SetActive (false);
		obj_crayon.SetActive (false);
		obj_grades.SetActive (false);
		obj_gui_controls.SetActive (false);

		gui_settings.SetActive (false);
		gui_language.SetActive (false);
		gui_save_load.SetActive (false);

		//設定
		if (id == "settings" || id == "phone_settings") {
			// The header text is set from the message table each time, so a language change shows
			// up on the next open.
			Transform obj_header = gui_settings.transform.Find ("gui_header/gui_text");
			obj_header.GetComponent<Text>().text = cs_message.f_gui_string ("settings");
			gui_settings.SetActive (true);
			gui_settings.GetComponent<cs_settings>().f_update_sett();
			
		//操作方法
		}else if (id == "gui_controls") {
			obj_gui_controls.SetActive (true);
			
		//セーブ・ロード
		}else if(id == "phone_save" || id == "load"){
			gui_save_load.SetActive (true);
			
			Transform obj_header	= gui_save_load.transform.Find ("gui_header/gui_text");
			GameObject obj_btnsave1	= gui_save_load.transform.Find ("slot1/btn_save").gameObject;
			GameObject obj_btnload1	= gui_save_load.transform.Find ("slot1/btn_load").gameObject;
			GameObject obj_btnsave2 = gui_save_load.transform.Find ("slot2/btn_save").gameObject;
			GameObject obj_btnload2 = gui_save_load.transform.Find ("slot2/btn_load").gameObject;
			
			// The save screen shows only the save buttons. The load screen shows only the load
			// buttons and turns on the gui_tl object.
			if(id == "phone_save"){
				obj_header.GetComponent<Text>().text = cs_message.f_gui_string("savegame").ToUpper();
				obj_btnsave1.SetActive (true);
				obj_btnload1.SetActive (false);
				obj_btnsave2.SetActive (true);
				obj_btnload2.SetActive (false);
			}else if(id == "load"){
				GameObject obj_tl = cs_main.gui_ref.GetComponent<cs_main>().gui_tl;
				obj_tl.SetActive (true);
				obj_header.GetComponent<Text>().text = cs_message.f_gui_string("loadgame").ToUpper();
				obj_btnsave1.SetActive (false);
				obj_btnload1.SetActive (true);
				obj_btnsave2.SetActive (false);
				obj_btnload2.SetActive (true);
			}
			
			Transform obj_text1	= gui_save_load.transform.Find ("slot1/gui_header/gui_text");
			Transform obj_text2	= gui_save_load.transform.Find ("slot2/gui_header/gui_text");
			Transform obj_img1	= gui_save_load.transform.Find ("slot1/gui_img");
			Transform obj_img2	= gui_save_load.transform.Find ("slot2/gui_img");
			
			//save dataの確認
			if (cs_save.f_check_save (1) == false) {
				// Each slot header says "NO DATA" or its slot name, depending on
				// cs_save.f_check_save for that slot.
				obj_text1.GetComponent<Text>().text = "NO DATA";
			} else {
				obj_text1.GetComponent<Text>().text = "SLOT 1";
			}
			
			if (cs_save.f_check_save (2) == false) {
				obj_text2.GetComponent<Text>().text = "NO DATA";
			} else {
				obj_text2.GetComponent<Text>().text = "SLOT 2";
			}
			
			Color col = obj_img1.GetComponent<RawImage>().color;
			// A slot's preview PNG sits in persistentDataPath. LoadImage replaces the 640x360
			// starting size with the PNG's own size. The old texture is destroyed so the previous
			// preview doesn't stay in memory. When the file is missing, alpha 0 hides the image.
			var filepath = Path.Combine( Application.persistentDataPath, "sc3d_preview1.png");
			if (File.Exists(filepath)){
				var pngBytes = File.ReadAllBytes( filepath );
				var tex = new Texture2D( 640, 360, TextureFormat.RGB24, true );
				tex.LoadImage( pngBytes );
				
				if (preview_tex1 != null) {
					Destroy (preview_tex1);
				}
				preview_tex1 = tex;
				obj_img1.GetComponent<RawImage>().texture = tex;
				col.a = 1f;
				obj_img1.GetComponent<RawImage>().color = col;
			}else{
				col.a = 0f;
				obj_img1.GetComponent<RawImage>().color = col;
			}
			
			Color col2 = obj_img2.GetComponent<RawImage>().color;
			var filepath2 = Path.Combine( Application.persistentDataPath, "sc3d_preview2.png");
			if (File.Exists(filepath2)){
				var pngBytes = File.ReadAllBytes( filepath2 );
				var tex = new Texture2D( 640, 360, TextureFormat.RGB24, true );
				tex.LoadImage( pngBytes );
				
				if (preview_tex2 != null) {
					Destroy (preview_tex2);
				}
				preview_tex2 = tex;
				obj_img2.GetComponent<RawImage>().texture = tex;
				col2.a = 1f;
				obj_img2.GetComponent<RawImage>().color = col2;
			}else{
				col2.a = 0f;
				obj_img2.GetComponent<RawImage>().color = col2;
			}

		//PCのスクリーン
		}else if (id == "pc_screen") {
			obj_pc_screen.SetActive (true);
			
			// Shows the update notes from xml_update on the PC screen.
			XmlDocument xml = new XmlDocument ();
			xml.LoadXml (xml_update.text);
			XmlNode item = xml.SelectSingleNode ("index/item");
			if (item != null) {
				item.InnerText.ToString ();
			}
			
			Transform obj_log = obj_pc_screen.transform.Find ("gui_scroll_parent/gui_scroll_rect/Text");
			obj_log.GetComponent<Text>().text = item.InnerXml.ToString ();
			
			//クレヨン
		}else if (id == "crayon") {
			obj_crayon.SetActive (true);
			obj_crayon.GetComponent<cs_crayon>().f_activate();
			
			//成績
		}else if (id == "grades") {
			obj_grades.SetActive (true);
			f_grades_activate();

		//100mダッシュのボタン
		}else if (id == "100m") {
			obj_btn_a.SetActive (true);
			obj_btn_d.SetActive (true);

		//デフォルトのボタン
		}else if (id == "gui_btns") {
			obj_btn_a.SetActive (true);
		}
	}

	public void f_grades_activate () {
		int i = 0;

		// Day number from cs_main. Days with an index below it show their score, and later days
		// show a blank, but the total adds all six days. With weekday = 3, days 0 to 2 are shown
		// and days 3 to 5 are blank.
		int weekday = cs_main.f_check_weekday ();
		Transform grades = this.transform.Find ("gui_grades");

		int total;
		
		Transform scoreview_weekdays = grades.Find ("gui_weekdays");
		
		Transform gui_header = grades.Find("gui_header/gui_text");
		
		gui_header.GetComponent<Text>().text = cs_message.f_gui_string ("grades").ToUpper ();
		
		Transform gui_namep = grades.Find ("gui_name0");
		gui_namep.GetComponent<Text>().text = cs_main.player.pname;
		
		Transform gui_name1 = grades.Find ("gui_name1");
		gui_name1.GetComponent<Text>().text = cs_main.girls [1].name;
		
		Transform gui_name2 = grades.Find ("gui_name2");
		gui_name2.GetComponent<Text>().text = cs_main.girls [2].name;
		
		Transform gui_name3 = grades.Find ("gui_name3");
		gui_name3.GetComponent<Text>().text = cs_main.girls [3].name;
		
		string postfix_lang = string.Empty;
		string path = "index/item[uid='weekday']";
		
		// For a language other than English the path gets "/lang" added, e.g.
		// "index/item[uid='weekday']/ja/text". If that finds fewer than 7 nodes, the untranslated
		// texts are used instead. Only the first six are read.
		if (cs_main.sett.lang != "en") {
			postfix_lang = "/" + cs_main.sett.lang;
		}
		
		XmlNodeList items = cs_main.xml_system.SelectNodes (path + postfix_lang + "/text");
		
		if (items.Count < 7 && cs_main.sett.lang != "en") {
			items = cs_main.xml_system.SelectNodes (path + "/text");
		}
		
		string weekday_names = string.Empty;
		
		// Joins six day names with line breaks between them and none at the end.
		for (i = 0; i < 6; i++) {
			weekday_names += items [i].InnerText.ToString ();
			if (i < 5) {
				weekday_names += "\n";		
			}
		}
		
		scoreview_weekdays.GetComponent<Text>().text = weekday_names;
		
		//点数表示
		string s_point = string.Empty;
		total = 0;
		for (i = 0; i < 6; i++) {
			if (i <= weekday - 1) {
				s_point += cs_main.player.grades [i];
			} else {
				s_point += " ";
			}
			s_point += "\n";
			total += cs_main.player.grades [i];
		}
		s_point = s_point + total.ToString () + "/50点";
		Transform gui_scores0 = grades.Find ("gui_scores0");
		gui_scores0.GetComponent<Text>().text = s_point;
		
		// Index 0 is skipped because the player's column was filled above; girls 1 to 3 go to
		// gui_scores1 to gui_scores3.
		for (i = 0; i < 4; i++) {
			if (i > 0) {
				s_point = string.Empty;
				total = 0;
				for (int j = 0; j < 6; j++) {
					if (j <= weekday - 1) {
						s_point += cs_main.girls [i].grades [j];
					} else {
						s_point += " ";
					}
					s_point += "\n";
					total += cs_main.girls [i].grades [j];
				}
				
				s_point = s_point + total.ToString () + "/50点";
				Transform gui_scores = grades.Find ("gui_scores" + i.ToString ());
				gui_scores.GetComponent<Text>().text = s_point;
			}
		}		
	}

//スイングを漕ぐ
	public void f_swing (){

		//座る場所が無い場合はreturn
		if(cs_main.bench_spot == null){
			return;
		}

		//1人でシーソーに乗ろうとした場合はメッセージ
		if(cs_main.player.gfref == 0 && cs_main.bench_spot.name == "trigger_saw"){
			cs_message.f_gui_message("needsomebody");
			return;
		}

		//ロデオ
		if (cs_main.bench_spot.name == "trigger_rhorse") {

		//ロデオ以外
		}else{

			//誰も交際してなくてブランコの場合
			if(cs_main.player.gfref == 0 && cs_main.bench_spot.name == "trigger_swing"){

			//誰か交際してる場合(枕投げ以外)
			}else if(cs_main.player.gfref != 8){
				// Every partner except gfref 8 must already be seated (sit_state 9). The rodeo
				// horse, and the swing with no partner, skip these checks.
				if(cs_chara.sit_state != 9){
					cs_message.f_gui_message("needgf", cs_main.girls[cs_main.player.gfref].name);
					return;
				}

			//枕投げ
			}else if(cs_main.player.gfref == 8){
				// The pillow-fight partner counts as seated only when the pf_pillow object's spot
				// has the same name as the current bench spot.
				GameObject obj_pillow = GameObject.Find ("pf_pillow");
				bool pillow_swing = false;
				if(obj_pillow != null && obj_pillow.GetComponent<cs_pillow>().spot != null && obj_pillow.GetComponent<cs_pillow>().spot.name == cs_main.bench_spot.name){
					pillow_swing = true;
				}
				
				if(!pillow_swing){
					cs_message.f_gui_message("needgf", cs_main.girls[cs_main.player.gfref].name);
					return;
				}
			}
		}

		//乗る
		if(obj_player != null){
			if (cs_main.bench_spot.name == "trigger_rhorse") {
				obj_player.GetComponent<cs_body>().f_horse();
			}else if (cs_main.bench_spot.name == "trigger_swing") {
				obj_player.GetComponent<cs_body>().f_swing();
			}else if (cs_main.bench_spot.name == "trigger_saw") {
				// A push is accepted only when the seesaw is down on the player's side. If the
				// bench faces below 90° the angle must be ≤ 0 and the target becomes +12; above
				// 90° the angle must be ≥ 0 and the target becomes -12.
				if((cs_main.bench_spot.transform.eulerAngles.y < 90 && saw_angle <= 0) || (cs_main.bench_spot.transform.eulerAngles.y > 90 && saw_angle >= 0)){
					saw_angle_target = 12.0f;
					if(cs_main.bench_spot.transform.eulerAngles.y > 90){
						saw_angle_target = -12.0f;
					}
					swing_full = 12.0f + Mathf.Abs(saw_angle);
				}
			}
		}
	}

	//左になぞる
	public void f_run_a(){
		// The left and right buttons both call the same run step.
		obj_player.GetComponent<cs_body>().f_run();
	}

	//右になぞる
	public void f_run_d(){
		obj_player.GetComponent<cs_body>().f_run();
	}

	//Aボタン処理ラップ
	public void f_btn_a() {
		// Nothing happens before f_activate has found the player and buttons, or while the GUI is
		// disabled.
		if (obj_player == null || btn_a == null || cs_main.gui_state == "disable") {
			return;
		}

		btn_a.GetComponent<Image>().color = Color.gray;
		StartCoroutine (f_btn_reset (btn_a));
		
		//100mダッシュ
		if(cs_main.gui_state == "100m"){
			f_run_a();
		//その他ボタン
		}else if(cs_main.gui_state == "gui_btns"){
			// In the default button state, A is the action for swings, seesaws and the rodeo
			// horse.
			f_swing ();
		}
	}

	//Dボタン処理ラップ
	public void f_btn_d() {
		if (obj_player == null || btn_d == null || cs_main.gui_state == "disable") {
			return;
		}
		btn_d.GetComponent<Image>().color = Color.gray;
		StartCoroutine (f_btn_reset (btn_d));

		if(cs_main.gui_state == "100m"){
			f_run_d();
		}
	}

	void Update () {

		// Keyboard A and D take the same path as the on-screen buttons, including the gray flash.
		if (Input.GetKeyDown ("a")) {
			f_btn_a();
		}
		
		if (Input.GetKeyDown ("d")) {
			f_btn_d();
		}
	}

	//シーソーの動き
	void FixedUpdate () {

		// Parks the seesaw level once while stopped; the target check keeps this from repeating
		// every step.
		if (swing_stop && saw_angle_target != 0) {
			saw_angle_target = 0;
			saw_angle = 0;
		}

		if(cs_main.bench_spot != null && cs_main.bench_spot.name == "trigger_saw" && swing_stop == false){
			
			//揺れ状態
			float diff = Mathf.Abs(saw_angle - saw_angle_target);
			float rate = 0.35f;
			
			if(swing_full != 0){
				rate = Mathf.Abs(curve.Evaluate (diff / swing_full)) * 1.25f;
			}
			
			
			if(saw_angle_target < 0 && saw_angle > saw_angle_target){
				saw_angle -= 2 * rate;
			}else if(saw_angle_target > 0 && saw_angle < saw_angle_target){
				saw_angle += 2 * rate;
			}
			
			// The bench trigger's grandparent is the rotating body. Its yaw is kept, the pitch
			// becomes saw_angle and the roll is zeroed.
			GameObject parent_body = cs_main.bench_spot.transform.parent.transform.parent.gameObject;
			parent_body.transform.rotation = Quaternion.Euler(saw_angle, parent_body.transform.eulerAngles.y, 0);
			
			
			//折り返し地点を越えたらターン
			if(cs_main.bench_spot.transform.eulerAngles.y > 90){
				if(saw_angle_target == -12 && saw_angle < -11){
					saw_angle_target = 12.0f;
					swing_full = 12.0f + Mathf.Abs(saw_angle);
				}
			}else{
				if(saw_angle_target == 12 && saw_angle > 11){
					saw_angle_target = -12.0f;
					swing_full = 12.0f + Mathf.Abs(saw_angle);
				}
			}
		}
	}
}
