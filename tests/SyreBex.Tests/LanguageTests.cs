using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SyreBex.Common.Enum;
using Xunit;

namespace SyreBex.Tests
{
    public class LanguageTests
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// A key that FindResource does not find throws, so the screen asking for it cannot open, and
        /// a DynamicResource key missing leaves its text empty (a toast logs "no text" and shows
        /// nothing): every key a source file or view of the program names by a literal is in each
        /// language, and so is every key the program hands on by name or builds before the lookup.
        /// </summary>
        [Fact]
        public void EveryResourceKeyOfTheProgramIsInEachLanguageDictionary()
        {
            string root = RepositoryRoot();
            var sources = new[] { "SyreBex", "Cloud.MediaAlbum" }.Select(project => Path.Combine(root, project))
                .SelectMany(part => Directory.GetFiles(part, "*.*", SearchOption.AllDirectories).Where(f => f.EndsWith(".cs") || f.EndsWith(".xaml")))
                .Where(file => !file.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar))
                .ToDictionary(file => file, File.ReadAllText);
            var keys = sources.Values.SelectMany(text => Keys(text, @"FindResource\(\s*""([^""]+)""\s*\)|DynamicResource\s+([\w.]+)"))
                // Handed on by name: a sync toast's text key, a key kept in a variable or in the feedback
                // window's frequency list, application resources read by index or set by reference.
                .Concat(sources.Values.SelectMany(text => Keys(text, @"\bPop\(\s*""(\w+)""|\w+Source = ""(\w+)""|dicRadioButton\.Add\(""(\w+)""|Current\.Resources\[""(\w+)""\]|SetResourceReference\([^,]+,\s*""(\w+)""")))
                // The sync folder refusals CheckSyncFolder returns, and the space window's service names.
                .Concat(Keys(sources.First(s => s.Key.EndsWith("SyncFolderWarningViewModel.cs")).Value, @"return ""(\w+)"";"))
                .Concat(Enum.GetNames(typeof(CloudSpaceType)).Select(name => "SpaceManagement_" + name))
                .Distinct().ToList();
            var dictionaries = Directory.GetFiles(Path.Combine(root, "SyreBex", "Language"), "*.xaml");

            Assert.Contains("MainWindow_Title", keys);
            Assert.Contains("Toast_SpaceFull", keys);
            Assert.Contains(dictionaries, d => Path.GetFileName(d) == "en-US.xaml");
            foreach (string dictionary in dictionaries)
            {
                var defined = XDocument.Load(dictionary).Root.Elements()
                    .Select(e => (string)e.Attribute(Xaml + "Key")).ToList();
                Assert.Empty(keys.Where(k => !defined.Contains(k)).Select(k => Path.GetFileName(dictionary) + ": " + k));
            }
        }

        private static IEnumerable<string> Keys(string text, string pattern)
        {
            return Regex.Matches(text, pattern).Cast<Match>().Select(m => m.Groups.Cast<Group>().Skip(1).First(g => g.Success).Value);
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
