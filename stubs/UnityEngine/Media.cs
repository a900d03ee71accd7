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
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		[NonSerialized] bool playing;
		// The clips played, last one last.
		[NonSerialized] public readonly List<AudioClip> played = new List<AudioClip>();
		/// <summary>
		/// isPlaying stays true after Play until Stop or deactivation, since nothing counts down
		/// the clip's length, unlike Unity, where it turns false when a clip that does not loop
		/// reaches its end.
		/// </summary>
		public bool isPlaying { get { return playing && isActiveAndEnabled; } }
		public void Play() { playing = true; played.Add(clip); }
		public void Stop() { playing = false; }
		/// <summary>
		/// The volumeScale argument is ignored here, while Unity scales the shot's volume by it.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale) { played.Add(c); }
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
		}

		public float startSpeed = 5f;
		public float startRotation;
		public float emissionRate = 10f;
		public int maxParticles = 1000;
		[NonSerialized] Particle[] particles = new Particle[0];
		public int GetParticles(Particle[] target)
		{
			int n = Math.Min(target.Length, particles.Length);
			Array.Copy(particles, target, n);
			return n;
		}
		/// <summary>
		/// Nothing emits, moves, ages or removes particles in this stub, so GetParticles hands back
		/// just what the last SetParticles stored, unlike Unity, which gives the live particles.
		/// </summary>
		public void SetParticles(Particle[] source, int size)
		{
			particles = new Particle[Math.Min(size, source.Length)];
			Array.Copy(source, particles, particles.Length);
		}
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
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
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		// The requests not yet answered: while there are any, a frame takes its time (Engine.RunFrame).
		internal static int inFlight;

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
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

		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
		/// <summary>
		/// Dispose neither stops a request still in flight nor lowers inFlight, unlike Unity, which
		/// aborts the download.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { throw new Exception("No Java VM on this platform: " + className); }
		protected AndroidJavaObject() { }
		public T Call<T>(string methodName, params object[] args) { throw new Exception("No Java VM on this platform"); }
		public T GetStatic<T>(string fieldName) { throw new Exception("No Java VM on this platform"); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { throw new Exception("No Java VM on this platform: " + className); }
	}
}
