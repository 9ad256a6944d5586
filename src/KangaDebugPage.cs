/*
 * Debug page that adds no function buttons and one black, size 14, centered example text line.
 */
using UnityEngine;

public class KangaDebugPage : EllavioDebugPage
{
	protected override void AddFunctionButtonsToList()
	{
	}

	protected override void AddTextStringsToList()
	{
		m_debugText.Add( new EllavioDebugMenu.DebugTextConfig( "Kanga debug: Example text", Color.black, 14, TextAnchor.MiddleCenter ) );
	}
}
