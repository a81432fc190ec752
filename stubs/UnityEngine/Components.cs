// Stand-in for UnityEngine's Animator, AudioSource, Light, Camera, renderers, ParticleSystem and RectTransformUtility: they hold their values; nothing is drawn, heard or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Parameter values as the scripts last set them.
		readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

		public float speed { get; set; } = 1.0f;

		public void SetBool(string name, bool value) { m_parameters[name] = value; }
		public void SetFloat(string name, float value) { m_parameters[name] = value; }
		public void SetInteger(string name, int value) { m_parameters[name] = value; }
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_audioClip;
		[SerializeField] float m_Volume = 1.0f;
		[SerializeField] float m_Pitch = 1.0f;
		[SerializeField] bool m_Loop;

		public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }

		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class Light : Behaviour
	{
		[SerializeField] float m_Intensity = 1.0f;
		[SerializeField] Color m_Color = Color.white;

		public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	// A perspective camera looking along its transform's forward, over the whole Screen.
	public class Camera : Behaviour
	{
		[SerializeField] float m_FieldOfView = 60.0f;

		// The first enabled camera tagged "MainCamera" in the scene.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		float TanHalfFov { get { return (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); } }
		static float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1.0f; } }

		// x and y from 0 to 1 across the view, z the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
			float h = TanHalfFov;
			return new Vector3(0.5f + 0.5f * local.x / (z * h * Aspect), 0.5f + 0.5f * local.y / (z * h), local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float vx = Screen.width > 0 ? position.x / Screen.width : 0.5f, vy = Screen.height > 0 ? position.y / Screen.height : 0.5f;
			float h = TanHalfFov;
			var local = new Vector3((vx * 2.0f - 1.0f) * h * Aspect, (vy * 2.0f - 1.0f) * h, 1.0f);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			Vector3 p = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(p.x, p.y);
		}

		// The rect is taken to cover the whole screen, as a canvas does; the local point is measured from its centre.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (rect == null || Screen.width <= 0 || Screen.height <= 0) return false;
			Vector2 size = rect.sizeDelta;
			localPoint = new Vector2((screenPoint.x / Screen.width - 0.5f) * size.x, (screenPoint.y / Screen.height - 0.5f) * size.y);
			return true;
		}
	}

	public class Renderer : Component
	{
		[SerializeField] Material m_Material;
		[SerializeField] int m_SortingOrder;
		// The copy that .material made for this renderer alone.
		Material m_instance;

		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

		// This renderer's own copy of its material, made on first use (a blank one if it has none), as in Unity.
		public Material material
		{
			get
			{
				if (m_instance == null || !ReferenceEquals(m_instance, m_Material))
				{
					m_instance = m_Material != null ? new Material(m_Material) : new Material((Shader)null) { name = "Default-Material" };
					m_instance.name = m_instance.name + " (Instance)";
					m_Material = m_instance;
				}
				return m_instance;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		[SerializeField] Color m_Color = Color.white;

		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class TrailRenderer : Renderer
	{
		[SerializeField] float m_StartWidth = 1.0f;
		[SerializeField] float m_EndWidth = 1.0f;

		public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
		public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
	}
}
