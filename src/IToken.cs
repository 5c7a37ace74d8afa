using System;

namespace Evvonex.Localization
{
  /// <summary>
  /// An instance of <code>IToken</code> may also be passed as parameter into Log methods if required.
  /// </summary>
  ///
  /// <remarks>
  /// This normally happens when the logged text has to be localized.
  /// </remarks>
  public interface IToken : ICloneable
  {
    #region properties

    /// <summary>
    /// Untranslated key, stable across languages.
    /// </summary>
    String Id { get; }

    /// <summary>
    /// Resolved in the current language.
    /// </summary>
    String Text { get; }

    #endregion
  }
}
