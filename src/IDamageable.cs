/// <summary>
/// Contract for objects that take integer damage, returning a boolean result.
/// </summary>
public interface IDamageable
{
	bool ApplyDamage(int _amount);
}
