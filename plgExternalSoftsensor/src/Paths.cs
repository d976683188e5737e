/*
 * Interpreter and script paths stored as JSON for one softsensor formula.
 */
namespace plgExternalSoftsensor
{
    class Paths
    {
        public bool IsValid { get; set; }
        public string InterpreterPath { get; set; } = string.Empty;
        public string ScriptPath { get; set; } = string.Empty;
    }
}
