/// <summary>
/// Kinds of pickups collected during a race.
/// </summary>
public enum PowerUpType
{
    Health,
    Power,
    Ammo,
    SheildFront,
    SheildBack,
    SheildLeft,
    SheildRight
}
