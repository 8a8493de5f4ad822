using System.IO;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Reads and writes solution files as XML and exports the matching XSD. Failures are reported
    /// as IOException, with the cause in the inner exception.
    /// </summary>
    public interface ISolutionXmlSerializationService
    {
        /// <summary>
        /// Loads a solution from a provided path.
        /// </summary>
        /// <exception cref="IOException">The file could not be deserialized. See inner exception for details.</exception>
        Task<IDeserializationResult<NationalInstruments.PackageBuilder.Engine.Models.ISolution>> DeserializeAsync(string filePath);
        /// <summary>
        /// Serializes a solution to a provided path.
        /// </summary>
        /// <exception cref="IOException">The file could not be serialized. See inner exception for details.</exception>
        void Serialize(NationalInstruments.PackageBuilder.Engine.Models.ISolution solution, string filePath);

        /// <summary>
        /// Exports the most current XSD for the Solution file.
        /// </summary>
        void ExportSchema(Stream stream);
        /// <summary>
        /// Exports the most current XSD for the Solution file.
        /// </summary>
        /// <exception cref="IOException">An IOException occurred while writing the file. See inner exception for details.</exception>
        void ExportSchema(string filePath);
    }
}
