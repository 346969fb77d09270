/*
 * Static helpers that write any object to an XML file and read it back as T. Writing logs and
 * rethrows errors, while reading logs them and returns default(T), so a failed or missing read
 * looks the same as an empty one. Both open files with FileShare.ReadWrite and close the stream in
 * finally.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace UploadVisitor.Common
{
    class SerializeHandle
    {
        /// <summary>
        /// FileMode.Create overwrites an existing file. The serializer uses the runtime type of
        /// obj, so a null obj throws here and is rethrown after logging.
        /// </summary>
        public static void XMLSerialize(Object obj,string filename)
        {

            FileStream stream = null;
            try
            {
                stream=new FileStream(filename,FileMode.Create,FileAccess.Write,FileShare.ReadWrite);
                XmlSerializer xml=new XmlSerializer(obj.GetType());
                xml.Serialize(stream,obj);
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
            finally
            {
                stream?.Close();
                stream?.Dispose();
            }
        }

        /// <summary>
        /// A missing file returns default(T) without opening anything. Malformed XML or a type
        /// mismatch is logged to the console and also returns default(T), not an exception.
        /// </summary>
        public static T XMLDeSerialize<T>(string filename)
        {
            FileStream stream=null;
            try
            {
                if(!File.Exists(filename))
                {
                    return default;
                }
                stream = new FileStream(filename,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
                XmlSerializer xml=new XmlSerializer(typeof(T));
                return (T)xml.Deserialize(stream);
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
                return default;
            }
            finally
            {
                stream?.Close();
                stream?.Dispose();
            }
        }
    }
}
