using System;
using static Helpers.Text;

namespace DorneVik.Models
{
  /// <summary>
  /// The <see langword="record"/> <see cref="SherpaLink"/> contains the relevant attributes for a ShaerpaLink.
  /// </summary>
  /// <param name="AbsolutePath">Target Path for the <see cref="SherpaLink"/>.</param>
  /// <param name="Showing">Whether the <see cref="SherpaLink"/> is Showing on a Disabled Site, which is required for Sherpa to give it any Value.</param>
  public record SherpaLink
  (
    string AbsolutePath,
    bool Showing = false
  )
  {
    /// <summary>
    /// The static <see cref="Comparer"/> implements a generic Comparer for the <see cref="SherpaLink"/> record.
    /// </summary>
    public static readonly System.Collections.Generic.IComparer<SherpaLink> Comparer = System.Collections.Generic.Comparer<SherpaLink>.Create(
      (x, y) => x.AbsolutePath.CompareTo(y.AbsolutePath)
    );
  }
}
