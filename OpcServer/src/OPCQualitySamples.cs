using NDI.SLIKDA.Interop;

namespace OpcServer
{
    /// <summary>
    /// The OPC quality codes as the short that SetVQT takes.
    /// </summary>
    internal static class OPCQualitySamples
    {
        public const short OPC_QUALITY_GOOD = (short)QualityEnum.OPC_QUALITY_GOOD;
        public const short OPC_QUALITY_BAD = (short)QualityEnum.OPC_QUALITY_BAD;
    }
}
