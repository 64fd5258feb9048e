/// <summary>
/// Reads one pyroblast row in column order: ID, countdown seconds, damage as a percentage of max
/// HP, effect name and sound name.
/// </summary>
public class PyroblastEntry : GUtEntry
{
	public int iID;
	public float fTime;
	public int iDamage;
	public string sSFX;
    public string sSound;

	public override void Serialize ( string[] sRow )
	{
		int idx = -1;
		iID=_ToInt32(sRow,++idx,0);
		fTime=_ToFloat(sRow,++idx,0.0f);
		iDamage=_ToInt32(sRow,++idx,0);
		sSFX=sRow[++idx];
        sSound = sRow[++idx];

		return;
	}
}
