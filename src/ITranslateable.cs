using System;

namespace Evvonex.Localization
{
  /// <summary>
  /// Interface for objects that can be translated to strings in the current language.
  /// </summary>
  public interface ITranslateable
  {
    /// <summary>
    /// Can hold the token for the objects string.
    /// </summary>
    Token? Token { get; set;}

    /// <summary>
    /// Can be used to provided un-translated strings while using
    /// the text identificator instead of a translation string.
    /// </summary>
    String Text { get; set;}
  }
}
