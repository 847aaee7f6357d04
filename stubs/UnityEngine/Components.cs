// Stand-in for the Unity engine, not Unity itself: the transform, logging, input lock, and
// records of what the scripts set on cameras, renderers, animators and particle systems.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>No hierarchy: local rotation is the rotation.</summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public Quaternion localRotation { get => rotation; set => rotation = value; }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => rotation = relativeTo == Space.Self ? rotation * Quaternion.Euler(eulers) : Quaternion.Euler(eulers) * rotation;
    }

    public enum Space { World, Self }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        /// <summary>
        /// Only stores the mode; Unity also locks or confines the system cursor.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Host.Live<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
    }

    public class Texture : Object
    {
        /// <summary>A blank placeholder that only carries its name.</summary>
        public Texture(string name)
        {
            this.name = name;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal Dictionary<string, object> m_values = new Dictionary<string, object>();

        public void SetColor(string name, Color value) => m_values[name] = value;
        public void SetTexture(string name, Texture value) => m_values[name] = value;
        public Color GetColor(string name) => m_values.TryGetValue(name, out var value) ? (Color)value : default;
        public Texture GetTexture(string name) => m_values.TryGetValue(name, out var value) ? (Texture)value : null;
    }

    /// <summary>Keeps a copy of the block set on each material slot.</summary>
    public class Renderer : Component
    {
        private readonly Dictionary<int, Dictionary<string, object>> m_blocks = new Dictionary<int, Dictionary<string, object>>();

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => m_blocks[materialIndex] = new Dictionary<string, object>(properties.m_values);

        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => properties.m_values = m_blocks.TryGetValue(materialIndex, out var values) ? new Dictionary<string, object>(values) : new Dictionary<string, object>();
    }

    /// <summary>Keeps the parameters; a trigger reads as true once set.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => m_parameters[name] = value;
        /// <summary>
        /// A name never set reads false here with no message; Unity logs a warning that the
        /// parameter does not exist.
        /// </summary>
        public bool GetBool(string name) => m_parameters.TryGetValue(name, out var value) && value;
        public void SetTrigger(string name) => m_parameters[name] = true;
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        private void Awake()
        {
            isPlaying = playOnAwake;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_type;

        public RequireComponent(Type type)
        {
            m_type = type;
        }
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class MinAttribute : Attribute
    {
        /// <summary>
        /// The minimum is dropped here; Unity's MinAttribute keeps it and the Inspector clamps the
        /// field to it.
        /// </summary>
        public MinAttribute(float min)
        {
        }
    }

    public sealed class SpaceAttribute : Attribute
    {
    }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}
