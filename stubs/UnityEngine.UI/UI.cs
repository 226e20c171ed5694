// Stand-in for Unity's UI package (UnityEngine.UI: Graphic, Image, RawImage, Text, InputField,
// CanvasScaler) and the UI parts of UnityEngine (CanvasGroup, TextAnchor, RectTransformUtility).
// A plain stand-in, written from the game's calls: the components keep the values set on them;
// nothing is drawn.

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Text : Graphic
	{
		public string text = "";
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public int fontSize = 14;
	}

	public class InputField : Behaviour
	{
		public string text = "";

		// gives the field the keyboard focus; there is no keyboard here
		public void ActivateInputField()
		{
		}
	}

	public class CanvasScaler : Behaviour
	{
		public float matchWidthOrHeight;
		public Vector2 referenceResolution = new Vector2(800f, 600f);
	}
}

namespace UnityEngine
{
	public class CanvasGroup : Component
	{
		public bool blocksRaycasts = true;
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		LowerLeft, LowerCenter, LowerRight
	}

	public static class RectTransformUtility
	{
		// screen-space overlay: the rect's world position is in screen pixels, so the local point is
		// the offset from it undone by the rect's scale
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 p = rect.position;
			Vector3 s = rect.lossyScale;
			localPoint = new Vector2((screenPoint.x - p.x) / s.x, (screenPoint.y - p.y) / s.y);
			return true;
		}
	}
}
