// Stand-in for the maker's Belnelia.SupplyChain.DotNet.Util library: only the members that
// src/ calls, written from their callers.
using System;
using System.IO;

namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// Turns an object into XML text and back, on System.Xml.Serialization.
    /// </summary>
    public static class XmlSerializer<T>
    {
        private static readonly System.Xml.Serialization.XmlSerializer serializer =
            new System.Xml.Serialization.XmlSerializer(typeof(T));

        public static string Serialize(T obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T Deserialize(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }

    /// <summary>
    /// Shows the wait cursor while it lives; Dispose puts the previous cursor back.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly System.Windows.Forms.Cursor previous;

        public WaitCursor()
        {
            previous = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        }

        public void Dispose()
        {
            System.Windows.Forms.Cursor.Current = previous;
        }
    }
}
