using System.Reflection;

// Global stores this version, with commas, as the application's cabVersion.
[assembly: AssemblyTitle("ClientDeploy")]
[assembly: AssemblyVersion("1.0.0.0")]
