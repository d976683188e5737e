/*
 * Stirrer status; OK is first, so it is the default value.
 */
namespace VeldaDor;

public enum Stirrstate
{
	OK,
	OK_Running,
	Timeout,
	Error,
	LicenseError,
	Off
}
