using UnityEngine;

// On each language button: the code (also the XML element name) and the shown name.
public class cs_plang : MonoBehaviour
{
	public string lang_code = "en";
	public string language = "English";
}
