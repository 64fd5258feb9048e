using UnityEngine;

/// <summary>
/// Places a HUD widget over a point of the battle world, as the main camera sees it, and lets it
/// drift from there along forward at speed UI pixels a second (a damage number rising).
/// </summary>
public class WorldToScreenPoint : MonoBehaviour
{
	public Vector3 worldPoint;
	public Vector2 forward;
	public int speed;

	private float m_Elapsed = 0f;

	void LateUpdate()
	{
		m_Elapsed += Time.deltaTime;
		Camera cam = Camera.main;
		if (cam == null)
		{
			return;
		}
		// Camera pixels to UI units centred on the screen, as the HP bars place themselves.
		Vector2 pos = cam.WorldToScreenPoint(worldPoint);
		pos = pos * UIAutoResize.UIScale;
		pos = pos - UIAutoResize.ScreenCenter;
		pos += forward * (speed * m_Elapsed);
		transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
	}
}
