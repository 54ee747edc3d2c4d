using UnityEngine;

public class TimedSelfDestruction : MonoBehaviour
{
  public float lifeTime = 1f;

  private int lifeTimeStopwatchID;

  // Use this for initialization
  void Awake()
  {
    // lifeTime is read once here, so changing it after Awake has no effect.
    lifeTimeStopwatchID = ChaosStopwatch.Begin( lifeTime, false );
  }

  // Update is called once per frame
  void Update()
  {
    if ( ChaosStopwatch.Check( lifeTimeStopwatchID ) )
      Destroy( gameObject );
  }
}
