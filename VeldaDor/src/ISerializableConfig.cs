namespace VeldaDor
{
    /// <summary>
    /// config, which implements this interface can be serialized into a string array, which then can get uploaded into the database
    /// </summary>
    internal interface ISerializableConfig
    {
        /// <summary>
        /// serializes the config into a string array
        /// </summary>
        /// <returns>serialized config</returns>
        SerializedConfig GetConfig();
    }
}
