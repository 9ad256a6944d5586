/*
 * Common base for quest parts. Each element builds its save key from its quest's id plus its own
 * id, restores its running flag from saved data while it is being constructed, and registers
 * itself with its parent subquest. Setting IsRunning writes the flag straight back to save data.
 */
using Core.Utils;

using UnityEngine;

namespace Quests
{
    public abstract class QuestElement
    {
        public QuestElement(string id, SubQuest parentSubQuest)
        {
            m_id = id;
            m_parentSubquest = parentSubQuest;
            // The two ids are joined with no separator.
            m_saveId = m_parentSubquest.ParentQuest.Id + m_id;

            // This virtual call runs inside the base constructor, before any derived constructor
            // body.
            Load();

            parentSubQuest.AddElement(this);
        }

        public bool IsRunning
        {
            get { return m_isRunning; }
            set { 
                m_isRunning = value;
                Save();
            }
        }

        public virtual void Reset()
        {
            DeleteSave();
        }

        protected virtual void Save()
        {
            SaveDataManager.SetBool("subQuestComplete", m_saveId, m_isRunning);
        }
        protected virtual void Load()
        {
            m_isRunning = SaveDataManager.GetBool("subQuestComplete", m_saveId, false);
        }
        protected virtual void DeleteSave()
        {

        }

        protected string m_id;
        protected SubQuest m_parentSubquest;
        protected bool m_isRunning;

        protected string m_saveId;
    }
}
