/*
 * Holds a quest's id together with its trigger conditions and rewards. Each is kept in a list that
 * callers extend with AddTrigger or AddReward and read through read-only views.
 */
using System.Collections.Generic;

namespace Quests
{
    /// <summary>
    /// A quest: the conditions that trigger it and the rewards it gives.
    /// </summary>
    public class Quest
    {
        public Quest(string id)
        {
            m_id = id;
        }

        public string Id { get { return m_id; } }

        /// <summary>
        /// The view wraps the live list, so triggers added later show up through it.
        /// </summary>
        public IReadOnlyList<QuestTriggerCondition> Triggers { get { return m_triggers; } }

        public IReadOnlyList<Reward> Rewards { get { return m_rewards; } }

        public void AddTrigger(QuestTriggerCondition trigger)
        {
            // Triggers keep the order they were added in; nulls and duplicates are accepted as
            // given.
            m_triggers.Add(trigger);
        }

        public void AddReward(Reward reward)
        {
            m_rewards.Add(reward);
        }

        private string m_id;
        private List<QuestTriggerCondition> m_triggers = new List<QuestTriggerCondition>();
        private List<Reward> m_rewards = new List<Reward>();
    }
}
