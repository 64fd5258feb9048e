/*
 * Plays a short hurt flash on a character by swapping every child SkinnedMeshRenderer to a hurt
 * material and animating its _Hurt value. Start records the original shared materials and builds
 * the two hurt materials. show swaps in the current one and starts Fade, which calls hide when
 * time runs out. The BECOVER messages choose which material show uses and whether hide restores
 * the originals or only sends BEHURT_HIDE_MSG.
 */
using UnityEngine;
using System.Collections;

public class BeHurtDisplay : MonoBehaviour {

    float power = 0.5f;
    float fadeInTime = 0.1f;
    float fadeOutTime = 0.3f;
    float maxTime = 0.4f;
    float fadeInTimeInverse = 10.0f; // 1.0/fadeInTime
    float fadeOutTimeInverse = 3.33333333f; // 1.0/fadeOutTime
    float time = 0.0f;
    Renderer[] originalRen;
    Material[] originalMat;
    Material correctMat;
    Material[] hurtMat;

    bool bShow = false;

    void OnDestroy() {
        MRelease.ClearAllObjectPoint(this);
    }

    void Start() {
        originalRen = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        originalMat = new Material[originalRen.Length];
        Texture txt = null;
        Texture tem;
        for (int i = 0; i < originalMat.Length; ++i) {
            originalMat[i] = originalRen[i].sharedMaterial;
            // Every renderer must have _MainTex and all must share one texture, because one hurt
            // material carries it. Otherwise the component removes itself.
            if (!originalMat[i].HasProperty("_MainTex")) {
                Debug.LogWarning(gameObject.name + " dont have texture.");
                Destroy(this);
                return;
            }
            tem = originalMat[i].mainTexture;
            if (txt != null && txt != tem) {
                Debug.LogWarning(gameObject.name + " dont have the same texture.");
                Destroy(this);
                return;
            }
            txt = tem;
        }
        hurtMat = new Material[2];

        hurtMat[0] = Instantiate(Resources.Load("Hurt/hurt_Diffuse")) as Material;
        hurtMat[0].mainTexture = txt;
        hurtMat[1] = Instantiate(Resources.Load("Hurt/hurt_beCover")) as Material;

        correctMat = hurtMat[0];
    }

    IEnumerator Fade() {

        // fadeIn(0.1) 10*(time)*0.5
        // fadeOut(0.3) (0.4-time)*3.333*0.5
        while (true) {
            time += Time.deltaTime;
            if (time > maxTime) {
                hide();
                break;
            }
            // Rises to 0.5 over 0.1 s, then falls to 0 over 0.3 s. Time 0.05 gives 0.05*10*0.5 =
            // 0.25, and time 0.25 gives (0.4-0.25)*3.33*0.5 ≈ 0.25.
            float res = time > fadeInTime ? (maxTime - time) * fadeOutTimeInverse * 0.5f : time * fadeInTimeInverse * 0.5f;
            correctMat.SetFloat("_Hurt", res);
            yield return null;
        }
    }

    public void show() {
        // Coroutines cannot start on an inactive object.
        if (!gameObject.activeSelf) return;
        // A repeat hit during a flash only restarts the timer, extending the flash without a
        // second coroutine.
        time = 0.0f;
        if (bShow == false) {
            for (int i = 0; i < originalRen.Length; ++i) {
                originalRen[i].sharedMaterial = correctMat;
            }
            StartCoroutine(Fade());
        }
        bShow = true;
    }

    private void hide() {
        bShow = false;
        // While the beCover material is in use, the originals are not restored here;
        // BEHURT_HIDE_MSG is sent to this object's components instead.
        if (correctMat != hurtMat[0]) {
            SendMessage("BEHURT_HIDE_MSG", SendMessageOptions.DontRequireReceiver);
        } else {
            for (int i = 0; i < originalRen.Length; ++i) {
                originalRen[i].sharedMaterial = originalMat[i];
            }
        }
    }

    private void BECOVER_SHOW_MSG() {
        correctMat = hurtMat[0];
    }

    private void BECOVER_HIDE_MSG() {
        correctMat = hurtMat[1];
    }

}
