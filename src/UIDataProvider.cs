using UnityEngine;

/// <summary>
/// Gives a page the entries of its list; the page's prefab carries the provider that fits the page,
/// and each provider reads its own parameters.
/// </summary>
public class UIDataProvider : MonoBehaviour
{
	/// <summary>
	/// The entries for the given parameters; none here.
	/// </summary>
	public virtual object[] getData(params object[] parameters)
	{
		return new object[0];
	}
}
