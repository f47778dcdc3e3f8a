/*
 * Tests that run the program's entry point against current-user registry values and check the XML
 * file it writes under local application data. xUnit builds a new instance for each test, so the
 * constructor clears the whole vendor registry tree and the output directory before every test.
 * Each test then sets only the registry values it needs, runs Main, and checks the exit code and
 * the file.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace OrganizerReg.Tests
{
    public class ProgramTests
    {
        private const string Organizer = @"Software\TELDANEX\ScanSnap Organizer\V1.0L10";
        private const string CardMinder = @"Software\TELDANEX\CardMinder\V2.0L10\Entry";
        private const string Meishi = @"Software\TELDANEX\Meishi Filing Ocr\V1.0L10\Card";
        private static readonly string outdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TELDANEX", "ScanSnap Home Converter");
        private static readonly string outfile = Path.Combine(outdir, "DataBase.xml");

        /// <summary>
        /// Passing false lets DeleteSubKeyTree skip a missing tree instead of throwing, so a first
        /// run on a clean machine still works.
        /// </summary>
        public ProgramTests()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\TELDANEX", false);
            if (Directory.Exists(outdir))
            {
                Directory.Delete(outdir, true);
            }
        }

        /// <summary>
        /// CreateSubKey creates any missing keys along the path; an int value is stored as a DWORD
        /// and a string as a string value.
        /// </summary>
        private static void Set(string subkey, string name, object value)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(subkey))
            {
                rk.SetValue(name, value);
            }
        }

        // Runs Main as the program starts it: through its assembly's entry point.
        private static int Run()
        {
            // Main gets an empty argument array, and its return value is cast to int as the exit
            // code.
            return (int)typeof(DataBasePath).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
        }

        [Fact]
        public void WritesAllThreeLocations()
        {
            Set(Organizer, "RootFolder", "/data/Organizer");
            Set(CardMinder, "DBPath", "/data/CardMinder");
            Set(Meishi, "AP_DbPath", "/data/Meishi");
            Assert.Equal(0, Run());
            XElement root = XElement.Load(outfile);
            Assert.Equal("/data/Organizer", (string)root.Element("Organizer"));
            Assert.Equal("/data/CardMinder", (string)root.Element("CardMinder"));
            Assert.Equal("/data/Meishi", (string)root.Element("Meishi"));
        }

        [Fact]
        public void LeavesExistingFileWhenNothingIsFound()
        {
            // No registry values are set, so exit code 0 with the text "earlier" still in place
            // shows the file is not rewritten.
            Directory.CreateDirectory(outdir);
            File.WriteAllText(outfile, "earlier");
            Assert.Equal(0, Run());
            Assert.Equal("earlier", File.ReadAllText(outfile));
        }

        [Fact]
        public void NonStringValueGivesEmptyElement()
        {
            Set(Organizer, "RootFolder", "/data/Organizer");
            // The DWORD 5 still produces a CardMinder element, but its text is empty.
            Set(CardMinder, "DBPath", 5);
            Set(Meishi, "AP_DbPath", "/data/Meishi");
            Assert.Equal(0, Run());
            XElement root = XElement.Load(outfile);
            Assert.Equal("/data/Organizer", (string)root.Element("Organizer"));
            Assert.Equal("", (string)root.Element("CardMinder"));
            Assert.Equal("/data/Meishi", (string)root.Element("Meishi"));
        }

        [Fact]
        public void FailsWhenFileCannotBeWritten()
        {
            Set(Organizer, "RootFolder", "/data/Organizer");
            // A directory at the file's own path makes the write fail, which must give exit code
            // 1.
            Directory.CreateDirectory(outfile);
            Assert.Equal(1, Run());
        }
    }
}
