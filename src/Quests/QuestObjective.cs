/*
 * Base for objectives that react to quest events. Resetting one deletes both its completion flag
 * and its step entry from save data.
 */
using Core.Utils;

using UnityEngine;

namespace Quests
{
    public abstract class QuestObjective : QuestElement
    {
        public QuestObjective(string id, SubQuest parentSubQuest) : base(id, parentSubQuest) { }        

        public abstract bool CheckEvent(string questEvent, object metaData = null);

        protected override void DeleteSave()
        {
            base.DeleteSave();

            SaveDataManager.DeleteKey("subQuestComplete", m_saveId);
            SaveDataManager.DeleteKey("subQuestStep", m_saveId);
        }
    }
}
