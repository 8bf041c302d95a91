// [SupportedOSPlatform] on the platform classes.
global using System.Runtime.Versioning;
