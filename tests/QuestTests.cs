/*
 * Tests quest objective groups, saved running state, triggers and rewards without a scene. The
 * constructor wipes PlayerPrefs, and xUnit builds a new instance for each test, so every test
 * starts with no saved progress. EventObjective and EventTrigger complete on a single event
 * string; EventObjective also counts how often a group asks it.
 */
using System.Linq;
using Core.Utils;
using Quests;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class QuestTests
	{
		/// <summary>
		/// Parent for the objectives; its quest id "q1" forms part of the keys under which state is
		/// saved.
		/// </summary>
		private readonly SubQuest m_subQuest = new SubQuest(new Quest("q1"));

		public QuestTests()
		{
			PlayerPrefs.DeleteAll();
		}

		/// <summary>
		/// Quest content as the game writes it: completes on one event.
		/// </summary>
		private class EventObjective : QuestObjective
		{
			private readonly string m_event;

			/// <summary>
			/// Lets tests see which objectives a group consulted.
			/// </summary>
			public int Checks;

			public EventObjective(string id, SubQuest parent, string questEvent) : base(id, parent)
			{
				m_event = questEvent;
			}

			public override bool CheckEvent(string questEvent, object metaData = null)
			{
				Checks++;
				return questEvent == m_event;
			}
		}

		private class EventTrigger : QuestTriggerCondition
		{
			public EventTrigger(Quest quest) : base(quest)
			{
			}

			public override bool CheckEvent(string triggerEvent, object metaData = null)
			{
				// The assignment also yields the result, so IsTriggered holds the latest check.
				return IsTriggered = triggerEvent == "start";
			}
		}

		[Fact]
		public void AndGroupCompletesOnceEveryObjectiveHas()
		{
			QuestAnd group = new QuestAnd("and", m_subQuest);
			EventObjective jump = new EventObjective("jump", m_subQuest, "jump");
			EventObjective coin = new EventObjective("coin", m_subQuest, "coin");
			group.AddObjective(jump);
			group.AddObjective(coin);

			Assert.False(group.CheckEvent("jump"));
			Assert.True(group.CheckEvent("coin"));
			Assert.Equal(1, jump.Checks);
			// The second event checks only coin: jump, already complete, is not asked again.
			Assert.Equal(2, coin.Checks);
			group.Reset();
			// Reset forgets jump, so coin alone no longer completes the group.
			Assert.False(group.CheckEvent("coin"));
			// A group with no objectives completes at once.
			Assert.True(new QuestAnd("empty", m_subQuest).CheckEvent("any"));
		}

		[Fact]
		public void OrGroupCompletesAtTheFirstObjectiveAndRemembersNothing()
		{
			QuestOr group = new QuestOr("or", m_subQuest);
			EventObjective jump = new EventObjective("jump", m_subQuest, "jump");
			EventObjective coin = new EventObjective("coin", m_subQuest, "jump");
			group.AddObjective(jump);
			group.AddObjective(coin);

			Assert.True(group.CheckEvent("jump"));
			// The group stops at the first objective that completes, so coin is never asked.
			Assert.Equal(0, coin.Checks);
			// Nothing carries over: the earlier completion doesn't make the next event complete
			// the group.
			Assert.False(group.CheckEvent("coin"));
			Assert.False(new QuestOr("empty", m_subQuest).CheckEvent("any"));
		}

		[Fact]
		public void RunningStateIsSavedUnderQuestAndElementIdsAndResetDeletesIt()
		{
			EventObjective objective = new EventObjective("a", m_subQuest, "jump");
			objective.IsRunning = true;
			SaveDataManager.SetString("subQuestStep", "q1a", "2");

			// The running flag is saved under quest id plus element id, "q1" + "a" = "q1a".
			Assert.True(SaveDataManager.GetBool("subQuestComplete", "q1a", false));
			Assert.True(new EventObjective("a", new SubQuest(new Quest("q1")), "jump").IsRunning);
			Assert.False(new EventObjective("a", new SubQuest(new Quest("q2")), "jump").IsRunning);
			// Only the objective built with m_subQuest was added to its elements.
			Assert.Single(m_subQuest.Elements);

			objective.Reset();
			Assert.False(PlayerPrefs.HasKey("subQuestComplete.q1a"));
			// Reset deletes both the running flag and the saved step.
			Assert.Null(SaveDataManager.GetString("subQuestStep", "q1a", null));
		}

		[Fact]
		public void TriggersAndRewardsRegisterWithTheirQuest()
		{
			Quest quest = new Quest("q3");
			EventTrigger trigger = new EventTrigger(quest);
			Reward reward = new Reward(quest, 50, "gold", "currency");

			// Constructing a trigger or reward adds it to its quest.
			Assert.Same(trigger, quest.Triggers.Single());
			Assert.True(trigger.CheckEvent("start"));
			trigger.Reset();
			Assert.False(trigger.IsTriggered);

			Assert.Same(reward, quest.Rewards.Single());
			Assert.Equal((50, "gold", "currency"), (reward.Ammount, reward.ResourceCode, reward.ResourceObjectType));
		}
	}
}
