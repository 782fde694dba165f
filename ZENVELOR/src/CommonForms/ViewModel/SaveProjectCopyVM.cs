/*
 * Copies the open model file under a name and folder the user chooses, then optionally copies
 * project details, the material library, facade meshes, room result images and the settings folder
 * into a new folder beside it. The constructor fills in the destination folder and a "_copy" file
 * name from an EntityBll instance, which also supplies every source path. The bool properties pass
 * straight through to a SaveProjectCopyModel and choose which extras Save_Clicked copies.
 * Save_Clicked runs CopyModel first and stops if it returns null. The helper copy methods log and
 * rethrow, so any failure ends in one message box, and OnRequestClose is raised only after success
 * or a confirmed cancel.
 */
using BridaNex;
using ZENVELOR.CommonForms.Model;
using ZENVELOR.WPFControls.ViewModel;
using DrasaVan.BusinessLayer;
using Ookii.Dialogs.Wpf;
using System;
using System.IO;
using System.Windows;
namespace ZENVELOR.CommonForms.ViewModel
{
    public class SaveProjectCopyVM : ViewModelBase
    {
        /// <summary>
        /// All of the dialog's state lives in _model; the properties below read and write it
        /// directly and keep no copies of their own.
        /// </summary>
        SaveProjectCopyModel _model;
        private string _messageBoxCaption = "Save Project Copy";
        /// <summary>
        /// Created once in the constructor and read again in Save_Clicked and CopyModel, so the
        /// source paths are whatever EntityBll reports at save time.
        /// </summary>
        EntityBll entityBll;
        public SaveProjectCopyVM()
        {
            _model = new SaveProjectCopyModel();
            entityBll = new EntityBll(true);
            _model.FilePath = entityBll.DocumentFolderPath;
            // With ModelName "Site" and FileExtension ".ext" the suggested name is
            // "Site_copy.ext"; no dot is added here, so FileExtension is appended exactly as
            // given.
            _model.FileName = entityBll.ModelName + "_copy" + entityBll.FileExtension;
        }

        public string FileName
        {
            get { return _model.FileName; }
            set { _model.FileName = value; Changed("FileName"); }
        }
        public string FilePath
        {
            get { return _model.FilePath; }
            set { _model.FilePath = value; Changed("FilePath"); }
        }
        /// <summary>
        /// Each IsCopy flag only matters in Save_Clicked, after the model file itself has been
        /// copied; none of them changes what CopyModel does.
        /// </summary>
        public bool IsCopyProjectSetting
        {
            get { return _model.IsCopyProjectSetting; }
            set { _model.IsCopyProjectSetting = value; Changed("IsCopyProjectSetting"); }
        }

        public bool IsCopyMaterialSetting
        {
            get { return _model.IsCopyMaterialSetting; }
            set { _model.IsCopyMaterialSetting = value; Changed("IsCopyMaterialSetting"); }
        }
        public bool IsCopyFacade
        {
            get { return _model.IsCopyFacade; }
            set { _model.IsCopyFacade = value; Changed("IsCopyFacade"); }
        }
        public bool IsCopyResult
        {
            get { return _model.IsCopyResult; }
            set { _model.IsCopyResult = value; Changed("IsCopyResult"); }
        }
        public bool IsCopyOtherSetting
        {
            get { return _model.IsCopyOtherSetting; }
            set { _model.IsCopyOtherSetting = value; Changed("IsCopyOtherSetting"); }
        }

        /// <summary>
        /// The view model holds no window reference, so closing depends on whoever subscribes; with
        /// no subscriber nothing closes.
        /// </summary>
        public event EventHandler OnRequestClose;
        public CommandHandler OpenFolderCommand
        {
            get { return new CommandHandler(OpenFolderDialog); }
        }
        void OpenFolderDialog()
        {
            // The dialog opens at the current FilePath, and FilePath changes only when the user
            // confirms a folder.
            var folderDialog = new VistaFolderBrowserDialog
            {
                Description = "Please select a folder.",
                UseDescriptionForTitle = true,
                SelectedPath = FilePath,
            };
            // ShowDialog returns a nullable bool, and only a true result updates the path.
            if ((bool)folderDialog.ShowDialog())
            {
                FilePath = folderDialog.SelectedPath;
            }
        }
        public CommandHandler CancelCommand
        {
            get { return new CommandHandler(Cancel_Clicked); }
        }
        void Cancel_Clicked()
        {
            // Any answer other than Yes leaves the dialog open, with nothing copied.
            if (MessageBox.Show("Are you sure you want to cancel copying project?", _messageBoxCaption, MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
                return;
            OnRequestClose?.Invoke(this, new EventArgs());
        }
        public CommandHandler SaveCommand
        {
            get { return new CommandHandler(Save_Clicked); }
        }
        void Save_Clicked()
        {
            try
            {
                // All source paths are read before anything is copied; result images come from the
                // "Room Results" subfolder of the image folder, and the same name is reused at the
                // destination.
                string sourcePath = entityBll.DocumentJobFolder;
                string sourceFacadePath = entityBll.DocumentFacadesFolder;
                string sourceResultPath = Path.Combine(entityBll.DocumentImageFolder, "Room Results");
                string sourceSettingPath = entityBll.DocumentSettingsFolder;

                // CopyModel returns null only when the destination file already exists, after
                // showing its own error, so returning here skips the extras and the success
                // message.
                string modelToFolder = CopyModel();
                if (modelToFolder == null) return;
                // The extras run in a fixed order and stop at the first exception, so extras
                // copied earlier stay in place when a later one fails; the model copy and new
                // folder also remain.
                if (IsCopyProjectSetting && modelToFolder != null)
                    CopyProjectSettings(sourcePath, modelToFolder);
                if (IsCopyMaterialSetting && modelToFolder != null)
                    CopyMaterialSettings(sourcePath, modelToFolder);
                if (IsCopyFacade && modelToFolder != null)
                {
                    // With the new folder D:\Jobs\Site_copy_Brirolia, the meshes go to
                    // D:\Jobs\Site_copy_Brirolia\Meshes\Facades.
                    var meshesToPath = Path.Combine(modelToFolder, "Meshes", "Facades");
                    Directory.CreateDirectory(meshesToPath);
                    CopyFiles(sourceFacadePath, meshesToPath);
                }
                if (IsCopyResult && modelToFolder != null)
                {
                    var imageToPath = Path.Combine(modelToFolder, "Images", "Room Results");
                    Directory.CreateDirectory(imageToPath);
                    CopyFiles(sourceResultPath, imageToPath);
                }
                if (IsCopyOtherSetting && modelToFolder != null)
                {
                    var settingToPath = Path.Combine(modelToFolder, "Settings");
                    Directory.CreateDirectory(settingToPath);
                    CopyFiles(sourceSettingPath, settingToPath);
                }
                // Reached only when every selected step finished without throwing.
                MessageBox.Show("Project copied successfully.", _messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                OnRequestClose?.Invoke(this, new EventArgs());
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; the dialog stays open and OnRequestClose is
                // not raised.
                MessageBox.Show(ex.Message, _messageBoxCaption);
            }
        }
        /// <summary>
        /// Returns the new "&lt;name&gt;_Brirolia" folder beside the copied model, or null when a
        /// file of that name already exists there. Copy failures are rethrown to Save_Clicked,
        /// which shows the message and keeps the dialog open.
        /// </summary>
        string CopyModel()
        {
            try
            {
                string modelSourcePath = entityBll.DocumentFilePath;
                string copyPath = Path.Combine(FilePath, FileName);
                // Only an existing file blocks the copy; an existing folder with the _Brirolia
                // name does not, because CreateDirectory accepts a directory that already exists.
                if (File.Exists(copyPath))
                {
                    MessageBox.Show(Path.GetFileName(copyPath) + " already exist in destination directory. \n\nPlease make sure you have entered unique file name.", _messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                // File.Copy does not overwrite, so a file that appears after the check makes this
                // throw up to Save_Clicked.
                File.Copy(modelSourcePath, copyPath);
                string path = Path.GetDirectoryName(copyPath);
                string fileName = Path.GetFileNameWithoutExtension(copyPath);
                // For "Site_copy.ext" saved to D:\Jobs the folder is D:\Jobs\Site_copy_Brirolia,
                // derived from the typed file name rather than the original model name.
                string newFolderLocation = Path.Combine(path, fileName + "_Brirolia");
                Directory.CreateDirectory(newFolderLocation);
                return newFolderLocation;
            }
            catch (Exception)
            {
                throw;
            }
        }
        void CopyProjectSettings(string sourcePath, string destinationPath)
        {
            // Copies ProjectDetails.xml from the root of the job folder to the root of the new
            // folder; a missing source file is skipped without error.
            var fileName = "ProjectDetails.xml";
            try
            {
                //copy ProjectDetails.xml
                var projectDetailsPathSource = Path.Combine(sourcePath, fileName);
                if (File.Exists(projectDetailsPathSource))
                {
                    var projectDetailsPathDest = Path.Combine(destinationPath, fileName);
                    File.Copy(projectDetailsPathSource, projectDetailsPathDest);
                }
            }
            catch (Exception ex)
            {
                // The file name goes into the log before rethrowing, so the log records which step
                // failed, while Save_Clicked shows only the message.
                Helper.Logger.Log("Save Project Copy -> Copy " + fileName + " file: " + ex.Message);
                throw;
            }
        }
        void CopyMaterialSettings(string sourcePath, string destinationPath)
        {
            var fileName = "MaterialLibrary.xml";
            try
            {
                //copy MaterialLibrary.xml
                var materialLibPathSource = Path.Combine(sourcePath, "Assets", "Materials", fileName);
                if (File.Exists(materialLibPathSource))
                {
                    var materialDest = Path.Combine(destinationPath, "Assets", "Materials");
                    Directory.CreateDirectory(materialDest);
                    var materialLibPathDest = Path.Combine(materialDest, fileName);
                    File.Copy(materialLibPathSource, materialLibPathDest);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Save Project Copy -> Copy " + fileName + " file: " + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Recursively copies every file and subfolder. Returns quietly when either folder is
        /// missing, so callers must create the destination first. File.Copy does not overwrite, so
        /// a file already at the destination throws and ends the copy.
        /// </summary>
        void CopyFiles(string sourcePath, string destinationPath)
        {
            try
            {
                if (!Directory.Exists(sourcePath) || !Directory.Exists(destinationPath))
                    return;

                DirectoryInfo directory = new DirectoryInfo(sourcePath);
                // Only the files directly in this folder are copied here; deeper levels are
                // handled by the recursive call below.
                FileInfo[] s = directory.GetFiles();
                foreach (FileInfo file in s)
                {
                    File.Copy(Path.Combine(sourcePath, file.Name), Path.Combine(destinationPath, file.Name));
                }
                //subdirectories
                DirectoryInfo[] subdirectoryEntries = directory.GetDirectories();
                foreach (DirectoryInfo subdirectory in subdirectoryEntries)
                {
                    // Each subfolder is created before recursing, because the recursive call
                    // returns without copying when its destination does not exist.
                    Directory.CreateDirectory(Path.Combine(destinationPath, subdirectory.Name));
                    CopyFiles(Path.Combine(sourcePath, subdirectory.Name), Path.Combine(destinationPath, subdirectory.Name));
                }
            }
            catch (Exception ex)
            {
                // Every level logs and rethrows, so a failure deep in the tree is logged once for
                // each enclosing level of recursion.
                Helper.Logger.Log("Save Project Copy:  " + ex.Message);
                throw;
            }
        }
    }
}
