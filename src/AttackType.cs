/// <summary>
/// Shape of an attack's hit zone (IP1 of a BSC hit frame).
/// </summary>
public enum AttackType
{
    /// <summary>A sector: start angle FP3, span FP4, radius FP5.</summary>
    BOX_FRONT_CYLINDER = 10,
    /// <summary>A box ahead: width FP3, length FP5.</summary>
    BOX_FRONT_RECTANGLE = 11,
}
