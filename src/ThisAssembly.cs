using System;

[System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.4.190.32368")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly {
    /// <summary>
    /// The version of the assembly.
    /// </summary>
    internal const string AssemblyVersion = "5.1.0.0";
    /// <summary>
    /// The file version of the assembly.
    /// </summary>
    internal const string AssemblyFileVersion = "5.1.2.25210";
    /// <summary>
    /// The informational version of the assembly, including source revision information.
    /// </summary>
    internal const string AssemblyInformationalVersion = "5.1.2+7a62854c95";
    /// <summary>
    /// The title of the assembly.
    /// </summary>
    internal const string AssemblyTitle = "Serilog.Sinks.Grafana.Loki";
    /// <summary>
    /// The name of the assembly.
    /// </summary>
    internal const string AssemblyName = "Serilog.Sinks.Grafana.Loki";
    /// <summary>
    /// The namespace used in the RootNamespace project property.
    /// </summary>
    internal const string RootNamespace = "Serilog.Sinks.Grafana.Loki";
    /// <summary>
    /// The configuration used to produce the assembly.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";
    /// <summary>
    /// The revision of the source code cloned to produce the assembly.
    /// </summary>
    internal const string GitCommitId = "7a62854c95e88e4f68aad86858c2d25763f9c9f2";
    /// <summary>
    /// A value indicating whether this is a publicly released build.
    /// </summary>
    internal const bool IsPublicRelease = true;
    /// <summary>
    /// A value indicating whether this is a prerelease.
    /// </summary>
    internal const bool IsPrerelease = false;
    /// <summary>
    /// The point in time the source of this assembly was committed, in UTC.
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(637534884520000000L, DateTimeKind.Utc);
}
