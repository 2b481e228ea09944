/*
 * Callback that hands listeners a QuestScores object when quest scores change.
 */
using Classes;

namespace Interfaces
{
    public interface IQuestScoreChangedEvent
    {
        void OnQuestScoreChanged(QuestScores scores);
    }
}
