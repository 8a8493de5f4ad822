/*
 * Loads and saves solutions as XML by mapping between the ISolution model and SolutionDto: loading
 * deserializes the DTO, records the file path on it and hydrates it asynchronously, and saving
 * maps the model to a DTO and writes it. It can also export the XSD schema of SolutionDto to a
 * stream or a file. SubstituteOnFailureDataContractResolver defers to the known-type resolver and
 * falls back to PlaceholderConfigurationOptionValueDto when a type name cannot be resolved and the
 * declared type can hold that placeholder.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Schema;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageBuilder.Engine.Models.Dtos;

namespace NationalInstruments.PackageBuilder.Engine
{
    internal class SolutionXmlSerializationService : ISolutionXmlSerializationService
    {
        private readonly ISolutionMappingService _solutionMappingService;
        private readonly ISerializationService<SolutionDto> _serializationService;

        public SolutionXmlSerializationService(
            ISolutionMappingService solutionMappingService,
            ISerializationService<SolutionDto> serializationService)
        {
            _solutionMappingService = solutionMappingService;
            _serializationService = serializationService;
        }
        
        public async Task<IDeserializationResult<ISolution>> DeserializeAsync(string filePath)
        {
            var solutionDto = _serializationService.Deserialize(filePath);
            // Set before hydration, so hydration sees where the file was loaded from.
            solutionDto.SaveLocation = filePath;

            return await _solutionMappingService.HydrateAsync(solutionDto);
        }

        public void Serialize(ISolution solution, string filePath)
        {
            var solutionDto = _solutionMappingService.Map(solution);
            
            _serializationService.Serialize(solutionDto, filePath);
        }

        /// <summary>
        /// Only schemas in the root element's namespace are written, one after another, into the
        /// same stream; if SolutionDto cannot be exported, nothing is written.
        /// </summary>
        public void ExportSchema(Stream stream)
        {
            var exporter = new XsdDataContractExporter();
            var type = typeof(SolutionDto);
            
            if (exporter.CanExport(type))
            {
                exporter.Export(type);
                var schemaSet = exporter.Schemas;
                var rootNamespace = exporter.GetRootElementName(type).Namespace;
                foreach (XmlSchema schema in schemaSet.Schemas(rootNamespace))
                {
                    schema.Write(stream);
                }
            }
        }

        public void ExportSchema(string filePath)
        {
            // The file is replaced, not overwritten in place; disposing the stream closes it once
            // all schemas are written.
            using (var fileStream = NiLongPathFile.Open(filePath, FileMode.Create, FileAccess.Write))
            {
                ExportSchema(fileStream);
            }
        }
    }
    
    internal class SubstituteOnFailureDataContractResolver : DataContractResolver
    {
        public override bool TryResolveType(
            System.Type type,
            System.Type declaredType,
            DataContractResolver knownTypeResolver,
            out System.Xml.XmlDictionaryString typeName,
            out System.Xml.XmlDictionaryString typeNamespace)
        {
            // Passing null as the inner resolver makes the known-type resolver do its own default
            // lookup instead of calling back into this resolver.
            return knownTypeResolver.TryResolveType(
                type,
                declaredType,
                null,
                out typeName,
                out typeNamespace);
        }

        public override System.Type ResolveName(
            string typeName,
            string typeNamespace,
            System.Type declaredType,
            DataContractResolver knownTypeResolver)
        {
            var resolvedType = knownTypeResolver.ResolveName(
                typeName,
                typeNamespace,
                declaredType,
                null);

            // When a name has no known type and the declared type is
            // PlaceholderConfigurationOptionValueDto or a base or interface of it, the placeholder
            // type is used instead of leaving the name unresolved.
            if (resolvedType == null && declaredType.IsAssignableFrom(typeof(PlaceholderConfigurationOptionValueDto)))
            {
                resolvedType = typeof(PlaceholderConfigurationOptionValueDto);
            }

            return resolvedType;
        }
    }
}
