// Stand-in for the Standard Assets image effects (UnityStandardAssets.ImageEffects), written from
// the game's calls: the game only switches them on and off, and the effect is not rendered.

using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class TiltShift : Behaviour
	{
	}

	public class BlurOptimized : Behaviour
	{
	}

	public class Grayscale : Behaviour
	{
	}
}
