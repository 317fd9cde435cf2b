/*
 * Backs the IFC export page. LoadPageData hooks the load events and loads the fixed exporter page;
 * both hooks go once loading ends, and the error hook also goes on the first error. The page calls
 * ButtonBrowseClicked to pick a target file, whose path is written back into the page. It calls
 * ButtonExportClicked to read the path from the page and raise the export event. The page
 * therefore holds the current path, and SelectedFilePath mirrors the last value chosen or read.
 */
using System;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using CefSharp;
using Lanlavik.Revit.LannoVik.Commands;
using TortaDex.Revit.Extensions;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.EventHandlers;
using Newtonsoft.Json;

namespace Lanlavik.Revit.LannoVik.Chromium
{
    public class JsApiExporter : JsApiBase
    {
        #region Properties

        /// <summary>
        /// Overwritten both by the save dialog and by each export click that reads the page, so it
        /// may differ from what was last chosen in the dialog.
        /// </summary>
        public String SelectedFilePath { get; set; }
        
        public ChromiumPageTarget Target { get; } = ChromiumPageTarget.ExporterPage;
        
        #endregion
        
        #region Constructors

        public JsApiExporter(ChromiumDockablePane dockablePane, String namespaceName) : base(dockablePane, namespaceName)
        {
            
        }

        public JsApiExporter(ChromiumWindow window, String namespaceName) : base(window, namespaceName)
        {

        }

        #endregion

        #region Methods

        public void LoadPageData()
        {
            Browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            Browser.LoadError += OnBrowserLoadError;
            LoadPage(Target);
        } 
        
        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading)
            {
                return;
            }
            
            Browser.LoadingStateChanged -= OnBrowserLoadingStateChanged;
            Browser.LoadError -= OnBrowserLoadError;
        }
        
        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            Browser.LoadError -= OnBrowserLoadError;

            if (Application.StartupInProgress)
            {
                return;
            }
            
            // Other error codes, and any error during startup, are ignored without a message.
            if (e.ErrorCode == CefErrorCode.ConnectionTimedOut || e.ErrorCode == CefErrorCode.ConnectionRefused)
            {
                Application.LoginWindow.JsApiCheckout.CloseLoginWindow();
                Application.Logger.Information("Offline mode activated.");
                Application.ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.IfcExport);
            }
        }

        public void SetFilePath(String filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(nameof(filePath));
            }
            
            Browser.ExecuteScriptAsync("window.setFilePath", filePath);
        }

        public String GetFilePath()
        {
            // Blocks the calling thread until the script returns; a null script result makes
            // ToString throw.
            return Browser.EvaluateScriptAsync("window.getFilePath()").Result.Result.ToString();
        }
        
        public void ButtonBrowseClicked()
        {
            // WinForms file dialogs need a single-threaded apartment, so the dialog runs on its
            // own STA thread, and Join blocks the caller until the dialog closes.
            var thread = new Thread(() =>
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog
                {
                    Filter = "IFC Files|*.ifc",
                    FilterIndex = 0,
                    RestoreDirectory = true,
                };

                // A newly created dialog has an empty FileName, so the default becomes the
                // document title plus ".ifc", e.g. "Tower.ifc".
                if (saveFileDialog.FileName.IsNullOrEmpty())
                {
                    saveFileDialog.FileName = ExportCommand.Document.Title + ".ifc";            
                }
                
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SelectedFilePath = saveFileDialog.FileName;
                    // The chosen path is pushed into the page, which the export click later reads
                    // back.
                    SetFilePath(SelectedFilePath);
                }
            });
            
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        public void ButtonExportClicked()
        {
            // The page's value wins over the dialog's, so a path typed or edited in the page is
            // the one used.
            SelectedFilePath = GetFilePath();
            if (SelectedFilePath.NotNullOrEmpty())
            {
                // Configure runs before Raise so the handler already has the path; a null or empty
                // path exports nothing.
                IfcExportLauncherEventHandler.Configure(SelectedFilePath);
                Application.IfcExportLauncherEvent.Raise();
            }
        }

        #endregion
    }
}
