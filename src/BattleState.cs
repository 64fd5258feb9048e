/// <summary>
/// Values of the cross-scene int "BattleState". The lobby writes 0 for a new battle;
/// ABFMainController resumes the saved battle when it reads StartBattle.
/// </summary>
public enum BattleState
{
    StartBattle = 1,
}
