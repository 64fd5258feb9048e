/*
 * Static counterpart of the IIgaworks components whose methods have empty bodies: popcornDeviceId
 * returns an empty string and every other call has no effect.
 */
using UnityEngine;
using System;

public static class Igaworks
{
    public enum Gender
    {
        /// <summary>
        /// Numbering starts at 1, so default(Gender) matches no member.
        /// </summary>
        female = 1,
        male = 2,
    }

    public static string popcornDeviceId()
    {
        return string.Empty;
    }

    public static void setAge(int age)
    {
    }

    public static void setGender(Igaworks.Gender gender)
    {
    }

    public static void setUserId(string id)
    {
    }

    public static void openOfferWall()
    {
    }

    public static void setSensorLandscapeEnable(bool isEnable)
    {
    }

    public static void setEventListener(Action onClosedOfferWallPage)
    {
    }
}
