// Stand-in for the engine's rendering, animation, audio and particle types: renderers, materials,
// shaders, textures, render textures, cameras, lights, the Animator, audio clips and sources,
// particle systems, render settings and the PNG image conversion.
// A plain stand-in: every value set is kept, nothing is drawn. A render or a screenshot is a blank
// (opaque black) picture of the asked size; EncodeToPNG and LoadImage write and read real PNG data.
// The Animator keeps the state played and goes on by the transitions the host hands it; an
// AudioSource records its clips.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

	[Flags]
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
		Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static float fogStartDistance { get; set; }
	}

	public static class SystemInfo
	{
		// every format is supported here
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
		{
			return true;
		}
	}

	// ---- materials and renderers ----

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		// any name is found: the same Shader for the same name
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				found[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		internal readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Shader shader { get; set; }

		public Texture mainTexture
		{
			get { return f_texture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		// an unset colour reads white, as the engine's default shaders do
		public Color GetColor(string name)
		{
			Color c;
			return colors.TryGetValue(name, out c) ? c : Color.white;
		}

		public void SetColor(string name, Color value) { colors[name] = value; }

		public void SetFloat(string name, float value) { floats[name] = value; }

		public void SetTexture(string name, Texture value) { textures[name] = value; }

		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }

		// for tests: the texture set under a name, null when none
		internal Texture f_texture(string name)
		{
			Texture t;
			return textures.TryGetValue(name, out t) ? t : null;
		}
	}

	public class Renderer : Component
	{
		// the renderer's material slots; one blank material until the host sets others
		internal Material[] slots = { new Material(Shader.Find("Standard")) };
		// materials this renderer made its own copies of (by reading material / materials)
		internal HashSet<Material> owned = new HashSet<Material>();

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return slots.Length > 0 ? slots[0] : null; }
		}

		// reading gives this renderer its own copy of the first material, as the engine does
		public Material material
		{
			get
			{
				if (slots.Length == 0)
				{
					return null;
				}
				f_own(0);
				return slots[0];
			}
			set
			{
				if (slots.Length == 0)
				{
					slots = new Material[1];
				}
				slots[0] = value;
			}
		}

		// reading gives copies of every slot that is not yet its own, in a new array each time
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < slots.Length; i++)
				{
					f_own(i);
				}
				return (Material[])slots.Clone();
			}
			set { slots = (Material[])value.Clone(); }
		}

		void f_own(int i)
		{
			if (slots[i] != null && !owned.Contains(slots[i]))
			{
				slots[i] = new Material(slots[i]);
				slots[i].name = slots[i].name + " (Instance)";
				owned.Add(slots[i]);
			}
		}

		// a clone keeps its own copies of the materials the original owned; shared ones stay shared
		protected internal override void OnCloned()
		{
			base.OnCloned();
			slots = (Material[])slots.Clone();
			HashSet<Material> was = owned;
			owned = new HashSet<Material>();
			for (int i = 0; i < slots.Length; i++)
			{
				if (slots[i] != null && was.Contains(slots[i]))
				{
					slots[i] = new Material(slots[i]);
					owned.Add(slots[i]);
				}
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Dictionary<int, float> blend_weights = new Dictionary<int, float>();

		public void SetBlendShapeWeight(int index, float value) { blend_weights[index] = value; }

		// for tests: the weight last set on a blend shape, 0 when never set
		internal float blend_shape_weight(int index)
		{
			float w;
			return blend_weights.TryGetValue(index, out w) ? w : 0f;
		}

		protected internal override void OnCloned()
		{
			base.OnCloned();
			blend_weights = new Dictionary<int, float>(blend_weights);
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
		public Sprite sprite { get; set; }
	}

	public class Sprite : Object
	{
	}

	public class TextMesh : Component
	{
		public string text { get; set; }
	}

	// ---- textures ----

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		// RGBA32, rows from the bottom up as the engine keeps them
		internal byte[] pixels;
		internal TextureFormat format;

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			f_resize(width, height);
		}

		internal void f_resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new byte[w * h * 4];
		}

		// for tests: one pixel, x from the left, y from the bottom
		internal Color32 pixel(int x, int y)
		{
			int i = (y * width + x) * 4;
			return new Color32(pixels[i], pixels[i + 1], pixels[i + 2], pixels[i + 3]);
		}

		// uploads to the graphics card in the engine; nothing to do here
		public void Apply()
		{
		}

		// copies from RenderTexture.active (or the screen), which is always blank: opaque black
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int sw = (int)source.width;
			int sh = (int)source.height;
			for (int y = 0; y < sh; y++)
			{
				for (int x = 0; x < sw; x++)
				{
					int tx = destX + x;
					int ty = destY + y;
					if (tx < 0 || ty < 0 || tx >= width || ty >= height)
					{
						continue;
					}
					int i = (ty * width + tx) * 4;
					pixels[i] = 0;
					pixels[i + 1] = 0;
					pixels[i + 2] = 0;
					pixels[i + 3] = 255;
				}
			}
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		internal int depth;
		internal RenderTextureFormat format;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public int antiAliasing { get; set; } = 1;

		// frees the card's memory in the engine; nothing to do here
		public void Release()
		{
		}
	}

	// Real PNG files: 8-bit grey, RGB or RGBA, not interlaced.
	public static class ImageConversion
	{
		static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static uint[] crc_table;

		// an RGB24 texture is written as RGB, any other as RGBA
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			int w = tex.width;
			int h = tex.height;
			int bpp = tex.format == TextureFormat.RGB24 ? 3 : 4;
			byte[] raw = new byte[h * (1 + w * bpp)];
			int o = 0;
			for (int y = h - 1; y >= 0; y--)
			{
				raw[o++] = 0;
				for (int x = 0; x < w; x++)
				{
					int i = (y * w + x) * 4;
					for (int c = 0; c < bpp; c++)
					{
						raw[o++] = tex.pixels[i + c];
					}
				}
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				z.Write(raw, 0, raw.Length);
			}
			byte[] ihdr = new byte[13];
			f_put32(ihdr, 0, (uint)w);
			f_put32(ihdr, 4, (uint)h);
			ihdr[8] = 8;
			ihdr[9] = (byte)(bpp == 3 ? 2 : 6);
			MemoryStream png = new MemoryStream();
			png.Write(signature, 0, 8);
			f_chunk(png, "IHDR", ihdr);
			f_chunk(png, "IDAT", packed.ToArray());
			f_chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// replaces the texture with the image, at the image's size; false when the data is no PNG
		// this stand-in reads
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			try
			{
				return f_decode(tex, data);
			}
			catch (Exception)
			{
				return false;
			}
		}

		static bool f_decode(Texture2D tex, byte[] data)
		{
			for (int i = 0; i < 8; i++)
			{
				if (data[i] != signature[i])
				{
					return false;
				}
			}
			int w = 0, h = 0, channels = 0;
			MemoryStream idat = new MemoryStream();
			int p = 8;
			while (true)
			{
				int len = (int)f_get32(data, p);
				string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
				if (len < 0 || p + 12 + len > data.Length || f_get32(data, p + 8 + len) != f_crc(data, p + 4, len + 4))
				{
					return false;
				}
				if (type == "IHDR")
				{
					w = (int)f_get32(data, p + 8);
					h = (int)f_get32(data, p + 12);
					byte depth = data[p + 16];
					byte color = data[p + 17];
					channels = color == 0 ? 1 : color == 2 ? 3 : color == 6 ? 4 : 0;
					if (depth != 8 || channels == 0 || data[p + 20] != 0 || w <= 0 || h <= 0)
					{
						return false;
					}
				}
				else if (type == "IDAT")
				{
					idat.Write(data, p + 8, len);
				}
				else if (type == "IEND")
				{
					break;
				}
				p += 12 + len;
			}
			if (channels == 0)
			{
				return false;
			}
			idat.Position = 0;
			MemoryStream raw_stream = new MemoryStream();
			using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
			{
				z.CopyTo(raw_stream);
			}
			byte[] raw = raw_stream.ToArray();
			int stride = w * channels;
			if (raw.Length < h * (stride + 1))
			{
				return false;
			}
			byte[] prev = new byte[stride];
			byte[] cur = new byte[stride];
			byte[] rgba = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
			{
				int row = y * (stride + 1);
				byte filter = raw[row];
				for (int x = 0; x < stride; x++)
				{
					int a = x >= channels ? cur[x - channels] : 0;
					int b = prev[x];
					int c = x >= channels ? prev[x - channels] : 0;
					int v = raw[row + 1 + x];
					switch (filter)
					{
						case 0: break;
						case 1: v += a; break;
						case 2: v += b; break;
						case 3: v += (a + b) / 2; break;
						case 4: v += f_paeth(a, b, c); break;
						default: return false;
					}
					cur[x] = (byte)v;
				}
				// the image's top row is the texture's last
				int o = (h - 1 - y) * w * 4;
				for (int x = 0; x < w; x++)
				{
					int s = x * channels;
					rgba[o + x * 4] = cur[s];
					rgba[o + x * 4 + 1] = channels == 1 ? cur[s] : cur[s + 1];
					rgba[o + x * 4 + 2] = channels == 1 ? cur[s] : cur[s + 2];
					rgba[o + x * 4 + 3] = channels == 4 ? cur[s + 3] : (byte)255;
				}
				byte[] t = prev;
				prev = cur;
				cur = t;
			}
			tex.width = w;
			tex.height = h;
			tex.pixels = rgba;
			// PNG files load as ARGB32, as the engine does
			tex.format = TextureFormat.ARGB32;
			return true;
		}

		static int f_paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a);
			int pb = Math.Abs(p - b);
			int pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc)
			{
				return a;
			}
			return pb <= pc ? b : c;
		}

		static void f_chunk(MemoryStream s, string type, byte[] body)
		{
			byte[] c = new byte[12 + body.Length];
			f_put32(c, 0, (uint)body.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, c, 4);
			Array.Copy(body, 0, c, 8, body.Length);
			f_put32(c, 8 + body.Length, f_crc(c, 4, body.Length + 4));
			s.Write(c, 0, c.Length);
		}

		// CRC-32 of the PNG specification (reflected, polynomial 0xEDB88320)
		static uint f_crc(byte[] buf, int start, int len)
		{
			if (crc_table == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					t[n] = c;
				}
				crc_table = t;
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = start; i < start + len; i++)
			{
				crc = crc_table[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}

		static void f_put32(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static uint f_get32(byte[] b, int at)
		{
			return (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]);
		}
	}

	// ---- cameras and lights ----

	public class Camera : Behaviour
	{
		// the engine's default near plane, where ScreenPointToRay starts its rays
		internal const float near_clip = 0.3f;
		// the camera being rendered, for Camera.current; Render() draws nothing, so it stays null
		// unless the host sets it around the render callbacks it delivers
		internal static Camera rendering;

		public int cullingMask { get; set; } = -1;
		public DepthTextureMode depthTextureMode { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }

		// the first enabled camera on an active object tagged "MainCamera"
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.live)
				{
					if (!go.activeInHierarchy || go.tag != "MainCamera")
					{
						continue;
					}
					foreach (Component c in go.components)
					{
						Camera cam = c as Camera;
						if (cam != null && cam.enabled)
						{
							return cam;
						}
					}
				}
				return null;
			}
		}

		public static Camera current
		{
			get { return rendering != null ? rendering : main; }
		}

		// nothing is drawn: the target stays a blank picture
		public void Render()
		{
		}

		// the camera's pixel rectangle on the screen, or on its target texture
		void f_pixel_rect(out float px, out float py, out float pw, out float ph)
		{
			float sw = targetTexture != null ? targetTexture.width : Screen.width;
			float sh = targetTexture != null ? targetTexture.height : Screen.height;
			px = rect.x * sw;
			py = rect.y * sh;
			pw = rect.width * sw;
			ph = rect.height * sh;
		}

		// pinhole camera: through the screen point from the near plane, along the view
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float px, py, pw, ph;
			f_pixel_rect(out px, out py, out pw, out ph);
			float tan_half = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float nx = (pos.x - px) / pw * 2f - 1f;
			float ny = (pos.y - py) / ph * 2f - 1f;
			Vector3 local = new Vector3(nx * tan_half * pw / ph, ny * tan_half, 1f);
			Vector3 dir = transform.rotation * local;
			return new Ray(transform.position + dir * near_clip, dir);
		}

		// for the host: the screen point a world point shows at, the inverse of ScreenPointToRay
		internal Vector3 f_screen_point(Vector3 world)
		{
			float px, py, pw, ph;
			f_pixel_rect(out px, out py, out pw, out ph);
			float tan_half = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			float nx = local.x / local.z / (tan_half * pw / ph), ny = local.y / local.z / tan_half;
			return new Vector3(px + (nx + 1f) * 0.5f * pw, py + (ny + 1f) * 0.5f * ph, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 pos)
		{
			float px, py, pw, ph;
			f_pixel_rect(out px, out py, out pw, out ph);
			return new Vector3((pos.x - px) / pw, (pos.y - py) / ph, pos.z);
		}
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public class Projector : Behaviour
	{
	}

	public class WindZone : Component
	{
		public float windMain { get; set; } = 1f;
	}

	// ---- animation ----

	// What the Animator has: per layer the state last played and the seconds since. Clips are taken
	// to last 1 second, so normalizedTime is the seconds elapsed (plus a CrossFade's offset).
	// Triggers and floats are recorded, they drive no transitions here.
	public class Animator : Behaviour
	{
		class layer_state
		{
			internal string name;
			internal float time;
		}

		Dictionary<int, layer_state> layers = new Dictionary<int, layer_state>();
		// for the host: the controller's transitions, as an asset holds them; a state named here
		// goes on to its next state when its clip ends (a clip lasts 1 s here)
		internal Dictionary<string, string> transitions;

		// Playing the state that a layer already plays, with no time given, keeps it going as the
		// engine does; a CrossFade with a normalizedTimeOffset restarts it at that offset.
		void f_play(string state, int layer, float offset)
		{
			if (layer < 0)
			{
				layer = 0;
			}
			layer_state ls;
			if (!layers.TryGetValue(layer, out ls))
			{
				ls = new layer_state();
				layers[layer] = ls;
			}
			else if (ls.name == state && float.IsNegativeInfinity(offset))
			{
				return;
			}
			ls.name = state;
			ls.time = float.IsNegativeInfinity(offset) ? 0f : offset;
		}

		public void Play(string stateName, int layer = -1)
		{
			f_play(stateName, layer, float.NegativeInfinity);
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			f_play(stateName, layer, normalizedTimeOffset);
		}

		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1)
		{
			f_play(stateName, layer, float.NegativeInfinity);
		}

		// the controller's parameters: no transition here takes one
		public void SetTrigger(string name) { }

		public void SetFloat(string name, float value) { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			layer_state ls;
			if (!layers.TryGetValue(layerIndex, out ls))
			{
				return new AnimatorStateInfo();
			}
			return new AnimatorStateInfo(ls.name, ls.time);
		}

		// transitions finish at once here
		public bool IsInTransition(int layerIndex) { return false; }

		// advances every layer by deltaTime seconds
		public void Update(float deltaTime)
		{
			foreach (layer_state ls in layers.Values)
			{
				ls.time += deltaTime;
				string next;
				if (ls.time >= 1f && transitions != null && transitions.TryGetValue(ls.name, out next))
				{
					ls.name = next;
					ls.time = 0f;
				}
			}
		}

		// the engine runs this each frame while the Animator is enabled on an active object
		protected internal override void OnEngineFrame()
		{
			Update(Time.deltaTime);
		}

		protected internal override void OnCloned()
		{
			base.OnCloned();
			Dictionary<int, layer_state> was = layers;
			layers = new Dictionary<int, layer_state>();
			foreach (KeyValuePair<int, layer_state> kv in was)
			{
				layers[kv.Key] = new layer_state { name = kv.Value.name, time = kv.Value.time };
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		float time;

		internal AnimatorStateInfo(string name, float time)
		{
			this.name = name;
			this.time = time;
		}

		public float normalizedTime { get { return time; } }

		// Tags live in the animator controller, which is not here. Instead a tag matches when its
		// word, after a "tag_" prefix and without underscores, is in the lower-case state name after
		// the '|': "tag_idle" matches "Rig|Idle" and "metarig|SitBenchIdle", "swim_idle" matches
		// "metarig|SwimIdle".
		public bool IsTag(string tag)
		{
			if (name == null)
			{
				return false;
			}
			string word = tag.StartsWith("tag_") ? tag.Substring(4) : tag;
			word = word.Replace("_", "").ToLowerInvariant();
			return name.Substring(name.IndexOf('|') + 1).ToLowerInvariant().Contains(word);
		}
	}

	// ---- audio ----

	public class AudioClip : Object
	{
		// seconds; a blank clip has none
		internal float length;
	}

	public class AudioSource : Behaviour
	{
		float play_start;
		bool playing;
		// for tests: the clip of the last Play(), and every PlayOneShot with its volume scale
		internal AudioClip last_played;
		internal List<(AudioClip clip, float volume)> one_shots = new List<(AudioClip clip, float volume)>();

		public AudioClip clip { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		// set by the scene: a looping source plays until it is stopped
		public bool loop { get; set; }

		// playing while the clip lasts, or until stopped when it loops
		public bool isPlaying
		{
			get { return playing && clip != null && (loop || clip.length > Time.time - play_start); }
		}

		// for the host: each sound as it starts, with its source
		internal static System.Action<AudioSource, AudioClip> started;

		public void Play()
		{
			started?.Invoke(this, clip);
			last_played = clip;
			play_start = Time.time;
			playing = true;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			started?.Invoke(this, clip);
			one_shots.Add((clip, volumeScale));
		}

		public void Stop()
		{
			playing = false;
		}

		protected internal override void OnCloned()
		{
			base.OnCloned();
			one_shots = new List<(AudioClip clip, float volume)>(one_shots);
		}
	}

	// ---- particles ----

	// Particles stay where they were emitted (they do not move or die); at most max_particles live.
	public class ParticleSystem : Component
	{
		internal const int max_particles = 1000;
		internal List<Particle> particles = new List<Particle>();
		internal float rate = 10f;
		internal bool loop = true;
		internal bool playing = true;

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return new MainModule(this); } }
		public int particleCount { get { return particles.Count; } }

		// n new particles at the system's position
		public void Emit(int count)
		{
			for (int i = 0; i < count && particles.Count < max_particles; i++)
			{
				Particle p = new Particle();
				p.position = transform.position;
				particles.Add(p);
			}
		}

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, this.particles.Count);
			this.particles.CopyTo(0, particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			this.particles = new List<Particle>(particles);
			this.particles.RemoveRange(size, this.particles.Count - size);
		}

		public void Play() { playing = true; }

		public void Stop() { playing = false; }

		protected internal override void OnCloned()
		{
			base.OnCloned();
			particles = new List<Particle>(particles);
		}

		// the modules are views: setting a value on a copy writes to the system
		public struct EmissionModule
		{
			ParticleSystem system;

			internal EmissionModule(ParticleSystem system) { this.system = system; }

			public MinMaxCurve rateOverTime
			{
				get { return system.rate; }
				set { system.rate = value.constant; }
			}
		}

		public struct MainModule
		{
			ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public bool loop
			{
				get { return system.loop; }
				set { system.loop = value; }
			}
		}

		public struct MinMaxCurve
		{
			internal float constant;

			public static implicit operator MinMaxCurve(float constant)
			{
				MinMaxCurve m = new MinMaxCurve();
				m.constant = constant;
				return m;
			}
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
		}
	}
}
