/// <summary>
/// One trap: its model and sound, how often one drops, and the hits it deals while it lives.
/// Times are in seconds from the trap's drop.
/// </summary>
public class TrapEntry : GUtEntry
{
    public int _iID;
    /// <summary>
    /// Effect prefab under SFX/.
    /// </summary>
    public string _sModel;
    /// <summary>
    /// Sound under Sound/SE; empty plays none.
    /// </summary>
    public string _sSound;
    /// <summary>
    /// Seconds between two drops.
    /// </summary>
    public float _fPopTime;
    public float _fLifeTime;
    public float _fStartDamageTime;
    public float _fEndDamageTime;
    /// <summary>
    /// Seconds between two hits inside the damage window.
    /// </summary>
    public float _fHitTime;
    public float _fPlaySoundTime;
    public float _fRange;
    /// <summary>
    /// 0 hits players, 1 enemies, 2 both.
    /// </summary>
    public int _iTargetType;
    /// <summary>
    /// 0 physical (_iAtk against defence), 1 magic (_iMAtk against magic defence).
    /// </summary>
    public int _iAtkType;
    public int _iAtk;
    public int _iMAtk;
    /// <summary>
    /// 0 hit back, 1 air combo, 2 hit fly, 3 none, 4 earth shock, 5 noise.
    /// </summary>
    public int _iHurtType;
    public float _fHitBack;
    /// <summary>
    /// Above 0 shakes the camera on each hit.
    /// </summary>
    public int _iCameraShake;
    /// <summary>
    /// Pyroblast put on the targets instead of the damage; 0 deals the damage.
    /// </summary>
    public int _iPyroblastID;

    /// <summary>
    /// The column order is fixed: id, model, sound, pop time, life time, damage start, damage end,
    /// hit time, sound time, range, target type, attack type, attack, magic attack, hurt type,
    /// hit back, camera shake, pyroblast id.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int c = -1;
        _iID = _ToInt32(sRow, ++c, 0);
        _sModel = sRow[++c];
        _sSound = sRow[++c];
        _fPopTime = _ToFloat(sRow, ++c, 0f);
        _fLifeTime = _ToFloat(sRow, ++c, 0f);
        _fStartDamageTime = _ToFloat(sRow, ++c, 0f);
        _fEndDamageTime = _ToFloat(sRow, ++c, 0f);
        _fHitTime = _ToFloat(sRow, ++c, 0f);
        _fPlaySoundTime = _ToFloat(sRow, ++c, 0f);
        _fRange = _ToFloat(sRow, ++c, 0f);
        _iTargetType = _ToInt32(sRow, ++c, 0);
        _iAtkType = _ToInt32(sRow, ++c, 0);
        _iAtk = _ToInt32(sRow, ++c, 0);
        _iMAtk = _ToInt32(sRow, ++c, 0);
        _iHurtType = _ToInt32(sRow, ++c, 0);
        _fHitBack = _ToFloat(sRow, ++c, 0f);
        _iCameraShake = _ToInt32(sRow, ++c, 0);
        _iPyroblastID = _ToInt32(sRow, ++c, 0);
    }
}
