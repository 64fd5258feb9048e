/*
 * Editor-side IIgaworks implementation that only writes each call and its arguments to the Unity
 * console, so code using the interface runs without the Android plugin. Instance reuses any
 * existing component in the scene or creates one on a persistent GameObject named Igaworks, the
 * same name the Android version uses.
 */
using UnityEngine;
using System;

public class IgaworksEditor : MonoBehaviour, IIgaworks
{
    private static IgaworksEditor mInstance = null;

    public static IgaworksEditor Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = (IgaworksEditor)FindObjectOfType(typeof(IgaworksEditor));
                if (mInstance == null)
                {
                    GameObject go = new GameObject("Igaworks");
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<IgaworksEditor>();
                }
            }
            return mInstance;
        }
    }


    /// <summary>
    /// No device identifier exists here, so callers receive an empty string.
    /// </summary>
    public string popcornDeviceId()
    {
        return string.Empty;
    }

    public void setAge(int age)
    {
        Debug.Log(string.Format("Igaworks::setAge(age={0}).", age));
    }

    public void setGender(int gender)
    {
        Debug.Log(string.Format("Igaworks::setGender(gender={0}).", gender));
    }

    public void setUserId(string userId)
    {
        Debug.Log(string.Format("Igaworks::setUserId(age={0}).", userId));
    }

    public void openOfferWall()
    {
        Debug.Log(string.Format("Igaworks::openOfferWall()."));
    }

    public void setSensorLandscapeEnable(bool isEnable)
    {
        Debug.Log(string.Format("Igaworks::setSensorLandscapeEnable(isEnable={0}).", isEnable));
    }

    public void setEventListener(Action onClosedOfferWallPage)
    {
        // The action is not stored, so it is never invoked.
        Debug.Log(string.Format("Igaworks::setEventListener()."));
    }
}
