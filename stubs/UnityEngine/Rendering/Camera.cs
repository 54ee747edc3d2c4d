// Stands in for the engine's Camera: nothing is rendered; an orthographic view whose point conversions are real.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The enabled camera tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera cam in Object.FindObjectsOfType<Camera>())
				{
					if (!cam.enabled)
						continue;
					if (cam.CompareTag("MainCamera"))
						return cam;
					if (first == null)
						first = cam;
				}
				// Unlike Unity, whose main is null when no enabled camera is tagged MainCamera,
				// this falls back to the first enabled camera found.
				return first;
			}
		}

		public float orthographicSize { get; set; } = 5f;
		// Normalized viewport rectangle on the screen.
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }

		private float targetWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		private float targetHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		private float pixelWidth { get { return targetWidth * rect.width; } }
		private float pixelHeight { get { return targetHeight * rect.height; } }

		public float aspect
		{
			get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; }
		}

		/// <summary>
		/// An empty body. Unlike Unity, nothing is drawn and targetTexture is left untouched.
		/// </summary>
		public void Render()
		{
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(
				local.x / (2f * orthographicSize * aspect) + 0.5f,
				local.y / (2f * orthographicSize) + 0.5f,
				local.z);
		}

		private Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3(
				(position.x - 0.5f) * 2f * orthographicSize * aspect,
				(position.y - 0.5f) * 2f * orthographicSize,
				position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth + rect.x * targetWidth, v.y * pixelHeight + rect.y * targetHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 v = new Vector3(
				pixelWidth > 0f ? (position.x - rect.x * targetWidth) / pixelWidth : 0.5f,
				pixelHeight > 0f ? (position.y - rect.y * targetHeight) / pixelHeight : 0.5f,
				position.z);
			return ViewportToWorldPoint(v);
		}
	}
}
