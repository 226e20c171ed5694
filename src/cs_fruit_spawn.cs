/*
 * Grows and shows up to three fruits for one house place, using quality digits stored in
 * cs_main.storage.house at the index taken from the parent's cs_spawn_top. f_grow raises every
 * digit by one up to 2, stores the string, then calls f_spawn. f_spawn rereads storage and sets up
 * a fruit under each spawn point whose digit is above zero. Level 1 uses color1 and hides the
 * pickup child; level 2 uses color2 and enables it with a cs_fruit bound to that slot, so
 * collecting it rewrites the same digit.
 */
using UnityEngine;

public class cs_fruit_spawn : MonoBehaviour 
{	
	public GameObject pf_fruit;
	public GameObject spawn0;
    public GameObject spawn1;
	public GameObject spawn2;
	public string color1;
	public string color2;

    /// <summary>
    /// Reused by each spawn block; holds the pickup child of the last fruit handled.
    /// </summary>
    private Transform item_obtain;
	private int house_id = -1;
	private string item_id = "0";
	private string item_quality = "000";
	/// <summary>
	/// Count written back when the stored string has no count part.
	/// </summary>
	private int item_count = 100;

    
    void f_activate ()
    {
		// Without a parent, house_id and the cached values keep what they held before.
		if (transform.parent == null) 
		{
			return;
		}
		
		house_id = transform.parent.GetComponent<cs_spawn_top>().array_id;
		item_id = cs_main.storage.house[house_id];
		
		if (item_id.Length > 5)
		{
			string[] buffer = item_id.Split("/"[0]);

			if (buffer.Length > 1) {item_quality = buffer[1];}
			// Prefixing "0" lets an empty part parse as 0 instead of throwing.
			if (buffer.Length > 2) {item_count = int.Parse("0"+buffer[2]);}
		}
		
		if (item_quality.Length<3) {item_quality = "000";}
    }
	
	public void f_grow ()
	{
		f_activate();
		// Without a house place (no parent) there is no storage entry to grow.
		if (house_id < 0) {return;}
        
        if (pf_fruit != null)
		{
            // GROW ABILITIES LEVELS
			int i1 = int.Parse("0"+item_quality.Substring(0,1));
			// Each digit rises by one and stops at 2: "010" becomes "121", "222" stays.
			i1 = Mathf.Clamp(i1+1, 0, 2);
			
			int i2 = int.Parse("0"+item_quality.Substring(1,1));
			i2 = Mathf.Clamp(i2+1, 0, 2);
			
			int i3 = int.Parse("0"+item_quality.Substring(2,1));
			i3 = Mathf.Clamp(i3+1, 0, 2);
			
			item_quality = i1.ToString()+i2.ToString()+i3.ToString();
        }
		
		// Keeps the first five characters of the stored entry and rebuilds the quality and count
		// parts.
		item_id = item_id.Substring(0,5)+"/"+item_quality+"/"+item_count.ToString();
		cs_main.storage.house[house_id] = item_id;
            
		f_spawn();
	}

    public void f_spawn()
    {
		f_activate();
		// Nothing is spawned when all three levels are zero.
		if (item_quality == "000" || item_quality.Length<3 || pf_fruit == null) {return;}
			
		int new_q1 = int.Parse("0" + item_quality.Substring(0,1));
		int new_q2 = int.Parse("0" + item_quality.Substring(1,1));
		int new_q3 = int.Parse("0" + item_quality.Substring(2,1));
		
		Color color = new Color32(106, 106, 106, 255);

		// Spawn Capsule 1
		if (spawn0 != null && new_q1 > 0)
		{
			GameObject new_fruit;
			
			// An existing fruit named fruit_spawned is reused, so repeated calls update one fruit
			// per spawn point instead of stacking copies.
			if (spawn0.transform.Find("fruit_spawned") != null)
			{
				new_fruit = spawn0.transform.Find("fruit_spawned").gameObject;
			}
			else
			{
				new_fruit = Instantiate(pf_fruit, spawn0.transform.position, spawn0.transform.rotation);
				new_fruit.transform.parent = spawn0.transform;
				new_fruit.name = "fruit_spawned";
			}
			
			new_fruit.transform.localScale = new Vector3(1f, 1f, 1f);

			if (new_q1 < 2)
			{
				// Level 1 takes color1, level 2 color2, both given as HTML colour strings.
				ColorUtility.TryParseHtmlString(color1, out color);
			}
			else
			{
				ColorUtility.TryParseHtmlString(color2, out color);
			}
			
			// Renderer.material gives this fruit its own material instance, so other fruits keep
			// their colour.
			new_fruit.GetComponent<Renderer>().material.SetColor("_Color", color); 
			
			item_obtain = new_fruit.transform.Find("pf_item_obtain");
			if (new_q1 < 2)
			{
				item_obtain.gameObject.SetActive(false);
			}
			else if (item_obtain.gameObject.GetComponent<cs_fruit>() == null)
			{
				// Done only once per pickup, when it has no cs_fruit yet; fruit_id 0 ties it to
				// the first quality digit.
				item_obtain.gameObject.SetActive(true);
				item_obtain.gameObject.AddComponent<cs_fruit>();
				item_obtain.gameObject.GetComponent<cs_fruit>().fruit_id = 0;
				item_obtain.gameObject.GetComponent<cs_fruit>().house_id = house_id;
			}
		}


		// Spawn Capsule 2
		if (spawn1 != null && new_q2 > 0)
		{
			GameObject new_fruit;
			
			if (spawn1.transform.Find("fruit_spawned") != null)
			{
				new_fruit = spawn1.transform.Find("fruit_spawned").gameObject;
			}
			else
			{
				new_fruit = Instantiate(pf_fruit, spawn1.transform.position, spawn1.transform.rotation);
				new_fruit.transform.parent = spawn1.transform;
				new_fruit.name = "fruit_spawned";
			}
			
			new_fruit.transform.localScale = new Vector3(1f, 1f, 1f);

			if (new_q2 < 2)
			{
				ColorUtility.TryParseHtmlString(color1, out color);
			}
			else
			{
				ColorUtility.TryParseHtmlString(color2, out color);
			}
			
			new_fruit.GetComponent<Renderer>().material.SetColor("_Color", color); 
			
			item_obtain = new_fruit.transform.Find("pf_item_obtain");
			if (new_q2 < 2)
			{
				item_obtain.gameObject.SetActive(false);
			}
			else if (item_obtain.gameObject.GetComponent<cs_fruit>() == null)
			{
				item_obtain.gameObject.SetActive(true);
				item_obtain.gameObject.AddComponent<cs_fruit>();
				// Slot 1 edits the middle quality digit.
				item_obtain.gameObject.GetComponent<cs_fruit>().fruit_id = 1;
				item_obtain.gameObject.GetComponent<cs_fruit>().house_id = house_id;
			}
		}


		// Spawn Capsule 3
		if (spawn2 != null && new_q3 > 0)
		{
			GameObject new_fruit;
			
			if (spawn2.transform.Find("fruit_spawned") != null)
			{
				new_fruit = spawn2.transform.Find("fruit_spawned").gameObject;
			}
			else
			{
				new_fruit = Instantiate(pf_fruit, spawn2.transform.position, spawn2.transform.rotation);
				new_fruit.transform.parent = spawn2.transform;
				new_fruit.name = "fruit_spawned";
			}
			
			new_fruit.transform.localScale = new Vector3(1f, 1f, 1f);

			if (new_q3 < 2)
			{
				ColorUtility.TryParseHtmlString(color1, out color);
			}
			else
			{
				ColorUtility.TryParseHtmlString(color2, out color);
			}
			
			new_fruit.GetComponent<Renderer>().material.SetColor("_Color", color); 
			
			item_obtain = new_fruit.transform.Find("pf_item_obtain");
			if (new_q3 < 2)
			{
				item_obtain.gameObject.SetActive(false);
			}
			else if (item_obtain.gameObject.GetComponent<cs_fruit>() == null)
			{
				item_obtain.gameObject.SetActive(true);
				item_obtain.gameObject.AddComponent<cs_fruit>();
				// Slot 2 edits the last quality digit.
				item_obtain.gameObject.GetComponent<cs_fruit>().fruit_id = 2;
				item_obtain.gameObject.GetComponent<cs_fruit>().house_id = house_id;
			}
		}
	
    }
}
