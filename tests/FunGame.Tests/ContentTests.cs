/*
 * Checks the content pipeline end to end. It finds the repository by walking up from the test
 * output to FunGame/Content/Content.mgcb and takes every XmlImporter entry from that file. Each
 * built asset is loaded as the type its XML declares, then compared with the XML by Check. Check
 * walks the XML and the object side by side, and Text writes leaf values in the XML's
 * space-separated form, so numbers, colours, vectors and lists compare as text.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace FunGame.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// Every data asset of Content.mgcb, built by the pipeline's writers and read back through
        /// the SharedContent readers, holds the values of its XML, so each writer keeps its reader's
        /// field order.
        /// </summary>
        [Fact]
        public void DataAssetsLoadBackIntoTheirXmlValues()
        {
            string dir = AppContext.BaseDirectory;
            // Walks up one folder at a time. If no ancestor holds the file, GetDirectoryName
            // finally returns null and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "FunGame/Content/Content.mgcb")))
                dir = Path.GetDirectoryName(dir);
            string content = Path.Combine(dir, "FunGame/Content");
            // mgcb builds into the game's output folder, the one beside these tests' own output.
            string built = Path.Combine(dir, "FunGame", Path.GetRelativePath(Path.Combine(dir, "tests/FunGame.Tests"), AppContext.BaseDirectory), "Content");
            // Group 1 is the source XML path after /build:. Group 2 is the asset name; because the
            // first group is greedy, it follows the last semicolon on that line.
            var entries = Regex.Matches(File.ReadAllText(Path.Combine(content, "Content.mgcb")), @"/importer:XmlImporter\s+/processor:\S+\s+/build:(.+);(.+)");
            // Fails if the pattern stops matching the file, instead of letting an empty loop pass.
            Assert.True(entries.Count > 200);
            foreach (Match m in entries)
            {
                XElement asset = XDocument.Load(Path.Combine(content, m.Groups[1].Value)).Root.Element("Asset");
                // The Type attribute has a prefix, as in prefix:Name; only the part after the
                // colon is looked up in the SharedContent assembly.
                Type type = typeof(SharedContent.LevelData).Assembly.GetType("SharedContent." + asset.Attribute("Type").Value.Split(':')[1]);
                // A new manager for each asset keeps a load from being served out of an earlier
                // asset's cache.
                var manager = new ContentManager(new GameServiceContainer(), built);
                // Load<T> is generic, so it is closed over the runtime type by reflection and then
                // invoked with the asset name.
                object value = typeof(ContentManager).GetMethod("Load").MakeGenericMethod(type).Invoke(manager, new object[] { m.Groups[2].Value });
                Check(asset, value, m.Groups[2].Value);
            }
        }

        /// <summary>
        /// Compares recursively. A Null attribute requires a null value. An element with children
        /// is matched against a list by count and then item by item; otherwise each child is
        /// matched by name to a property, falling back to a field. A leaf is compared as a string
        /// or token by token. The where argument grows with each .Member and [index] step, so a
        /// failure names the exact value.
        /// </summary>
        static void Check(XElement xml, object value, string where)
        {
            if (xml.Attribute("Null") != null)
                Assert.True(value == null, where);
            else if (xml.HasElements && value is IList list)
            {
                Assert.True(xml.Elements().Count() == list.Count, where);
                for (int i = 0; i < list.Count; i++)
                    Check(xml.Elements().ElementAt(i), list[i], where + "[" + i + "]");
            }
            else if (xml.HasElements)
                foreach (XElement member in xml.Elements())
                {
                    string name = member.Name.LocalName;
                    var property = value.GetType().GetProperty(name);
                    Check(member, property != null ? property.GetValue(value) : value.GetType().GetField(name).GetValue(value), where + "." + name);
                }
            else if (value is string)
                Assert.True(xml.Value == (string)value, where);
            else
            {
                // Both sides are split on spaces with empty tokens dropped, so extra spaces
                // between tokens don't matter.
                string[] expected = xml.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries), actual = Text(value).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Assert.True(expected.Length == actual.Length, where);
                // A token that parses as a number is compared after both sides are rounded to
                // float. For example, XML 0.1 becomes 0.1f, and Text writes the float back as 0.1,
                // so they match. Other tokens, such as true or a colour's hex, must match exactly.
                for (int i = 0; i < expected.Length; i++)
                    Assert.True(double.TryParse(expected[i], NumberStyles.Float, CultureInfo.InvariantCulture, out double number)
                        ? (float)number == float.Parse(actual[i], CultureInfo.InvariantCulture) : expected[i] == actual[i], where);
            }
        }

        /// <summary>
        /// Writes values as the XML does: a Vector2 as "X Y", a Color as eight hex digits in alpha,
        /// red, green, blue order (opaque red is FFFF0000), bools in lower case, floats in
        /// round-trip invariant form, and lists as their items joined by spaces. Anything else uses
        /// ToString.
        /// </summary>
        static string Text(object value)
        {
            switch (value)
            {
                case Vector2 v: return Text(v.X) + " " + Text(v.Y);
                case Color c: return c.A.ToString("X2") + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
                case bool b: return b ? "true" : "false";
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case IList l: return string.Join(" ", l.Cast<object>().Select(Text));
                default: return value.ToString();
            }
        }
    }
}
