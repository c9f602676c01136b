/// <summary>
/// Weapon kinds. Sent as an int: 0 Lazer, 1 Missile, 2 Flare. Weapon selection steps through
/// Lazer..Flare, so those three stay together and in this order.
/// </summary>
public enum WeaponType
{
    Lazer,
    Missile,
    Flare,
    EnergyBall
}
