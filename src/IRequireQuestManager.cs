/// <summary>
/// A component that works on the quest manager.
/// </summary>
public interface IRequireQuestManager
{
    QuestManager _questManager { get; set; }
}
