/*
 * Reads and writes objects of type T as XML with a serializer that the injected factory builds for
 * typeof(T) once, at construction. The file overloads open streams through the file system
 * accessor and delegate to the stream overloads.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace NationalInstruments.PackageBuilder.Engine
{
    internal class XmlSerializationService<T> : ISerializationService<T> where T : class
    {
        private readonly System.Runtime.Serialization.XmlObjectSerializer _xmlObjectSerializer;
        private readonly IFileSystemAccessor _fileSystemAccessor;

        public XmlSerializationService(Func<Type, System.Runtime.Serialization.XmlObjectSerializer> xmlObjectSerializer, IFileSystemAccessor fileSystemAccessor)
        {
            _xmlObjectSerializer = xmlObjectSerializer(typeof(T));
            _fileSystemAccessor = fileSystemAccessor;
        }

        public virtual T Deserialize(Stream stream)
        {
            // DTD processing is prohibited, so a document carrying a DTD is rejected rather than
            // expanded.
            using (var reader = new XmlTextReader(stream) { DtdProcessing = DtdProcessing.Prohibit })
            {
                return (T)_xmlObjectSerializer.ReadObject(reader);
            }
        }

        public virtual T Deserialize(string filePath)
        {
            using (var fs = _fileSystemAccessor.GetFileStream(filePath, FileMode.Open,
                FileAccess.Read))
            {
                return Deserialize(fs);
            }
        }

        /// <summary>
        /// Writes UTF-8 with 4-space indentation; with leaveOpen false, the default, disposing the
        /// writer also closes the caller's stream.
        /// </summary>
        public virtual void Serialize(T o, Stream stream, bool leaveOpen = false)
        {
            using (var sw = new StreamWriter(stream, Encoding.UTF8, 4096, leaveOpen))
            using (var writer = new XmlTextWriter(sw)
            {
                Formatting = Formatting.Indented,
                Indentation = 4
            })
                _xmlObjectSerializer.WriteObject(writer, o);
        }

        public virtual void Serialize(T o, string filePath)
        {
            // FileMode.Create truncates an existing file, so no old content is left after the new
            // XML.
            using (var fs = _fileSystemAccessor.GetFileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
                Serialize(o, fs);
        }
    }
}
