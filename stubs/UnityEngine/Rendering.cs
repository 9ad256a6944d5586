// Stand-in for the Unity engine, which is the host of these scripts and is not rebuilt here:
// the renderer draws nothing; it records each gizmo and label of the frame in EngineLoop.Screen.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleCenter = 4
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to)
		{
			EngineLoop.Screen.Add(new DrawCall { shape = "line", from = from, to = to, color = color });
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
			EngineLoop.Screen.Add(new DrawCall { shape = "wire sphere", from = center, radius = radius, color = color });
		}
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style)
		{
			EngineLoop.Screen.Add(new DrawCall
			{
				shape = "label",
				rect = position,
				text = text,
				fontSize = style.fontSize,
				alignment = style.alignment,
				color = style.normal.textColor
			});
		}
	}
}
