// Stand-in for the Unity engine: time, screen, input, camera, assets, renderers, sound and particles.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Time {
		// Grows by each frame's time times timeScale, so a pause stops it.
		public static float time { get; internal set; }

		public static float timeScale = 1f;
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 780 by 600, unlike Unity, where these follow the real window.
		/// </summary>
		public static int width { get { return 780; } }

		public static int height { get { return 600; } }

		public static bool fullScreen;
	}

	public static class Application {
		// A player build: never the editor.
		public static bool isEditor { get { return false; } }

		public static int targetFrameRate;

		public static void Quit() { Engine.hasQuit = true; }
	}

	public static class QualitySettings {
		public static int vSyncCount;
	}

	public static class Cursor {
		public static bool visible = true;
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }

		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
	}

	public enum KeyCode { Space, Escape }

	// The host sets what the player did in this frame; the frame step clears it.
	public static class Input {
		static readonly HashSet<string> keysUp = new HashSet<string>();
		static readonly bool[] buttonsUp = new bool[3];
		static float wheel;

		public static Vector3 mousePosition { get; set; }

		public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }

		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key.ToString()); }

		public static bool GetKeyUp(string name) { return keysUp.Contains(name); }

		/// <summary>
		/// Only the scroll wheel axis gives a value, and every other name gives 0. Unity reads
		/// input for any defined axis and throws for an unknown name.
		/// </summary>
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? wheel : 0f; }

		public static void ReleaseButton(int button) { buttonsUp[button] = true; }

		// A KeyCode's name ("Space", "Escape") or a key's name ("1").
		public static void ReleaseKey(string name) { keysUp.Add(name); }

		public static void Scroll(float delta) { wheel = delta; }

		internal static void Clear() {
			keysUp.Clear();
			Array.Clear(buttonsUp, 0, buttonsUp.Length);
			wheel = 0f;
		}
	}

	// Orthographic, size 5: the 780 by 600 screen shows 13 by 10 world units around the camera.
	public class Camera : Behaviour {
		const float halfHeight = 5f;

		public static Camera main {
			get {
				// Found by the name Main Camera, while Unity's Camera.main looks for the
				// MainCamera tag.
				GameObject g = Engine.scene.Find(o => o.name == "Main Camera" && o.activeInHierarchy && o.GetComponent<Camera>() != null);
				return g == null ? null : g.GetComponent<Camera>();
			}
		}

		static float halfWidth { get { return halfHeight * Screen.width / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }

		public Vector3 ViewportToWorldPoint(Vector3 v) {
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x * 2f - 1f) * halfWidth, c.y + (v.y * 2f - 1f) * halfHeight, c.z + v.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / halfWidth + 1f) / 2f * Screen.width, ((p.y - c.y) / halfHeight + 1f) / 2f * Screen.height, p.z - c.z);
		}
	}

	public class Material : Object {
		public Color color = Color.white;

		public Material() { }

		public Material(Material source) {
			name = source.name;
			color = source.color;
		}
	}

	public class Texture : Object { }

	public class AudioClip : Object { }

	public class Font : Object { }

	public static class Resources {
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// The same path gives the same asset; a prefab is a blank placeholder outside the scene.
		public static Object Load(string path) {
			Object asset;
			if (!assets.TryGetValue(path, out asset)) {
				if (path.StartsWith("Materials/")) {
					asset = new Material();
				}
				else if (path.StartsWith("Sounds/")) {
					asset = new AudioClip();
				}
				else if (path.StartsWith("Images/")) {
					asset = new Texture();
				}
				else {
					GameObject prefab = new GameObject(path, false);
					prefab.AddComponent<MeshRenderer>();
					prefab.AddComponent<ParticleSystem>();
					asset = prefab;
				}
				asset.name = path.Substring(path.LastIndexOf('/') + 1);
				assets[path] = asset;
			}
			return asset;
		}

		public static Object GetBuiltinResource(Type type, string path) {
			Object asset = (Object)Activator.CreateInstance(type);
			asset.name = path;
			return asset;
		}

		/// <summary>
		/// Does nothing and returns nothing, unlike Unity's, which starts an unload and returns its
		/// AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public class Renderer : Component {
		Material shared = new Material();
		bool isOwn;

		// Each renderer's own copy, made on first use, as Unity's Renderer.material.
		public Material material {
			get {
				if (!isOwn) {
					shared = new Material(shared);
					isOwn = true;
				}
				return shared;
			}
			set {
				shared = value;
				isOwn = false;
			}
		}

		internal override void OnCloned() { isOwn = false; }
	}

	public class MeshRenderer : Renderer { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		// Nothing is heard: a source that was played stays playing.
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
	}

	// Holds its settings and particles; nothing is emitted.
	public class ParticleSystem : Component {
		MinMaxGradient startColor = new MinMaxGradient(Color.white);
		MinMaxCurve startSpeed = 5f;
		MinMaxCurve rateOverTime = 10f;
		Particle[] particles = new Particle[0];

		public MainModule main { get { return new MainModule(this); } }

		public EmissionModule emission { get { return new EmissionModule(this); } }

		public int particleCount { get { return particles.Length; } }

		public int GetParticles(Particle[] into) {
			int count = Math.Min(into.Length, particles.Length);
			Array.Copy(particles, into, count);
			return count;
		}

		public void SetParticles(Particle[] from, int size) {
			particles = new Particle[size];
			Array.Copy(from, particles, size);
		}

		public struct MainModule {
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public MinMaxGradient startColor { get { return system.startColor; } set { system.startColor = value; } }

			public MinMaxCurve startSpeed { get { return system.startSpeed; } set { system.startSpeed = value; } }
		}

		public struct EmissionModule {
			readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system) { this.system = system; }

			public MinMaxCurve rateOverTime { get { return system.rateOverTime; } set { system.rateOverTime = value; } }
		}

		public struct MinMaxGradient {
			public Color colorMin, colorMax;

			public MinMaxGradient(Color color) : this(color, color) { }

			public MinMaxGradient(Color min, Color max) {
				colorMin = min;
				colorMax = max;
			}

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct MinMaxCurve {
			public float constant;

			public MinMaxCurve(float constant) { this.constant = constant; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct Particle {
			public Color32 startColor;
		}
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour {
		public RenderMode renderMode;
	}

	public enum TextAnchor { UpperLeft, MiddleCenter }
}
