// Engine stand-in: audio and particles play nothing and keep the values set on them; WWW is a real
// HTTP GET or POST; there is no Java VM on this platform, so the Android bridge throws, as Unity's
// does off Android.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
		public int samples;
		public int channels = 1;
		public int frequency = 44100;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float time;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float panLevel = 1f;
		public float spatialBlend;
		public int priority = 128;
		[NonSerialized] bool playing;
		// The clips played, last one last.
		[NonSerialized] public readonly List<AudioClip> played = new List<AudioClip>();
		public bool isPlaying { get { return playing && isActiveAndEnabled; } }
		public void Play() { playing = true; played.Add(clip); }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void UnPause() { playing = true; }
		public void PlayOneShot(AudioClip c) { played.Add(c); }
		public void PlayOneShot(AudioClip c, float volumeScale) { played.Add(c); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public float size { get; set; }
			public float rotation { get; set; }
			public Color32 color { get; set; }
		}

		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startRotation;
		public float startLifetime = 5f;
		public float startDelay;
		public Color startColor = Color.white;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public bool loop = true;
		public bool playOnAwake = true;
		public float playbackSpeed = 1f;
		public float duration = 5f;
		public float gravityModifier;
		public int maxParticles = 1000;
		public ParticleSystemSimulationSpace simulationSpace;
		[NonSerialized] bool playing = true;
		[NonSerialized] Particle[] particles = new Particle[0];
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public bool isPaused { get { return false; } }
		public int particleCount { get { return particles.Length; } }
		public float time;
		public void Play() { playing = true; }
		public void Play(bool withChildren) { playing = true; }
		public void Stop() { playing = false; }
		public void Stop(bool withChildren) { playing = false; }
		public void Pause() { playing = false; }
		public void Clear() { particles = new Particle[0]; }
		public void Clear(bool withChildren) { Clear(); }
		public void Emit(int count) { }
		public void Simulate(float t) { }
		public int GetParticles(Particle[] target)
		{
			int n = Math.Min(target.Length, particles.Length);
			Array.Copy(particles, target, n);
			return n;
		}
		public void SetParticles(Particle[] source, int size)
		{
			particles = new Particle[Math.Min(size, source.Length)];
			Array.Copy(source, particles, particles.Length);
		}
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
		public static implicit operator Color32(Color c)
		{
			return new Color32((byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255f));
		}
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data
		{
			get
			{
				StringBuilder b = new StringBuilder();
				foreach (KeyValuePair<string, string> f in fields)
				{
					if (b.Length > 0) b.Append('&');
					b.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value ?? ""));
				}
				return Encoding.UTF8.GetBytes(b.ToString());
			}
		}
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	// A real HTTP request, done when answered; a coroutine that yields it waits until then.
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		// The requests not yet answered: while there are any, a frame takes its time (Engine.RunFrame).
		internal static int inFlight;

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			System.Threading.Interlocked.Increment(ref inFlight);
			System.Threading.Tasks.Task.Run(async () =>
			{
				try
				{
					HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
					if (postData != null)
					{
						req.Content = new ByteArrayContent(postData);
						req.Content.Headers.TryAddWithoutValidation("Content-Type", headers != null && headers.TryGetValue("Content-Type", out string ct) ? ct : "application/x-www-form-urlencoded");
					}
					if (headers != null)
						foreach (KeyValuePair<string, string> h in headers)
							if (h.Key != "Content-Type") req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					HttpResponseMessage res = await client.SendAsync(req);
					m_Bytes = await res.Content.ReadAsByteArrayAsync();
					if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
				catch (Exception e)
				{
					m_Error = e.InnerException?.Message ?? e.Message;
				}
				m_Done = true;
				System.Threading.Interlocked.Decrement(ref inFlight);
			});
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public float uploadProgress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public Texture2D texture { get { return new Texture2D(1, 1); } }
		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { throw new Exception("No Java VM on this platform: " + className); }
		protected AndroidJavaObject() { }
		public T Call<T>(string methodName, params object[] args) { throw new Exception("No Java VM on this platform"); }
		public void Call(string methodName, params object[] args) { throw new Exception("No Java VM on this platform"); }
		public T Get<T>(string fieldName) { throw new Exception("No Java VM on this platform"); }
		public T GetStatic<T>(string fieldName) { throw new Exception("No Java VM on this platform"); }
		public T CallStatic<T>(string methodName, params object[] args) { throw new Exception("No Java VM on this platform"); }
		public void CallStatic(string methodName, params object[] args) { throw new Exception("No Java VM on this platform"); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { throw new Exception("No Java VM on this platform: " + className); }
	}
}
