/*
 * Assertion helper that throws FailedException when a condition is false. Because of the
 * Conditional attribute, calls and their argument evaluation are dropped from builds without
 * UNITY_EDITOR defined.
 */
using System;
using UnityEngine;
using System.Diagnostics;

class Assert
{
    public class FailedException : System.ApplicationException
    {
        public FailedException(string s)
            : base(s)
        {

        }
    }

    [Conditional("UNITY_EDITOR")]
    public static void Test(bool condition)
    {
        if (condition)
        {
            return;
        }

        throw new FailedException("Assertion failed.");
    }

    [Conditional("UNITY_EDITOR")]
    public static void Test(bool condition, string message)
    {
        if (condition)
        {
            return;
        }

        throw new FailedException("Assertion '" + message + "' failed.");
    }
}
