// Stand-in for UnityEngine rendering (Unity engine): cameras, renderers, materials, textures, sprites and particle systems as state only (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Cameras, renderers and particle systems here only hold state. The camera's projections
	/// always treat it as orthographic and unrotated, unlike Unity, which also handles perspective
	/// and rotation.
	/// </summary>
	public class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;   // a 2D project's camera
		public float orthographicSize { get; set; } = 5f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The first enabled camera tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			// Falls back to the first enabled camera with any tag, unlike Unity, which gives null
			// when no enabled camera is tagged MainCamera.
			get
			{
				Camera first = null;
				foreach (var go in StandIn.AllGameObjects())
				{
					if (go == null || !go.activeInHierarchy) continue;
					foreach (var cam in go.GetComponents<Camera>())
					{
						if (!cam.enabled) continue;
						if (go.tag == "MainCamera") return cam;
						if (first == null) first = cam;
					}
				}
				return first;
			}
		}

		// Orthographic projection centred on the camera (rotation ignored); z is the distance in front of it.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(c.x + (position.x * 2f - 1f) * w, c.y + (position.y * 2f - 1f) * h, c.z + position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(((position.x - c.x) / w + 1f) * 0.5f * Screen.width, ((position.y - c.y) / h + 1f) * 0.5f * Screen.height, position.z - c.z);
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			Shader s;
			// Any name yields a shader, created on first request, unlike Unity, which gives null
			// for a shader it cannot find.
			if (!shaders.TryGetValue(name, out s) || s == null) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }          // in pixels from the rect's bottom-left
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				var center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}

		// pivot is normalised (0..1) within rect.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;

		/// <summary>
		/// A zero-size box at the object's position, unlike Unity, where a renderer's bounds
		/// enclose what it draws.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])(value ?? new Material[0]).Clone(); instanced = false; } }

		// Unity gives this renderer its own copies of the materials on first access.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])shared.Clone(); }
			set { shared = (Material[])(value ?? new Material[0]).Clone(); instanced = true; }
		}

		void Instance()
		{
			if (instanced) return;
			instanced = true;
			for (int i = 0; i < shared.Length; i++) if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 size { get; set; }
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds b = sprite.bounds;
				Vector3 p = transform.position, s = transform.lossyScale;
				return new Bounds(new Vector3(p.x + b.center.x * s.x, p.y + b.center.y * s.y, p.z),
					new Vector3(b.size.x * Mathf.Abs(s.x), b.size.y * Mathf.Abs(s.y), 0f));
			}
		}
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	// Alive from Play (or, with playOnAwake, from when it is first looked at) for duration + startLifetime
	// in scaled time, or for ever while looping.
	public class ParticleSystem : Component
	{
		float duration = 5f, lifetime = 5f, emitEnd = -1f, aliveEnd = -1f;
		bool loop = true, playOnAwake = true, started;

		/// <summary>
		/// Only the timers set by Play decide the answer here, unlike Unity, which checks for live
		/// particles.
		/// </summary>
		public bool IsAlive(bool withChildren = true)
		{
			Autoplay();
			if (loop && aliveEnd >= 0f && emitEnd < 0f) return true;
			bool self = Time.time < aliveEnd;
			if (self || !withChildren) return self;
			foreach (var ps in GetComponentsInChildren<ParticleSystem>())
				if (ps != this && ps.IsAlive(false)) return true;
			return false;
		}

		public void Play() { started = true; emitEnd = loop ? -1f : Time.time + duration; aliveEnd = Time.time + duration + lifetime; }

		void Autoplay() { if (!started && playOnAwake) Play(); started = true; }
	}
}
