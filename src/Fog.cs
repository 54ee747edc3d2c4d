/*
 * Fog patch that replays its animation, each time starting after a random delay of up to 1.5 s and
 * at a random size between 0.8 and 1.5 times its original scale. Update starts the clip once the
 * delay stopwatch passes, and when the clip finishes it stops playback and picks a new size.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class Fog : MonoBehaviour
{
	Animator anim;
	
	int offsetStopwatchID;
	bool playing;
	
	Vector3 originalScale;
	
	void Awake()
	{
		anim = GetComponent<Animator>();
		originalScale = transform.localScale;
		transform.localScale *= Random.Range(0.8f,1.5f);
		
		anim.StopPlayback();
		offsetStopwatchID = ChaosStopwatch.Begin(Random.Range(0f, 1.5f));
	}
		 
	void Update()
	{
		if(!playing && ChaosStopwatch.Check(offsetStopwatchID))
		{
			playing = true;
			anim.Play(0);
		}
		
		if(anim.AnimPlayed())
		{
			anim.StopPlayback();
			// Going back to the original scale before multiplying keeps the random factors from
			// building up across loops.
			transform.localScale = originalScale;
			transform.localScale *= Random.Range(0.8f,1.5f);
			playing = false;
		}
	}
}
