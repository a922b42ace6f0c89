using System.Text.RegularExpressions;
using Xunit;

namespace ZenviVel.Tests;

/// <summary>
/// The resources the app loads by name are shipped: every string the designer class reads is in
/// the resx, every resource key that XAML or code asks for is defined in some XAML, and every image
/// the XAML or code names exists under src.
/// </summary>
public class ResourceKeysTests
{
    private static readonly string Src = Path.Combine(FindRoot(), "ZenviVel", "src");

    private static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test output folder to the first one holding ZenviVel/src; throws if it
        // reaches the root.
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "ZenviVel", "src")))
            dir = dir.Parent;
        return dir?.FullName ?? throw new DirectoryNotFoundException("No folder above the test holds ZenviVel.");
    }

    private static IEnumerable<(string Path, string Text)> Sources(params string[] patterns) =>
        patterns.SelectMany(p => Directory.EnumerateFiles(Src, p, SearchOption.AllDirectories))
            .Where(f => !f.Split(Path.DirectorySeparatorChar).Any(d => d is "bin" or "obj"))
            .Select(f => (f, File.ReadAllText(f)));

    private static IEnumerable<string> Matches(string text, string pattern) =>
        Regex.Matches(text, pattern).Select(m => m.Groups[1].Value);

    [Fact]
    public void EveryStringTheDesignerReadsIsInTheResx()
    {
        var designer = File.ReadAllText(Path.Combine(Src, "Language", "Resource.Designer.cs"));
        var resx = File.ReadAllText(Path.Combine(Src, "Language", "Resource.resx"));
        var read = Matches(designer, @"ResourceManager\.GetString\(""([^""]+)""").ToList();
        var defined = Matches(resx, @"<data name=""([^""]+)""");

        // Guards against a pattern that matches nothing, which would let the Empty check pass
        // trivially.
        Assert.NotEmpty(read);
        Assert.Empty(read.Except(defined));
    }

    [Fact]
    public void EveryResourceKeyAskedForIsDefinedInSomeXaml()
    {
        var xaml = Sources("*.xaml").ToList();
        // Keys from all XAML files are pooled, so a key defined in any dictionary satisfies a use
        // anywhere.
        var defined = xaml.SelectMany(f => Matches(f.Text, @"x:Key=""([^""]+)""")).ToHashSet();
        // Covers both "StaticResource Key" and "ResourceKey=Key", with dotted keys allowed.
        var fromXaml = xaml.SelectMany(f => Matches(f.Text, @"(?:Static|Dynamic)Resource\s+(?:ResourceKey=)?([\w.]+)")
            .Select(k => (f.Path, k)));
        var fromCode = Sources("*.cs").SelectMany(f => Matches(f.Text,
                @"(?:FindResource\(|SetResourceReference\([^,()]+,\s*|Resources\[\(?)""([^""]+)""")
            .Select(k => (f.Path, k)));
        var used = fromXaml.Concat(fromCode).ToList();

        Assert.NotEmpty(used);
        Assert.Empty(used.Where(u => !defined.Contains(u.k)).Select(u => $"{Path.GetRelativePath(Src, u.Path)}: {u.k}"));
    }

    [Fact]
    public void EveryImageNamedExistsUnderSrc()
    {
        // Names holding whitespace or '*' are not matched, and web links are skipped.
        var named = Sources("*.xaml", "*.cs").SelectMany(f => Matches(f.Text, @"""([^""\s*]+\.(?:png|ico|jpe?g|gif))""")
                .Where(u => !u.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                .Select(u => (Dir: Path.GetDirectoryName(f.Path)!, Uri: u)))
            .ToList();
        static string Relative(string uri) =>
            Regex.Replace(uri, @"^(?:pack://application:,,,)?(?:/[\w.]+;component)?/?", "");
        var missing = named.Where(n => !File.Exists(Path.Combine(Src, Relative(n.Uri)))
            && (n.Uri.StartsWith('/') || n.Uri.StartsWith("pack:") || !File.Exists(Path.Combine(n.Dir, n.Uri))));

        Assert.NotEmpty(named);
        Assert.Empty(missing.Select(n => n.Uri));
    }
}
