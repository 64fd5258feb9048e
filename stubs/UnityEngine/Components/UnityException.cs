// Stand-in of the Unity engine (UnityEngine.UnityException): the exception type Unity's API throws.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() : base("A Unity Runtime error occurred!") { }
        public UnityException(string message) : base(message) { }
    }
}
