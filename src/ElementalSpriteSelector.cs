/*
 * Chooses sprites by element. On Start, the element comes from the Entity on this object, or from
 * Level.element when there is none, unless forceElement keeps the preset one. Each variation's
 * SpriteRenderer then gets the sprite for that element, with a Neutral sprite as the fallback.
 */
using System;
using UnityEngine;

[Serializable]
public class ElementalSpriteSelector : MonoBehaviour
{
    public bool AssignSpriteOnStart = true;
    public ElementalSpriteVariation[] variations;
    public Entity parentEntity;
    public ElementType entityElement;
    public bool initialized;
    public bool forceElement;

    public void Start()
    {
        initialized = false;
        Initialize();
        if (!AssignSpriteOnStart)
        {
            return;
        }
        AssignSprite();
    }

    public void SetElement(ElementType element)
    {
        entityElement = element;
        AssignSprite();
    }

    public void Initialize()
    {
        parentEntity = GetComponent<Entity>();

        // With forceElement the preset element is kept and initialized stays false, so every
        // AssignSprite call runs this method again.
        if (forceElement)
        {
            return;
        }

        if (parentEntity != null)
        {
            entityElement = parentEntity.element;
        }
        else
        {
            entityElement = Level.element;
        }

        initialized = true;
    }

    public Sprite GetSpriteForVariation(int varIndex)
    {
        // GetSpriteOfElement dereferences the lookup result, so the variation needs a matching or
        // Neutral sprite.
        return variations[varIndex].GetSpriteOfElement(entityElement);
    }

    public void AssignSprite()
    {
        if (!initialized)
        {
            Initialize();
        }

        for (int i = 0; i < variations.Length; i++)
        {
            // if no variation is given just skip through
            if (variations[i].spriteObject == null || variations[i].spriteRenderer == null)
            {
                continue;
            }

            ElementalSprite eSprite = variations[i].GetElementalSprite(entityElement);
            if (eSprite == null)
            {
                continue;
            }

            variations[i].spriteRenderer.sprite = eSprite.sprite;
            // A zero local position leaves the renderer where it already is.
            if (eSprite.spriteLocalPos != Vector3.zero)
            {
                variations[i].spriteRenderer.transform.localPosition = eSprite.spriteLocalPos;
            }
        }
    }
}

[Serializable]
public class ElementalSpriteVariation
{
    public GameObject spriteObject;

    private SpriteRenderer _spriteRenderer;
    public SpriteRenderer spriteRenderer
    {
        get
        {
            if (_spriteRenderer == null)
            {
                // Fetched once from spriteObject and then cached.
                _spriteRenderer = spriteObject.GetComponent<SpriteRenderer>();
            }
            return _spriteRenderer;
        }
    }

    public ElementalSprite[] sprites;

    public Sprite GetSpriteOfElement(ElementType element)
    {
        return GetElementalSprite(element).sprite;
    }

    /// <summary>
    /// An exact element match is returned at once. Otherwise the last Neutral entry is returned, or
    /// null when there is no Neutral entry.
    /// </summary>
    public ElementalSprite GetElementalSprite(ElementType element)
    {
        ElementalSprite neutralSprite = null;

        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].element == element)
            {
                return sprites[i];
            }

            if (sprites[i].element == ElementType.Neutral)
            {
                neutralSprite = sprites[i];
            }
        }

        return neutralSprite;
    }
}

[Serializable]
public class ElementalSprite
{
    public ElementType element;
    public Sprite sprite;
    public Vector3 spriteLocalPos;
}
