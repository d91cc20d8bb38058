using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace SyreBex.Tests
{
    public class LanguageTests
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// A key that FindResource does not find throws, so the screen asking for it cannot open, and
        /// a DynamicResource key missing leaves its text empty: every key a source file or view of the
        /// program names by a literal is in each language.
        /// </summary>
        [Fact]
        public void EveryLiteralResourceKeyIsInEachLanguageDictionary()
        {
            string root = RepositoryRoot();
            var keys = Directory.GetDirectories(root, "0??_*")
                .SelectMany(part => Directory.GetFiles(part, "*.*", SearchOption.AllDirectories).Where(f => f.EndsWith(".cs") || f.EndsWith(".xaml")))
                .Where(file => !file.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar))
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"FindResource\(\s*""([^""]+)""\s*\)|DynamicResource\s+([\w.]+)")
                    .Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value))
                .Distinct().ToList();
            var dictionaries = Directory.GetFiles(Path.Combine(root, "009_SyreBex", "src", "Language"), "*.xaml");

            Assert.Contains("MainWindow_Title", keys);
            Assert.Contains(dictionaries, d => Path.GetFileName(d) == "en-US.xaml");
            foreach (string dictionary in dictionaries)
            {
                var defined = XDocument.Load(dictionary).Root.Elements()
                    .Select(e => (string)e.Attribute(Xaml + "Key")).ToList();
                Assert.Empty(keys.Where(k => !defined.Contains(k)).Select(k => Path.GetFileName(dictionary) + ": " + k));
            }
        }

        private static string RepositoryRoot()
        {
            // The test runner may run a shadow copy of this assembly; its base directory stays the build output.
            var dir = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "SyreBex.sln")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
