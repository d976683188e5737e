namespace plgExternalSoftsensor
{
    /// <summary>
    /// Names of the 32 inputs and outputs: input i and output i are the JSON key ((ParameterNames)i)
    /// that the script reads from its standard input and writes to its standard output.
    /// </summary>
    public enum ParameterNames
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P,
        Q, R, S, T, U, V, W, X, Y, Z, AA, AB, AC, AD, AE, AF
    }
}
