/// <summary>
/// Something that weapons can hit.
/// </summary>
public interface IDamageable
{
    void TakeDamage(int val);
}
