// Stands in for UnityEngine's built-in components: colliders, camera and audio source (state only, nothing is drawn or heard).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 1f;
		public float fieldOfView { get; set; } = 60f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// 主攝影機：標籤為 MainCamera 的作用中攝影機
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.s_Live)
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}

		// 世界座標 → 螢幕像素（z 為到攝影機的距離）
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float hh = orthographic ? orthographicSize : Math.Max(v.z, 1e-5f) * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			float hw = hh * aspect;
			return new Vector3((v.x / hw + 1f) * 0.5f * Screen.width, (v.y / hh + 1f) * 0.5f * Screen.height, v.z);
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Here isPlaying stays true from Play until Stop, whatever the clip's length, whereas in
		/// Unity it turns false once a non-looping clip finishes.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}
}
