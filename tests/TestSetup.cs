using System.Collections.Generic;
using System.Linq;
using Gameplay;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// The game keeps static singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Each test starts from an empty scene and empty player prefs.
	/// </summary>
	public abstract class SceneTest
	{
		protected SceneTest()
		{
			EngineLoop.Clear();
			PlayerPrefs.DeleteAll();
			Ranking.Clear();
		}

		internal static void Frames(int count, float deltaTime)
		{
			for (int i = 0; i < count; i++)
			{
				EngineLoop.Step(deltaTime);
			}
		}
	}

	/// <summary>
	/// Runs a class's tests in the order they are written.
	/// </summary>
	public class DeclarationOrderer : ITestCaseOrderer
	{
		public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
		{
			return testCases.OrderBy(test => test.TestMethod.Method.ToRuntimeMethod().MetadataToken);
		}
	}
}
