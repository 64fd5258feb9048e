/*
 * Pairs an integer id with a GameObject reference; it has no logic of its own.
 */
using UnityEngine;

public class CMessageSFX{
    public int m_iSFX;
    public GameObject m_pSFX; 

    public CMessageSFX(int iSFX, GameObject pSFX)
    {
        m_iSFX = iSFX;
        m_pSFX = pSFX;
    }
}
