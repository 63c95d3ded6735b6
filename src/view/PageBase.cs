namespace com.garvilin.WeatherTyping.view
{
    using System.IO;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using com.garvilin.Common.IO;
    using com.garvilin.Common.Resource;

    /// <summary>
    /// Base page.
    /// </summary>
    public class PageBase : Page
    {
        /// <summary>
        /// Back ground image.
        /// </summary>
        private static BitmapSource _background =
            new BitmapImage(
                new System.Uri(
                    Path.Combine(
                        PathManager.GetWritePath(),
                        ResourceManager.Instance.GetString("FolderImage"),
                        "back.png")));

        /// <summary>
        /// Every page is drawn over the back ground image.
        /// </summary>
        public PageBase()
        {
            Background = new ImageBrush(PageBack);
        }

        /// <summary>
        /// Back ground image.
        /// </summary>
        public BitmapSource PageBack
        {
            // Every page returns the same static image. It is loaded once from the image folder
            // under the write path, and a load failure there surfaces when PageBase is first used.
            get { return _background; }
        }
    }
}
