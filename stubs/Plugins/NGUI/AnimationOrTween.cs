// Replacement of NGUI's AnimationOrTween namespace (a Unity plug-in no registry serves): the namespace the game imports, with its Direction enum.
namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}
