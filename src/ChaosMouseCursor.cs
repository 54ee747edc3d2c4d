using Chaos.TransformExtensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's own mouse cursor: an image that follows the mouse in place of the system cursor.
/// It hides itself after hideDelay seconds without mouse movement or when a key is pressed, and
/// shows again when the mouse moves. Toggle(false) hands over to the system cursor.
/// Child (optional): "Cursor" (Image).
/// </summary>
public class ChaosMouseCursor : MonoBehaviour
{
	private static ChaosMouseCursor instance;

	public float hideDelay = 3f;

	private bool useCustomCursor = true;
	private bool hidden = true;
	private float idleTime;
	private Vector3 lastMousePosition;
	private Image cursorImage;

	/// <summary>
	/// True while no mouse cursor is shown, so menus ignore hover selections.
	/// </summary>
	public bool Hidden
	{
		get { return hidden; }
	}

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		cursorImage = transform.FindAndGet<Image>("Cursor");
		lastMousePosition = Input.mousePosition;
		SetHidden(true);
	}

	/// <summary>
	/// True uses this cursor (the system cursor is hidden); false uses the system cursor.
	/// </summary>
	public void Toggle(bool useCustom)
	{
		useCustomCursor = useCustom;
		SetHidden(hidden);
	}

	private void Update()
	{
		Vector3 mousePosition = Input.mousePosition;
		bool mouseUsed = mousePosition != lastMousePosition || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1);
		lastMousePosition = mousePosition;

		if (mouseUsed)
		{
			idleTime = 0f;
			if (hidden)
			{
				SetHidden(false);
			}
		}
		else if (!hidden)
		{
			idleTime += Time.unscaledDeltaTime;
			// A key other than the mouse buttons also hides it.
			bool otherInput = Input.anyKeyDown && !Input.GetMouseButton(0) && !Input.GetMouseButton(1);
			if (idleTime >= hideDelay || otherInput)
			{
				SetHidden(true);
			}
		}

		if (cursorImage != null)
		{
			cursorImage.rectTransform.position = mousePosition;
		}
	}

	private void SetHidden(bool hide)
	{
		hidden = hide;
		if (cursorImage != null)
		{
			cursorImage.enabled = useCustomCursor && !hidden;
		}
		Cursor.visible = !useCustomCursor && !hidden;
	}
}
