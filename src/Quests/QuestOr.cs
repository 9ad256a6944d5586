/*
 * Groups objectives where one objective satisfying an event is enough.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quests
{
    public class QuestOr : QuestElement
    {
        public QuestOr(string id, SubQuest parentSubQuest) : base(id, parentSubQuest) { }

        /// <summary>
        /// The loop stops at the first objective that returns true, so later objectives are not
        /// asked about that event. No completion record is kept, so every call checks again. An
        /// empty group returns false.
        /// </summary>
        public bool CheckEvent(string questEvent, object metaData = null)
        {
            for (int i = 0; i < m_objectives.Count; i++)
            {
                QuestObjective objective = m_objectives[i];
                
                if(objective.CheckEvent(questEvent, metaData))
                {
                    return true;
                }
            }

            return false;
        }

        public void AddObjective(QuestObjective objective)
        {
            m_objectives.Add(objective);
        }

        private List<QuestObjective> m_objectives = new List<QuestObjective>();
    }
}
