namespace VeldaDor;

/// <summary>
/// Scale state
/// </summary>
public enum Scalestate
{
	/// <summary>
	/// OK is 0, so a default scale state reads as OK.
	/// </summary>
	OK,
	Timeout,
	Error,
	LicenseError
}
