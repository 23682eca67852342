// Stand-ins for what Unity draws and plays (UnityEngine, UnityEngine.UI, UnityEngine.Video, TMPro) and for its
// Android Java bridge. Nothing is rendered or heard: these keep the values the game sets, sounds and videos
// are written to the log, and so is the Android intent that an app starts, as the stand-in phone's answer.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Component { }
	public class AudioClip : Object { }
	public class Material : Object
	{
		public Color color;
	}

	public class AudioSource : Component
	{
		public float volume = 1, pitch = 1;
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Debug.Log("Sound " + clip.name);
	}

	public class TrailRenderer : Component
	{
		public float time;
	}

	public class MeshRenderer : Component
	{
		public string sortingLayerName;
		public int sortingOrder;
	}

	public enum ParticleSystemSimulationSpace { Local, World }

	/// <summary>Each Play emits one particle where the system stands; there is no simulation.</summary>
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
		}

		public ParticleSystemSimulationSpace simulationSpace;
		public int maxParticles = 1000;
		public Vector3 startRotation3D;
		public bool isPlaying;
		List<Particle> particles = new List<Particle>();

		public void Play(bool withChildren = true)
		{
			isPlaying = true;
			if (particles.Count < maxParticles)
				particles.Add(new Particle { position = transform.position });
		}

		public void Stop(bool withChildren = true) => isPlaying = false;

		public int GetParticles(Particle[] buffer)
		{
			particles.CopyTo(0, buffer, 0, particles.Count);
			return particles.Count;
		}

		public void SetParticles(Particle[] buffer, int size) => particles = buffer.Take(size).ToList();
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		// Nothing is rendered, so there are no pixels to read or upload.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
	}

	public class AndroidJavaObject
	{
		protected readonly string className;
		readonly object[] args;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			this.args = args;
		}

		// setX(value) and putExtra(key, value) keep the value under its name.
		public T Call<T>(string method, params object[] args)
		{
			values[args.Length > 1 ? args[0].ToString() : method.Replace("set", "").ToLower()] = args[args.Length - 1];
			return (T)(object)this;
		}

		public void Call(string method, params object[] args) => Debug.Log("Android " + className + "." + method + " " + string.Join(", ", args));

		public override string ToString() => values.Count == 0 ? className + "(" + string.Join(", ", args) + ")" :
			className + "{" + string.Join(", ", values.Select(v => v.Key + "=" + v.Value)) + "}";
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		// Intent constants such as ACTION_SEND read android.intent.action.SEND; other fields are objects.
		public T GetStatic<T>(string field)
		{
			int i = field.IndexOf('_');
			return (T)(i < 0 ? new AndroidJavaObject(field) : (object)("android.intent." + field.Substring(0, i).ToLower() + "." + field.Substring(i + 1)));
		}

		public T CallStatic<T>(string method, params object[] args) => (T)(object)new AndroidJavaObject(className + "." + method, args);
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}

	public class Image : Component
	{
		public Sprite sprite;
		public void SetAllDirty() { }
	}
}

namespace UnityEngine.Video
{
	public class VideoPlayer : Component
	{
		public double time;
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
			Debug.Log("Video playing");
		}

		public void Stop() => isPlaying = false;
	}
}

namespace TMPro
{
	public class TextMeshPro : UnityEngine.Component
	{
		public string text;
	}
}
