/*
 * Swaps the materials of the object's child skinned meshes between those cached in Awake and a
 * cover material from BeCoverManager. oriBeCover records which set is applied, so repeated show or
 * hide calls do nothing, and each real change sends a message to the object's components.
 */
using UnityEngine;

public class BeCoverDisplay : MonoBehaviour
{
	/// <summary>
	/// hide and BEHURT_HIDE_MSG index coverMat with it, so it must be set to a valid index first.
	/// </summary>
	public int matIdx = -1;
	private Renderer[] originalRen;
	private Material[] originalMat;
	private bool oriBeCover = false;

	public Transform APControl;

	private BeCoverManager.TESTTYPE _type = BeCoverManager.TESTTYPE.UNKNOWN;
	public BeCoverManager.TESTTYPE type
	{
		get { return _type; }

		set
		{
			// The type can be set only once; later assignments are ignored.
			if(_type == BeCoverManager.TESTTYPE.UNKNOWN)
				_type = value;
		}
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint( this );
	}
	
	// Use this for initialization
	void Awake()
	{
		APControl = transform;
		originalRen = gameObject.transform.GetComponentsInChildren< SkinnedMeshRenderer >();
		originalMat = new Material[originalRen.Length];

		for(int index = 0; index < originalMat.Length; index++)
			originalMat[index] = originalRen[index].sharedMaterial;
	}

	public void show()
	{
		if(oriBeCover)
		{
			for(int index = 0; index < originalRen.Length; index++)
				originalRen[index].material = originalMat[index];
			oriBeCover = false;

			SendMessage("BECOVER_SHOW_MSG", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void hide()
	{
		if(oriBeCover == false)
		{
			for(int index = 0; index < originalRen.Length; index++)
				originalRen[index].material = BeCoverManager.Instance.coverMat[matIdx];
			oriBeCover = true;

			SendMessage("BECOVER_HIDE_MSG", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Applies the cover material without setting oriBeCover, so a following show does nothing
	/// unless hide ran before.
	/// </summary>
	private void BEHURT_HIDE_MSG()
	{
		for(int index = 0; index < originalRen.Length; index++)
			originalRen[index].material = BeCoverManager.Instance.coverMat[matIdx];
	}
}
