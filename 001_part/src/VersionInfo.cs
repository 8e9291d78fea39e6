/// <summary>
/// Holds two version strings as static fields, readable without creating an instance.
/// </summary>
public class VersionInfo {
	public static string InternalVersion = "v0.4.4";
	public static string BundleVersion = "v1.0.1";
}
