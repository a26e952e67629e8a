// The formatter-based serialization types are used on purpose for the interim report files.
#pragma warning disable SYSLIB0050
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer
{
    /// <summary>
    /// Keeps a report between the steps of a workflow in a binary file. The report items are
    /// [Serializable]; type references in them are stored by their assembly-qualified name.
    /// </summary>
    public static class BinarySerializer
    {
        static BinarySerializer()
        {
            // The interim report files are written with the BinaryFormatter, which .NET keeps off
            // unless the application turns it on.
            AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
        }

        public static void WriteToBinaryFile<T>(string filePath, T objectToWrite, bool append = false)
        {
            using (Stream stream = File.Open(filePath, append ? FileMode.Append : FileMode.Create))
            {
                CreateFormatter().Serialize(stream, objectToWrite);
            }
        }

        public static T ReadFromBinaryFile<T>(string filePath)
        {
            using (Stream stream = File.Open(filePath, FileMode.Open))
            {
                return (T)CreateFormatter().Deserialize(stream);
            }
        }

        private static BinaryFormatter CreateFormatter()
        {
            var context = new StreamingContext(StreamingContextStates.All);
            var selector = new SurrogateSelector();
            selector.AddSurrogate(typeof(Type).GetType(), context, new TypeSurrogate());
            selector.AddSurrogate(typeof(TypeSurrogate), context, new TypeSurrogate());
            return new BinaryFormatter { SurrogateSelector = selector };
        }

        /// <summary>
        /// Writes a type as its assembly-qualified name and reads it back from there.
        /// </summary>
        private class TypeSurrogate : ISerializationSurrogate
        {
            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                info.SetType(typeof(TypeSurrogate));
                info.AddValue("Name", ((Type)obj).AssemblyQualifiedName);
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                return Type.GetType(info.GetString("Name"));
            }
        }
    }
}
