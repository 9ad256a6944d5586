/*
 * Groups objectives that must all be satisfied, remembering which ones have already succeeded.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Quests
{
    public class QuestAnd : QuestElement
    {
        public QuestAnd(string id, SubQuest parentSubQuest) : base(id, parentSubQuest) { }

        /// <summary>
        /// Objectives already marked complete are not asked again, so a success from an earlier
        /// event keeps counting. For example, with two objectives where event A satisfies the first
        /// and event B the second, the call for A returns false and the call for B returns true. An
        /// empty group returns true.
        /// </summary>
        public bool CheckEvent(string questEvent, object metaData = null)
        {
            bool completed = true;

            for(int i =0; i < m_objectives.Count; i++)
            {
                QuestObjective objective = m_objectives[i];
                
                if(!m_completed[i])
                {
                    m_completed[i] = objective.CheckEvent(questEvent, metaData);
                }

                completed = completed && m_completed[i];                 
            }
            return completed;
        }

        /// <summary>
        /// A replayed quest starts the group over, with no objective counted as complete.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            for(int i =0; i < m_completed.Count; i++)
            {
                m_completed[i] = false;
            }
        }

        protected override void Save()
        {
            base.Save();
        }

        public void AddObjective(QuestObjective objective)
        {
            m_objectives.Add(objective);
            // The completion list stays parallel to the objective list by index.
            m_completed.Add(false);
        }

        private List<QuestObjective> m_objectives = new List<QuestObjective>();
        private List<bool> m_completed = new List<bool>();
    }
}
