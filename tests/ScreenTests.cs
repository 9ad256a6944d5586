/*
 * Checks what components draw: EngineLoop records each frame's draw calls in Screen, which the
 * tests compare with the expected labels and gizmos.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ScreenTests : SceneTest
	{
		[Fact]
		public void DebugMenuDrawsTheKangaPagesText()
		{
			GameObject menu = new GameObject("Debug menu");
			menu.AddComponent<EllavioDebugMenu>();
			menu.AddComponent<KangaDebugPage>();

			EngineLoop.Step(0.1f);
			DrawCall label = Assert.Single(EngineLoop.Screen);
			Assert.Equal(("label", "Kanga debug: Example text"), (label.shape, label.text));
			Assert.Equal((Color.black, 14, TextAnchor.MiddleCenter), (label.color, label.fontSize, label.alignment));

			EngineLoop.Step(0.1f);
			// Screen holds only the latest frame's calls, so the label is still single after a
			// second frame.
			Assert.Single(EngineLoop.Screen);
		}

		[Fact]
		public void ChunkDrawsItsHelperGizmos()
		{
			Chunk chunk = new GameObject("Chunk").AddComponent<Chunk>();
			EngineLoop.SetField(chunk, "m_endPoint", new Vector3(8, 0, 0));
			EngineLoop.SetField(chunk, "m_helperLinesOffset", new Vector3(0, 5, 0));
			chunk.transform.position = new Vector3(2, 0, 0);

			// Calls are recorded in drawing order, so the order of the expected list is part of
			// the check.
			EngineLoop.DrawGizmos();
			Assert.Equal(new[]
			{
				("line", new Vector3(2, -5, 0), new Vector3(2, 5, 0), 0f, Color.green),
				("wire sphere", Vector3.zero, Vector3.zero, 1f, Color.green),
				("line", new Vector3(8, -5, 0), new Vector3(8, 5, 0), 0f, Color.yellow),
				("wire sphere", new Vector3(8, 0, 0), Vector3.zero, 1f, Color.yellow),
				("line", new Vector3(0, 25.5f, 0), new Vector3(100, 25.5f, 0), 0f, Color.red),
			}, EngineLoop.Screen.Select(call => (call.shape, call.from, call.to, call.radius, call.color)));
		}
	}
}
