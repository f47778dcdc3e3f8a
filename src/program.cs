/*
 * Reads three database-location strings from the current user's registry and, if any is non-empty,
 * writes them as one XML document to a file under the local application data folder. Main gathers
 * the values through GetValue, which returns an empty string when a key or value is missing or
 * cannot be read, so Main's length check treats those cases as not found. The exit code is 0 after
 * a write or when nothing is found, and 1 when the write fails.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace OrganizerReg
{
    /// <summary>
    /// Serialized as the root element, with one child element per property, named as given.
    /// </summary>
    [XmlRoot("DataBasePath")]
    public class DataBasePath
    {
        [XmlElement("Organizer")]
        public string Organizer { get; set; }

        [XmlElement("CardMinder")]
        public string CardMinder { get; set; }

        [XmlElement("Meishi")]
        public string Meishi { get; set; }
    }

    class Program
    {
        static int Main(string[] args)
        {
            string indirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"TELDANEX\ScanSnap Home Converter\"); // configuration file
            string outfile = Path.Combine(indirPath, "DataBase.xml"); // Connect this file to the file name.
            DataBasePath indata = new DataBasePath();
            indata.Organizer = GetValue(@"Software\TELDANEX\ScanSnap Organizer\V1.0L10", @"RootFolder");
            indata.CardMinder = GetValue(@"Software\TELDANEX\CardMinder\V2.0L10\Entry", @"DBPath");
            indata.Meishi = GetValue(@"Software\TELDANEX\Meishi Filing Ocr\V1.0L10\Card", @"AP_DbPath");

            // When all three are empty, no directory or file is created and any earlier file is
            // left as it was.
            if (indata.Organizer.Length == 0 && indata.CardMinder.Length == 0 && indata.Meishi.Length == 0)
            {
                return 0; // I can't find it anywhere.
            }
            try
            {
                if (!Directory.Exists(indirPath))
                {
                    Directory.CreateDirectory(indirPath);
                }

                XmlSerializer xSerializer = new XmlSerializer(typeof(DataBasePath));

                // Passing false for append replaces any previous file instead of adding to it.
                using (StreamWriter writer = new StreamWriter(outfile, false, Encoding.UTF8))
                {
                    xSerializer.Serialize(writer, indata);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
            // Reached only when creating the folder, building the serializer or writing the file
            // throws.
            return 1;
        }

        private static string GetValue(string subkey, string key)
        {
            string ret = "";
            try
            {
                // Open the subkey for reading.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(subkey, false);
                if (rk != null)
                {
                    // Gets the specified value
                    ret = (string)rk.GetValue(key, "");
                    rk.Close();
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
            return ret;
        }
    }
}
