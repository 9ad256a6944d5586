using UnityEngine;

namespace Gameplay
{
	/// <summary>
	/// Marks a spawning effect of an enemy or pickup: a PatternMovement on the same object neither
	/// starts nor loops by itself.
	/// </summary>
	public class Pattern : MonoBehaviour
	{
	}
}
