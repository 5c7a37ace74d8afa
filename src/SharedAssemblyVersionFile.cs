/*
 * Holds assembly version and product metadata as compile-time constants. Each version part appears
 * both in dotted string form and as a separate integer.
 */
using System;

internal class SharedAssemblyVersionFile
{
    public const String MajorMinor = "18.3";
    public const String MajorMinorRevision = "18.3.0";
    public const String MajorMinorRevisionBuild = "18.3.0.0";
    /// <summary>
    /// The integer parts repeat the numbers in the dotted strings above, so a version change has to
    /// update both.
    /// </summary>
    public const Int32 Major = 18;
    public const Int32 Minor = 3;
    public const Int32 Revision = 0;
    public const Int32 Build = 0;
    public const String CompanyName = "Belverio AG";
    public const String ProductName = "FS Sap Evvonex";
    public const String Copyright = "Copyright 2018 Belverio AG";
    public const String BaseLine = "Sap_RelSap18.3_20180906.1";
    public const String BuildVersionString = "18.3.0";
}
