// Stand-in for the outside library UniformResourceName: Urn.
namespace UniformResourceName;

/// <summary>
/// A uniform resource name, here only its namespace-specific string (the plug-in name).
/// Two URNs with the same string are equal.
/// </summary>
public sealed record Urn
{
    private Urn(string nss) => Nss = nss;

    public string Nss { get; }

    public static Urn FromNss(string nss) => new(nss);
}
