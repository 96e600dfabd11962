// Stand-in for Unity's renderer-side types (Camera, Light, Projector, Renderer and its kinds, Material, Shader, textures,
// GL, Graphics, GUITexture, GUIText): state only, nothing is drawn. Camera projections are computed for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>What a camera clears before drawing.</summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2
	}

	/// <summary>The depth textures a camera makes.</summary>
	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1
	}

	/// <summary>Pixel format of a render texture.</summary>
	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		ARGBHalf = 2
	}

	/// <summary>Pixel format of a Texture2D.</summary>
	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5
	}

	/// <summary>Texture sampling filter.</summary>
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1
	}

	/// <summary>A shader, known by name only; every name is found and supported.</summary>
	public sealed class Shader : Object
	{
		private Shader() { }

		public bool isSupported { get { return true; } }

		public static Shader Find(string name_)
		{
			Shader s = new Shader();
			s.name = name_;
			return s;
		}

		public static void SetGlobalFloat(string propertyName_, float value_) { }
	}

	/// <summary>A material: its name (its shader's) and the property values set on it.</summary>
	public sealed class Material : Object
	{
		private Dictionary<string, float> _floats = new Dictionary<string, float>();
		private Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		private Dictionary<string, Matrix4x4> _matrices = new Dictionary<string, Matrix4x4>();
		/// <summary>The renderer (or other holder) this material is the per-object instance of.</summary>
		internal object _owner;

		public int renderQueue = 2000;
		public Vector2 mainTextureOffset;

		private Material() { }

		public Material(Shader shader_)
		{
			name = shader_ != null ? shader_.name : "";
			SetColor("_Color", Color.white);
		}

		/// <summary>A copy of another material, values included.</summary>
		public Material(Material source_)
		{
			name = source_.name;
			renderQueue = source_.renderQueue;
			mainTextureOffset = source_.mainTextureOffset;
			_floats = new Dictionary<string, float>(source_._floats);
			_vectors = new Dictionary<string, Vector4>(source_._vectors);
			_textures = new Dictionary<string, Texture>(source_._textures);
			_matrices = new Dictionary<string, Matrix4x4>(source_._matrices);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		/// <summary>True once the property has a value (no shader source is here to list its properties).</summary>
		public bool HasProperty(string propertyName_)
		{
			return _floats.ContainsKey(propertyName_) || _vectors.ContainsKey(propertyName_)
				|| _textures.ContainsKey(propertyName_) || _matrices.ContainsKey(propertyName_);
		}

		public void SetColor(string propertyName_, Color color_)
		{
			_vectors[propertyName_] = new Vector4(color_.r, color_.g, color_.b, color_.a);
		}
		public Color GetColor(string propertyName_)
		{
			Vector4 v;
			return _vectors.TryGetValue(propertyName_, out v) ? new Color(v.x, v.y, v.z, v.w) : new Color(0f, 0f, 0f, 0f);
		}

		public void SetVector(string propertyName_, Vector4 vector_) { _vectors[propertyName_] = vector_; }

		public void SetFloat(string propertyName_, float value_) { _floats[propertyName_] = value_; }
		public float GetFloat(string propertyName_)
		{
			float f;
			return _floats.TryGetValue(propertyName_, out f) ? f : 0f;
		}

		public void SetTexture(string propertyName_, Texture texture_) { _textures[propertyName_] = texture_; }

		public void SetMatrix(string propertyName_, Matrix4x4 matrix_) { _matrices[propertyName_] = matrix_; }

		/// <summary>Activates a pass for GL drawing: nothing to do here.</summary>
		public bool SetPass(int pass_) { return true; }

		/// <summary>The material a holder gives out from its `material` property: its own copy, made once.</summary>
		internal static Material InstanceFor(object owner_, Material shared_)
		{
			if (shared_ != null && shared_._owner == owner_) return shared_;
			Material m = shared_ != null ? new Material(shared_) : new Material(Shader.Find("Diffuse"));
			m.name = (shared_ != null ? shared_.name : "Default-Diffuse") + " (Instance)";
			m._owner = owner_;
			return m;
		}
	}

	/// <summary>Base of the textures: a size and a filter.</summary>
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	/// <summary>A texture with pixels held in memory; EncodeToPNG writes them as a real PNG.</summary>
	public sealed class Texture2D : Texture
	{
		private Color[] _pixels;
		private TextureFormat _format;

		private Texture2D() : this(1, 1) { }
		public Texture2D(int width_, int height_) : this(width_, height_, TextureFormat.ARGB32, true) { }
		public Texture2D(int width_, int height_, TextureFormat format_, bool mipmap_)
		{
			width = width_;
			height = height_;
			_format = format_;
			_pixels = new Color[width_ * height_];
		}

		public void SetPixel(int x_, int y_, Color color_)
		{
			if (x_ < 0 || y_ < 0 || x_ >= width || y_ >= height) return;
			_pixels[y_ * width + x_] = color_;
		}

		/// <summary>Uploads to the graphics card: nothing to do here.</summary>
		public void Apply() { }

		/// <summary>Reads the active render target; nothing is drawn, so the area reads opaque black.</summary>
		public void ReadPixels(Rect source_, int destX_, int destY_)
		{
			Color black = new Color(0f, 0f, 0f, 1f);
			for (int y = 0; y < (int)source_.height; y++)
			{
				for (int x = 0; x < (int)source_.width; x++) SetPixel(destX_ + x, destY_ + y, black);
			}
		}

		/// <summary>The pixels as a PNG file (8 bits a channel; RGB for RGB24, RGBA otherwise; rows top first).</summary>
		public byte[] EncodeToPNG()
		{
			bool alpha = _format != TextureFormat.RGB24;
			int channels = alpha ? 4 : 3;
			byte[] raw = new byte[height * (1 + width * channels)];
			int pos = 0;
			for (int row = height - 1; row >= 0; row--)
			{
				raw[pos++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color c = _pixels[row * width + x];
					raw[pos++] = ToByte(c.r);
					raw[pos++] = ToByte(c.g);
					raw[pos++] = ToByte(c.b);
					if (alpha) raw[pos++] = ToByte(c.a);
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)width);
			WriteBigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static byte ToByte(float v_) { return (byte)Math.Round(Mathf.Clamp01(v_) * 255f); }

		private static void WriteBigEndian(byte[] buffer_, int offset_, uint value_)
		{
			buffer_[offset_] = (byte)(value_ >> 24);
			buffer_[offset_ + 1] = (byte)(value_ >> 16);
			buffer_[offset_ + 2] = (byte)(value_ >> 8);
			buffer_[offset_ + 3] = (byte)value_;
		}

		private static void WriteChunk(Stream png_, string type_, byte[] data_)
		{
			byte[] chunk = new byte[12 + data_.Length];
			WriteBigEndian(chunk, 0, (uint)data_.Length);
			for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type_[i];
			Array.Copy(data_, 0, chunk, 8, data_.Length);
			WriteBigEndian(chunk, 8 + data_.Length, Crc32(chunk, 4, 4 + data_.Length));
			png_.Write(chunk, 0, chunk.Length);
		}

		private static uint Crc32(byte[] data_, int offset_, int count_)
		{
			uint crc = 0xFFFFFFFF;
			for (int i = offset_; i < offset_ + count_; i++)
			{
				crc ^= data_[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return crc ^ 0xFFFFFFFF;
		}
	}

	/// <summary>A render target: a size; nothing is drawn into it.</summary>
	public sealed class RenderTexture : Texture
	{
		/// <summary>The current render target (null: the screen).</summary>
		public static RenderTexture active;

		private RenderTexture() { }
		public RenderTexture(int width_, int height_, int depth_)
		{
			width = width_;
			height = height_;
		}
		public RenderTexture(int width_, int height_, int depth_, RenderTextureFormat format_) : this(width_, height_, depth_) { }

		public bool Create() { return true; }

		public static RenderTexture GetTemporary(int width_, int height_, int depthBuffer_) { return new RenderTexture(width_, height_, depthBuffer_); }

		public static void ReleaseTemporary(RenderTexture temp_) { DestroyImmediate(temp_); }
	}

	/// <summary>Immediate-mode drawing: accepted and dropped.</summary>
	public static class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void Begin(int mode_) { }
		public static void End() { }
		public static void TexCoord2(float x_, float y_) { }
		public static void MultiTexCoord2(int unit_, float x_, float y_) { }
		public static void MultiTexCoord3(int unit_, float x_, float y_, float z_) { }
		public static void Vertex3(float x_, float y_, float z_) { }
	}

	/// <summary>Blits: nothing is drawn; as in Unity, the destination becomes the active render target.</summary>
	public static class Graphics
	{
		public static void Blit(Texture source_, RenderTexture dest_, Material mat_) { RenderTexture.active = dest_; }
	}

	/// <summary>
	/// A camera: its settings and its projections (perspective or orthographic, over the whole screen or its target
	/// texture), computed from its transform. Nothing is rendered.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		private float _aspect = -1f;

		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		/// <summary>Half the view's height in orthographic mode (Unity's default; no scene sets another).</summary>
		private const float OrthographicSize = 5f;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public DepthTextureMode depthTextureMode;
		public RenderTexture targetTexture;

		/// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c._enabled && c.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}

		/// <summary>Unity 3's older name of main.</summary>
		public static Camera mainCamera { get { return main; } }

		/// <summary>The whole screen, or the whole target texture.</summary>
		public Rect pixelRect
		{
			get
			{
				return targetTexture != null ? new Rect(0f, 0f, targetTexture.width, targetTexture.height) : new Rect(0f, 0f, Screen.width, Screen.height);
			}
		}

		/// <summary>Width over height of the pixel rect, unless set.</summary>
		public float aspect
		{
			get
			{
				if (_aspect > 0f) return _aspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { _aspect = value; }
		}

		public void Render() { }
		public void SetReplacementShader(Shader shader_, string replacementTag_) { }
		public void ResetReplacementShader() { }

		/// <summary>Takes the other camera's settings, transform and layer, as Unity does.</summary>
		public void CopyFrom(Camera other_)
		{
			fieldOfView = other_.fieldOfView;
			nearClipPlane = other_.nearClipPlane;
			farClipPlane = other_.farClipPlane;
			orthographic = other_.orthographic;
			cullingMask = other_.cullingMask;
			clearFlags = other_.clearFlags;
			backgroundColor = other_.backgroundColor;
			depthTextureMode = other_.depthTextureMode;
			targetTexture = other_.targetTexture;
			_aspect = other_._aspect;
			transform.position = other_.transform.position;
			transform.rotation = other_.transform.rotation;
			gameObject.layer = other_.gameObject.layer;
		}

		/// <summary>Half extents of the view at one unit of depth (perspective) or in all (orthographic).</summary>
		private Vector2 HalfExtents()
		{
			float halfHeight = orthographic ? OrthographicSize : Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad);
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		/// <summary>Viewport point (x, y in 0..1, z = depth along the view) to the world.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position_)
		{
			Vector2 half = HalfExtents();
			float scale = orthographic ? 1f : position_.z;
			Vector3 local = new Vector3((position_.x * 2f - 1f) * half.x * scale, (position_.y * 2f - 1f) * half.y * scale, position_.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>World point to the viewport (x, y in 0..1 when in view; z = depth along the view).</summary>
		public Vector3 WorldToViewportPoint(Vector3 position_)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position_ - transform.position);
			Vector2 half = HalfExtents();
			float scale = orthographic ? 1f : local.z;
			return new Vector3((local.x / (half.x * scale) + 1f) * 0.5f, (local.y / (half.y * scale) + 1f) * 0.5f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position_) { return ViewportToWorldPoint(ScreenToViewportPoint(position_)); }

		public Vector3 WorldToScreenPoint(Vector3 position_) { return ViewportToScreenPoint(WorldToViewportPoint(position_)); }

		public Vector3 ScreenToViewportPoint(Vector3 position_)
		{
			Rect p = pixelRect;
			return new Vector3((position_.x - p.x) / p.width, (position_.y - p.y) / p.height, position_.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position_)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position_.x * p.width, p.y + position_.y * p.height, position_.z);
		}

		/// <summary>The ray from the near plane through the viewport point.</summary>
		public Ray ViewportPointToRay(Vector3 position_)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position_.x, position_.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : (origin - transform.position).normalized;
			return new Ray(origin, direction);
		}

		/// <summary>The ray from the near plane through the screen point (pixels, origin at the bottom left).</summary>
		public Ray ScreenPointToRay(Vector3 position_) { return ViewportPointToRay(ScreenToViewportPoint(position_)); }
	}

	/// <summary>A light: its on state and intensity.</summary>
	public sealed class Light : Behaviour
	{
		public float intensity = 1f;
	}

	/// <summary>A projector: its material and size.</summary>
	public sealed class Projector : Behaviour
	{
		private Material _material;

		public float orthographicSize = 10f;

		/// <summary>The projected material; one is made when none is set, as scenes (which would set it) are absent.</summary>
		public Material material
		{
			get
			{
				if (_material == null) _material = new Material(Shader.Find("Projector/Multiply"));
				return _material;
			}
			set { _material = value; }
		}
	}

	/// <summary>Base of the renderers: on state, material (per-renderer instance on access to `material`) and bounds.</summary>
	public class Renderer : Component
	{
		private bool _enabled = true;
		private bool _hasBounds;
		private Bounds _bounds;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		public Material sharedMaterial;

		/// <summary>This renderer's own copy of its material, made on first access (one is made if none is set).</summary>
		public Material material
		{
			get
			{
				Material m = Material.InstanceFor(this, sharedMaterial);
				sharedMaterial = m;
				return m;
			}
			set { sharedMaterial = value; }
		}

		/// <summary>World bounds: a unit box at the object's position unless set (no mesh is here to measure).</summary>
		public Bounds bounds
		{
			get { return _hasBounds ? _bounds : new Bounds(transform.position, Vector3.one); }
			set { _bounds = value; _hasBounds = true; }
		}
	}

	/// <summary>Renders a mesh.</summary>
	public class MeshRenderer : Renderer { }

	/// <summary>Renders a skinned mesh.</summary>
	public class SkinnedMeshRenderer : Renderer { }

	/// <summary>Renders a trail behind a moving object; time is the trail's length in seconds.</summary>
	public sealed class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	/// <summary>A screen-space image: texture, tint and pixel inset.</summary>
	public sealed class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;
	}

	/// <summary>A screen-space text: its string and its material.</summary>
	public sealed class GUIText : Behaviour
	{
		private Material _material;

		public string text = "";

		/// <summary>The font material; one is made on first access.</summary>
		public Material material
		{
			get
			{
				if (_material == null) _material = new Material(Shader.Find("GUI/Text Shader"));
				return _material;
			}
			set { _material = value; }
		}
	}

	/// <summary>Camera frustum tests.</summary>
	public static class GeometryUtility
	{
		/// <summary>The six planes of the camera's view (left, right, bottom, top, near, far), normals pointing in.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera_)
		{
			float n = camera_.nearClipPlane;
			float f = camera_.farClipPlane;
			Vector3 nbl = camera_.ViewportToWorldPoint(new Vector3(0f, 0f, n));
			Vector3 nbr = camera_.ViewportToWorldPoint(new Vector3(1f, 0f, n));
			Vector3 ntl = camera_.ViewportToWorldPoint(new Vector3(0f, 1f, n));
			Vector3 ntr = camera_.ViewportToWorldPoint(new Vector3(1f, 1f, n));
			Vector3 fbl = camera_.ViewportToWorldPoint(new Vector3(0f, 0f, f));
			Vector3 fbr = camera_.ViewportToWorldPoint(new Vector3(1f, 0f, f));
			Vector3 ftl = camera_.ViewportToWorldPoint(new Vector3(0f, 1f, f));
			Vector3 inside = camera_.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, (n + f) * 0.5f));
			return new Plane[]
			{
				InwardPlane(nbl, ntl, fbl, inside),
				InwardPlane(nbr, ntr, fbr, inside),
				InwardPlane(nbl, nbr, fbl, inside),
				InwardPlane(ntl, ntr, ftl, inside),
				InwardPlane(nbl, nbr, ntl, inside),
				InwardPlane(fbl, fbr, ftl, inside)
			};
		}

		private static Plane InwardPlane(Vector3 a_, Vector3 b_, Vector3 c_, Vector3 inside_)
		{
			Vector3 normal = Vector3.Cross(b_ - a_, c_ - a_).normalized;
			if (Vector3.Dot(normal, inside_ - a_) < 0f) normal = -normal;
			return new Plane(normal, a_);
		}

		/// <summary>True when the box is inside or crosses every plane.</summary>
		public static bool TestPlanesAABB(Plane[] planes_, Bounds bounds_)
		{
			foreach (Plane p in planes_)
			{
				Vector3 e = bounds_.extents;
				Vector3 farthest = bounds_.center + new Vector3(p.normal.x >= 0f ? e.x : -e.x, p.normal.y >= 0f ? e.y : -e.y, p.normal.z >= 0f ? e.z : -e.z);
				if (p.GetDistanceToPoint(farthest) < 0f) return false;
			}
			return true;
		}
	}

	/// <summary>The built-in shapes of GameObject.CreatePrimitive (only those the game makes).</summary>
	public enum PrimitiveType
	{
		Plane = 4
	}

	public partial class GameObject
	{
		/// <summary>A plane primitive: 10 x 10 units on its local XZ, a mesh renderer and a flat box collider.</summary>
		public static GameObject CreatePrimitive(PrimitiveType type_)
		{
			GameObject go = new GameObject(type_.ToString());
			go.AddComponent<MeshRenderer>();
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(10f, 0f, 10f);
			return go;
		}
	}

	public partial class Component
	{
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
	}

	public partial class GameObject
	{
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
	}
}
