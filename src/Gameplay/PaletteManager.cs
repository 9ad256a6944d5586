/*
 * Keeps a serialized list of palette assets and returns one per level index, wrapping with modulo;
 * with three palettes, level 4 gets the second.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utils;

namespace Gameplay
{
	public class PaletteScriptable : ScriptableObject
	{
	}

	public class PaletteManager : MonoSingleton<PaletteManager>
	{
		[SerializeField] private List<PaletteScriptable> m_palettes;

		protected override void Init()
		{
		}

		public virtual PaletteScriptable GetPaletteForLevel(int levelIndex)
		{
			return m_palettes[levelIndex % m_palettes.Count];
		}
	}
}
