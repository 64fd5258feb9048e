using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Afterimages of a character: while generating, every few moments it leaves a still copy of the
/// pose of its ghost parts, which holds, fades out and goes back to a pool. Started by the
/// "OnEventGhostEffect" message, whose frame data carries the settings: SP1 the part names
/// (';'-separated, empty for all), SP2 the colour "R;G;B" (0 to 256), FP1 the seconds between two
/// ghosts, FP2 the seconds a ghost holds, FP3 the seconds it fades, FP4 the seconds the effect
/// lasts, FP5 the ghosts' scale, IP1 0 to stop and any other value to generate, IP2 the most ghosts
/// shown at once.
/// </summary>
public class GhostTrail : MonoBehaviour
{
    /// <summary>
    /// A ghost: one still copy of the parts' pose, and its colour whose alpha fades.
    /// </summary>
    private class Ghost
    {
        public GameObject m_Object;
        public float m_fAge;
        public Color m_Color;
    }

    public List<Transform> GhostParts = new List<Transform>();
    /// <summary>
    /// Ghost objects made by Init, before the effect first runs.
    /// </summary>
    public int MaxGameObjPreCached = 10;

    private List<Ghost> m_Pool = new List<Ghost>();
    private List<Ghost> m_Shown = new List<Ghost>();
    private List<Transform> m_Parts = new List<Transform>();
    private Color m_Color = Color.white;
    private float m_fFrequency = 0.1f;
    private float m_fHoldTime = 0.3f;
    private float m_fFadeTime = 0.2f;
    private float m_fStopTime;
    private float m_fScale = 1f;
    private int m_iMaxGhost = 10;
    private bool m_bGenerate;
    private float m_fTimer;
    private float m_fSpawnTimer;

    public void Init()
    {
        for (int i = m_Pool.Count; i < MaxGameObjPreCached; ++i)
        {
            m_Pool.Add(_MakeGhost());
        }
    }

    /// <summary>
    /// Stops making ghosts; the ones shown fade out as usual.
    /// </summary>
    public void Stop()
    {
        m_bGenerate = false;
    }

    void OnEventGhostEffect(BscFrameData data)
    {
        if (data.IP1 == 0)
        {
            Stop();
            return;
        }
        m_Parts.Clear();
        string names = data.SP1 == null ? string.Empty : data.SP1;
        List<string> nameList = new List<string>(names.Split(';'));
        foreach (Transform part in GhostParts)
        {
            if (part != null && (names.Length == 0 || nameList.Contains(part.name)))
            {
                m_Parts.Add(part);
            }
        }
        m_Color = _ToColor(data.SP2);
        m_fFrequency = Mathf.Max(data.FP1, 0.01f);
        m_fHoldTime = data.FP2;
        m_fFadeTime = data.FP3;
        m_fStopTime = data.FP4;
        m_fScale = data.FP5 > 0f ? data.FP5 : 1f;
        m_iMaxGhost = data.IP2 > 0 ? data.IP2 : MaxGameObjPreCached;
        m_fTimer = 0f;
        // The first ghost is left at once.
        m_fSpawnTimer = m_fFrequency;
        m_bGenerate = true;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        if (m_bGenerate)
        {
            m_fTimer += dt;
            m_fSpawnTimer += dt;
            if (m_fStopTime > 0f && m_fTimer >= m_fStopTime)
            {
                m_bGenerate = false;
            }
            else if (m_fSpawnTimer >= m_fFrequency)
            {
                m_fSpawnTimer -= m_fFrequency;
                _ShowGhost();
            }
        }

        for (int i = m_Shown.Count - 1; i >= 0; --i)
        {
            Ghost ghost = m_Shown[i];
            ghost.m_fAge += dt;
            float fade = ghost.m_fAge - m_fHoldTime;
            if (fade >= m_fFadeTime)
            {
                _HideGhost(i);
            }
            else if (fade > 0f)
            {
                ghost.m_Color.a = m_Color.a * (1f - fade / m_fFadeTime);
            }
        }
    }

    void OnDestroy()
    {
        foreach (Ghost ghost in m_Pool)
        {
            Destroy(ghost.m_Object);
        }
        foreach (Ghost ghost in m_Shown)
        {
            Destroy(ghost.m_Object);
        }
        m_Pool.Clear();
        m_Shown.Clear();
    }

    /// <summary>
    /// Copies the parts' pose into a ghost; the oldest ghost is reused when m_iMaxGhost are shown.
    /// </summary>
    private void _ShowGhost()
    {
        if (m_Parts.Count == 0)
        {
            return;
        }
        Ghost ghost;
        if (m_Shown.Count >= m_iMaxGhost && m_Shown.Count > 0)
        {
            ghost = m_Shown[0];
            m_Shown.RemoveAt(0);
        }
        else if (m_Pool.Count > 0)
        {
            ghost = m_Pool[m_Pool.Count - 1];
            m_Pool.RemoveAt(m_Pool.Count - 1);
        }
        else
        {
            ghost = _MakeGhost();
        }

        Transform root = ghost.m_Object.transform;
        for (int i = 0; i < m_Parts.Count; ++i)
        {
            Transform copy;
            if (i < root.childCount)
            {
                copy = root.GetChild(i);
            }
            else
            {
                copy = new GameObject().transform;
                copy.parent = root;
            }
            copy.name = m_Parts[i].name;
            copy.position = m_Parts[i].position;
            copy.rotation = m_Parts[i].rotation;
            copy.localScale = m_Parts[i].lossyScale * m_fScale;
        }
        ghost.m_fAge = 0f;
        ghost.m_Color = m_Color;
        ghost.m_Object.SetActive(true);
        m_Shown.Add(ghost);
    }

    private void _HideGhost(int index)
    {
        Ghost ghost = m_Shown[index];
        m_Shown.RemoveAt(index);
        ghost.m_Object.SetActive(false);
        m_Pool.Add(ghost);
    }

    private Ghost _MakeGhost()
    {
        Ghost ghost = new Ghost();
        ghost.m_Object = new GameObject(name + "_ghost");
        ghost.m_Object.SetActive(false);
        return ghost;
    }

    private static Color _ToColor(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return Color.white;
        }
        string[] rgb = text.Split(';');
        if (rgb.Length < 3)
        {
            return Color.white;
        }
        return new Color(GUtTable.ReadInt32(rgb[0], 256) / 256f, GUtTable.ReadInt32(rgb[1], 256) / 256f, GUtTable.ReadInt32(rgb[2], 256) / 256f, 1f);
    }
}
