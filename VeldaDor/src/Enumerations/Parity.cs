/*
 * Serial parity choice; None is zero and so the default value.
 */
namespace VeldaDor.Enumerations;

public enum Parity
{
    None,  
    Even, 
    Odd          
}
