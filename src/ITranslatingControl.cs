namespace Evvonex.Localization
{
  /// <summary>
  /// Translate contents of the text contained by this control using the application strings.
  /// </summary>
  public interface ITranslatingControl
  {
    /// <summary>
    /// Translates contents of the text contained by this control or by its children controls, if any, recursively.
    /// </summary>
    void Translate();
  }
}
