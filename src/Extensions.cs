using UnityEngine;

/// <summary>
/// Vector and number helpers for the player scripts.
/// </summary>
public static class Extensions
{
	public static Vector3 ToVector3XZ(this Vector2 _vector)
	{
		return new Vector3(_vector.x, 0.0f, _vector.y);
	}

	public static Vector2 ToXZ(this Vector3 _vector)
	{
		return new Vector2(_vector.x, _vector.z);
	}

	/// <summary>
	/// Maps linearly, without clamping; for example 5 from 0..10 to 0..1 gives 0.5.
	/// </summary>
	public static float Remap(float _value, float _fromMin, float _fromMax, float _toMin, float _toMax)
	{
		return _toMin + (_value - _fromMin) / (_fromMax - _fromMin) * (_toMax - _toMin);
	}
}
