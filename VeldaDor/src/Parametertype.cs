namespace VeldaDor;

/// <summary>
/// AddForeign parameter type
/// </summary>
public enum Parametertype
{
    /// <summary>
    /// Not used
    /// </summary>
	Constant,
    /// <summary>
    /// Data readable in database and display values
    /// </summary>
	Variable,
    /// <summary>
    /// Not used
    /// </summary>
	undefined
}
