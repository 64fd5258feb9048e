/*
 * Holds inspector-set values for a test run: a scene name, editor flags, level and round IDs,
 * character and equip card arrays sized four by default, a level, an enemy limit and two PVP
 * factors; it has no behaviour.
 */
using UnityEngine;

public class ABFTestMode : MonoBehaviour
{
	public string sSceneName = string.Empty;

	public bool UseEditorSetting = false;
	public bool edArtTest = false;
	public GameObject edArtBuildingScene = null;
	public bool edFullSP = false;
	public bool edWin = false;

	public bool TestMode = false;
	public int edLevelID = 10011;
	public string edSceneFileName = string.Empty;
	public int[] edCharacterCard = new int[4];
	public int[] edEquipCard = new int[4];
	public int edPCLv = 1;
	public int edRound = 1001101;
	public int edEnemyLimit = 20;
	public bool edZako = true;
	public float PvpATKFactor = 1.0f;
	public float PvpINTFactor = 1.0f;
}
