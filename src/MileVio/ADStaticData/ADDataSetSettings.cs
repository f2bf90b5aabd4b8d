/*
 * Holds a symbol list as one string and turns the whole object into SOAP XML text with angle
 * brackets swapped for braces, and back again. DeserializeFromText undoes the swap and lets a
 * binder limit the types that can be built; callers cast the object it returns.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace MileVio.ADStaticData
{
    [Serializable()]
    sealed internal class ADDataSetSettings
    {
        private string symbols = String.Empty;

        public ADDataSetSettings()
        { }

        public string GetSymbols()
        { return symbols; }

        public void SetSymbols(String str)
        { symbols = str; }

        public String SerializeToText()
        {
            SoapFormatter formatter = new SoapFormatter();

            String str = String.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                formatter.Serialize(ms, this);
                using(StreamReader sr = new StreamReader(ms))
                {
                    // Serialize leaves the stream positioned at its end; without this rewind,
                    // ReadToEnd would return nothing.
                    ms.Seek(0, SeekOrigin.Begin);
                    str = sr.ReadToEnd();
                }
            }
            // A '{' or '}' already in the text is written as an XML character reference first, so
            // only the markup's brackets become braces and the XML reader gives the brace back.
            str = str.Replace("{", "&#123;").Replace("}", "&#125;");
            // Example: <a>x{y</a> becomes <a>x&#123;y</a> above, then {a}x&#123;y{/a} here.
            str = str.Replace('<', '{');
            str = str.Replace('>', '}');

            return str;
        }

        public static object DeserializeFromText(string incomingString)
        {
            // Only the bracket swap is undone here; the XML reader itself turns &#123; back into
            // '{'.
            incomingString = incomingString.Replace('{', '<');
            incomingString = incomingString.Replace('}', '>');
            SoapFormatter formatter = new SoapFormatter();
            formatter.Binder = new SettingsBinder();
            
            Object obj = null;
            using (MemoryStream ms = new MemoryStream())
            using (StreamWriter sw = new StreamWriter(ms))
            {
                sw.Write(incomingString);
                // Flush moves the writer's buffered text into the stream before the rewind;
                // without it the formatter would read an empty or partly filled stream.
                sw.Flush();
                ms.Seek(0, SeekOrigin.Begin);

                // Throws if the text is not valid SOAP XML or names a type the binder refuses.
                obj = formatter.Deserialize(ms);
            }
            return obj;
        }

        // Only the settings type itself may be created from the stored text.
        private sealed class SettingsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(ADDataSetSettings).FullName)
                    return typeof(ADDataSetSettings);
                if (typeName == typeof(String).FullName)
                    return typeof(String);
                throw new SerializationException("Unexpected type in settings: " + typeName);
            }
        }
    }
}
