/*
 * Asset, created from the asset menu, that holds scene colours for the sky, floor, two mountain
 * layers, platforms and the spike ball, spike and boulder hazards.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Difficulty Scriptable", menuName = "/Data", order = 1)]
public class ScenarioDifficulty : ScriptableObject
{
	[Header("Background")]
	public Color skyColour;
	public Color floorColour;

	[Header("Mountains")]
	public Color backgroundMountain;
	public Color foregroundMountain; 

	[Header("Platforms")]
	public Color platformColour;

	[Header("Hazards")]
	public Color spikeballColour;
	public Color spikeColour;
	public Color boulderColour;
}
