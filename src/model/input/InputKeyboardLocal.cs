/*
 * Concrete keyboard layout kept as files: lists the layout files under the writable input-method
 * folder and turns a layout into the text bytes that are signed and verified.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.plugin.input;
namespace com.garvilin.WeatherTyping.model.input
{
 public class InputKeyboardLocal : InputKeyboardImpl
 {
  public static void GetInputKeyboardList(List<string> filenames, List<int> indexMap)
  {
   string path = PathManager.GetWritePath();
   var fullpathfilenames = new Folder(System.IO.Path.Combine(path, ResourceManager.Instance.GetString("FolderInputMethod"))).ListFiles("*." + ResourceManager.Instance.GetString("InputKeyboardExt"));
   List<int> indexMapWork = new List<int>();
   new FolderSort('\\', true, false).Sort(fullpathfilenames.Select(x => x.Name).ToList(), indexMap, indexMapWork);
   foreach (File f in fullpathfilenames)
   {
    int pathCount = path.Split(System.IO.Path.DirectorySeparatorChar).Count();
    // Keeps the path parts after index pathCount: if the write path splits into 2 parts, a name
    // splitting into C:, data, F, sub, a.ext keeps sub and a.ext and joins them.
    var subpathfilename = System.IO.Path.Combine(f.Name.Split(System.IO.Path.DirectorySeparatorChar).Where((x, index) => index > pathCount).ToArray());
    filenames.Add(subpathfilename);
   }
  }
  /// <summary>
  /// Writes "Name Author ", then "margin width height code , " for each key whose code is not Nop,
  /// with one decimal in invariant culture so the bytes do not depend on locale; margin 0, width
  /// 1.5, height 1 and code 5 give "0.0 1.5 1.0 5 , ". Any change to this format makes existing
  /// signatures fail to verify.
  /// </summary>
  public override byte[] GetBinary()
  {
   var sb = new StringBuilder();
   sb.Append(Name + " ");
   sb.Append(Author + " ");
   foreach (KeyLine kl in KeyLines)
   {
    foreach (KeyTop kt in kl.KeyTops)
    {
     if (kt.KeyCode != WTKeyCode.Nop)
     {
      sb.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0} ", kt.Margin));
      sb.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0} ", kt.Width));
      sb.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0} ", kt.Height));
      sb.Append((int)kt.KeyCode + " ");
      sb.Append(", ");
     }
    }
   }
   return Encoding.UTF8.GetBytes(sb.ToString());
  }
 }
}
