/*
 * Callbacks for the player entering or leaving an AI's combat distance.
 */
namespace AI
{
	public interface IAIControllerListener
	{
		void OnPlayerEnteredCombatDistance();
		void OnPlayerLeftCombatDistance();
	}
}
