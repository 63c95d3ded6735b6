/*
 * Abstract page for a ranking detail view. Subclasses supply Init, Commit and key handling,
 * Import, and paired Check and action methods for delete, replay and upload.
 */
using System.Windows.Controls;

namespace com.garvilin.WeatherTyping.view {
    public abstract class PageRankingDetail : Page {

        public abstract void Init();
        public abstract void Commit();

        public abstract bool DeleteCheck();
        public abstract void OnDelete();

        public abstract void OnImport();

        public abstract bool ReplayCheck();
        public abstract void OnReplay();

        public abstract bool UploadCheck();
        public abstract void OnUpload();

        public abstract void OnKey(int key);

    }
}
