/*
 * Base for quest elements that carry out an effect through Execute.
 */
namespace Quests
{
    public abstract class QuestAction : QuestElement
    {
        public QuestAction(string id, SubQuest parentSubQuest) : base(id, parentSubQuest) { }

        public abstract void Execute();
    }
}
