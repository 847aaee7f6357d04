/// <summary>
/// Contract for objects that respond to a grab call.
/// </summary>
public interface IGrabbable
{
	void Grab();
}
