/*
 * Holds settings and state flags as public static fields with no logic, so any code may read or
 * change them; each launch starts from the values shown.
 */
using GLib;
using UnityEngine;

public static class UCConfig {
    public static bool debugMode = false;
    public static bool enablePayHistory = false;
    public static bool enableLogout = false;
    public static bool inited = false;
    public static int initRetryTimes = 0;
    public static bool logined = false;

    public static int cpid = 0;
    public static int gameid = 0;
    // only for server callback
    public static int serverid = 1333;
    public static string servername = "test1";
    public static int logLevel = 2;	
    // 1: Vertical, -1: Horizontal
    public static int orientation = 1;
    public static int loginUISwitch = 1;
}
