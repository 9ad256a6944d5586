using System.Collections.Generic;

namespace Quests
{
    /// <summary>
    /// A part of a quest: the elements that register with it when made.
    /// </summary>
    public class SubQuest
    {
        public SubQuest(Quest parentQuest)
        {
            m_parentQuest = parentQuest;
        }

        public Quest ParentQuest { get { return m_parentQuest; } }

        public IReadOnlyList<QuestElement> Elements { get { return m_elements; } }

        public void AddElement(QuestElement element)
        {
            m_elements.Add(element);
        }

        private Quest m_parentQuest;
        private List<QuestElement> m_elements = new List<QuestElement>();
    }
}
