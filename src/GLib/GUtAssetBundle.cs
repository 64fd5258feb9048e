using System.IO;
using UnityEngine;

/// <summary>
/// A bundle loaded by GUtAssetBundleLoader. An asset the bundle does not hold (or every asset, when
/// the download gave no bundle or one whose contents are unknown) comes from Resources instead, at the path the bundle's name gives:
/// the name itself when the asset is named like the name's last part ("Table/CardData" holds
/// "CardData"), else the name as a folder ("Table" holds "Table/CardData").
/// </summary>
public class GUtAssetBundle
{
    private string m_Name;
    private AssetBundle m_Bundle;

    public GUtAssetBundle(string name, AssetBundle bundle)
    {
        m_Name = name;
        m_Bundle = bundle;
    }

    /// <summary>
    /// The bundle's main asset; the asset at the bundle's name in Resources when it has none.
    /// </summary>
    public Object mainAsset
    {
        get
        {
            if (m_Bundle != null && m_Bundle.mainAsset != null)
            {
                return m_Bundle.mainAsset;
            }
            return Resources.Load(m_Name);
        }
    }

    /// <summary>
    /// The asset called name, from the bundle when it holds it, else from Resources.
    /// </summary>
    public Object Load(string name)
    {
        if (m_Bundle != null && m_Bundle.Contains(name))
        {
            return m_Bundle.Load(name);
        }
        return Resources.Load(_ResourcePath(name));
    }

    /// <summary>
    /// All the bundle's assets; when it has none, all assets in the Resources folder of its name.
    /// </summary>
    public Object[] LoadAll()
    {
        if (m_Bundle != null)
        {
            Object[] assets = m_Bundle.LoadAll();
            if (assets != null && assets.Length > 0)
            {
                return assets;
            }
        }
        return Resources.LoadAll(m_Name);
    }

    public void Unload(bool unloadAllLoadedObjects)
    {
        if (m_Bundle != null)
        {
            m_Bundle.Unload(unloadAllLoadedObjects);
        }
    }

    private string _ResourcePath(string name)
    {
        if (Path.GetFileName(m_Name) == name)
        {
            return m_Name;
        }
        return m_Name + "/" + name;
    }
}
