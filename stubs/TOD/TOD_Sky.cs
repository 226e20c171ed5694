// Stand-in for the Time of Day sky package (TOD_Sky and its parameter objects), written from the
// game's calls: the sky keeps the values set on it; nothing is drawn or lit.

using UnityEngine;

public class TOD_CycleParameters
{
	public float Hour = 12f;

	internal TOD_CycleParameters f_copy() { return (TOD_CycleParameters)MemberwiseClone(); }
}

public class TOD_AtmosphereParameters
{
	public float Brightness = 1.5f;
	public float Contrast = 1.5f;
	public float Fogginess;

	internal TOD_AtmosphereParameters f_copy() { return (TOD_AtmosphereParameters)MemberwiseClone(); }
}

public class TOD_CloudParameters
{
	public float Coverage = 0.3f;

	internal TOD_CloudParameters f_copy() { return (TOD_CloudParameters)MemberwiseClone(); }
}

public class TOD_DayParameters
{
	public float AmbientMultiplier = 1f;

	internal TOD_DayParameters f_copy() { return (TOD_DayParameters)MemberwiseClone(); }
}

public class TOD_Sky : MonoBehaviour
{
	public TOD_CycleParameters Cycle { get; private set; } = new TOD_CycleParameters();
	public TOD_AtmosphereParameters Atmosphere { get; private set; } = new TOD_AtmosphereParameters();
	public TOD_CloudParameters Clouds { get; private set; } = new TOD_CloudParameters();
	public TOD_DayParameters Day { get; private set; } = new TOD_DayParameters();

	// a cloned sky gets its own parameter objects
	protected internal override void OnCloned()
	{
		Cycle = Cycle.f_copy();
		Atmosphere = Atmosphere.f_copy();
		Clouds = Clouds.f_copy();
		Day = Day.f_copy();
	}
}
