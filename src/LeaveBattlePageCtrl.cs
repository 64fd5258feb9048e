/*
 * Shows a randomly chosen illustration while leaving a battle, then calls the finish callback.
 * init stores the callback, finds the child widgets, requests the texture through the main
 * controller's asset model and moves the page under the UI camera. When loading completes, the
 * texture is scaled to fit the screen and faded in over 0.5 seconds. Only after the fade does a
 * 3-second timer start, and the callback runs when it runs out; if there is no texture, the
 * callback runs at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LeaveBattlePageCtrl : MonoBehaviour {


	/// <summary>
	/// Seconds the illustration stays after its fade-in, before the callback runs.
	/// </summary>
	private const float time = 3.0f;
	
	UITexture content = null;
	
	UITexture background = null;
	
	GameObject loading_local = null;
	
	private string path;
	
	private ABAssetModel assetModel = null;
	
	private System.Action _QuitFightingFinish;
	GameTimer timer;
	
	void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
	
	IEnumerator leave()
	{
		// Polls once per frame until the timer runs out.
		while(!timer.Elapsed)
		{
			yield return null;
		}
		
		_QuitFightingFinish();
		
		yield break;
	}
	
	private void timeStart()
	{
		loading_local.SetActive(true);
		timer = new GameTimer(time);
		StartCoroutine(leave());
	}
	
	private void onLoadComplete(int index)
	{
		Texture texture = assetModel.GetAsset(path) as Texture;
		if(texture)
		{
			float width = texture.width;
			float height = texture.height;
			float screen_width = UIAutoResize.ScreenScale.x;
			float screen_height = UIAutoResize.ScreenScale.y;
			
			float texture_ratio = width / height;
			float screen_ratio = screen_width / screen_height;
			
			Vector3 vAdjustScale = new Vector3(screen_width, screen_height, 1);
			// Keeps the texture's aspect ratio and fits it inside the screen. For example, on a
			// 1280x720 screen a 1024x512 texture is wider (2 > 1.78), so the scale becomes (1280,
			// 1280/1024*512 = 640, 1).
			if(texture_ratio > screen_ratio) 
			{
				vAdjustScale.y = screen_width / width * height;
			} 
			else 
			{
				vAdjustScale.x = screen_height / height * width;
			}
			
			content.transform.localScale = vAdjustScale;
			content.mainTexture = texture;
			content.enabled = true;
			
			TweenAlpha ta = TweenAlpha.Begin(content.gameObject, 0.5f, 1.0f);
			ta.from = 0.3f;
			ta.onFinished = delegate(UITweener tc)
			{
				// The finished tween component is removed before the timer starts.
				Object.Destroy(tc);
				this.timeStart();
			};
		}
		else
		{
			_QuitFightingFinish();
		}
	}
	
	/// <summary>
	/// On a load error only a warning is logged; onLoadComplete follows and, finding no texture,
	/// calls the finish callback at once.
	/// </summary>
	private void onLoadError(int index, string error)
	{
		Debug.LogWarning(path + " is not exist.");
	}
	
	public void init(System.Action QuitFightingFinish)
	{
		_QuitFightingFinish = QuitFightingFinish;
		Transform center = transform.FindChild("Center");
		content = center.FindChild("Content").GetComponent<UITexture>();
		
		background = center.FindChild("Background").GetComponent<UITexture>();
		background.gameObject.AddComponent<BoxCollider>();
		background.enabled = true;
		
		loading_local = transform.FindChild("BottomRight").FindChild("loading_local").gameObject;
		
		string path_root = "Texture/Illustration/";
		path = path_root + CommonData.Instance.GetRandomLeaveBattleTex();
		
		List<string> bundlenames = new List<string>();
		bundlenames.Add(path);
		
		ABAssetModel.Listener listener = new ABAssetModel.Listener();
		listener.onLoadComplete = onLoadComplete;
		listener.onLoadError = onLoadError;
		
		assetModel = GameObject.FindGameObjectWithTag ("main_control").GetComponent<ABFMainController> ().AssetModelObj;
		assetModel.InceptTask(bundlenames,listener);
		
		// Setting transform.parent keeps the world position, so the local position and scale are
		// saved here and restored after reparenting.
		Vector3 pos = transform.localPosition;
		Vector3 scale = transform.localScale;
		
		transform.parent = GameObject.FindGameObjectWithTag("UICamera").transform;
		
		transform.localPosition = pos;
		transform.localScale = scale;
	}
}
