using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One page of the debug menu: it fills its lists of buttons and text lines once.
/// </summary>
public abstract class EllavioDebugPage : MonoBehaviour
{
	protected List<EllavioDebugMenu.DebugTextConfig> m_debugText = new List<EllavioDebugMenu.DebugTextConfig>();

	protected abstract void AddFunctionButtonsToList();

	protected abstract void AddTextStringsToList();

	internal List<EllavioDebugMenu.DebugTextConfig> FillLists()
	{
		AddFunctionButtonsToList();
		AddTextStringsToList();
		return m_debugText;
	}
}
