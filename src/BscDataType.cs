/// <summary>
/// Kind of a data block in a BSC action ("take", "hit", "SFX"…); BscDataParser reads it from the
/// block's keyword.
/// </summary>
public enum BscDataType
{
    None,
    Take,
    Hit,
    Sound,
    SFX,
    CameraShake,
    Hold,
    Buff,
    Muso,
    Cure,
    FlyItem,
}
