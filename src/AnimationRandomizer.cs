/*
 * Starts the Animator's clip at a random point, then either replays that clip or swaps between two
 * clips each time the current one passes its end time. Start removes the component when there is
 * no Animator or neither looping mode is set, so Update runs only with an Animator and a mode;
 * repeatOne wins over alternate.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class AnimationRandomizer : MonoBehaviour
{
    protected Animator anim;
    public string animName;
    public string animName2;
    public bool alternate;
    public bool repeatOne;
    protected bool playFirst;
    public float minTime;
    public float animEndTime = 1;
    public float animEndTime2 = 1;
    public float maxTime = 1f;
    public float animSpeed = 1f;

    public virtual void Start()
    {
        anim = GetComponent<Animator>();

        if (anim != null)
            PlayAnim();

        if (anim == null || (!repeatOne && !alternate))
        {
            Destroy(this);
        }
    }

    public virtual void Update()
    {
        if (repeatOne)
        {
            if (anim.AnimPlayed(animEndTime))
            {
                anim.Play(animName, -1, 0f);
            }
        }
        else if (alternate)
        {
            if ((playFirst && anim.AnimPlayed(animEndTime)) || (!playFirst && anim.AnimPlayed(animEndTime2)))
            {
                playFirst = !playFirst;
                anim.Play(playFirst ? animName : animName2);
            }
        }
    }

    public void PlayAnim()
    {
        anim.speed = animSpeed;
        // The third argument is a normalized start time, so a range of 0 to 1 can start anywhere
        // in the clip.
        anim.Play(animName, -1, Random.Range(minTime, maxTime));
        playFirst = true;
    }
}
