// Stand-in for Standard Assets' UnityStandardAssets.ImageEffects.Blur, a camera image effect: nothing
// is drawn; the component keeps its settings and its enabled state.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Blur : MonoBehaviour
	{
		// Blur passes, 0 to 10.
		public int iterations = 3;

		// Spread of each pass, 0 to 1.
		public float blurSpread = 0.6f;
	}
}
