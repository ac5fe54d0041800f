// Stand-in for Unity (UnityEngine, its Input System, UnityEngine.UI, TMPro); Engine.Frame() runs a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => default;
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
		internal N.Vector3 n => new N.Vector3(x, y, z);

		public static Vector3 zero => default;
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public Vector3 normalized => n == N.Vector3.Zero ? zero : new Vector3(N.Vector3.Normalize(n));
		public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a.n, b.n);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.n + b.n);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.n - b.n);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.n);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.n * d);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		const float Deg = MathF.PI / 180;
		internal N.Quaternion q;

		public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };
		internal Quaternion inverse => new Quaternion { q = N.Quaternion.Inverse(q) };
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg) };
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };
		public static Vector3 operator *(Quaternion a, Vector3 v) => new Vector3(N.Vector3.Transform(v.n, a.q));

		public Vector3 eulerAngles
		{
			get
			{
				Vector3 f = this * Vector3.forward, r = this * Vector3.right, u = this * Vector3.up;
				return new Vector3(Angle(MathF.Asin(-f.y)), Angle(MathF.Atan2(f.x, f.z)), Angle(MathF.Atan2(r.y, u.y)));
			}
		}

		static float Angle(float radians) => (radians / Deg + 360) % 360;
	}

	public enum Space { World, Self }
	public enum CursorLockMode { None, Locked }
	public class SerializeField : Attribute { }
	public class MonoBehaviour : Component { }
	public class Collider : Component { }

	public class ContextMenu(string itemName) : Attribute { }

	public static class Cursor { public static CursorLockMode lockState; }

	/// <summary>
	/// Every frame counts as a fixed sixtieth of a second, unlike Unity, where deltaTime is the
	/// measured time of the last frame.
	/// </summary>
	public static class Time { public const float deltaTime = 1 / 60f; }

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Log(message);
	}

	public struct LayerMask
	{
		static readonly List<string> layers = new() { "Default" };

		public static int GetMask(string layerName) => 1 << NameToLayer(layerName);

		/// <summary>
		/// A name that is not yet a layer is added as the next index, so any name works here,
		/// unlike Unity, which gives -1 for an undefined layer name.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			if (!layers.Contains(layerName))
				layers.Add(layerName);
			return layers.IndexOf(layerName);
		}
	}

	public class Object
	{
		public const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static void Destroy(GameObject obj) => Engine.destroyed.Add(obj);
		public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() => GameObject.scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
		{
			Dictionary<Object, Object> copies = new();
			var copy = (original as GameObject ?? (original as Component).gameObject).Clone(copies);
			foreach (var (from, to) in copies.Where(pair => pair.Key is Component))
				for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
					foreach (var field in type.GetFields(Members).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
						field.SetValue(to, CopyOf(field.GetValue(from), copies));
			(copy.transform.parent, copy.transform.position, copy.transform.rotation) = (parent, position, rotation);
			copy.active = false;
			copy.SetActive(true);
			return (T)copies[original];
		}

		static object CopyOf(object value, Dictionary<Object, Object> copies)
		{
			if (value is Object[] array)
			{
				var copy = (Object[])array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy[i] = (Object)CopyOf(copy[i], copies);
				return copy;
			}
			return value is Object obj && copies.TryGetValue(obj, out var same) ? same : value;
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new();
		internal readonly List<Component> components = new();
		internal bool active = true;
		public string name;
		public int layer;
		public readonly Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			scene.Add(this);
			transform = (Transform)Attach(typeof(Transform));
		}

		public bool activeInHierarchy => active && transform.parent?.gameObject.activeInHierarchy != false;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component
		{
			var component = Attach(typeof(T));
			if (activeInHierarchy)
				component.Wake();
			return (T)component;
		}

		Component Attach(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
				Activate(value);
		}

		void Activate(bool enable)
		{
			foreach (var component in components)
				if (enable)
					component.Wake();
				else
					component.Send("OnDisable");
			foreach (var child in transform.children.Where(child => child.gameObject.active))
				child.gameObject.Activate(enable);
		}

		internal GameObject Clone(Dictionary<Object, Object> copies)
		{
			var copy = new GameObject(name) { layer = layer, active = active };
			copies[this] = copy;
			copies[transform] = copy.transform;
			foreach (var component in components.Skip(1))
				copies[component] = copy.Attach(component.GetType());
			foreach (var child in transform.children)
				child.gameObject.Clone(copies).transform.parent = copy.transform;
			return copy;
		}

		internal void Remove()
		{
			SetActive(false);
			transform.parent = null;
			scene.Remove(this);
		}
	}

	public class Component : Object
	{
		bool awake;
		internal bool started;

		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal void Wake()
		{
			if (!awake)
				Send("Awake");
			awake = true;
			Send("OnEnable");
		}

		internal void Send(string message, params object[] args)
		{
			for (var type = GetType(); type != null; type = type.BaseType)
				if (type.GetMethod(message, Members) is MethodInfo method)
				{
					method.Invoke(this, args);
					return;
				}
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new();
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get => parentTransform;
			// Setting the parent keeps localPosition and localRotation, so the world pose follows
			// the new parent, unlike Unity, whose parent setter keeps the world position and
			// rotation.
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : parent.rotation.inverse * (value - parent.position);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : parent.rotation.inverse * value;
		}

		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 forward => rotation * Vector3.forward;
		public Transform root => parent?.root ?? this;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => Rotate(eulers.x, eulers.y, eulers.z, relativeTo);

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self)
				localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);
			else
				rotation = Quaternion.Euler(xAngle, yAngle, zAngle) * rotation;
		}
	}

	/// <summary>
	/// Only holds a velocity: this stub steps no physics, so it neither applies gravity nor moves
	/// the object, unlike a Unity Rigidbody.
	/// </summary>
	public class Rigidbody : Component { public Vector3 velocity; }

	public class BoxCollider : Collider
	{
		public Vector3 center, size = new Vector3(1, 1, 1);
		public bool isTrigger;

		/// <summary>
		/// The bounds ignore the transform's rotation, unlike Unity, where a BoxCollider turns with
		/// its transform.
		/// </summary>
		internal N.Vector3 min => (transform.position + center - size * 0.5f).n;
		internal N.Vector3 max => (transform.position + center + size * 0.5f).n;
		internal bool Overlaps(BoxCollider other) => N.Vector3.Min(max, other.max) - N.Vector3.Max(min, other.min) is var overlap && overlap.X > 0 && overlap.Y > 0 && overlap.Z > 0;
	}

	public struct RaycastHit
	{
		public float distance;
		public Transform transform;
	}

	public static class Physics
	{
		public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = maxDistance };
			var inverse = N.Vector3.One / direction.normalized.n;
			foreach (var box in Object.FindObjectsOfType<BoxCollider>().Where(box => !box.isTrigger && (layerMask >> box.gameObject.layer & 1) == 1))
			{
				N.Vector3 a = (box.min - origin.n) * inverse, b = (box.max - origin.n) * inverse, near = N.Vector3.Min(a, b), far = N.Vector3.Max(a, b);
				float enter = MathF.Max(near.X, MathF.Max(near.Y, near.Z));
				if (enter >= 0 && enter <= MathF.Min(far.X, MathF.Min(far.Y, far.Z)) && enter <= hitInfo.distance)
					hitInfo = new RaycastHit { distance = enter, transform = box.transform };
			}
			return hitInfo.transform != null;
		}
	}

	public static class Engine
	{
		internal static readonly List<GameObject> destroyed = new();
		static readonly HashSet<(BoxCollider, BoxCollider)> touching = new();

		static Component[] Running(bool started) => Object.FindObjectsOfType<Component>().Where(c => c.started == started).ToArray();

		public static void Frame()
		{
			foreach (var component in Running(false))
			{
				component.started = true;
				component.Send("Start");
			}
			foreach (var message in new[] { "Update", "LateUpdate" })
				foreach (var component in Running(true))
					component.Send(message);

			var boxes = Object.FindObjectsOfType<BoxCollider>();
			foreach (var trigger in boxes.Where(box => box.isTrigger))
				foreach (var other in boxes.Where(box => box.transform.root != trigger.transform.root))
					if (trigger.Overlaps(other) ? touching.Add((trigger, other)) : touching.Remove((trigger, other)))
						foreach (var component in trigger.gameObject.components)
							component.Send(trigger.Overlaps(other) ? "OnTriggerEnter" : "OnTriggerExit", other);

			destroyed.ForEach(go => go.Remove());
			destroyed.Clear();
			InputSystem.Mouse.current.delta.x.value = InputSystem.Mouse.current.delta.y.value = 0;
		}
	}
}

namespace UnityEngine.InputSystem
{
	public class InputAction(string name)
	{
		static readonly HashSet<InputAction> enabled = new();
		readonly string name = name;
		Vector2 value;

		public event Action<CallbackContext> started, performed, canceled;

		public void Enable() => enabled.Add(this);
		public void Disable() => enabled.Remove(this);

		public static void Drive(string name, Vector2 value)
		{
			var context = new CallbackContext { value = value };
			foreach (var action in enabled.Where(a => a.name == name).ToList())
			{
				bool was = action.value.x != 0 || action.value.y != 0, now = value.x != 0 || value.y != 0;
				action.value = value;
				if (now && !was)
					action.started?.Invoke(context);
				(now ? action.performed : was ? action.canceled : null)?.Invoke(context);
			}
		}

		public struct CallbackContext
		{
			internal Vector2 value;

			public T ReadValue<T>() => (T)(object)value;
		}
	}

	public class Mouse
	{
		public static readonly Mouse current = new();
		public readonly (AxisControl x, AxisControl y) delta = (new(), new());
	}

	public class AxisControl
	{
		public float value;

		public float ReadValue() => value;
	}
}

namespace UnityEngine.UI { public class Button { } }

namespace TMPro
{
	public class TMP_InputField : UnityEngine.MonoBehaviour { public string text = ""; }

	public class TextMeshProUGUI : UnityEngine.MonoBehaviour { public string text = ""; }
}
