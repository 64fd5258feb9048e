// Stand-in of the Unity engine (UnityEngine.LayerMask): the members the game's scripts use.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layer names; the game's own layers (8 and up) were set in its project settings,
        // which are not part of the scripts, so those names are not known here.
        static readonly string[] s_LayerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };

        /// <summary>The layer index of a layer name, -1 for a name no layer has.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_LayerNames.Length; i++)
            {
                if (s_LayerNames[i].Length != 0 && s_LayerNames[i] == layerName)
                    return i;
            }
            return -1;
        }
    }
}
