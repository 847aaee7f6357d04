/// <summary>
/// Contract for objects that take integer healing, returning a boolean result.
/// </summary>
public interface IHealable
{
	bool ApplyHeal(int _amount);
}
