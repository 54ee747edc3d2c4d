using UnityEngine;

/// <summary>
/// A spawn card (Arcana, MultiCard, Card) that shows an entity's sprite and then summons the
/// hidden object it wraps.
/// </summary>
public interface ICard
{
	void InitCardSettings(Entity entityScript = null, GameObject objRef = null, SpriteRenderer objSpriteRenderer = null,
		ElementType element = ElementType.Neutral, Vector3? objPos = null, int paletteIndexOverride = -1);
}
