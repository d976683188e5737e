/*
 * Stirrer kinds; undefined is last, so default(Stirrertype) is CAT.
 */
namespace VeldaDor;

public enum Stirrertype
{
	CAT,
	Nanotec,
	undefined
}
