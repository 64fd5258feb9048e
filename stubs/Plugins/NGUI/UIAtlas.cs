// Replacement of NGUI's UIAtlas (a Unity plug-in no registry serves): a named list of sprite rectangles; holds no texture.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	/// <summary>One sprite of the atlas: its name and its rectangle in pixels.</summary>
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	[SerializeField] List<Sprite> sprites = new List<Sprite>();

	internal Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < sprites.Count; i++)
			if (sprites[i] != null && sprites[i].name == name) return sprites[i];
		return null;
	}
}
