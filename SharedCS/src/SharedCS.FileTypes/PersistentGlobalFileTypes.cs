using System.Collections.Generic;

namespace SharedCS.FileTypes
{
    /// <summary>
    /// Moves the file-types model's values to and from the store.
    /// </summary>
    public class PersistentGlobalFileTypes
    {
        private readonly FileTypesModel _model;
        private readonly IFileTypesValuesMutable _values;

        public PersistentGlobalFileTypes(FileTypesModel model, IFileTypesValuesMutable values)
        {
            _model = model;
            _values = values;
        }

        /// <summary>
        /// Loads the stored selection and read-only choice into the model.
        /// </summary>
        public void Restore()
        {
            _model.Load(_values.SelectedFileExtensions, _values.IncludeReadOnlyFiles);
        }

        public void OnUpdatePersistedFileTypes()
        {
            _values.SelectedFileExtensions = new List<ExtensionType>(_model.SelectedExtensions);
            _values.IncludeReadOnlyFiles = _model.IncludeReadOnlyFiles;
        }
    }
}
