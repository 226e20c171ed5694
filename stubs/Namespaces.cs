// Stand-in for namespaces that the game only names in a `using` (UnityEngine.Audio, the
// DigitalRuby.RainMaker package and a `Stores` package) and never takes a type from.

namespace UnityEngine.Audio
{
	// only makes the namespace exist
	internal class AudioPlaceholder
	{
	}
}

namespace DigitalRuby.RainMaker
{
	// only makes the namespace exist
	internal class RainMakerPlaceholder
	{
	}
}

namespace Stores
{
	// only makes the namespace exist
	internal class StoresPlaceholder
	{
	}
}
