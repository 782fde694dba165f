/*
 * Builds the toolbar menu as a tree of MenuItemVM entries and implements the handlers its commands
 * call. Initialize creates four top-level menus, Tools, Settings, Folders and Help, and wraps each
 * handler in a CommandHandler. The constructor then stores the ZENVELORBase that handlers read
 * when a command runs, for the job folder, product, linked model name, version and entity events.
 * Handlers open folders, dialogs and help pages, and reset or save settings held in static
 * singletons. Each handler catches exceptions and shows them in a message box, logging first in
 * all but the two updater handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows;
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.CommonForms;
using ZENVELOR.CommonForms.View;
using ZENVELORHelper;
using DrasaVan.DataAccessLayer.Framework;
using Window = System.Windows.Window;
using ZENVELOR.WPFControls.ViewModel;
using DrasaVan.BusinessLayer.Settings;

namespace ZENVELOR.WPFControls
{
    public class ToolBarVM
    { 
        #region Public Properties
        /// <summary>
        /// Root of the menu tree bound by the view; each entry's own MenuItems holds its submenu,
        /// and entries with IsSeparator set stand for divider lines.
        /// </summary>
        public ObservableCollection<MenuItemVM> MenuItems { get; set; }
        #endregion
        
        #region Public Properties
        public Window CallerParent { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Initialize runs before uiBase is assigned; that order holds because the handlers only
        /// read uiBase when a command is invoked, not while the tree is built.
        /// </summary>
        public ToolBarVM(UIBase.ZENVELORBase uiBase)
        {
            Initialize();
            this.uiBase = uiBase;
        }

        /// <summary>
        /// Replaces MenuItems with a new tree each time it runs; every leaf binds a parameterless
        /// handler of this class through CommandHandler, and branches carry child collections
        /// instead of a command.
        /// </summary>
        private void Initialize()
        {
            MenuItems = new ObservableCollection<MenuItemVM>
            {
                new MenuItemVM
                {
                    // Tools: saving a project copy and, after a separator, viewing the log file
                    // kept in the job folder.
                    Header = "Tools",
                    Icon = "HammerWrench",
                    MenuItems = new ObservableCollection<MenuItemVM>
                    {
                        new MenuItemVM
                        {
                            Header = "Save Project Copy",
                            Icon = "FileExportOutline",
                            Command = new CommandHandler(SaveACopy_Click)
                        },
                        new MenuItemVM{IsSeparator = true},
                        new MenuItemVM
                        {
                            Header = "Open Log File",
                            Icon = "FolderInformationOutline",
                            Command = new CommandHandler(OpenLogFile_Click)
                        },
                    }
                },
                new MenuItemVM
                {
                    Header = "Settings",
                    Icon = "CogOutline",
                    MenuItems = new ObservableCollection<MenuItemVM>
                    {
                        new MenuItemVM
                        {
                            // Settings: three settings dialogs, then Project Setup and two nested
                            // submenus for resetting settings and for saving them as templates.
                            Header = "Legends",
                            Icon = "Poll",
                            Command = new CommandHandler(OpenLegendsDialog_Click)
                        },
                        new MenuItemVM
                        {
                            Header = "Materials",
                            Icon = "WindowOpenVariant",
                            Command = new CommandHandler(OpenMaterialsDialog_Click)
                        },
                        new MenuItemVM
                        {
                            Header = "Settings",
                            Icon = "Cogs",
                            Command = new CommandHandler(OpenSettingsDialog_Click)
                        },
                        new MenuItemVM{IsSeparator = true},
                        new MenuItemVM
                        {
                                Header = "Project Setup",
                                Icon = "WrenchOutline",
                                Command = new CommandHandler(ProjectSetup_Click)
                        },
                        new MenuItemVM
                        {
                            Header = "Reset Settings",
                            Icon = "Sync",
                            MenuItems = new ObservableCollection<MenuItemVM>
                            {
                                new MenuItemVM
                                {
                                    // All resets project, material and legend settings in that
                                    // order; the register dialog reset sits apart below a
                                    // separator and All does not touch it.
                                    Header = "All",
                                    Icon = "CheckAll",
                                    Command = new CommandHandler(ResetAllSettings_Click)
                                },
                                new MenuItemVM
                                {
                                    Header = "Legend Setting",
                                    Icon = "Poll",
                                    Command = new CommandHandler(ResetLegendSetting_Click)
                                },
                                new MenuItemVM
                                {
                                    Header = "Material Setting",
                                    Icon = "Webcam",
                                    Command = new CommandHandler(ResetMaterialSetting_Click)
                                },
                                new MenuItemVM
                                {
                                    Header = "Project Setting",
                                    Icon = "FileCogOutline",
                                    Command = new CommandHandler(ResetProjectSetting_Click)
                                },
                                new MenuItemVM {IsSeparator = true },
                                new MenuItemVM
                                {
                                    Header = "Register Dialog Setting",
                                    Icon = "TextBoxCheckOutline",
                                    Command = new CommandHandler(ResetRegisterDialogSetting_Click)
                                },
                            }
                        },
                        new MenuItemVM
                        {
                            Header = "Save as Template",
                            Icon = "FileDocumentMultipleOutline",
                            MenuItems = new ObservableCollection<MenuItemVM>
                            {
                                new MenuItemVM
                                {
                                    // Each entry saves the current settings of one kind as the
                                    // template for new projects; there is no combined entry here.
                                    Header = "Legend Setting",
                                    Icon = "Poll",
                                    Command = new CommandHandler(SaveLegendSetting_Click)
                                },
                                new MenuItemVM
                                {
                                    Header = "Material Setting",
                                    Icon = "Webcam",
                                    Command = new CommandHandler(SaveMaterialSetting_Click)
                                },
                                new MenuItemVM
                                {
                                    Header = "Project Setting",
                                    Icon = "FileCogOutline",
                                    Command = new CommandHandler(SaveProjectSetting_Click)
                                },
                            }
                        },
                    }
                },
                new MenuItemVM
                {
                     Header = "Folders",
                     Icon = "FolderOutline",
                     MenuItems = new ObservableCollection<MenuItemVM>
                     {
                         new MenuItemVM
                         {
                             // Install and app settings folders come from the assembly location
                             // and the config folder, while the job and diagrams folders derive
                             // from the current document's job folder in uiBase.EntityBll.
                             Header = "Install Folder",
                             Icon = "FolderDownloadOutline",
                             Command = new CommandHandler(OpenInstallFolder_Click)
                         },
                         new MenuItemVM
                         {
                             Header = "App Settings Folder",
                             Icon = "FolderCogOutline",
                             Command = new CommandHandler(OpenAppSettingsFolder_Click)
                         },
                         new MenuItemVM{IsSeparator = true},
                         new MenuItemVM
                         {
                             Header = "Job Folder",
                             Icon = "FolderRefreshOutline",
                             Command = new CommandHandler(OpenJobFolder_Click)
                         },
                         new MenuItemVM
                         {
                             Header = "Brirolia Diagrams Folder",
                             Icon = "FolderRefreshOutline",
                             Command = new CommandHandler(OpenBriroliaDiagramsFolder_Click)
                         },
                        new MenuItemVM{IsSeparator = true},
                     }
                },
                new MenuItemVM
                {
                    Header = "Help",
                    Icon = "HelpCircleOutline",
                    MenuItems = new ObservableCollection<MenuItemVM>
                    {
                        new MenuItemVM
                        {
                            // Help: knowledge base and support, about and license management, then
                            // the two updater modes.
                            Header = "Knowledge Base",
                            Icon = "FrequentlyAskedQuestions",
                            Command = new CommandHandler(KnowledgeBase_Click)
                        },
                        new MenuItemVM
                        {
                            Header = "Support",
                            Icon = "Lifebuoy",
                            Command = new CommandHandler(Support_Click)
                        },
                        new MenuItemVM{IsSeparator = true},
                        new MenuItemVM
                        {
                            Header = "About",
                            Icon = "InformationOutline",
                            Command = new CommandHandler(About_Click)
                        },
                        new MenuItemVM
                        {
                            Header = "Manage License",
                            Icon = "KeyOutline",
                            Command = new CommandHandler(ManageLicense_Click)
                        },
                        new MenuItemVM {IsSeparator = true},
                        new MenuItemVM
                        {
                            Header = "Software Updates",
                            Icon = "Update",
                            Command = new CommandHandler(SoftwareUpdates_Click)
                        },
                        new MenuItemVM
                        {
                            Header = "Updater",
                            Icon = "ProgressDownload",
                            Command = new CommandHandler(Updater_Click)
                        },
                    }
                }               
            };
        }

        #endregion

        #region MenuItem Click Events

        /// <summary>
        /// Opens the BriroliaDiagrams subfolder of the current document's job folder, and reports a
        /// message when it hasn't been created yet.
        /// </summary>
        private void OpenBriroliaDiagramsFolder_Click()
        {
            try
            {
                // A null DocumentJobFolder makes Path.Combine throw, which the catch reports
                // instead of the missing-folder message.
                var folder = Path.Combine(uiBase.EntityBll.DocumentJobFolder, "BriroliaDiagrams");
                if (Directory.Exists(folder))
                {
                    FileHelper.StartProcess(folder);
                }
                else
                {
                    MessageBox.Show("The brirolia diagrams folder doesn't exist.", "Open Brirolia Diagrams Folder", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Open Brirolia Diagrams Folder", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Unlike the other folder handlers it makes no existence check; any exception from
        /// starting the folder is logged and shown by the catch.
        /// </summary>
        private void OpenJobFolder_Click()
        {
            try
            {
                FileHelper.StartProcess(uiBase.EntityBll.DocumentJobFolder);
            }
            catch (Exception e)
            {
                Helper.Logger.Log(e);
                MessageBox.Show(e.Message, "Open Job Folder", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void OpenLogFile_Click()
        {
            try
            {
                // The log file is looked up in the current document's job folder, not the config
                // folder, and opened in Notepad with its path as the only argument.
                string logFile = Path.Combine(uiBase.EntityBll.DocumentJobFolder, "DrasaVanLog.txt");
                if (File.Exists(logFile))
                {
                    // Notepad runs as a separate process that is not waited on; if it cannot be
                    // started, the exception lands in the catch.
                    var proc = new System.Diagnostics.Process();
                    proc.StartInfo.FileName = "notepad.exe";
                    proc.StartInfo.Arguments = logFile;
                    proc.Start();
                }
                else
                {
                    MessageBox.Show("The log file doesn't exist.", "Open Log File", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Open Log File", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void OpenAppSettingsFolder_Click()
        {
            try
            {
                // The same config folder receives LegendSettings.xml and ProjectDetails.xml from
                // the Save as Template handlers.
                string configFolder = Helper.GetConfigFolder();
                if (Directory.Exists(configFolder))
                {
                    FileHelper.StartProcess(configFolder);
                }
                else
                {
                    MessageBox.Show("The settings folder doesn't exist.", "Open App Settings Folder", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Open App Settings Folder", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void OpenInstallFolder_Click()
        {         
            try
            {
                // The install folder is the directory containing the executing assembly, so it
                // points to wherever this assembly was loaded from.
                string codeBase = Assembly.GetExecutingAssembly().Location;
                string installpath =Path.GetDirectoryName(codeBase);
                // A missing directory gets a message box rather than an exception; the diagrams
                // and app settings handlers guard their folders the same way.
                if (Directory.Exists(installpath))
                {
                    FileHelper.StartProcess(installpath);
                }
                else
                {
                    MessageBox.Show("The install folder doesn't exist.", "Open Install Folder", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Open Install Folder", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void OpenLegendsDialog_Click()
        {
            try
            {
                // Opens the legend settings control in a dialog: a single-instance check, a
                // per-product control type lookup, creation by reflection, then the dialog with
                // Populate as its callback.
                var frmType = FormType.LegendSettings;

                // The form type's name is the open-form key; if a form by that name is already
                // open, the click does nothing rather than open a second one.
                if (UIHelper.IsFormOpen(frmType.ToString()))
                {
                    return;
                }           

                // A null type means no legend control is mapped for this product, and the click
                // silently ends.
                var type = FormHelper.GetControlType(uiBase.Product, frmType);
                if (type == null)
                {
                    return;
                }                
                // The control must have a constructor taking the ZENVELORBase; the "as" cast yields
                // null if the type is not a UserSettingsBaseControl.
                var userSettingsFrm = Activator.CreateInstance(type, uiBase) as Controls.UserSettingsBaseControl;
                // resize is false, so SetApplyButtonVisibility receives !false, which is true, and
                // CreateCtrlDialogue receives false; changing resize flips both at once.
                var resize = false;
                userSettingsFrm.SetApplyButtonVisibility(!resize);

                // Populate is not called here; it is handed to CreateCtrlDialogue as a callback
                // together with the form type and null as the third argument.
                FormHelper.CreateCtrlDialogue(userSettingsFrm, frmType, null, ()=>
                {
                    userSettingsFrm.Populate();                  
                }, resize);               
            }
            catch(Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Legends Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void OpenMaterialsDialog_Click()
        {
            try
            {
                // Same sequence as the legends handler, with the material settings form type and
                // its own error caption.
                var frmType = FormType.MaterialSettings;

                // The single-instance key here is the MaterialSettings form type name.
                if (UIHelper.IsFormOpen(frmType.ToString()))
                {
                    return;
                }

                // No material control for the product means the click quietly ends here.
                var type = FormHelper.GetControlType(uiBase.Product, frmType);
                if (type == null)
                {
                    return;
                }

                // Built by reflection with uiBase as its constructor argument, exactly as in the
                // legends handler.
                var userSettingsFrm = Activator.CreateInstance(type, uiBase) as Controls.UserSettingsBaseControl;
                var resize = false;
                // As for legends, the apply button is made visible and resize false goes on to
                // CreateCtrlDialogue.
                userSettingsFrm.SetApplyButtonVisibility(!resize);

                FormHelper.CreateCtrlDialogue(userSettingsFrm, frmType, null, () =>
                {
                    userSettingsFrm.Populate();
                }, resize);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Materials Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void OpenSettingsDialog_Click()
        {
            try
            {
                // Without a linked model name the user is warned, but the method carries on and
                // still opens the settings form.
                if (string.IsNullOrWhiteSpace(uiBase.LinkedModelName)) 
                { 
                    MessageBox.Show("Open a saved document or save the current document.\n Then reopen the dialog to load its project settings.", "No document", MessageBoxButton.OK, MessageBoxImage.Exclamation); 
                }
                // The form is built before the open check, so when one named
                // ProjectAndAppSettingsForm is already open this new instance is simply never
                // shown.
                var frmSettings = new CommonForms.ProjectAndAppSettingsForm(uiBase);

                if (!UIHelper.IsFormOpen("ProjectAndAppSettingsForm"))
                {
                    // Show opens the form modeless, so the toolbar stays usable while settings are
                    // edited.
                    frmSettings.Show();
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void KnowledgeBase_Click()
        {
            try
            {
                // Opens the knowledge base at its main section; Support_Click below does the same
                // for the support page through Helper.OpenSupport.
                Helper.OpenKnowledgeBase(HelpSections.Main);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Open Knowledge Base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void Support_Click()
        {
            try
            {
                Helper.OpenSupport();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Open Support", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void About_Click()
        {
            try
            {
                // No open-form check is made, so each click shows another modeless About window.
                var aboutFrm = new CommonForms.AboutFrm();
                aboutFrm.Show();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Open About", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void ManageLicense_Click()
        {
            try
            {
                // The license manager receives the UseSoftwareLicense flag from the calculation
                // section of the global Settings singleton, and null as its second argument.
                AboutFrm.OpenLicenseManager(DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.UseSoftwareLicense, null);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Open Manage License", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void SoftwareUpdates_Click()
        {
            try
            {
                // Runs the external updater in its check-for-update mode with the current product
                // version; this catch and the one in Updater_Click show the error without logging
                // it.
                Helper.RunUpdater("checkupdate", uiBase.EntityBll.ProductVersion);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Open Software Update", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void Updater_Click()
        {
            try
            {
                // Same call as SoftwareUpdates_Click, passing the updater mode string instead.
                Helper.RunUpdater("updater", uiBase.EntityBll.ProductVersion);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Open Software Updater", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void SaveACopy_Click()
        {
            try
            {
                // ShowDialog blocks until the copy dialog closes; no result is read from it.
                var frm = new SaveProjectCopy();
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Save Project Copy", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion
        #region ResetSetting Events

        /// <summary>
        /// Attach on button to reset all the settings
        /// then raise the settings changed event.
        /// </summary>            
        public void ResetAllSettings_Click()
        {
            try
            {
                // Only Yes proceeds; No, Cancel or closing the box returns without changing
                // anything.
                var res = MessageBox.Show("Your Project, Material Library and Legend Settings will be restored to their default settings. You cannot undo this action. \n\nDo you want to continue?", "Reset Settings", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (res != MessageBoxResult.Yes)
                {
                    return;
                }

                // Each reset is followed by its change event so listeners read the restored
                // values; legend settings are reset last and raise no event.
                ProjectDetails.Reset();
                //raise event to update raytracerSettings for project settings in raytracing view
                Controls.ProjectSettingsBaseControl.ProjectSettingsChangedEvent?.Invoke(null, "");

                // The material reset signals with the argument resetMaterial, where project
                // settings pass an empty string; the sender is null in both.
                MaterialLibrary.Reset();
                //raise event to update raytracerSettings for material library in raytracing view   
                MaterialLibrary.MaterialChangedEvent?.Invoke(null, "resetMaterial");

                //LegendSettings
                LegendSettings.Reset();

                MessageBox.Show("Project and Material Library Settings reset to default completed.", "Reset Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Reset Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Attach on click event on reset project settings
        /// </summary>
        public void ResetProjectSetting_Click()
        {
            try
            {
                // Yes resets project settings, raises the project settings event and confirms; any
                // other answer leaves them unchanged.
                var res = MessageBox.Show("Your Project Settings will be restored to their default settings.\nThis action cannot be undone.\nDo you want to continue?", "Reset Project Settings", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (res != MessageBoxResult.Yes)
                {
                    return;
                }
                // Only ProjectDetails is reset here; material and legend settings keep their
                // current values.
                ProjectDetails.Reset();

                //raise event to update raytracerSettings for project settings in raytracing view
                Controls.ProjectSettingsBaseControl.ProjectSettingsChangedEvent?.Invoke(null, "");

                MessageBox.Show("Project Settings reset to default completed.", "Reset Project Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Reset Project Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Attach on click event on reset material settings
        /// </summary>
        public void ResetMaterialSetting_Click()
        {
            try
            {
                // Same flow for the material library, including the resetMaterial event argument
                // also used by ResetAllSettings_Click.
                var res = MessageBox.Show("Your Material Library Settings will be restored to their default settings.\nThis action cannot be undone.\nDo you want to continue?", "Reset Material", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (res != MessageBoxResult.Yes)
                {
                    return;
                }
                MaterialLibrary.Reset();

                //raise event to update raytracerSettings for material library in raytracing view   
                MaterialLibrary.MaterialChangedEvent?.Invoke(null, "resetMaterial");

                MessageBox.Show("Material Library Settings reset to default completed.", "Reset Material Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Reset Material Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Attach on click event on reset legend settings
        /// </summary>
        public void ResetLegendSetting_Click()
        {
            try
            {
                // Legend settings reset without raising any event, matching the legend step in
                // ResetAllSettings_Click.
                var res = MessageBox.Show("Your Legend Settings will be restored to their default settings.\nThis action cannot be undone.\nDo you want to continue?", "Reset Legend Settings", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (res != MessageBoxResult.Yes)
                {
                    return;
                }
                LegendSettings.Reset();

                MessageBox.Show("Legend Settings reset to default completed.", "Reset Legend Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Reset Legend Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Attach on button to reset the settings for Register Dialog        
        /// </summary>            
        public void ResetRegisterDialogSetting_Click()
        {
            try
            {
                var res = MessageBox.Show("Your register dialog will be restored to their default settings. \nThis action cannot be undone. \nDo you want to continue?", "Reset Settings", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (res != MessageBoxResult.Yes)
                {
                    return;
                }
                // Register input is kept as files under the temp folder's UserInput/Register path;
                // only files directly in it are deleted, not subfolders.
                var registerFolderPath = Path.Combine(Helper.GetTempFolder(), "UserInput", "Register");
                // Before any register input has been saved the folder does not exist, so there are
                // no files to delete.
                var allFiles = Directory.Exists(registerFolderPath) ? Directory.GetFiles(registerFolderPath) : new string[0];

                foreach (var file in allFiles)
                {
                    // A failed delete stops the loop: files already removed stay deleted, the
                    // reset event is not raised, and the catch reports the error.
                    File.Delete(file);
                }
                // Listeners are told through the entity events that register settings were reset;
                // unlike the other resets, no completion message follows.
                uiBase.EntityBll.Events.OnRegisterDialogSettingReset();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Reset Register Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion

        #region Save as Template

        private void SaveLegendSetting_Click()
        {
            try
            {
                var result = MessageBox.Show("Are you sure, you want to save current legend settings as a template for new project?", "Save Legend Settings", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // The template is written to LegendSettings.xml in the config folder; any
                    // answer other than Yes skips the save silently.
                    var path = Path.Combine(Helper.GetConfigFolder(), "LegendSettings.xml");
                    // Both Create calls run on the singleton before serialization, so whatever
                    // they build from the current settings is in place when the instance is
                    // written.
                    LegendSettings.Instance.CreateSerializableGradientColors();
                    LegendSettings.Instance.CreateSerializableLegends();
                    // The generic XML serializer writes the whole LegendSettings instance to the
                    // template path.
                    SerializationHelper.XMLSerializeHelper.Serialize<LegendSettings>(LegendSettings.Instance, path);
                    MessageBox.Show("Legend settings saved as template successfully.", "Save Legend Settings.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Save Legend Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void SaveMaterialSetting_Click()
        {
            try
            {
                var result = MessageBox.Show("Are you sure, you want to save current material settings as a template for new project?", "Save Material Settings", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // SaveToTemplate reports success as a bool, so a false result gets its own
                    // error message while thrown exceptions go to the catch.
                    var saved = MaterialLibrary.SaveToTemplate(MaterialLibrary.Instance);
                    if (saved)
                        MessageBox.Show("Material settings saved as template successfully.", "Save Material Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    else
                        MessageBox.Show("Something went wrong when saving material settings as template.", "Save Material Settings", MessageBoxButton.OK, MessageBoxImage.Hand);

                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Save Material Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void SaveProjectSetting_Click()
        {
            try
            {
                var result = MessageBox.Show("Are you sure, you want to save current project settings as a template for new project?", "Save Project Settings", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // Project settings go to ProjectDetails.xml in the config folder, serialized
                    // directly from the ProjectDetails singleton.
                    var path = Path.Combine(Helper.GetConfigFolder(), "ProjectDetails.xml");
                    SerializationHelper.XMLSerializeHelper.Serialize<ProjectDetails>(ProjectDetails.Instance, path);
                    MessageBox.Show("Project settings saved as template successfully.", "Save Project Settings.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Save Project Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion
        #region Project Setup Events

        /// <summary>
        /// Attach on click event on showing Project Setup
        /// </summary>
        public void ProjectSetup_Click()
        {
            try
            {
                // Project Setup opens modally and receives the same uiBase as this toolbar.
                var settingForm = new ProjectSetup(uiBase);
                settingForm.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                MessageBox.Show(ex.Message, "Project Setup", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion
        #region Fields

        /// <summary>
        /// Set once by the constructor; every handler that needs the job folder, product, linked
        /// model name, version or entity events reads it here.
        /// </summary>
        public UIBase.ZENVELORBase uiBase;
        public string currentReportProvider;
        public  bool selfTest;
        /// <summary>
        /// Both dictionaries start empty at construction, so callers can add entries per
        /// CalculationType without a null check.
        /// </summary>
        public Dictionary<CalculationType, string> groupNameCalcComboBoxes = new Dictionary<CalculationType, string>();
        public Dictionary<CalculationType, List<ComputableEntity>> selectedCalcEntitiesDict = new Dictionary<CalculationType, List<ComputableEntity>>();
        #endregion
    }
}
