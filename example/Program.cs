// The player's part: builds one scene in code, the way a scene file would hold it (serialized
// fields set as the scene loader sets them), runs the frame loop of the engine stand-in for two seconds at 60 frames a second, then prints what the scene shows.
using System;
using Core.Ads;
using Core.Utils;
using Gameplay;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		// Made before anything asks for ScenarioManager.Instance, so Awake, which runs inside
		// AddComponent, makes this object the single instance; asking for Instance first would
		// instead create a new GameObject named after the type.
		new GameObject("ScenarioManager").AddComponent<ScenarioManager>();
		Chunk[] chunks = new Chunk[3];
		// End points are offsets from each chunk's own position: the printout below and
		// ScenarioManager.NextChunkPosition both add them to transform.position.
		Vector3[] endPoints = { new Vector3(10, 0, 0), new Vector3(20, 0, 0), new Vector3(5, 2, 0) };
		for (int i = 0; i < chunks.Length; i++)
		{
			chunks[i] = new GameObject("Chunk " + (i + 1)).AddComponent<Chunk>();
			// A field set after AddComponent is not yet set when that component's Awake runs,
			// since AddComponent runs Awake before it returns.
			EngineLoop.SetField(chunks[i], "m_endPoint", endPoints[i]);
			EngineLoop.SetField(chunks[i], "m_helperLinesOffset", new Vector3(0, 5, 0));
		}

		PatternMovement platform = new GameObject("Platform").AddComponent<PatternMovement>();
		EngineLoop.SetField(platform, "m_type", PatternMovement.TYPE.POSITION);
		EngineLoop.SetField(platform, "m_initial", Vector3.zero);
		EngineLoop.SetField(platform, "m_end", new Vector3(0, 4, 0));
		EngineLoop.SetField(platform, "m_duration", 4f);
		EngineLoop.SetField(platform, "m_curve", AnimationCurve.Linear(0, 0, 1, 1));
		EngineLoop.SetField(platform, "m_playAtStart", true);

		GameObject coin = new GameObject("Coin");
		GameObject path = new GameObject("Coin path");
		PatternMovement spline = path.AddComponent<PatternMovement>();
		EngineLoop.SetField(spline, "m_type", PatternMovement.TYPE.SPLINE);
		EngineLoop.SetField(spline, "m_curve", AnimationCurve.Linear(0, 0, 1, 1));
		// Called once the type and curve are set, and before the placer is added; whatever the
		// placer spawns is printed below as the children of the path object.
		spline.InitSpline();
		SplinePlacer placer = path.AddComponent<SplinePlacer>();
		EngineLoop.SetField(placer, "m_objectToSpawn", coin);
		EngineLoop.SetField(placer, "m_density", 3f);

		new GameObject("Ranking").AddComponent<Ranking>();
		// Two players share 120 points, so the order of that pair in the printout is decided by
		// Ranking.
		int[] points = { 120, 150, 90, 120 };
		for (int i = 0; i < points.Length; i++)
		{
			RankedPlayer player = new GameObject("Player " + i).AddComponent<RankedPlayer>();
			// Player 0 is the local player, named "You"; every other player takes a name from
			// RandomAINameManager.Instance.
			player.Init(i == 0 ? "You" : RandomAINameManager.Instance.GetRandomName(), i == 0);
			player.AddPoints(points[i]);
		}

		SimpleBank bank = new GameObject("Bank").AddComponent<SimpleBank>();
		ResourcesManager resources = new GameObject("Resources").AddComponent<ResourcesManager>();

		PaletteManager palettes = new GameObject("PaletteManager").AddComponent<PaletteManager>();
		var paletteList = new System.Collections.Generic.List<PaletteScriptable>();
		foreach (string name in new[] { "Day", "Dusk", "Night" })
		{
			PaletteScriptable palette = ScriptableObject.CreateInstance<PaletteScriptable>();
			palette.name = name;
			paletteList.Add(palette);
		}
		EngineLoop.SetField(palettes, "m_palettes", paletteList);

		new GameObject("AdsManager").AddComponent<AdsManager>();

		GameObject debug = new GameObject("Debug menu");
		// Both components sit on one GameObject because EllavioDebugMenu.Start collects pages with
		// GetComponents on its own object only.
		debug.AddComponent<EllavioDebugMenu>();
		debug.AddComponent<KangaDebugPage>();

		// The game's own calls during play.
		bank.AddMoney(250);
		bank.Purchase(100);
		resources.RegisterResource("gems");
		resources.Add("gems", 30);

		// 120 steps of 1/60 s make 2 s of game time, which Time.time shows as 2.00 in the first
		// printed line.
		for (int frame = 0; frame < 120; frame++)
		{
			EngineLoop.Step(1f / 60f);
		}

		Console.WriteLine($"After {Time.time:F2} s of game time:");
		foreach (Chunk chunk in chunks)
		{
			Console.WriteLine($"  {chunk.gameObject.name} at {chunk.transform.position}, ends at {chunk.transform.position + chunk.EndPoint}");
		}
		// Reads through ScenarioManager.Instance, the object made first in Main; with no chunk
		// registered it prints the zero vector.
		Console.WriteLine($"  Next chunk at {ScenarioManager.NextChunkPosition}");
		Console.WriteLine($"  Platform at {platform.transform.position}");
		for (int i = 0; i < path.transform.childCount; i++)
		{
			Console.WriteLine($"  Spawned {path.transform.GetChild(i).gameObject.name} at {path.transform.GetChild(i).position}");
		}
		Console.WriteLine("  Ranking:");
		for (int i = 0; i < Ranking.RankedPlayers.Count; i++)
		{
			RankedPlayer player = Ranking.RankedPlayers[i];
			Console.WriteLine($"    {i + 1}. {player.Name}{(player.IsLocalPlayer ? " (you)" : "")}: {player.Points} points");
		}
		Console.WriteLine($"  Bank money: {bank.Money}");
		Console.WriteLine($"  Gems: {resources.GetResource("gems")}");
		// Only three palettes exist, so PaletteManager.GetPaletteForLevel decides which one level
		// 4 gets.
		Console.WriteLine($"  Palette for level 4: {palettes.GetPaletteForLevel(4).name}");
		Console.WriteLine($"  Ads enabled: {AdsManager.Instance.GetAdsEnabled()}");
		Console.WriteLine("  Debug menu drew:");
		foreach (DrawCall call in EngineLoop.Screen)
		{
			Console.WriteLine($"    {call.shape} \"{call.text}\" {call.color}, size {call.fontSize}, {call.alignment}");
		}
	}
}
