/*
 * Models a project as a tree: the project and each folder hold lists of subfolders, files and
 * links, serialized through their private fields. The Add methods reject duplicates. FindAll and
 * VisitAllFilesAndLinks walk the tree depth-first, handling the current level before recursing
 * into each subfolder.
 */
using Helpers;
using Newtonsoft.Json;

namespace DorneVik.Models;

/// <summary>
/// Base class for Project and Folder.
/// </summary>
public abstract record HasFoldersFilesLinks
{
    /// <summary>
    /// The backing lists are serialized under these names while the read-only views below are
    /// ignored, so each item appears once in the JSON.
    /// </summary>
    [JsonProperty("Folders")]
    private readonly List<SherpaFolder> _Folders;
    [JsonProperty("Files")]
    public readonly List<SherpaFile> _Files;
    [JsonProperty("Links")]
    private readonly List<SherpaLink> _Links;

    protected HasFoldersFilesLinks()
    {
        _Folders = new List<SherpaFolder>();
        _Files = new List<SherpaFile>();
        _Links = new List<SherpaLink>();
    }

    [JsonIgnore]
    public IEnumerable<SherpaFolder> Folders
        => _Folders;
    [JsonIgnore]
    public IEnumerable<SherpaFile> Files
        => _Files;
    [JsonIgnore]
    public IEnumerable<SherpaLink> Links
        => _Links;

    /// <summary>
    /// Duplicates are found by RelativePath with a linear scan. A new path goes through AddSorted
    /// with the folder comparer and the method returns true; otherwise the list is unchanged and it
    /// returns false.
    /// </summary>
    public bool AddUniqueFolder(SherpaFolder sherpaFolder)
    {
        if (!Folders.Any(f => f.RelativePath == sherpaFolder.RelativePath))
        {
            _Folders.AddSorted(ref sherpaFolder, SherpaFolder.Comparer);
            return true;
        }
        else
        {
            return false;
        }
    }
    
    public bool AddUniqueFile(SherpaFile sherpaFile)
    {
        if (!Files.Any(f => f.RelativePath == sherpaFile.RelativePath))
        {
            _Files.AddSorted(ref sherpaFile, SherpaFile.Comparer);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Links are keyed by AbsolutePath rather than by a relative path.
    /// </summary>
    public bool AddUniqueLink(SherpaLink sherpaLink)
    {
        if (!Links.Any(f => f.AbsolutePath == sherpaLink.AbsolutePath))
        {
            _Links.AddSorted(ref sherpaLink, SherpaLink.Comparer);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Appends this level's matching links before recursing, so results come in pre-order: a
    /// folder's links precede those of its subfolders.
    /// </summary>
    internal static void executeFindAll(HasFoldersFilesLinks item, in List<SherpaLink> result, Predicate<SherpaLink> predicate)
    {
        result.AddRange(item.Links.Where(x => predicate(x)));
        foreach (var subFolder in item.Folders)
        {
            executeFindAll(subFolder, in result, predicate);
        }
    }

    public IEnumerable<SherpaLink> FindAll(in Predicate<SherpaLink> predicate)
    {
        var result = new List<SherpaLink>();
        executeFindAll(this, in result, predicate);
        return result;
    }

    /// <summary>
    /// Each level handles its own files, then its own links, then recurses into its subfolders in
    /// their stored order.
    /// </summary>
    public void VisitAllFilesAndLinks(in Action<SherpaFile> fileAction, in Action<SherpaLink> linkAction)
    {
        foreach (var f in Files)
        {
            fileAction(f);
        }
        foreach (var l in Links)
        {
            linkAction(l);
        }
        foreach (var subFolder in Folders)
        {
            subFolder.VisitAllFilesAndLinks(in fileAction, in linkAction);
        }
    }
}

/// <summary>
/// Sherpa project model.
/// </summary>
public record SherpaProject : HasFoldersFilesLinks
{
    public string Version { get; } = "1.25";
}

/// <summary>
/// Sherpa folder model.
/// </summary>
public record SherpaFolder
    : HasFoldersFilesLinks
{
    public SherpaFolder(in string relativePath)
    {
        RelativePath = relativePath;
    }

    public string RelativePath { get; }

    /// <summary>
    /// Orders folders by a culture-sensitive string comparison of RelativePath.
    /// </summary>
    public static readonly IComparer<SherpaFolder> Comparer = Comparer<SherpaFolder>.Create((x, y) => x.RelativePath.CompareTo(y.RelativePath));
}
/// <summary>
/// Sherpa file model.
/// </summary>
public record SherpaFile(
    string RelativePath,
    bool Main,
    bool Showing)
{
    public static readonly IComparer<SherpaFile> Comparer = Comparer<SherpaFile>.Create((x, y) => x.RelativePath.CompareTo(y.RelativePath));
}
