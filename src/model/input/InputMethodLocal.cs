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
            sorter.Sort(files.Select(x => x.Name).ToList(), indexMap, folderInfo);

            foreach (var file in files)
            {
                var pathCount = path.Split(new char[] { System.IO.Path.DirectorySeparatorChar }).Count();
                var distPath = file.Name.Split(new char[] { System.IO.Path.DirectorySeparatorChar }).Where((x, index) => index > pathCount).ToArray();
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
            var bindata1 = Encoding.UTF8.GetBytes(builder.ToString());
            var bindata2 = GetBinary(KeyFilter);
            var bindata3 = GetBinary(InputFilter);

            var result = new byte[bindata1.Length + bindata2.Length + bindata3.Length];

            Array.Copy(bindata1, 0, result, 0, bindata1.Length);
            Array.Copy(bindata2, 0, result, bindata1.Length, bindata2.Length);
            Array.Copy(bindata3, 0, result, bindata1.Length + bindata2.Length, bindata3.Length);

            return result;
        }

    }
}
