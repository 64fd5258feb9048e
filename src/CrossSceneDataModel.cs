using System.Collections.Generic;

/// <summary>
/// Hands data from one scene to the next (the lobby's battle input to the battle, the battle's
/// result back to the lobby): numbers in intTable, objects in objectTable, both by name. It lives
/// as long as the process, whatever scene is loaded.
/// </summary>
public class CrossSceneDataModel
{
    private static readonly CrossSceneDataModel _instance = new CrossSceneDataModel();

    private Dictionary<string, int> _intTable = new Dictionary<string, int>();
    private Dictionary<string, object> _objectTable = new Dictionary<string, object>();

    private CrossSceneDataModel()
    {
    }

    public static CrossSceneDataModel Instance
    {
        get { return _instance; }
    }

    public Dictionary<string, int> intTable
    {
        get { return _intTable; }
    }

    public Dictionary<string, object> objectTable
    {
        get { return _objectTable; }
    }
}
