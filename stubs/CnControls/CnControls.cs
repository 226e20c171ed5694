// Stand-in for the CN Controls on-screen joystick package (CnControls), written from the game's
// calls: the axes are read from the engine's Input, whose values the host sets.

using UnityEngine;

namespace CnControls
{
	public static class CnInputManager
	{
		public static float GetAxis(string axisName)
		{
			return Input.GetAxis(axisName);
		}
	}
}
