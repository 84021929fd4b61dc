/*
 * Holds fixed build identifiers for the host application: license GUIDs, version text and numbers,
 * build timestamp parts, release flags, and a registry path derived from the major version.
 */
using System;
internal static class RhinoBuildConstants
{
	public static readonly Guid LICENSE_GUID_WINDOWS_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
	public static readonly Guid LICENSE_GUID_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
	public static readonly Guid LICENSE_GUID_MAC_WIP = new Guid("647CE25D-B13A-4D7C-8C66-F08C9BFA41DB");
	public const string VERSION_STRING = "6.20.19273.01000";
	public const string MAJOR_MINOR_VERSION_STRING = "6.20";
	public const string MAJOR_VERSION_STRING = "6";
	public const int MAJOR_VERSION = 6;
	public const int MINOR_VERSION = 20;
	public const int YEAR = 2019;
	public const int MONTH = 9;
	public const int DAY_OF_MONTH = 30;
	public const int HOUR = 1;
	public const int MINUTE = 0;
	public const bool PRE_RELEASE = false;
	public const bool USE_COMMERCIAL_LICENSE = true;
	public const string GoogleAnalyticsRhinoTrackingID = "YOUR_TRACKING_ID";

	public static string RegistryRoot
	{
		// Builds the registry key from the major version only, so with MAJOR_VERSION 6 the last
		// segment is "6.0" and every minor version shares that one key.
		get { return string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION); }
	}
}
