/*
 * Shows this object's children while the main and friend characters stand close together and a
 * skill can be used, and hides them otherwise, checking again about every 0.3 seconds.
 */
using UnityEngine;

public class PartnerBuffController : MonoBehaviour {

    ABFMainController   _pMainController;
    float   _fTime = 0.0f;
    bool    _bActive = false;

	public void Init(ABFMainController main_ctrl)
    {
        _pMainController = main_ctrl;
        // Starting above the 0.3 s interval makes the first Update run the distance check at once
        // instead of waiting.
        _fTime = 0.4f;

        HideSFX();
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

	void OnEnable() {
        _fTime = 0.4f;

        HideSFX();
    }

    void OnDisable() {
        HideSFX();
    }

	void Update () {
        _fTime += Time.deltaTime;

        if (_fTime > 0.3f)
        {
            _fTime = 0.0f;

            // This is the squared distance, so the 0.3 threshold means an actual distance under
            // about 0.55 units.
            float fDist = (_pMainController.MainPC.transform.position - _pMainController.FriendPC.transform.position).sqrMagnitude;

            if (fDist < 0.3f && _pMainController.CanUseSkill())
            {
                ShowSFX();
            }
            else
            {
                HideSFX();
            }
        }

	}

    void ShowSFX()
    {
        _bActive = true;

        for (int i = 0; i != transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    void HideSFX()
    {
        _bActive = false;

        for (int i = 0; i != transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
