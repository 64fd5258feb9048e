/*
 * Shows a cut-in in front of the main camera while freezing every other animation in the scene.
 * Init pauses each enabled Animation and records it, and OnDestroy turns those back on, so the
 * pause lasts as long as this object lives. For mans equal to 1 that is two seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class CutinSetting : MonoBehaviour {

    void OnDestroy()
    {
        // Only components this object disabled are re-enabled, and Unity's bool check skips any
        // that were destroyed in the meantime.
        foreach(Animation animation in _vPauseAnimetions)
        {
            if (animation)
                animation.enabled = true;
        }
        _vPauseAnimetions.Clear();

        MRelease.ClearAllObjectPoint( this );
    }

    public void Init(int mans)
    {
        GameObject control = GameObject.FindGameObjectWithTag("main_control");
        GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
        // Without the controller or the camera there is nowhere to place the cut-in, so the object
        // removes itself before pausing anything.
        if (control == null || cam == null)
        {
            GameObject.DestroyObject(gameObject);
            return;
        }

        //关闭所有正在播放的动画
        Animation[] anims = GameObject.FindObjectsOfType(typeof(Animation)) as Animation[];
        foreach(Animation anim in anims)
        {
            if(anim != null)
            {
                if(anim.enabled)
                {
                    anim.enabled = false;
                    _vPauseAnimetions.Add(anim);
                }

            }
        }

        ABFMainController ctr = control.GetComponent<ABFMainController>();

        Vector3 pos = new Vector3(0, -1.8f, 0);
        // Placed 0.05 beyond the near clip plane along the camera's forward axis and 1.8 units
        // lower in world Y, then parented so it follows the camera.
        gameObject.transform.position = cam.transform.position + pos + cam.transform.forward * (cam.camera.nearClipPlane + 0.05f);
        gameObject.transform.parent = cam.transform;

        //设置图
        if(mans == 1)
        {
            //男主角脸
            Object tex = ctr.AssetModelObj.GetAsset(ctr.MainPC.GetComponent<CharacterAttribute>()._sBody);
            GameObject cut = transform.FindChild("cut_in_01").gameObject;
            transform.FindChild("cut_in_02").gameObject.SetActive(false);
            transform.FindChild("cut_in_03").gameObject.SetActive(false);

            MeshRenderer mr = cut.transform.FindChild("center").FindChild("char").GetComponent<MeshRenderer>();
            mr.material.mainTexture = tex as Texture;

            // This scheduled destruction is what runs OnDestroy and resumes the paused animations;
            // other mans values schedule nothing here.
            Destroy(gameObject, 2);
        }
    }

    private List<Animation> _vPauseAnimetions = new List<Animation>();
    private ABFMainController _pMainControler = null;
}
