using System;

/// <summary>
/// Marks a method that native (Java) code calls back by name through UnitySendMessage: name is
/// the name the native side uses, CSharpRcmDependencyType the class that receives the call.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public class RcmFuncAttribute : Attribute
{
    private string m_Name;
    private Type m_CSharpRcmDependencyType;

    public RcmFuncAttribute(string name)
    {
        m_Name = name;
    }

    public Type CSharpRcmDependencyType
    {
        get { return m_CSharpRcmDependencyType; }
        set { m_CSharpRcmDependencyType = value; }
    }
}
