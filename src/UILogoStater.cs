/*
 * Shows a pulsing label on a background for one StaterManager.Type, with its text set through
 * SetValue. Show loads a prefab by name from UILocal/Prefabs, places it and calls initialize.
 * initialize stores the type, registers with StaterManager and starts an alpha tween on the label.
 * OnDestroy unregisters, so the manager stops reaching a destroyed component.
 */
using System;
using UnityEngine;

public class UILogoStater : MonoBehaviour,StaterManager.StaterComponent
{
    public UILabel label;
    public UISprite background;

    StaterManager.Type type;
    
    
    void Start()
    {
    }

    public StaterManager.Type StaterType
    {
        get { return this.type; }
    }

    public static UILogoStater Show(GameObject parent, Vector3 localPostion, StaterManager.Type type, string prefabName)
    {
        GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/" + prefabName) as GameObject);
        UILogoStater managerMono = go.GetComponent<UILogoStater>();
        managerMono.transform.localPosition = localPostion;
        managerMono.initialize(type);
        return managerMono;
    }

	
	public void initialize(StaterManager.Type type)
	{
        this.type = type;
        this.Register();
        this.SetupLabel();
	}
	
	void Register()
	{
        // Without a StaterManager instance the component still shows but is never registered.
        if (StaterManager.Instance != null)
        {
            StaterManager.Instance.RegisterComponents(this);
        }
	}
	
	public bool CheckState(StaterManager.Type type)
	{
		return this.type == type;
	}

    public void SetValue(string value)
    {
        // Only the exact empty string hides the label and background. Any other value, null
        // included, shows them.
        if (value != string.Empty)
        {
            label.text = value;
            label.enabled = true;
            background.enabled = true;
        }
        else
        {
            label.enabled = false;
            background.enabled = false;
        }
    }

    void SetupLabel()
    {
        // Removing any earlier tween keeps repeated initialize calls from stacking tweens. The new
        // tween fades alpha toward 0.4 and back, 0.5 seconds each way, without stopping.
        TweenAlpha tweener = label.gameObject.GetComponent<TweenAlpha>();
        if (tweener != null)
        {
            GameObject.Destroy(tweener);
        }

        tweener = label.gameObject.AddComponent<TweenAlpha>();
        tweener.duration = 0.5f;
        tweener.style = UITweener.Style.PingPong;
        tweener.to = 0.4f;
        tweener.Reset();
        tweener.Play(true);
    }

    void OnDestroy()
    {
        if (StaterManager.Instance != null)
        {
            StaterManager.Instance.RemoveComponents(this);
        }
        label = null;
        background = null;
        MRelease.ClearAllObjectPoint(this);
    }
}
