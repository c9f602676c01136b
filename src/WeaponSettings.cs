/// <summary>
/// Plain data holder for one weapon's tuning: its type, ids, speed, lifetime, damage, health, salvo
/// and physics values, with no behaviour of its own.
/// </summary>
public class WeaponSettings
{
    public WeaponType type;

    public int weapon_setting_id;
    public int weapons_id;
    public int levels_id;
    public int initial_speed;
    public int lifetime_seconds;
    public int max_damage_points;
    public int initial_health_level_points;
    public int max_damage_distance;
    public int no_of_shots_per_salvo;
    public int salvo_loading_time;
    public int level_name;
    public float object_mass;
    public int gravity_on_off;
    public float drag_force;
}
