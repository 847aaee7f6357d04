/*
 * Callbacks for an AI controller being added or dying.
 */
namespace AI
{
	public interface IAIManagerListener
	{
		void OnAIAdded(AIController ai);
		void OnAIDied(AIController ai);
	}
}
