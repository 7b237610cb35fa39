/// <summary>
/// States the Rubro can be in, covering its start, chase, wait, escape and game-over phases.
/// </summary>
public enum RubroState
{
    INACTIVE,
    START,
    CHASE,
    WAIT,
    GAMEOVER,
    ESCAPE,
    FIND,
    ACTIVE
}
