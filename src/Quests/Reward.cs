/*
 * Read-only description of a quest reward: an amount of a resource, identified by a code and an
 * object type.
 */
namespace Quests
{
    public class Reward
    {
        public Reward(Quest quest, int ammount, string resourceCode, string resourceObjectType)
        {
            m_ammount = ammount;
            m_resourceCode = resourceCode;
            m_resourceObjectType = resourceObjectType;

            // Because the reward registers itself here, constructing it is enough to attach it to
            // the quest.
            quest.AddReward(this);
        }

        public int Ammount { get { return m_ammount; } }
        public string ResourceCode { get { return m_resourceCode; } }
        public string ResourceObjectType { get { return m_resourceObjectType; } }

        private int m_ammount;
        private string m_resourceCode;
        private string m_resourceObjectType;
    }
}
