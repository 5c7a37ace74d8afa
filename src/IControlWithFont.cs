#region usings

using System.Drawing;
#endregion

namespace Evvonex.Localization
{
  /// <summary>
  /// Interface that provides access to font informations for e.
  /// </summary>
  public interface IControlWithFont
  {
    /// <summary>
    /// Setting FontType is meant to choose Font; both are kept as separate properties.
    /// </summary>
    FontType FontType { get;set;}

    Font Font { get; set; }

  }
}
