/// <summary>
/// What the player is doing, and so which input PlayerController reads. NullState takes none.
/// </summary>
public enum PlayerState
{
    NullState,
    AnimState,
    DeadState,
    DialogueState,
    MonstermonState,
    OptionState,
    PauseState,
    WalkState
}
