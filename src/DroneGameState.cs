/// <summary>
/// The scene states GameStateManager moves between. CodeEntry is first, because the game starts
/// there and a new GameStateManager holds it as its current and next state.
/// </summary>
public enum DroneGameState
{
    CodeEntry,
    Cockpit,
    MissionRoom,
    ControlRoom
}
