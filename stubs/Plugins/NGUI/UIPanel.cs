// Replacement of NGUI's UIPanel (a Unity plug-in no registry serves): keeps the alpha and the clipping rectangle; draws nothing.
using UnityEngine;

/// <summary>
/// The panel its child widgets belong to. clipRange is the clipping rectangle in the panel's own
/// space: x and y its centre, z and w its width and height.
/// </summary>
public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 0f, 0f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(40f, 40f);

	[System.NonSerialized] Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// <summary>The panel on trans or its nearest parent; with createIfMissing, one added to the top-most parent if none.</summary>
	public static UIPanel Find(Transform trans, bool createIfMissing)
	{
		Transform origin = trans;
		UIPanel panel = null;
		while (trans != null)
		{
			panel = trans.GetComponent<UIPanel>();
			if (panel != null || trans.parent == null) break;
			trans = trans.parent;
		}
		if (createIfMissing && panel == null && trans != null && trans != origin)
			panel = trans.gameObject.AddComponent<UIPanel>();
		return panel;
	}
}
