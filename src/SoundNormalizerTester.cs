/*
 * Lets an inspector-edited list fire test sounds: each frame, every entry whose playSound box is
 * ticked is played once through SoundManager with its own name and volume.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundNormalizerTester : MonoBehaviour
{
    [System.Serializable]
    public class SoundClipTest
    {
        public bool playSound;
        public string soundName = string.Empty;
        public float volume = -1f;
    }

    public List<SoundClipTest> testList = new List<SoundClipTest>();

    void Update()
    {
        foreach (SoundClipTest iterTest in testList)
        {
            if (iterTest.playSound)
            {
                // The flag is cleared before playing so one tick gives one playback instead of one
                // per frame.
                iterTest.playSound = false;

                string soundName = iterTest.soundName;
                float vol = iterTest.volume;

                SoundManager.PlayAudio(soundName, 1f, false, vol, -1f);
            }
        }
    }
}
