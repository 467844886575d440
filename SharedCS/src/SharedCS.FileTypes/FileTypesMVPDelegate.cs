using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraTreeList.Nodes;
using SharedCS.FileTypes.Model;
using SharedCS.FileTypes.View;

namespace SharedCS.FileTypes
{
    /// <summary>
    /// Shows the file-types preferences: a category node per category (its Tag an ExtensionType with
    /// no extension, standing for the whole category) with its extensions under it, checked as
    /// stored. OK stores the checks and the read-only choice; Cancel stores nothing.
    /// </summary>
    public class FileTypesMVPDelegate
    {
        private readonly IDetailedFileTypes _view;
        private readonly FileTypesModel _model;
        private readonly PersistentGlobalFileTypes _persistent;
        private readonly List<TreeListNode> _categoryNodes = new List<TreeListNode>();

        public FileTypesMVPDelegate(IDetailedFileTypes view, FileTypesModel model, PersistentGlobalFileTypes persistent, List<FileTypeCategoryItem> categories)
        {
            _view = view;
            _model = model;
            _persistent = persistent;
            foreach (var category in categories.Where(c => !c.IsHidden))
            {
                var node = _view.CreateCategory(category.DisplayName, new ExtensionType(category.Category, null));
                foreach (string ext in FileTypesModel.CategoryExtensions[category.Category])
                {
                    _view.AddExtension(node, ext, new ExtensionType(category.Category, ext));
                }
                node.ExpandAll();
                _categoryNodes.Add(node);
            }
            _view.CheckboxClicked += OnCheckboxClicked;
            _view.OKButtonHandler += OnOK;
        }

        public void OnShowDialog(string profileName, bool defaultProfileSelected)
        {
            _persistent.Restore();
            _view.ExcludeReadOnlyFiles = !_model.IncludeReadOnlyFiles;
            ShowChecks();
            _view.ShowFileTypesDlg(profileName);
        }

        private void OnCheckboxClicked(ExtensionType ext, bool isChecked)
        {
            var exts = ext.Extension != null ? new[] { ext } : FileTypesModel.CategoryExtensions[ext.Category].Select(e => new ExtensionType(ext.Category, e));
            foreach (var e in exts)
            {
                _model.SetSelected(e, isChecked);
            }
            ShowChecks();
        }

        private void OnOK()
        {
            _model.IncludeReadOnlyFiles = !_view.ExcludeReadOnlyFiles;
            _model.Save();
        }

        /// <summary>
        /// Checks each extension as the model says, and a category when all its extensions are;
        /// OK needs at least one extension.
        /// </summary>
        private void ShowChecks()
        {
            foreach (var category in _categoryNodes)
            {
                var extNodes = category.Nodes.Cast<TreeListNode>().ToList();
                extNodes.ForEach(n => n.Checked = _model.IsSelected((ExtensionType)n.Tag));
                category.Checked = extNodes.All(n => n.Checked);
            }
            _view.OkEnabled = _model.SelectedExtensions.Count > 0;
        }
    }
}
