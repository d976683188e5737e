// Plain stand-in for the SG-Lock copy-protection dongle API (C# wrapper plus native driver), which
// can't be had here. There is no dongle on this machine: every call answers that no dongle is
// there, so the service's licence check stays in force and the service runs in its unlicensed mode.
// Only the members the suite calls.

/// <summary>Return codes of the dongle calls.</summary>
public enum SglReturnType : uint
{
    SGLERR_OK = 0,
    SGLERR_DONGLE_NOT_FOUND = 1
}

/// <summary>The dongle calls; each answers <see cref="SglReturnType.SGLERR_DONGLE_NOT_FOUND"/>.</summary>
public static class SGLock
{
    public static uint SglAuthent(uint[] authentCode) => (uint)SglReturnType.SGLERR_DONGLE_NOT_FOUND;

    public static uint SglReadProductId(uint[] productId) => (uint)SglReturnType.SGLERR_DONGLE_NOT_FOUND;

    public static uint SglReadSerialNumber(uint productId, uint[] serialNumber) => (uint)SglReturnType.SGLERR_DONGLE_NOT_FOUND;

    public static uint SglCryptLock(uint productId, uint keyNumber, int lockMode, int blockCount, uint[] data) => (uint)SglReturnType.SGLERR_DONGLE_NOT_FOUND;

    public static uint SglTeaEncipher(uint[] input, uint[] output, uint[] key) => (uint)SglReturnType.SGLERR_DONGLE_NOT_FOUND;
}
