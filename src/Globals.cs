using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide constants and helpers: spawning prefabs, direction and circle arithmetic, physics
/// checks, scene checks and the language tables.
///
/// Directions: a rotation of 0 leaves a sprite pointing up (local +Y), and angles grow
/// counterclockwise, as the engine's z rotation does. So GetRotationVector(Vector2.right) is
/// (0, 0, -90).
/// </summary>
public static class Globals
{
	#region Constants

	/// <summary>
	/// Appended to the names of objects the level generator makes, so Room can find and remove
	/// them.
	/// </summary>
	public const string generatedPostfix = "_Generated";

	public const string AttackBoxKey = "AttackBox";

	// Object names that attacks target and that StatManager rewrites for allies, enemies and
	// free-for-all.
	public const string allyHBStr = "AllyHurtBox";
	public const string enemyHBStr = "EnemyHurtBox";
	public const string ffaHBStr = "FFAHurtBox";
	public const string allyFCStr = "AllyFloorContact";
	public const string enemyFCStr = "EnemyFloorContact";
	public const string ffaFCStr = "FFAFloorContact";

	public static readonly Color uiSelectedColor = Color.white;
	public static readonly Color uiNotSelectedColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public static readonly Color chaosRed = new Color(0.8f, 0.1f, 0.15f, 1f);
	public static readonly Color evadeColor = new Color(0.75f, 0.75f, 0.75f, 1f);
	public static readonly Color transparentColor = new Color(0f, 0f, 0f, 0f);

	public static readonly WaitForSeconds waitForOne = new WaitForSeconds(1f);
	public static readonly WaitForSeconds waitForHalf = new WaitForSeconds(0.5f);
	public static readonly WaitForSeconds waitForQuarter = new WaitForSeconds(0.25f);

	public static readonly Vector2 Vector2UpRight = new Vector2(1f, 1f);
	public static readonly Vector2 Vector2UpLeft = new Vector2(-1f, 1f);
	public static readonly Vector2 Vector2DownRight = new Vector2(1f, -1f);
	public static readonly Vector2 Vector2DownLeft = new Vector2(-1f, -1f);
	public static readonly Vector3 Vector3UpRight = new Vector3(1f, 1f, 0f);
	public static readonly Vector3 Vector3UpLeft = new Vector3(-1f, 1f, 0f);

	/// <summary>
	/// A local scale that mirrors on x.
	/// </summary>
	public static readonly Vector3 Vector3NegativeX = new Vector3(-1f, 1f, 1f);

	/// <summary>
	/// Euler angles that turn an up-pointing effect to point down.
	/// </summary>
	public static readonly Vector3 Vector3AngleDown = new Vector3(0f, 0f, 180f);

	/// <summary>
	/// The eight offsets around a point, clockwise from up.
	/// </summary>
	public static readonly Vector2[] Vector2DirectionalArray =
	{
		Vector2.up, Vector2UpRight, Vector2.right, Vector2DownRight,
		Vector2.down, Vector2DownLeft, Vector2.left, Vector2UpLeft
	};

	/// <summary>
	/// The relic a new player holds and the one given where no other can be (museum, unknown or
	/// cursed designated item).
	/// </summary>
	public static readonly string startingItemID = PlayerStartItem.staticID;

	/// <summary>
	/// The spells of a new player's loadout (PlayerData.ResetSkills), unlocked from the start.
	/// </summary>
	public static readonly string[] startingSkillIDList =
	{
		Player.WindSlashBasic.staticID,
		Player.DashState.staticID,
		Player.ShootFireArc.staticID,
		Player.ShootFireball.staticID
	};

	/// <summary>
	/// Spells whose signature form is unlocked from the start: the one in the new loadout's
	/// signature slot.
	/// </summary>
	public static readonly string[] startingOverdriveIDList =
	{
		Player.ShootFireball.staticID
	};

	#endregion

	#region Languages

	/// <summary>
	/// The languages the options menu cycles through, in that order.
	/// </summary>
	public static readonly List<ChaosLang> availableLangList = new List<ChaosLang>
	{
		ChaosLang.English,
		ChaosLang.Japanese,
		ChaosLang.Chinese,
		ChaosLang.Korean,
		ChaosLang.Spanish
	};

	/// <summary>
	/// The ending of each language's text files: TextManager and DialogManager append it to the
	/// asset path ("Assets/Data/UI/UITexts" + "_eng.json"). Zzyzx, the test language drawn at
	/// double size, reads the English files.
	/// </summary>
	public static readonly Dictionary<ChaosLang, string> langSubStrDict = new Dictionary<ChaosLang, string>
	{
		{ ChaosLang.English, "_eng.json" },
		{ ChaosLang.Japanese, "_jpn.json" },
		{ ChaosLang.Chinese, "_chs.json" },
		{ ChaosLang.Korean, "_kor.json" },
		{ ChaosLang.Spanish, "_spa.json" },
		{ ChaosLang.Zzyzx, "_eng.json" }
	};

	#endregion

	#region Materials

	private static Material spriteDiffuseMasked;
	private static Material paletteSwapMasked;

	public static Material SpriteDiffuseMasked
	{
		get { return spriteDiffuseMasked ?? (spriteDiffuseMasked = ChaosBundle.Get<Material>("Assets/Materials/SpriteDiffuseMasked.mat")); }
	}

	public static Material PaletteSwapMasked
	{
		get { return paletteSwapMasked ?? (paletteSwapMasked = ChaosBundle.Get<Material>("Assets/Materials/PaletteSwapMasked.mat")); }
	}

	#endregion

	#region Scenes

	/// <summary>
	/// True in the scenes of a run: the tier levels and the boss levels. An empty name means the
	/// loaded scene.
	/// </summary>
	public static bool InGameScene(string levelName = "")
	{
		if (string.IsNullOrEmpty(levelName))
			levelName = Application.loadedLevelName;

		return GameController.levelNameList.Contains(levelName) || levelName.Contains("BossLevel");
	}

	/// <summary>
	/// The tutorial scene, set in the museum.
	/// </summary>
	public static bool IsTutorial
	{
		get { return Application.loadedLevelName == "Tutorial"; }
	}

	public static bool IsMuseum
	{
		get { return IsTutorial; }
	}

	public static bool IsPvPScene
	{
		get { return Application.loadedLevelName.Contains("PvP"); }
	}

	#endregion

	#region Objects

	/// <summary>
	/// Instantiates the prefab under parent and returns its component T. With a position the
	/// copy is placed there in world space (turned by rotation, or the prefab's rotation);
	/// without one it keeps the prefab's local placement under parent.
	/// </summary>
	public static T ChaosInst<T>(this GameObject prefab, Transform parent = null, Vector3? position = null, Quaternion? rotation = null)
	{
		return ChaosInst(prefab, parent, position, rotation).GetComponent<T>();
	}

	public static GameObject ChaosInst(GameObject prefab, Transform parent = null, Vector3? position = null, Quaternion? rotation = null)
	{
		if (position.HasValue)
			return Object.Instantiate(prefab, position.Value, rotation ?? prefab.transform.rotation, parent);

		GameObject newObject = Object.Instantiate(prefab, parent);
		if (rotation.HasValue)
			newObject.transform.rotation = rotation.Value;

		return newObject;
	}

	/// <summary>
	/// The child of parent (or the scene root object, without a parent) with the given name,
	/// made when there is none.
	/// </summary>
	public static GameObject FindOrCreateGameObject(string objectName, Transform parent = null)
	{
		if (parent != null)
		{
			Transform child = parent.Find(objectName);
			if (child != null)
				return child.gameObject;
		}
		else
		{
			GameObject found = GameObject.Find(objectName);
			if (found != null && found.transform.parent == null)
				return found;
		}

		GameObject newObject = new GameObject(objectName);
		newObject.transform.SetParent(parent, false);

		return newObject;
	}

	#endregion

	#region Directions

	/// <summary>
	/// Euler angles that turn an up-pointing object to point along the vector.
	/// </summary>
	public static Vector3 GetRotationVector(Vector2 direction)
	{
		return new Vector3(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f);
	}

	public static Quaternion GetRotationQuaternion(this Vector2 direction)
	{
		return Quaternion.Euler(GetRotationVector(direction));
	}

	/// <summary>
	/// The vector turned a quarter turn, counterclockwise by default: (1, 0) gives (0, 1), or
	/// (0, -1) when counterClockwise is false.
	/// </summary>
	public static Vector2 GetPerpendicular(this Vector2 vector, bool counterClockwise = true)
	{
		return counterClockwise ? new Vector2(-vector.y, vector.x) : new Vector2(vector.y, -vector.x);
	}

	/// <summary>
	/// Point index of count evenly spaced points on the unit circle, counterclockwise from up.
	/// Any index works: it wraps round the circle, and -1 is the last point.
	/// </summary>
	public static Vector2 GetCirclePositionVector(int count, int index = -1)
	{
		return PointFromRotation(Vector2.zero, Vector2.up, 360f * index / count);
	}

	/// <summary>
	/// As GetCirclePositionVector with the circle turned so that point 0 lies along direction.
	/// </summary>
	public static Vector2 GetRotatedCircleVector(int count, int index, Vector2 direction)
	{
		return PointFromRotation(Vector2.zero, Vector2.up, GetRotationVector(direction).z + 360f * index / count);
	}

	/// <summary>
	/// The point turned round the pivot by the angle in degrees (counterclockwise).
	/// </summary>
	public static Vector2 PointFromRotation(Vector2 pivot, Vector2 point, float angle)
	{
		float radians = angle * Mathf.Deg2Rad;
		float cos = Mathf.Cos(radians);
		float sin = Mathf.Sin(radians);
		Vector2 offset = point - pivot;

		return pivot + new Vector2(offset.x * cos - offset.y * sin, offset.x * sin + offset.y * cos);
	}

	/// <summary>
	/// The angle in degrees at the pivot from the first point to the second, clockwise positive,
	/// between -180 and 180.
	/// </summary>
	public static float Vector3AngleWithPivot(Vector3 from, Vector3 pivot, Vector3 to)
	{
		Vector2 a = from - pivot;
		Vector2 b = to - pivot;

		return -Mathf.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// The facing the vector points to most (its larger axis); Neutral for a zero vector. With
	/// snap, a vector within 0.1 of a diagonal (after normalising) counts as sideways, as the
	/// player's input does.
	/// </summary>
	public static FacingDirection GetPrimaryDirection(Vector2 direction, bool snap = true)
	{
		if (direction == Vector2.zero)
			return FacingDirection.Neutral;

		Vector2 normalized = direction.normalized;
		float absX = Mathf.Abs(normalized.x);
		float absY = Mathf.Abs(normalized.y);

		if (absX >= absY || (snap && absY - absX <= 0.1f))
			return normalized.x < 0f ? FacingDirection.Left : FacingDirection.Right;

		return normalized.y < 0f ? FacingDirection.Down : FacingDirection.Up;
	}

	/// <summary>
	/// The unit vector along the vector's larger axis (Vector2.zero for a zero vector).
	/// </summary>
	public static Vector2 GetPrimaryCardinalVec(Vector2 direction)
	{
		switch (GetPrimaryDirection(direction, false))
		{
			case FacingDirection.Up: return Vector2.up;
			case FacingDirection.Down: return Vector2.down;
			case FacingDirection.Left: return Vector2.left;
			case FacingDirection.Right: return Vector2.right;
			default: return Vector2.zero;
		}
	}

	public static bool DirectionIsVert(FacingDirection direction)
	{
		return direction == FacingDirection.Up || direction == FacingDirection.Down;
	}

	/// <summary>
	/// Menu navigation from a move vector: its larger axis, or None inside the 0.3 dead range.
	/// </summary>
	public static InputDirection GetInputDirection(Vector2 moveVector)
	{
		if (moveVector.magnitude < 0.3f)
			return InputDirection.None;

		if (Mathf.Abs(moveVector.x) > Mathf.Abs(moveVector.y))
			return moveVector.x < 0f ? InputDirection.Left : InputDirection.Right;

		return moveVector.y < 0f ? InputDirection.Down : InputDirection.Up;
	}

	#endregion

	#region Physics

	/// <summary>
	/// True when no collider on the layer mask overlaps the circle: the spot is clear.
	/// </summary>
	public static bool CheckCircle(this Vector2 position, float radius, int layerMask)
	{
		return Physics2D.OverlapCircle(position, radius, layerMask) == null;
	}

	public static bool CheckCircle(this Vector3 position, float radius, int layerMask)
	{
		return CheckCircle((Vector2)position, radius, layerMask);
	}

	/// <summary>
	/// The end point, cut short at the first collider on the layer mask between start and end.
	/// </summary>
	public static Vector2 GetLinecastVector(this Vector2 start, Vector2 end, int layerMask)
	{
		RaycastHit2D hit = Physics2D.Linecast(start, end, layerMask);

		return hit.collider != null ? hit.point : end;
	}

	/// <summary>
	/// Where a circle of the radius moved from origin along direction stops: at the first
	/// collider on the layer mask, or distance along.
	/// </summary>
	public static Vector2 GetCirclecastVector(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
	{
		RaycastHit2D hit = Physics2D.CircleCast(origin, radius, direction, distance, layerMask);

		return hit.collider != null ? hit.centroid : origin + direction.normalized * distance;
	}

	#endregion

	#region Numbers

	public static bool RandBool
	{
		get { return Random.value < 0.5f; }
	}

	/// <summary>
	/// The remainder that is never negative: TrueMod(-1, 5) is 4.
	/// </summary>
	public static float TrueMod(float value, float modulus)
	{
		return ((value % modulus) + modulus) % modulus;
	}

	/// <summary>
	/// Ease in and out: 0 and 1 stay put, the middle moves fastest.
	/// </summary>
	public static float GetSmoothLerpValue(float t)
	{
		t = Mathf.Clamp01(t);

		return t * t * (3f - 2f * t);
	}

	/// <summary>
	/// The value's place between inStart and inEnd, carried onto outStart..outEnd and clamped
	/// there. For example (0.6, 1, 0.8, 0, 1) gives 0.5.
	/// </summary>
	public static float LerpWithRange(float inStart, float inEnd, float value, float outStart, float outEnd)
	{
		return Mathf.Lerp(outStart, outEnd, Mathf.InverseLerp(inStart, inEnd, value));
	}

	/// <summary>
	/// Seconds as "m:ss", or "h:mm:ss" with showHours; showHundredths adds ".ff".
	/// </summary>
	public static string TimeToString(float seconds, bool showHours = true, bool showHundredths = false)
	{
		if (seconds < 0f)
			seconds = 0f;

		int totalSeconds = (int)seconds;
		int hours = totalSeconds / 3600;
		int minutes = showHours ? (totalSeconds / 60) % 60 : totalSeconds / 60;
		int secs = totalSeconds % 60;

		string result = showHours
			? string.Format("{0}:{1:00}:{2:00}", hours, minutes, secs)
			: string.Format("{0}:{1:00}", minutes, secs);

		if (showHundredths)
			result += string.Format(".{0:00}", (int)((seconds - totalSeconds) * 100f));

		return result;
	}

	/// <summary>
	/// A colour from "#RRGGBB" or "#RRGGBBAA" (the # may be left out); null when the text is not
	/// one.
	/// </summary>
	public static Color? TryParseColor(string hex)
	{
		if (string.IsNullOrEmpty(hex))
			return null;

		if (hex[0] == '#')
			hex = hex.Substring(1);

		uint value;
		if ((hex.Length != 6 && hex.Length != 8) ||
			!uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out value))
			return null;

		if (hex.Length == 6)
			value = (value << 8) | 0xFF;

		return (Color)new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
	}

	#endregion

	#region Elements

	/// <summary>
	/// The element named by the text (any case); Neutral for an empty or unknown name.
	/// </summary>
	public static ElementType StrToElement(string elementName)
	{
		ElementType element;
		if (!string.IsNullOrEmpty(elementName) && System.Enum.TryParse(elementName, true, out element))
			return element;

		return ElementType.Neutral;
	}

	/// <summary>
	/// The element at the index in ElementType's order (Fire, Air, Earth, Lightning, Water,
	/// Chaos, ...), as the spell book lists them.
	/// </summary>
	public static ElementType IntToElement(int index)
	{
		return (ElementType)index;
	}

	#endregion
}
