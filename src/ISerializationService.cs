namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// This interface abstract the serialization service that deserialize an object and construct the equivalent
    /// model used by the rest of the application. All Service expose a symmetric behavior that do the exact same
    /// operation but in reverse way and save the object into a specific format.
    /// </summary>
    /// <typeparam name="T">Model used in the application</typeparam>
    internal interface ISerializationService<T> where T : class
    {
        /// <summary>
        /// Deserialize the object and return an instance of the Model used in the library.
        /// </summary>
        /// <param name="stream">Stream used to de-serialize the xml file</param>
        /// <returns></returns>
        T Deserialize(System.IO.Stream stream);

        /// <summary>
        /// Deserialize the object and return an instance of the Model used in the library.
        /// </summary>
        /// <param name="filePath">Path of the file where the stream need to be open</param>
        /// <returns></returns>
        T Deserialize(string filePath);

        /// <summary>
        /// Serialize an instance of the Model given into a specific file format.
        /// </summary>
        /// <param name="o">An instance of the model to serialize</param>
        /// <param name="stream">Stream used to serialize the xml file</param>
        /// <param name="leaveOpen">Indicate if we have to leave the provided stream open or close it when we return.</param>
        void Serialize(T o, System.IO.Stream stream, bool leaveOpen = false);

        /// <summary>
        /// Serialize an instance of the Model given into a specific file format.
        /// </summary>
        /// <param name="o">An instance of the model to serialize</param>
        /// <param name="filePath">Path of the file where the stream need to be open</param>
        void Serialize(T o, string filePath);
    }
}
