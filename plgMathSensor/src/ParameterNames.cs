namespace plgMathSensor
{
    /// <summary>
    /// Names of the 32 inputs of a math sensor: input i is the formula variable ((ParameterNames)i),
    /// shown in the form as "Variable A", "Variable B", ... and listed in the help.
    /// </summary>
    public enum ParameterNames
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P,
        Q, R, S, T, U, V, W, X, Y, Z, AA, AB, AC, AD, AE, AF
    }
}
