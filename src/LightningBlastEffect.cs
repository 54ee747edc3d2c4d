/*
 * Plays every active child particle system of a blast prefab at a given position and rotation. The
 * prefab is loaded from the bundle once and cached.
 */
using UnityEngine;

public class LightningBlastEffect : MonoBehaviour
{
    // Prefabs
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Lightning/LightningBlastEffect.prefab");
            }
            return _prefab;
        }
    }

    [HideInInspector]
    public ParticleSystem[] effectEmitters;

    // Unity functions
    private void Awake()
    {
        // Inactive children are excluded, and children added after Awake are never played.
        effectEmitters = GetComponentsInChildren<ParticleSystem>();
    }

    public void Play(Vector3 position, Vector3 localEulerAngles)
    {
        this.transform.position = position;
        this.transform.localEulerAngles = localEulerAngles;
        for (int i = 0; i < effectEmitters.Length; i++)
        {
            effectEmitters[i].Play();
        }
    }
}
