// Stand-in for Standard Assets' UnityStandardAssets.ImageEffects.ColorCorrectionCurves, a camera image
// effect: nothing is drawn; the game only switches it on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ColorCorrectionCurves : MonoBehaviour
	{
	}
}
