/*
 * Base for conditions that start a quest. Each condition registers itself with its quest when
 * constructed and holds a triggered flag that is not saved; Reset clears the flag.
 */
using UnityEngine;

namespace Quests
{
    public abstract class QuestTriggerCondition
    {
        public QuestTriggerCondition(Quest quest)
        {
            quest.AddTrigger(this);
        }
        public bool IsTriggered
        {
            get
            {
                return m_isTriggered;
            }
            set
            {
                m_isTriggered = value;
            }
        }

        public void Reset()
        {
            m_isTriggered = false;
        }

        public abstract bool CheckEvent(string triggerEvent, object metaData = null);

        protected bool m_isTriggered = false;
    }
}
