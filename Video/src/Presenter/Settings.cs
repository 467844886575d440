/*
 * Saves and loads the performance index chosen in the settings view, kept through the data storage
 * coordinator under the "PerformanceIndex" key as a decimal string.
 */
using System;
using Video.Model;
using Video.View;

namespace Video.Presenter
{
    class Settings
    {
        private ISettings _view;
        private SharedCS.Scanner.Model.IDataStorageCoordinator _dbstorage;

        public Settings(ISettings view, SharedCS.Scanner.Model.IDataStorageCoordinator storage)
        {
            this._view = view;
            this._dbstorage = storage;
        }


        public void UpdateSettings()
        {
            int pi = _view.getPerformanceIndex();
            string spi = pi.ToString();
            _dbstorage.SetSetting("PerformanceIndex", spi);
        }

        public void OnShowDialog(string profilename, bool defaultProfileSelected)
        {
            string spi = _dbstorage.GetSetting("PerformanceIndex");
            // A missing value converts to 0, and a non-numeric or out-of-range one throws and is
            // swallowed, so the view shows 0 in both cases.
            int pi = 0;
            try
            {
                pi = Convert.ToInt32(spi);
            }
            catch (Exception)
            {}
            _view.setPerformanceIndex(pi);
        }

    }
}
