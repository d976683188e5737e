// Stand-in for the commercial Bestcode.MathParser, which no registry serves: a small adapter that
// hands the work to the served NCalc (NCalcSync) with the members 007 plgMathSensor calls.
// Formula syntax: + - * / % and parentheses, '^' is a power (as formulas expect; NCalc's own '^'
// is XOR, so it is rewritten to NCalc's '**'), functions such as sqrt, abs, min, max, pow, exp,
// ln, log10, sin, cos, tan, round (names not case-sensitive), '.' as decimal point.
using System;
using System.Collections.Generic;
using System.Globalization;
using NCalc;

namespace Bestcode.MathParser
{
    public class MathParser
    {
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        /// <summary>The formula to evaluate.</summary>
        public string Expression { get; set; } = "";

        /// <summary>Defines (or redefines) a variable the formula can use by name.</summary>
        public void CreateVar(string name, double value, object onGetValue = null)
        {
            variables[name] = value;
        }

        /// <summary>Evaluates Expression; a formula that does not parse or uses an unknown name throws.</summary>
        public double Evaluate()
        {
            var expression = new NCalc.Expression((Expression ?? "").Replace("^", "**"),
                ExpressionOptions.IgnoreCaseAtBuiltInFunctions);
            foreach (var variable in variables)
            {
                expression.Parameters[variable.Key] = variable.Value;
            }
            return Convert.ToDouble(expression.Evaluate(), CultureInfo.InvariantCulture);
        }
    }
}
