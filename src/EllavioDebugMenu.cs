/*
 * Collects text lines from every EllavioDebugPage on its GameObject once, in Start. Each OnGUI
 * call then draws them as labels stacked from the top, each styled by its own font size, alignment
 * and colour.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the text lines of the debug pages on its GameObject, one under another.
/// </summary>
public class EllavioDebugMenu : MonoBehaviour
{
	/// <summary>
	/// Every label is drawn from x = 0 and is this many pixels wide.
	/// </summary>
	private const float LINE_WIDTH = 400;

	private List<DebugTextConfig> m_debugText = new List<DebugTextConfig>();

	public class DebugTextConfig
	{
		public string text;
		public Color color;
		public int fontSize;
		public TextAnchor alignment;

		public DebugTextConfig(string text, Color color, int fontSize, TextAnchor alignment)
		{
			this.text = text;
			this.color = color;
			this.fontSize = fontSize;
			this.alignment = alignment;
		}
	}

	private void Start()
	{
		// Runs once, so a page added after Start is never collected.
		foreach (EllavioDebugPage page in GetComponents<EllavioDebugPage>())
		{
			m_debugText.AddRange(page.FillLists());
		}
	}

	private void OnGUI()
	{
		float y = 0;
		foreach (DebugTextConfig config in m_debugText)
		{
			GUIStyle style = new GUIStyle();
			style.fontSize = config.fontSize;
			style.alignment = config.alignment;
			style.normal.textColor = config.color;

			// Each row is twice the font size: size 14 gives a 28-pixel row, and the next label
			// starts at y = 28.
			float height = config.fontSize * 2;
			GUI.Label(new Rect(0, y, LINE_WIDTH, height), config.text, style);
			y += height;
		}
	}
}
