/*
 * Spawns a burst effect from a prefab that is loaded from the bundle on first use and then cached,
 * and destroys each spawned copy after one second. The counted overload also emits that many
 * particles at once.
 */
using UnityEngine;

public class ChaosBurst : MonoBehaviour
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/ChaosBurst.prefab"));
    }

    public static void Spawn(Vector2 givenPosition)
    {
        Destroy(Instantiate(Prefab, givenPosition, Quaternion.identity), 1f);
    }

    public static void Spawn(Vector2 givenPosition, int givenCount)
    {
        var newBurst = Globals.ChaosInst<ParticleSystem>(Prefab, null, givenPosition);
        newBurst.Emit(givenCount);
        Destroy(newBurst.gameObject, 1f);
    }
}
