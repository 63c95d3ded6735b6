/*
 * Local-file form of an input method. GetInputMethodList lists the definition files in the
 * input-method folder, passing their names to a folder sorter that writes the display order into
 * indexMap, and stores each name relative to that folder in filenames. GetBinary builds a byte
 * form of the method by concatenating a space-separated metadata text with the bytes of the key
 * filter and the input filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping.model.input
{
    public class InputMethodLocal : InputMethod
    {
        public static void GetInputMethodList(List<string> filenames, List<int> indexMap)
        {
            var path = PathManager.GetWritePath();
            var folder = new Folder(System.IO.Path.Combine(path, ResourceManager.Instance.GetString("FolderInputMethod")));
            var files = folder.ListFiles("*." + ResourceManager.Instance.GetString("InputMethodExt"));

            var folderInfo = new List<int>();
            var sorter = new FolderSort('\\', true, false);
            // The sorter writes the order the factory later follows into indexMap; folderInfo is
            // not read afterwards.
            sorter.Sort(files.Select(x => x.Name).ToList(), indexMap, folderInfo);

            foreach (var file in files)
            {
                // Parts after index pathCount are kept, which also drops the input-method folder
                // itself. For example, with write path C:\A\B (3 parts), C:\A\B\F\x.ext keeps only
                // "x.ext".
                var pathCount = path.Split(new char[] { System.IO.Path.DirectorySeparatorChar }).Count();
                var distPath = file.Name.Split(new char[] { System.IO.Path.DirectorySeparatorChar }).Where((x, index) => index > pathCount).ToArray();
                // Combining the remaining parts again keeps any subfolder, so a file in
                // F\sub\y.ext is listed as sub\y.ext.
                string dirPath = System.IO.Path.Combine(distPath);
                filenames.Add(dirPath);
            }
        }

        public override byte[] GetBinary()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(Name);
            builder.Append(" ");
            builder.Append(Author);
            builder.Append(" ");
            // Each value is followed by a space, and each weight becomes its key, a space, a
            // one-decimal invariant value and two spaces, so "ja" with 2 gives "ja 2.0  ".
            foreach (var language in Language)
            {
                builder.Append(language);
                builder.Append(" ");
            }
            foreach (var weight in Weight)
            {
                builder.Append(weight.Key);
                builder.Append(" ");
                builder.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0} ", weight.Value));
                builder.Append(" ");
            }
            builder.Append(KeyFilterModule);
            builder.Append(" ");
            builder.Append(KeyFilterName);
            builder.Append(" ");
            builder.Append(InputFilterModule);
            builder.Append(" ");
            builder.Append(InputFilterName);
            builder.Append(" ");
            var metaBytes = Encoding.UTF8.GetBytes(builder.ToString());
            var keyFilterBytes = GetBinary(KeyFilter);
            var inputFilterBytes = GetBinary(InputFilter);

            // The result is the metadata bytes, then the key filter bytes, then the input filter
            // bytes, with no separators or lengths between them.
            var result = new byte[metaBytes.Length + keyFilterBytes.Length + inputFilterBytes.Length];

            Array.Copy(metaBytes, 0, result, 0, metaBytes.Length);
            Array.Copy(keyFilterBytes, 0, result, metaBytes.Length, keyFilterBytes.Length);
            Array.Copy(inputFilterBytes, 0, result, metaBytes.Length + keyFilterBytes.Length, inputFilterBytes.Length);

            return result;
        }

    }
}
