/*
 * Plays a staged awakening effect on three effect objects attached to the camera, advanced one
 * step per frame by the state machine in Update. Init must run first: _Init parents each effect to
 * the camera, moves it to its anchor, measures its particle lifetime and hides it. With a combo,
 * effect 0 shows and holds briefly, then the store sound plays and effect 1 slides from anchor 1
 * to anchor 2. Then the in sound plays, effect 2 shows and the callback fires. Without a combo the
 * sequence starts at that last part. Once effect 2 has run out, the component removes itself and
 * OnDestroy destroys all three effect objects.
 */
using UnityEngine;


public class MusoAwakeSFXCtrl : MonoBehaviour
{
	//-------------------------------------------------------------------------
	private const float customDuration = 0.15F;
	private const float duration = 0.7F;
	/// <summary>
	/// Lets Step4 turn elapsed time into a 0..1 lerp factor by multiplying: 0.35 s times 1/0.7
	/// gives 0.5, the midpoint between the anchors.
	/// </summary>
	private const float durationReciprocal = 1.0F/duration;

    /// <summary>
    /// None is the default value, so Update does nothing until Init picks Step1 or Step5.
    /// </summary>
    enum EState
    {
        None,
        Step1,
        Step2,
        Step3,
        Step4,
        Step5,
        Step6,
        Step7,
    }

    // ---------------------------------------
    // field
    // ---------------------------------------
    private ABFMainController mainCtrl;

    private string[] SEs = new string[]
    {
        "battlewill_store",
        "battlewill_in",
    };
    private float time;

    private GameObject[] SFXs;
    private GameObject[] SFXsPosition;
    /// <summary>
    /// Wait times per effect, filled by _Init; Step2 counts down entry 0 and Step6 counts down
    /// entry 2.
    /// </summary>
    private float[] SFXsLifeTime = new float[3];
    private System.Action callback;
    private Camera camera;
    private EState state;

    // ---------------------------------------
    // Unity
    // ---------------------------------------

    // Update is called once per frame
    void Update() {
        switch (this.state) {
            case EState.Step1: {
                    this.SFXs[0].SetActive(true);
                    this.state = EState.Step2;
                    break;
                }
            case EState.Step2: {
                    this.SFXsLifeTime[0] -= Time.deltaTime;
                    if (this.SFXsLifeTime[0] < 0.0f) {
                        this.state = EState.Step3;
                    }
                    break;
                }
            case EState.Step3: {
                    GameSoundManager.Instance.PlayOneShot(this.SEs[0], this.mainCtrl.MainPC.transform.position);
                    this.SFXs[1].SetActive(true);
                    this.state = EState.Step4;
                    break;
                }
            case EState.Step4: {
                    this.time += Time.deltaTime;
                    // After more than 0.7 s the moving effect is hidden; until then it sits at the
                    // elapsed fraction of the way between anchors 1 and 2.
                    if (this.time > MusoAwakeSFXCtrl.duration) {
                        this.SFXs[1].SetActive(false);
                        this.state = EState.Step5;
                    } else {
                        this.SFXs[1].transform.position = Vector3.Lerp(this.SFXsPosition[1].transform.position, this.SFXsPosition[2].transform.position, this.time * MusoAwakeSFXCtrl.durationReciprocal);
                    }
                    break;
                }
            case EState.Step5: {
                    GameSoundManager.Instance.PlayOneShot(this.SEs[1], this.mainCtrl.MainPC.transform.position);
                    this.SFXs[2].SetActive(true);
                    // The callback runs once, on both the combo and non-combo paths, before effect
                    // 2 has finished playing.
                    this.callback();
                    this.state = EState.Step6;
                    break;
                }
            case EState.Step6: {
                    this.SFXsLifeTime[2] -= Time.deltaTime;
                    if (this.SFXsLifeTime[2] < 0.0f) {
                        this.state = EState.Step7;
                    }
                    break;
                }
            case EState.Step7: {
                    // This destroys only the component, not its GameObject; the resulting
                    // OnDestroy removes the effect objects.
                    UnityEngine.Object.Destroy(this);
                    break;
                }
        }
    }

    void OnDestroy() {
        foreach (var gameObject in this.SFXs) {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    // ---------------------------------------
    // private method
    // ---------------------------------------

    private float GetSFXLifetime(GameObject gameObject) {
        // Returns the largest start delay plus duration plus start lifetime over all child
        // particle systems, e.g. 0.2 + 1.0 + 0.5 = 1.7 s. With no particle systems it returns 0.
        float maxTime = 0.0f;
        var particles = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particles) {
            float time = particle.startDelay + particle.duration + particle.startLifetime;
            if ( time > maxTime) {
                maxTime = time;
            }
        }
        return maxTime;
    }

    private void _Init() {
        // Needs at least three effects and three anchors; index i in each array belongs together.
        for (int i = 0; i < 3; ++i) {
            this.SFXs[i].transform.parent = this.camera.transform;
            this.SFXs[i].transform.localScale = Vector3.one;
            this.SFXs[i].transform.position = this.SFXsPosition[i].transform.position;
            this.SFXsLifeTime[i] = this.GetSFXLifetime(this.SFXs[i]);
            this.SFXs[i].SetActive(false);
        }
        this.SFXsLifeTime[0] = MusoAwakeSFXCtrl.customDuration;
    }

    // ---------------------------------------
    // public method
    // ---------------------------------------

    public void Init(
        ABFMainController mainCtrl,
        GameObject[] SFXs,
        GameObject[] SFXsPosition,
        System.Action callback,
        Camera camera,
        bool haveCombo
    ) {
		this.mainCtrl = mainCtrl;
        this.SFXs = SFXs;
        this.SFXsPosition = SFXsPosition;
        this.callback = callback;
		this.camera = camera;
        this._Init();
		this.state =  haveCombo ? EState.Step1 : EState.Step5;
    }
}
