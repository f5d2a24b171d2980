/*
 * Declares a set of named source codes numbered one through six.
 */
namespace RalviZa
{
  public enum Source
  {
    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no named member.
    /// </summary>
    Connect = 1,
    Bureau = 2,
    Admin = 3,
    Fkt = 4,
    For = 5,
    LON = 6,
  }
}
