/*
 * Plays a frame sequence on this object's UITexture. Frames are loaded from Resources as
 * Path/Prefix plus a zero-padded number from start up to end. When more than one frame is loaded,
 * Update swaps in the next frame FPS times a second. Without Loop, playback stops after the last
 * frame until Reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITextureAnimation : MonoBehaviour
{
	public int start;

	public int end;

	public int FPS = 30;

	public string Path = string.Empty;

	public string Prefix = string.Empty;

	public bool Loop = true;

	private UITexture mTexture;

	private float mDelta;

	private int mIndex;

	private bool mActive = true;

	private List<Texture> mTextures = new List<Texture>();

	public int frames
	{
		get
		{
			return this.mTextures.Count;
		}
	}

	public int framesPerSecond
	{
		get
		{
			return this.FPS;
		}
		set
		{
			this.FPS = value;
		}
	}

	public string namePrefix
	{
		get
		{
			return this.Prefix;
		}
		set
		{
			// Only a changed prefix rebuilds the list; Path, start and end take effect only at the
			// next rebuild.
			if (this.Prefix != value)
			{
				this.Prefix = value;
				this.RebuildTextureList();
			}
		}
	}

	public bool loop
	{
		get
		{
			return this.Loop;
		}
		set
		{
			this.Loop = value;
		}
	}

	public bool isPlaying
	{
		get
		{
			return this.mActive;
		}
	}

	private void Start()
	{
		this.RebuildTextureList();
	}

	private void Update()
	{
		if (this.mActive && this.mTextures.Count > 1 && Application.isPlaying && this.FPS > 0)
		{
			this.mDelta += Time.deltaTime;
			float frameTime = 1f / (float)this.FPS;
			// Leftover time carries over, but at most one frame advances per Update. When the
			// index wraps and Loop is off, playback stops with the last frame still shown.
			if (frameTime < this.mDelta)
			{
				this.mDelta = ((frameTime <= 0f) ? 0f : (this.mDelta - frameTime));
				if (++this.mIndex >= this.mTextures.Count)
				{
					this.mIndex = 0;
					this.mActive = this.loop;
				}
				if (this.mActive)
				{
					this.mTexture.mainTexture = this.mTextures[this.mIndex];
					this.mTexture.MakePixelPerfect();
				}
			}
		}
	}

	private void RebuildTextureList()
	{
		if (this.mTexture == null)
		{
			this.mTexture = base.GetComponent<UITexture>();
		}
		this.mTextures.Clear();
		if (this.mTexture != null && this.start < this.end)
		{
			// Numbers are padded to the digit count of end, so start 0 and end 120 load Prefix000
			// to Prefix119. Missing textures are skipped, so frames can be fewer than end - start.
			int digits = this.end.ToString().Length;
			for (int i = this.start; i < this.end; i++)
			{
				string path = this.Path + "/" + this.Prefix + i.ToString().PadLeft(digits, '0');
				Texture texture = Resources.Load(path) as Texture;
				if (texture)
				{
					this.mTextures.Add(texture);
				}
			}
		}
	}

	public void Reset()
	{
		this.mActive = true;
		this.mIndex = 0;
		if (this.mTexture != null && this.mTextures.Count > 0)
		{
			this.mTexture.mainTexture = this.mTextures[this.mIndex];
			this.mTexture.MakePixelPerfect();
		}
	}

	private void OnDestroy()
	{
		this.mTexture = null;
		if (this.mTextures != null)
		{
			this.mTextures.Clear();
			this.mTextures = null;
		}
	}
}
