using System;
using UnityEngine;

/// <summary>
/// Thin wrapper over UnityEngine.Debug that drops messages whose kind is in SuppressFlag.
/// </summary>
public sealed class Logger
{
    /// <summary>
    /// The logging kind of a debug message.
    /// </summary>
    [Flags]
    public enum Kind
    {
        None        = 0,
        Log         = 1,
        Warning     = 2,
        Error       = 4,
        Exception   = 8,

        /// <summary>
        /// All logging kind.
        /// </summary>
        All         = Log | Warning | Error | Exception
    }

    private static Kind suppressFlag = Kind.None;
    /// <summary>
    /// Gets or sets the suppress flag.
    /// Any log with a kind which is in the flag will not be output.
    /// Default is <see cref="Logger.Kind.None"/>.
    /// </summary>
    public static Kind SuppressFlag
    {
        get { return suppressFlag; }
        set { suppressFlag = value; }
    }

    public static bool IsSuppressed(Kind kind)
    {
        // True only when every bit of kind is set. Kind.None is therefore always suppressed.
        return ((SuppressFlag & kind) == kind);
    }

    public static void Log(object message)
    {
        if (!IsSuppressed(Kind.Log))
        {
            Debug.Log(message);
        }
    }

    public static void Log(object message, UnityEngine.Object context)
    {
        if (!IsSuppressed(Kind.Log))
        {
            Debug.Log(message, context);
        }
    }

    public static void LogError(object message)
    {
        if (!IsSuppressed(Kind.Error))
        {
            // Errors are written through Debug.LogError, so they keep their error severity.
            Debug.LogError(message);
        }
    }

    public static void LogError(object message, UnityEngine.Object context)
    {
        if (!IsSuppressed(Kind.Error))
        {
            Debug.LogError(message, context);
        }
    }

    public static void LogException(Exception exception)
    {
        if (!IsSuppressed(Kind.Exception))
        {
            Debug.LogException(exception);
        }
    }

    public static void LogException(Exception exception, UnityEngine.Object context)
    {
        if (!IsSuppressed(Kind.Exception))
        {
            Debug.LogException(exception, context);
        }
    }

    public static void LogWarning(object message)
    {
        if (!IsSuppressed(Kind.Warning))
        {
            Debug.LogWarning(message);
        }
    }

    public static void LogWarning(object message, UnityEngine.Object context)
    {
        if (!IsSuppressed(Kind.Warning))
        {
            Debug.LogWarning(message, context);
        }
    }
}
