/*
 * Spawns four Card objects around a point at stopwatch intervals and waits for all their spawn
 * animations to finish. It then flips them one per interval and, once all flips finish, sets every
 * card to summon. Update moves through these phases with cardsSpawned and flipStarted, restarting
 * the same spawnStopwatchID for the flip phase. cardIndex counts cards during spawning and again
 * during flipping. InitCardSettings must be called before the first Update spawns a card, since
 * Spawn reads the stored entity, object, renderer, element and position.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class MultiCard : MonoBehaviour, ICard
{
    public static GameObject _prefab;
    public static string[] validEnemies = { "Coffin", "MovingStatue", "SuperArcher", "SuperBlob", "SuperLancer", "SuperKnight", "SuperMage", "SuperRogue", "SuperSummoner" };

    private Card[] cards;
    private int cardIndex;
    /// <summary>
    /// cardCount sizes cards and must not exceed the four spawnPositions entries.
    /// </summary>
    private int cardCount = 4;
    private bool cardsSpawned;
    private bool sheenStarted;
    private bool flipStarted;
    private bool summonStarted;
    private int spawnStopwatchID = -1;
    private Entity entityScript;
    public ElementType element;
    public GameObject objRef;
    private Vector3? objPos;
    private SpriteRenderer objSpriteRenderer;
    private int paletteIndexOverride = -1;

    /// <summary>
    /// Offsets indexed by cardIndex: card 0 upper left, 1 lower right, 2 upper right, 3 lower left.
    /// </summary>
    private Vector3[] spawnPositions = new Vector3[] { new Vector3(-0.875f, 3.0f, 0.0f), new Vector3(0.875f, 0.0f, 0.0f), new Vector3(0.875f, 3.0f, 0.0f), new Vector3(-0.875f, 0.0f, 0.0f) };

    // Prefabs
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Cards/MultiCard.prefab");
            }
            return _prefab;
        }
    }

    // Unity Functions
    public void Awake()
    {
        cards = new Card[cardCount];
        // Each Ready from this interval stopwatch spawns the next card. Done ends the spawn phase.
        spawnStopwatchID = ChaosStopwatch.Begin(0.0f, true, 0.1f, cardCount);
    }

    public void Update()
    {
        // Spawn Cards
        if (!cardsSpawned)
        {
            switch (ChaosStopwatch.CheckInterval(spawnStopwatchID))
            {
                case StopwatchState.Ready:
                    // With no position given, cards spawn around the world origin.
                    Spawn(objPos ?? Vector3.zero);
                    break;
                case StopwatchState.Done:
                    cardsSpawned = true;
                    break;
            }
        }
        else if (cardsSpawned)
        {
            if (!flipStarted)
            {
                // A missing card counts as finished, so a destroyed card cannot stall the
                // sequence.
                int playedIndex = 0;
                for (int i = 0; i < cards.Length; i++)
                {
                    if (cards[i] == null || cards[i].anim.AnimPlayed())
                    {
                        playedIndex++;
                    }
                }

                if (playedIndex == cardCount)
                {
                    flipStarted = true;
                    cardIndex = 0;
                    // cardIndex returns to 0 so the flip ticks walk the cards in spawn order.
                    spawnStopwatchID = ChaosStopwatch.Begin(0.0f, true, 0.1f, cardCount);
                }
            }
            else
            {
                switch (ChaosStopwatch.CheckInterval(spawnStopwatchID))
                {
                    case StopwatchState.Ready:
                        // Each Ready tick flips the next card; more ticks than cards would overrun
                        // the array.
                        cards[cardIndex].autoPlayFlip = true;
                        cardIndex++;
                        break;
                    case StopwatchState.Done:
                        int playedIndex = 0;
                        for (int i = 0; i < cards.Length; i++)
                        {
                            if (cards[i] == null || cards[i].anim.AnimPlayed())
                            {
                                playedIndex++;
                            }
                        }

                        // Summon waits until every remaining card's flip animation has finished.
                        if (playedIndex == cardCount)
                        {
                            summonStarted = true;

                            for (int i = 0; i < cards.Length; i++)
                            {
                                if (cards[i] == null) continue;

                                cards[i].autoPlaySummon = true;
                                // Restores normal speed after the 1.33 spawn speed set in Spawn.
                                cards[i].anim.speed = 1.0f;
                            }
                        }
                        break;
                }
            }
        }
    }

    // Class Functions
    public void Spawn(Vector3 position)
    {
        // Uses cardIndex for both the offset and the array slot, then increments it. A call beyond
        // cardCount throws IndexOutOfRangeException.
        Card newCard = Instantiate(Card.Prefab, position + spawnPositions[cardIndex], Quaternion.identity).GetComponent<Card>();
        newCard.objRef = objRef;
        newCard.anim.speed = 1.33f;
        newCard.playAltSpawn = true;
        newCard.autoPlaySheen = false;
        newCard.autoPlayFlip = false;
        newCard.autoPlaySummon = false;
        cards[cardIndex] = newCard;
        newCard.InitCardSettings(entityScript: entityScript, objRef: objRef, objSpriteRenderer: objSpriteRenderer, element: element);

        if (cardIndex == 0)
        {
            // Only the first card gets the entity's sprite; the others have theirs cleared below.
            newCard.InitSpriteRenderer(objSpriteRenderer, new Vector3(0.875f, -1.25f, 0.0f), entityScript, paletteIndexOverride);
        }

        if (cardIndex > 0)
        {
            newCard.entitySpriteRenderer.sprite = null;
        }

        // Cards 0 and 2, the upper row, get their sort offset lowered by 3.25 and lose their
        // shadow, but only when they have sprite sorters.
        if (cardIndex == 0 || cardIndex == 2)
        {
            if (newCard.spriteSorters.Length > 0)
            {
                for (int i = 0; i < newCard.spriteSorters.Length; i++)
                {
                    newCard.spriteSorters[i].yValueOffset += -3.25f;
                }
                newCard.disableShadow = true;
            }
        }
        cardIndex++;
    }

    /// <summary>
    /// Stores settings for later Spawn calls only; cards already spawned keep what they were given.
    /// </summary>
    public void InitCardSettings(Entity entityScript = null, GameObject objRef = null, SpriteRenderer objSpriteRenderer = null, ElementType element = ElementType.Neutral, Vector3? objPos = null, int paletteIndexOverride = -1)
    {
        this.entityScript = entityScript;
        this.objRef = objRef;
        this.objSpriteRenderer = objSpriteRenderer;
        this.objPos = objPos;
        this.element = element;
        this.paletteIndexOverride = paletteIndexOverride;
    }
}
