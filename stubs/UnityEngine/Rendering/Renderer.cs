// Stand-in for Unity: Renderer and its kinds (state only; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool materialsCopied;

		public bool enabled { get; set; } = true;
		/// <summary>
		/// Unlike Unity, where this tells whether any camera sees the renderer, this stub only
		/// checks that the renderer is enabled and its object is active.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;
		/// <summary>
		/// This stub builds the bounds from the transform's position and lossy scale, whereas Unity
		/// gives the world bounds of what is drawn.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }

		// As in Unity, the first use of material(s) gives this renderer its own copies.
		public Material material
		{
			get { Material[] own = materials; if (own.Length == 0) { own = new Material[] { new Material((Shader)null) }; m_Materials = own; } return own[0]; }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get
			{
				if (!materialsCopied)
				{
					for (int i = 0; i < m_Materials.Length; i++)
						if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
					materialsCopied = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = (Material[])value.Clone(); materialsCopied = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform rootBone { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { if (m_Mesh == null) m_Mesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh(); return m_Mesh; } set { m_Mesh = value; sharedMesh = value; } }
	}

	public class LineRenderer : Renderer
	{
		// A new line has two points, as in Unity.
		readonly List<Vector3> points = new List<Vector3> { Vector3.zero, Vector3.zero };

		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public int positionCount { get { return points.Count; } set { SetVertexCount(value); } }

		public void SetVertexCount(int count)
		{
			while (points.Count < count) points.Add(Vector3.zero);
			if (points.Count > count) points.RemoveRange(count, points.Count - count);
		}
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public Vector3 GetPosition(int index) { return points[index]; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		/// <summary>
		/// Does nothing in this stub; Unity's Clear removes the trail's points.
		/// </summary>
		public void Clear() { }
	}

	public class Projector : Behaviour
	{
		public Material material { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 10f;
		public bool orthographic { get; set; }
		public float nearClipPlane { get; set; } = 0.1f;
		public float farClipPlane { get; set; } = 100f;
		public int ignoreLayers { get; set; }
	}
}
