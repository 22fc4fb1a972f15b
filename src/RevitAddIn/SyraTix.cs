/*
 * Adds a SyraTix panel to the Revit Add-Ins ribbon with two commands: one edits per-project
 * settings, and the other exports the active project as gbXML and then starts the SyraTix program.
 * Both commands find their folder through ProjectUtils.GetInterchangePath, a folder named after
 * the project's UniqueId, so the settings dialog and the export point at the same per-project
 * folder. The install folder that GetDBProgramFolder reads from the registry supplies the button
 * images and the executable path. The export builds a temporary energy analysis model inside a
 * transaction that is rolled back once the export returns, so the exported file is the only
 * lasting result.
 */
namespace RevitAddIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Windows;
    using System.Windows.Forms;
    using System.Reflection;
    using System.Xml;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Analysis;
    using Autodesk.Revit.Attributes;
    using Microsoft.Win32;
    using System.Diagnostics;
    using System.Windows.Interop;
    using WpfUtils;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Registered as the external application; it builds the ribbon at startup and keeps no state
    /// between calls.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual), RegenerationAttribute(RegenerationOption.Manual)]
    public class SyraTixPanel : IExternalApplication
    {
        /// <summary>
        /// Used as the panel name when the panel is created and again as the key for finding an
        /// existing panel, so both uses must match.
        /// </summary>
        private const string PluginName = "SyraTix";

        public Result OnStartup(UIControlledApplication application)
        {
            // Add custom ribbon button
            string thisAssemblyPath = Assembly.GetExecutingAssembly().Location;

            List<RibbonPanel> existingPanels = application.GetRibbonPanels(Tab.AddIns);
            // The panel is matched by exact name, and that match is what lets a later load reuse
            // the panel an earlier load made.
            RibbonPanel panel = existingPanels.FirstOrDefault(x => x.Name == PluginName);

            // Panel and buttons might have been created already if multiple dlls are being loaded
            if (panel == null)
            {
                panel = application.CreateRibbonPanel(Tab.AddIns, PluginName);
            }

            // The class name string must be the full type name of a command in this assembly.
            // Button names must be unique within the panel, so a button already there is reused.
            PushButton dbSettingsButton = (panel.GetItems().FirstOrDefault(x => x.Name == "DBSettings") ?? panel.AddItem(new PushButtonData("DBSettings", "Settings", thisAssemblyPath, "RevitAddIn.SyraTixSettingsCmd"))) as PushButton;
            dbSettingsButton.ToolTip = "SyraTix Settings";

            // Uses the same find-or-add pattern as the settings button, keyed here by the button
            // name exportToDB.
            PushButton exportButton = (panel.GetItems().FirstOrDefault(x => x.Name == "exportToDB") ?? panel.AddItem(new PushButtonData("exportToDB", "Open", thisAssemblyPath, "RevitAddIn.SyraTixExportCmd"))) as PushButton;
            exportButton.ToolTip = "Open in SyraTix";

            // Wrapped so that a missing install, a missing registry key or a missing image file
            // shows a message box and returns Result.Failed instead of throwing out of OnStartup.
            try
            {
                // The registry Path value is joined with a leading backslash, so a Path of
                // C:\Program Files\SyraTix gives C:\Program Files\SyraTix\Pictures\DBRevit.PNG.
                string exportImagePath = GetDBProgramFolder() + @"\Pictures\DBRevit.PNG";
                if (File.Exists(exportImagePath))
                {
                    exportButton.LargeImage = new BitmapImage(new Uri(exportImagePath, UriKind.Absolute));
                }
                else
                {
                    // Throwing lands in the catch below, so a missing image fails the whole
                    // startup rather than leaving the button without an icon.
                    throw new Exception("couldn't locate open button image file '" + exportImagePath + "'");
                }

                string settingsImagePath = GetDBProgramFolder() + @"\Pictures\DBRevit-Options.gif";
                if (File.Exists(settingsImagePath))
                {
                    dbSettingsButton.LargeImage = new BitmapImage(new Uri(settingsImagePath, UriKind.Absolute));
                }
                else
                {
                    throw new Exception("couldn't locate settings button image file '" + settingsImagePath + "'");
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("DBRevitPlugin failed: " + ex.Message);
                return Result.Failed;
            }

            return Result.Succeeded;
        }


        /// <summary>
        /// Startup acquires nothing that needs releasing, so shutdown only reports success.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        /// <summary>
        /// Reads the install folder from HKLM, trying the native key first and then the Wow6432Node
        /// key, where a 32-bit installer's entries appear on 64-bit Windows; it throws if neither
        /// key exists, and both callers catch that.
        /// </summary>
        public static string GetDBProgramFolder()
        {
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\SyraTix\Init");
            if (regKey == null)
            {
                regKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\SyraTix\Init");
                if (regKey == null)
                {
                    throw new Exception("Failed to locate SyraTix install folder - SyraTix has not been installed or installation is corrupt");
                }
            }

            // Disposes whichever of the two keys was opened, after the value has been read.
            using (regKey)
            {
                // Returns null when the key exists but has no Path value, because GetValue returns
                // null for a missing name.
                return (string)regKey.GetValue("Path");
            }
        }
    }

    /// <summary>
    /// The ReadOnly mode fits because this command only reads the project id and never changes the
    /// model.
    /// </summary>
    [TransactionAttribute(TransactionMode.ReadOnly), RegenerationAttribute(RegenerationOption.Manual)]
    public class SyraTixSettingsCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Starts as Failed, so closing or cancelling the dialog reports Failed to Revit.
            Result result = Result.Failed;
            Document doc = commandData.Application.ActiveUIDocument.Document;
            // This is the same per-project folder the export command passes to Export.
            string interchangePath = ProjectUtils.GetInterchangePath(doc);

            SettingsDialog settingsDialog = new SettingsDialog();

            settingsDialog.Load(interchangePath);
            settingsDialog.AdvancedTabVisibility = Visibility.Visible;
            settingsDialog.ShowDialog();
            if (settingsDialog.DialogResult == true)
            {
                // Saves only on an explicit true DialogResult; null or false skips the save.
                settingsDialog.Save(interchangePath);
                result = Result.Succeeded;
            }

            return result;
        }
    }

    public static class ProjectUtils
    {
        /// <summary>
        /// Builds the interchange folder one level above the user temp folder, keyed by the
        /// ProjectInformation UniqueId; for example, a temp path of C:\Temp\Local\ and an id of abc
        /// give C:\Temp\Local\..\SyraTix\Revit\abc, which resolves to C:\Temp\SyraTix\Revit\abc,
        /// with no trailing separator.
        /// </summary>
        public static string GetInterchangePath(Document activeDoc)
        {
            string id = activeDoc.ProjectInformation.UniqueId;

            return Path.GetTempPath() + @"..\SyraTix\Revit\" + id;
        }
    }

    /// <summary>
    /// Manual mode is needed because Execute opens its own Transaction to build and then discard
    /// the energy model.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual), RegenerationAttribute(RegenerationOption.Manual)]
    public class SyraTixExportCmd : IExternalCommand
    {
        public const string ExportFileName = "exported_model.xml";

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                Document activeDoc = commandData.Application.ActiveUIDocument.Document;

                if (activeDoc == null)
                {
                    message = "Active view is null.";
                    return Result.Failed;
                }
                // Read up front because it is passed on the SyraTix command line after a
                // successful export.
                string projectId = activeDoc.ProjectInformation.UniqueId;
                string path = ProjectUtils.GetInterchangePath(activeDoc);

                // Export logic:

                // - If active document is a family, show 'not supported' message and return.
                // - Call gbXML export exporter on document. 
                // - On success, launch SyraTix and exit.

                if (activeDoc.IsFamilyDocument)
                {
                    message = "Family documents can not be exported to SyraTix.";
                    return Result.Failed;
                }

                // Stays false unless Export runs, so missing EnergyDataSettings or a transaction
                // that fails to start both end in the export-failed message.
                bool result = false;

                // Create directories
                Directory.CreateDirectory(path);

                EnergyDataSettings settings = EnergyDataSettings.GetFromDocument(activeDoc);
                if (settings != null)
                {
                    using (Transaction tx = new Transaction(activeDoc))
                    {
                        TransactionStatus status = tx.Start("Exporting...");
                        if (status == TransactionStatus.Started)
                        {
                            // Zone-based analysis is collapsed to building-only, and other
                            // analysis modes are left as they are; the rollback undoes this
                            // change.
                            if (settings.AnalysisType == AnalysisMode.BuildingAndZone || settings.AnalysisType == AnalysisMode.Building)
                            {
                                settings.AnalysisType = AnalysisMode.Building;
                            }
                            // Any existing main energy model is deleted before a new one is
                            // created from the chosen options; the rollback restores it.
                            EnergyAnalysisDetailModel existingModel = EnergyAnalysisDetailModel.GetMainEnergyAnalysisDetailModel(activeDoc);
                            if (existingModel != null)
                            {
                                activeDoc.Delete(existingModel.Id);
                            }

                            GBXMLExportOptions exportOptions;
                            // ExportUsingBuildingElements and ExportComplexity are read as static
                            // members of SettingsDialog, not from a dialog instance.
                            if (SettingsDialog.ExportUsingBuildingElements)
                            {
                                EnergyAnalysisDetailModelOptions emOptions = new EnergyAnalysisDetailModelOptions();
                                emOptions.EnergyModelType = EnergyModelType.BuildingElement;
                                EnergyAnalysisDetailModel.Create(activeDoc, emOptions);

                                exportOptions = new GBXMLExportOptions();
                                exportOptions.ExportEnergyModelType = ExportEnergyModelType.BuildingElement;
                            }
                            else
                            {
                                // The array order maps the stored ExportComplexity index to a
                                // complexity: 0 is Simple and 4 is ComplexWithShadingAndMullions.
                                gbXMLExportComplexity[] complexities = new gbXMLExportComplexity[]
                                {
                                    gbXMLExportComplexity.Simple,
                                    gbXMLExportComplexity.SimpleWithShading,
                                    gbXMLExportComplexity.Complex,
                                    gbXMLExportComplexity.ComplexWithShading,
                                    gbXMLExportComplexity.ComplexWithShadingAndMullions
                                };

                                // All three flags start off, and the switch below turns on only
                                // the ones the chosen complexity needs.
                                EnergyAnalysisDetailModelOptions emOptions = new EnergyAnalysisDetailModelOptions();
                                emOptions.EnergyModelType = EnergyModelType.SpatialElement;
                                emOptions.ExportMullions = false;
                                emOptions.IncludeShadingSurfaces = false;
                                emOptions.SimplifyCurtainSystems = false;

                                // For example, index 1 picks SimpleWithShading, which sets
                                // IncludeShadingSurfaces and SimplifyCurtainSystems and leaves
                                // ExportMullions false; Complex keeps all three false.
                                gbXMLExportComplexity complexity = complexities[SettingsDialog.ExportComplexity];
                                switch (complexity)
                                {
                                    case gbXMLExportComplexity.Simple:
                                        emOptions.SimplifyCurtainSystems = true;
                                        break;
                                    case gbXMLExportComplexity.SimpleWithShading:
                                        emOptions.IncludeShadingSurfaces = true;
                                        emOptions.SimplifyCurtainSystems = true;
                                        break;
                                    case gbXMLExportComplexity.Complex:
                                        break;
                                    case gbXMLExportComplexity.ComplexWithShading:
                                        emOptions.IncludeShadingSurfaces = true;
                                        break;
                                    case gbXMLExportComplexity.ComplexWithShadingAndMullions:
                                        emOptions.ExportMullions = true;
                                        emOptions.IncludeShadingSurfaces = true;
                                        break;
                                    default:
                                        break;
                                }

                                EnergyAnalysisDetailModel.Create(activeDoc, emOptions);

                                exportOptions = new GBXMLExportOptions();
                                exportOptions.ExportEnergyModelType = ExportEnergyModelType.SpatialElement;
                            }

                            result = activeDoc.Export(path, ExportFileName, exportOptions);
                            // Rolling back discards the settings change, the deletion and the new
                            // model, which leaves the project as it was; the file that Export
                            // wrote stays on disk.
                            tx.RollBack();
                        }
                    }
                }

                if (!result)
                {
                    message = "Active document export failed.";
                    return Result.Failed;
                }
                else
                {
                    // Started okay, launch program:
                    string filename = SyraTixPanel.GetDBProgramFolder() + @"\SyraTix.exe";

                    // The executable receives a literal <revit> marker followed by the project's
                    // UniqueId, the same id that names the interchange folder.
                    string arguments = "<revit> " + projectId;
                    // Process.Start can return null when no new process is started, hence the
                    // null-conditional; Dispose only releases the handle and leaves SyraTix
                    // running.
                    Process.Start(filename, arguments)?.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, goes into message, which
                // Revit shows when the command returns Failed.
                message = ex.ToString();
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
