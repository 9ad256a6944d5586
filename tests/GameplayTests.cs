/*
 * Runs gameplay components inside a simulated scene: each test builds GameObjects, sets their
 * private serialized fields through EngineLoop.SetField, advances frames with EngineLoop.Step and
 * asserts on transforms, events and saved values. Listeners on the static events RankingChanged,
 * MoneyValueChanged and ResourceValueChanged are added inside try blocks and removed in finally,
 * so they don't outlive their test or count events from later ones. AddTween and AddSpline build
 * PatternMovement instances with a one-second linear curve, so elapsed seconds equal progress
 * along the movement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utils;
using Gameplay;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	public class GameplayTests : SceneTest
	{
		/// <summary>
		/// The end point is set after AddComponent returns, so the chunk is placed before its end
		/// point is known; the next chunk's position is what depends on it.
		/// </summary>
		private static Chunk AddChunk(Vector3 endPoint)
		{
			Chunk chunk = new GameObject("Chunk").AddComponent<Chunk>();
			EngineLoop.SetField(chunk, "m_endPoint", endPoint);
			return chunk;
		}

		[Fact]
		public void ChunksJoinEndToEndAndStartAgainAfterClean()
		{
			// The manager is created first so that chunks added afterwards get placed.
			new GameObject("ScenarioManager").AddComponent<ScenarioManager>();
			Chunk[] chunks = { AddChunk(new Vector3(10, 0, 0)), AddChunk(new Vector3(20, 0, 0)), AddChunk(new Vector3(5, 2, 0)) };

			// Each end point is an offset from its chunk's position: 0, then 0+(10,0,0)=(10,0,0),
			// then 10+(20,0,0)=(30,0,0), and the next slot is 30+(5,2,0)=(35,2,0).
			Assert.Equal(new[] { Vector3.zero, new Vector3(10, 0, 0), new Vector3(30, 0, 0) }, chunks.Select(c => c.transform.position));
			Assert.Equal(new Vector3(35, 2, 0), ScenarioManager.NextChunkPosition);

			// Cleaning is deferred: the chunks still exist right after the event and are gone only
			// after a frame, when CleanChunks is null and placement starts again at the origin.
			ScenarioManager.SendCleanChunksEvent();
			Assert.True(chunks[0] != null);
			EngineLoop.Step(0.1f);
			Assert.All(chunks, chunk => Assert.True(chunk == null));
			Assert.Null(ScenarioManager.CleanChunks);
			Assert.Equal(Vector3.zero, AddChunk(new Vector3(1, 0, 0)).transform.position);
		}

		private static RankedPlayer AddPlayer(string name, bool local, int points)
		{
			RankedPlayer player = new GameObject(name).AddComponent<RankedPlayer>();
			// Init runs before SetPoints, as the player's name and local flag are given before any
			// points.
			player.Init(name, local);
			player.SetPoints(points);
			return player;
		}

		[Fact]
		public void RankingSortsOnceAFrameByPointsThenLocalPlayerThenNamesDescending()
		{
			new GameObject("Ranking").AddComponent<Ranking>();
			int changes = 0;
			Action counter = () => changes++;
			Ranking.RankingChanged += counter;
			try
			{
				RankedPlayer bob = AddPlayer("Bob", false, 10);
				AddPlayer("Zed", false, 10);
				RankedPlayer me = AddPlayer("Me", true, 5);
				AddPlayer("Amy", false, 20);
				me.AddPoints(5);
				// Adding players and changing points doesn't sort or raise RankingChanged until a
				// frame runs.
				Assert.Equal(0, changes);

				EngineLoop.Step(0.1f);
				Assert.Equal(1, changes);
				// After AddPoints, Me has 10: Amy leads on 20, Me beats Zed and Bob at 10 because
				// it is the local player, and Zed comes before Bob because ties are ordered by
				// name descending.
				Assert.Equal(new[] { "Amy", "Me", "Zed", "Bob" }, Ranking.RankedPlayers.Select(p => p.Name));

				EngineLoop.Step(0.1f);
				// A frame with nothing changed raises no second event.
				Assert.Equal(1, changes);

				Object.Destroy(bob.gameObject);
				// Object.Destroy takes effect at the end of the frame, and the ranking drops the
				// destroyed player on that step.
				EngineLoop.Step(0.1f);
				Assert.Equal(new[] { "Amy", "Me", "Zed" }, Ranking.RankedPlayers.Select(p => p.Name));
			}
			finally
			{
				Ranking.RankingChanged -= counter;
			}
		}

		[Fact]
		public void BankAddsPurchasesAndOverridesMoneyAndANewBankLoadsIt()
		{
			List<long> changes = new List<long>();
			Action<long> listener = changes.Add;
			SimpleBank.MoneyValueChanged += listener;
			try
			{
				SimpleBank bank = new GameObject("Bank").AddComponent<SimpleBank>();
				bank.AddMoney(100);
				Assert.True(bank.CanAfford(100));
				Assert.False(bank.Purchase(150));
				Assert.True(bank.Purchase(40));
				Assert.False(bank.CanAfford(61));
				// The leading 0 is announced when the bank is created; the failed 150 purchase
				// announces nothing and the 40 purchase leaves 60, so 61 is unaffordable.
				Assert.Equal(new long[] { 0, 100, 60 }, changes);

				bank.OverrideMoney(75);
				// The override is announced (75) and kept, and the new bank announces the value it
				// loads (75 again).
				Object.Destroy(bank.gameObject);
				EngineLoop.Step(0.1f);
				Assert.Equal(75, new GameObject("Bank").AddComponent<SimpleBank>().Money);
				Assert.Equal(new long[] { 0, 100, 60, 75, 75 }, changes);
			}
			finally
			{
				SimpleBank.MoneyValueChanged -= listener;
			}
		}

		[Fact]
		public void ResourcesAreLoadedChangedSavedAndAnnounced()
		{
			// The balance is stored before the manager exists, so registration loads it, and
			// 5000000000 is over the int range to check that values are kept as long.
			PlayerPrefsExtension.SetLong(ResourcesManager.PREFS_RESOURCE + "gems", 5000000000L);
			List<(string, long)> changes = new List<(string, long)>();
			Action<string, long> listener = (id, value) => changes.Add((id, value));
			ResourcesManager.ResourceValueChanged += listener;
			try
			{
				ResourcesManager resources = new GameObject("Resources").AddComponent<ResourcesManager>();
				resources.RegisterResource("gems");
				// 5000000000 - 4000000000 leaves 1000000000: one more than that can't be bought,
				// exactly that brings the balance to 0, so even 1 is unaffordable.
				resources.Add("gems", -4000000000L);
				Assert.False(resources.Purchase("gems", 1000000001L));
				Assert.True(resources.Purchase("gems", 1000000000L));
				Assert.False(resources.CanAfford("gems", 1));
				resources.OverrideValue("gems", 7);

				// Only changes are announced: the loaded value on registration, then the add, the
				// successful purchase and the override; failed purchases add nothing.
				Assert.Equal(new[] { ("gems", 5000000000L), ("gems", 1000000000L), ("gems", 0L), ("gems", 7L) }, changes);
				Assert.Equal(7, PlayerPrefsExtension.GetLong(ResourcesManager.PREFS_RESOURCE + "gems", 0));
				// An id that was never registered throws instead of being created on first use.
				Assert.Throws<KeyNotFoundException>(() => resources.Add("coins", 1));
				Assert.Throws<KeyNotFoundException>(() => resources.CanAfford("coins", 1));
			}
			finally
			{
				ResourcesManager.ResourceValueChanged -= listener;
			}
		}

		[Fact]
		public void PalettesCycleWithTheLevel()
		{
			PaletteManager manager = new GameObject("Palettes").AddComponent<PaletteManager>();
			List<PaletteScriptable> palettes = Enumerable.Range(0, 3).Select(_ => ScriptableObject.CreateInstance<PaletteScriptable>()).ToList();
			EngineLoop.SetField(manager, "m_palettes", palettes);

			// Consistent with the level modulo the palette count: 4 % 3 = 1 and 3 % 3 = 0.
			Assert.Same(palettes[1], manager.GetPaletteForLevel(4));
			Assert.Same(palettes[0], manager.GetPaletteForLevel(3));
		}

		[Fact]
		public void AINamesComeShuffledAndRepeatInTheSameOrder()
		{
			RandomAINameManager names = RandomAINameManager.Instance;
			List<string> drawn = Enumerable.Range(0, 600).Select(_ => names.GetRandomName()).ToList();

			// Finds the shortest p below 300 such that every name equals the one p draws later,
			// which is the length of one pass through the list; First throws if no such p exists.
			int period = Enumerable.Range(1, 299).First(p => Enumerable.Range(0, 600 - p).All(i => drawn[i] == drawn[i + p]));
			List<string> pass = drawn.Take(period).ToList();
			Assert.Contains("Aiden", pass);
			Assert.Contains("Venus", pass);
			// The pass must hold both names yet not start with this sequence, showing the names
			// come shuffled.
			Assert.NotEqual(new[] { "Aiden", "Alex", "Alexander", "Andrew" }, pass.Take(4));
		}

		private static PatternMovement AddTween(PatternMovement.TYPE type, Vector3 initial, Vector3 end, int loops = 0, bool pingpong = false)
		{
			PatternMovement tween = new GameObject("Tween").AddComponent<PatternMovement>();
			EngineLoop.SetField(tween, "m_type", type);
			EngineLoop.SetField(tween, "m_initial", initial);
			EngineLoop.SetField(tween, "m_end", end);
			// A one-second duration with a linear curve from 0 to 1 makes position equal to
			// elapsed time; loops default to 0 and pingpong to off.
			EngineLoop.SetField(tween, "m_duration", 1f);
			EngineLoop.SetField(tween, "m_loops", loops);
			EngineLoop.SetField(tween, "m_pingpong", pingpong);
			EngineLoop.SetField(tween, "m_curve", AnimationCurve.Linear(0, 0, 1, 1));
			return tween;
		}

		[Fact]
		public void PositionTweenMovesOverItsDurationAndCallsBackWithTheOvershoot()
		{
			PatternMovement tween = AddTween(PatternMovement.TYPE.POSITION, Vector3.zero, new Vector3(10, 0, 0));
			float residual = -1;
			tween.Play(r => residual = r);

			EngineLoop.Step(0.5f);
			Assert.Equal(new Vector3(5, 0, 0), tween.transform.localPosition);
			// The callback has not run at half way.
			Assert.Equal(-1, residual);
			EngineLoop.Step(0.6f);
			Assert.Equal(new Vector3(10, 0, 0), tween.transform.localPosition);
			// 0.5 + 0.6 = 1.1 seconds against a 1-second duration clamps the position at the end
			// and passes the 0.1 overshoot to the callback, compared to 4 decimal places because
			// of float sums.
			Assert.Equal(0.1f, residual, 4);
		}

		[Fact]
		public void TweensLoopPingpongPlayBackwardsAndStop()
		{
			PatternMovement looping = AddTween(PatternMovement.TYPE.POSITION, Vector3.zero, new Vector3(10, 0, 0), loops: 1);
			PatternMovement pingpong = AddTween(PatternMovement.TYPE.POSITION, Vector3.zero, new Vector3(10, 0, 0), loops: 1, pingpong: true);
			int finished = 0;
			looping.Play(_ => finished++);
			// Play accepts a null callback.
			pingpong.Play(null);
			EngineLoop.Step(1f);
			EngineLoop.Step(0.25f);
			// After 1.25 seconds with one loop, the plain tween has restarted from the start (2.5)
			// while the pingpong is on its way back from the end (7.5); neither has finished.
			Assert.Equal(new Vector3(2.5f, 0, 0), looping.transform.localPosition);
			Assert.Equal(new Vector3(7.5f, 0, 0), pingpong.transform.localPosition);
			Assert.Equal(0, finished);
			EngineLoop.Step(1f);
			// At 2.25 seconds both passes are used up and the callback runs once.
			Assert.Equal(1, finished);

			// Started half way in, a pingpong turns back at the end rather than jumping to the start.
			PatternMovement halfway = AddTween(PatternMovement.TYPE.POSITION, Vector3.zero, new Vector3(10, 0, 0), loops: 1, pingpong: true);
			EngineLoop.SetField(halfway, "m_initialTime", 0.5f);
			halfway.Play(null);
			// Starting at 0.5, 0.75 seconds reach 1.25: the pingpong turns at the end and is 0.25
			// back, at 7.5; another 0.5 makes it 0.75 back, at 2.5.
			EngineLoop.Step(0.75f);
			Assert.Equal(new Vector3(7.5f, 0, 0), halfway.transform.localPosition);
			EngineLoop.Step(0.5f);
			Assert.Equal(new Vector3(2.5f, 0, 0), halfway.transform.localPosition);

			PatternMovement backwards = AddTween(PatternMovement.TYPE.POSITION, Vector3.zero, new Vector3(10, 0, 0));
			// Playing backwards runs from the end towards the initial value: 0.25 seconds leave it
			// at 7.5.
			backwards.PlayBackwards(null);
			EngineLoop.Step(0.25f);
			Assert.Equal(new Vector3(7.5f, 0, 0), backwards.transform.localPosition);
			// Stop(false) leaves it where it is and no further frame moves it.
			backwards.Stop(false);
			EngineLoop.Step(0.25f);
			Assert.Equal(new Vector3(7.5f, 0, 0), backwards.transform.localPosition);
			// Stop() with its default puts the transform back at the initial value, here the
			// origin.
			backwards.Stop();
			Assert.Equal(Vector3.zero, backwards.transform.localPosition);
		}

		[Fact]
		public void RotationAndScaleTweensAndAPatternOnTheObjectKeepsItFromPlayingAtStart()
		{
			PatternMovement rotation = AddTween(PatternMovement.TYPE.ROTATION, Vector3.zero, new Vector3(0, 90, 0));
			PatternMovement scale = AddTween(PatternMovement.TYPE.SCALE, Vector3.one, new Vector3(3, 3, 3));
			rotation.Play(null);
			scale.Play(null);
			EngineLoop.Step(0.5f);
			// Half way from 0 to 90 degrees is 45, and half way from scale 1 to 3 is 2.
			Assert.Equal(new Vector3(0, 45, 0), rotation.transform.localRotation.eulerAngles);
			Assert.Equal(new Vector3(2, 2, 2), scale.transform.localScale);
			// GrabRotationEnd copies the current local rotation into End.
			rotation.GrabRotationEnd();
			Assert.Equal(new Vector3(0, 45, 0), rotation.End);

			// A spawned pickup: the prefab's values are copied, then the copy wakes and sees its Pattern.
			GameObject prefab = new GameObject("Spawning pickup");
			prefab.AddComponent<Pattern>();
			EngineLoop.SetField(prefab.AddComponent<PatternMovement>(), "m_playAtStart", true);
			EngineLoop.SetField(prefab.GetComponent<PatternMovement>(), "m_loops", 3);
			// Although the prefab had playing at start on and 3 loops, the copy reports both
			// cleared because of the Pattern on its object.
			PatternMovement held = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity, null).GetComponent<PatternMovement>();
			Assert.False(held.PlayAtStart);
			Assert.Equal(0, held.Loops);
		}

		private static PatternMovement AddSpline(float height)
		{
			PatternMovement spline = AddTween(PatternMovement.TYPE.SPLINE, Vector3.zero, Vector3.zero);
			// Four points make one cubic curve, with one mode for each of its two ends.
			EngineLoop.SetField(spline, "points", new[] { new Vector3(1, height, 0), new Vector3(2, height, 0), new Vector3(3, height, 0), new Vector3(4, height, 0) });
			EngineLoop.SetField(spline, "modes", new[] { PatternMovement.BezierControlPointMode.Free, PatternMovement.BezierControlPointMode.Free });
			return spline;
		}

		[Fact]
		public void SplineMovesAlongItsPointsAndFacesAlongTheCurveWhereverItStands()
		{
			PatternMovement spline = AddSpline(5);
			GameObject track = new GameObject("Track");
			track.transform.position = new Vector3(0, 0, 10);
			spline.transform.parent = track.transform;
			spline.Orientate = true;
			// The parent sits at z=10 and the assertions use local position, so the spline is
			// followed in the parent's space.
			spline.Play(null);

			EngineLoop.Step(0.5f);
			// With the control points evenly spaced on a line, the curve is linear: at t=0.5 the x
			// is (1 + 3·2 + 3·3 + 4) / 8 = 2.5.
			Assert.Equal(new Vector3(2.5f, 5, 0), spline.transform.localPosition);
			Assert.Equal(new Vector3(1, 0, 0), spline.transform.forward);
			Assert.Equal(new Vector3(0, 1, 0), spline.transform.up);

			spline.Stop();
			// Stop returns to the first control point and to the default facing of +z.
			Assert.Equal(new Vector3(1, 5, 0), spline.transform.localPosition);
			Assert.Equal(new Vector3(0, 0, 1), spline.transform.forward);
		}

		[Fact]
		public void SplineEditingEnforcesModesAddsCurvesAndLoops()
		{
			PatternMovement spline = AddSpline(0);
			spline.AddCurve();
			Assert.Equal(7, spline.ControlPointCount);
			Assert.Equal(2, spline.CurveCount);
			// AddCurve appends three points that carry the line on in steps of 1, giving 5, 6 and
			// 7.
			Assert.Equal(new Vector3(7, 0, 0), spline.GetControlPoint(6));

			// The comment's example: anchor (0,0,0), fixed handle (-1,0,0), enforced handle (0,2,0).
			spline.SetControlPoint(3, Vector3.zero);
			spline.SetControlPoint(2, new Vector3(-1, 0, 0));
			spline.SetControlPoint(4, new Vector3(0, 2, 0));
			spline.SetControlPointMode(2, PatternMovement.BezierControlPointMode.Mirrored);
			// Mirrored puts the opposite handle at anchor minus the fixed handle's offset: 0 -
			// (-1,0,0) = (1,0,0).
			Assert.Equal(new Vector3(1, 0, 0), spline.GetControlPoint(4));
			// Switching back to Free first lets handle 4 be set to (0,2,0) again without being
			// enforced.
			spline.SetControlPointMode(2, PatternMovement.BezierControlPointMode.Free);
			spline.SetControlPoint(4, new Vector3(0, 2, 0));
			spline.SetControlPointMode(2, PatternMovement.BezierControlPointMode.Aligned);
			// Aligned keeps handle 4's length of 2 but points it opposite handle 2, giving
			// (2,0,0); the mode is shared by both handles round the anchor.
			Assert.Equal(new Vector3(2, 0, 0), spline.GetControlPoint(4));
			Assert.Equal(PatternMovement.BezierControlPointMode.Aligned, spline.GetControlPointMode(4));

			// Moving an anchor drags both of its handles by the same (0,1,0).
			spline.SetControlPoint(3, new Vector3(0, 1, 0));
			Assert.Equal(new Vector3(-1, 1, 0), spline.GetControlPoint(2));
			Assert.Equal(new Vector3(2, 1, 0), spline.GetControlPoint(4));

			// Looping makes the last point equal the first, so the curve's end at t=1 is its
			// start.
			spline.Loop = true;
			Assert.Equal(spline.GetControlPoint(0), spline.GetControlPoint(6));
			Assert.Equal(spline.GetControlPoint(0), spline.GetPoint(1));
		}

		[Fact]
		public void SplinePlacerSpawnsItsObjectAlongTheSplineUnderItself()
		{
			PatternMovement spline = AddSpline(0);
			GameObject placerObject = spline.gameObject;
			SplinePlacer placer = placerObject.AddComponent<SplinePlacer>();
			EngineLoop.SetField(placer, "m_objectToSpawn", new GameObject("Coin"));
			EngineLoop.SetField(placer, "m_faceDirection", true);

			EngineLoop.Step(0.1f);
			// One frame spawns three copies under the placer, at t = 0, 1/3 and 2/3.
			Assert.Equal(3, placerObject.transform.childCount);
			Vector3[] expected = { spline.GetPoint(0), spline.GetPoint(1f / 3), spline.GetPoint(2f / 3) };
			Assert.Equal(expected, Enumerable.Range(0, 3).Select(i => placerObject.transform.GetChild(i).position));
			// On this linear spline t=1/3 gives 1 + 3·(1/3) = 2.
			Assert.Equal(new Vector3(2, 0, 0), expected[1]);
			// With facing on, each copy points along the curve, here +x.
			Assert.All(Enumerable.Range(0, 3), i => Assert.Equal(new Vector3(1, 0, 0), placerObject.transform.GetChild(i).forward));
		}
	}
}
