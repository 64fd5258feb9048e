// Stand-in of the IGAWorks SDK's bridge interface (IIgaworks): IgaworksAndroid and IgaworksEditor name it in their
// base lists and nothing calls through it, so it declares no member.

/// <summary>
/// A bridge to the IGAWorks SDK (offer wall, user data).
/// </summary>
public interface IIgaworks
{
}
