/*
 * Saves a copy of the open document under a file name the user chooses, then fills a job folder
 * beside it with selected parts of the current job folder. Each public save method first calls
 * CopyModel. CopyModel shows a save dialog, copies the model file and creates the destination job
 * folder. A null result means the user cancelled or the name was taken, and the method stops
 * there. The paths captured from EntityBll in the constructor are the only shared state, and the
 * copy steps read them.
 */
using BridaNex;
using DrasaVan.BusinessLayer;
using System;
using System.IO;
using System.Windows.Forms;

namespace ZENVELOR.CommonForms.Service
{
    public class ProjectManagement
    {
        private readonly string _facadePath;
        private readonly string _roomResultPath;
        private readonly string _documentPath;
        private readonly string _jobFolder;

        /// <summary>
        /// Initialize project management class.
        /// </summary>
        public ProjectManagement(EntityBll entityBll)
        {
            _facadePath = entityBll.DocumentFacadesFolder;
            // Room results are read from the Room Results subfolder of the image folder, and
            // SaveAll mirrors them into Images/Room Results under the destination.
            _roomResultPath = Path.Combine(entityBll.DocumentImageFolder, "Room Results");
            _documentPath = entityBll.DocumentFilePath;
            _jobFolder = entityBll.DocumentJobFolder;
        }

        /// <summary>
        /// Save full project copy within the document job folder.
        /// </summary>
        public void SaveAll()
        {
            var destinationJobFolder = CopyModel();
            if (destinationJobFolder == null)
            {
                return;
            }

            CopyProjectSettings(_jobFolder, destinationJobFolder);
            CopyMaterialSettings(_jobFolder, destinationJobFolder);

            // Each target folder is created before CopyFiles because CopyFiles returns without
            // copying when its destination folder does not exist.
            var destinationFacadePath = Path.Combine(destinationJobFolder, "Meshes", "Facades");
            Directory.CreateDirectory(destinationFacadePath);
            CopyFiles(_facadePath, destinationFacadePath);

            var destinationRoomResultPath = Path.Combine(destinationJobFolder, "Images", "Room Results");
            Directory.CreateDirectory(destinationRoomResultPath);
            CopyFiles(_roomResultPath, destinationRoomResultPath);
        }
        /// <summary>
        /// Save project settings copy within the document job folder.
        /// </summary>
        public void SaveProject()
        {
            var destinationJobFolder = CopyModel();
            if (destinationJobFolder == null)
            {
                return;
            }

            // Only ProjectDetails.xml is copied besides the model. Meshes, images and materials
            // are left out.
            CopyProjectSettings(_jobFolder, destinationJobFolder);
        }

        /// <summary>
        /// Save material library copy within the document job folder.
        /// </summary>
        public void SaveMaterial()
        {
            var destinationJobFolder = CopyModel();
            if (destinationJobFolder == null)
            {
                return;
            }

            CopyMaterialSettings(_jobFolder, destinationJobFolder);
        }

        /// <summary>
        /// Copy the model to the destination
        /// </summary>
        private string CopyModel()
        {
            // Exceptions from the dialog, the model copy or folder creation reach the caller,
            // unlike the helper copies below, which only log.
            try
            {
                var modelExtension = Path.GetExtension(_documentPath);
                string destinationPath;
                // The filter and default extension come from the document's own extension, so the
                // copy keeps the model's file type.
                using (var dialog = new SaveFileDialog()
                {
                    DefaultExt = modelExtension,
                    Filter = "|*" + modelExtension,
                    Title = "Save project",
                    OverwritePrompt = false
                })
                {
                    if (dialog.ShowDialog() == DialogResult.Cancel)
                    {
                        return null;
                    }

                    destinationPath = dialog.FileName;
                }

                if (File.Exists(destinationPath))
                {
                    System.Windows.Forms.MessageBox.Show(
                        Path.GetFileName(destinationPath) + " already exist in destination directory. \n\n" +
                        "Please make sure you have entered unique file name.",
                        "Save Project Copy",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return null;
                }

                // The check above has already ruled out an existing target, so this copy does not
                // need to overwrite.
                File.Copy(_documentPath, destinationPath);
                
                var containerFolder = Path.GetDirectoryName(destinationPath);
                var jobFolderName = Path.GetFileNameWithoutExtension(destinationPath);

                // The job folder sits beside the copied model and takes its name, e.g.
                // C:\Out\Tower.ext gives C:\Out\Tower_Brirolia.
                var destinationJobFolder = Path.Combine(containerFolder, jobFolderName + "_Brirolia");
                Directory.CreateDirectory(destinationJobFolder);

                return destinationJobFolder;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Copy project settings (project coordinates and floor height) to the destination
        /// </summary>
        private void CopyProjectSettings(string sourcePath, string destinationPath)
        {
            var projectFile = "ProjectDetails.xml";

            try
            {
                var sourceFilePath = Path.Combine(sourcePath, projectFile);
                // A missing settings file is skipped without notice. Any copy error, including an
                // existing destination file, is only logged.
                if (File.Exists(sourceFilePath))
                {
                    var destinationFilePath = Path.Combine(destinationPath, projectFile);
                    File.Copy(sourceFilePath, destinationFilePath);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Save Project Copy -> Copy " + projectFile + " file: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies MaterialLibrary.xml from Assets/Materials in the source job folder to the same
        /// relative path, creating the folders first. A missing source file is skipped, and errors
        /// are logged.
        /// </summary>
        private void CopyMaterialSettings(string sourcePath, string destinationPath)
        {
            var materialFile = "MaterialLibrary.xml";
            try
            {
                var sourceMaterialFilePath = Path.Combine(sourcePath, "Assets", "Materials", materialFile);

                if (File.Exists(sourceMaterialFilePath))
                {
                    var destinationMaterialFolderPath = Path.Combine(destinationPath, "Assets", "Materials");
                    Directory.CreateDirectory(destinationMaterialFolderPath);
                    File.Copy(sourceMaterialFilePath, Path.Combine(destinationMaterialFolderPath, materialFile));
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Save Project Copy -> Copy " + materialFile + " file: " + ex.Message);
            }
        }
        /// <summary>
        /// Copy any of the files - facade and room results
        /// </summary>
        private void CopyFiles(string sourcePath, string destinationPath)
        {
            try
            {
                // Either folder missing ends the call quietly, so callers must create the
                // destination before calling.
                if (!Directory.Exists(sourcePath) || !Directory.Exists(destinationPath))
                {
                    return;
                }

                var sourceDirectory = new DirectoryInfo(sourcePath);

                foreach (var file in sourceDirectory.GetFiles())
                {
                    // Files are not overwritten. An existing file throws, the catch logs it, and
                    // the remaining files and subfolders at this level are not copied.
                    File.Copy(Path.Combine(sourcePath, file.Name), Path.Combine(destinationPath, file.Name));
                }

                //Copies the subdirectories and their respective files.
                foreach (var subDirectory in sourceDirectory.GetDirectories())
                {
                    Directory.CreateDirectory(Path.Combine(destinationPath, subDirectory.Name));
                    // Recurses into each subfolder pair. Each call has its own try, so a failure
                    // inside one subfolder does not stop its siblings in the parent.
                    CopyFiles(Path.Combine(sourcePath, subDirectory.Name), Path.Combine(destinationPath, subDirectory.Name));
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Save Project Copy:  " + ex.Message);
            }
        }
    }
}
