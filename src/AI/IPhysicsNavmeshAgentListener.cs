/*
 * Callback reporting that physics was switched on or off.
 */
namespace AI
{
	public interface IPhysicsNavmeshAgentListener
	{
		void OnPhysicsEnabled(bool enabled);
	}
}
