// Stand-in for the TextMesh Pro package (TMPro), written from the game's calls: a text component
// that keeps the text set on it; nothing is drawn.

using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : Graphic
	{
		public string text = "";
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
