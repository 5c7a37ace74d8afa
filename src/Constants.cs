using System;

namespace Evvonex.Localization
{
  /// <summary>
  /// Contains constants of the application framework's standard set.
  /// </summary>
  ///
  /// <remarks>
  /// This class cannot be instantiated or inherited.
  /// </remarks>
  internal static class Constants
  {
    /// <summary>
    /// Relative path, so it resolves against the process working directory.
    /// </summary>
    public const String DefaultFontConfigurationRepositoryPath = @"FontConfiguration.xml";

    /// <internal/>
    public const String LoggingCulture = "en";
    /// <internal/>
    public const String DesignTimeCulture = "en";

    /// <internal/>
    public const String ColonTokenId = "SEPARATOR_COLON";
  }
}
