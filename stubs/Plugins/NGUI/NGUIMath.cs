// Replacement of NGUI's NGUIMath (a Unity plug-in no registry serves): widget bounds from the widgets' sizes and transforms.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Bounds of the widgets on trans and below it, in trans's own space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>
	/// Bounds of the enabled widgets on child and below it (active objects only), in root's space:
	/// each widget's rectangle is its relativeSize placed by its pivot, through its transform.
	/// Empty bounds at the origin if there is no widget.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		bool first = true;
		for (int i = 0; i < widgets.Length; i++)
		{
			UIWidget w = widgets[i];
			if (!w.enabled) continue;
			Vector2 size = w.relativeSize, min = w.LocalMin();
			Transform wt = w.cachedTransform;
			for (int c = 0; c < 4; c++)
			{
				Vector3 corner = new Vector3(min.x + ((c & 1) != 0 ? size.x : 0f), min.y + ((c & 2) != 0 ? size.y : 0f), 0f);
				Vector3 v = root.InverseTransformPoint(wt.TransformPoint(corner));
				if (first) { b = new Bounds(v, Vector3.zero); first = false; }
				else b.Encapsulate(v);
			}
		}
		return b;
	}
}
