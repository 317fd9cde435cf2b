/*
 * Shows message boxes on Revit's thread and acts on the answer to yes/no questions. Configure
 * stores the text, sender, box type, an optional response code and optional data in static
 * properties. Execute shows the matching box. For confirmations, it then dispatches on the
 * response code to Application's annotation manager, the Lanlavik service or the annotator panes.
 * Type is set back to null after a box is shown, so raising the event again without a new
 * Configure shows nothing.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Lanlavik.Revit.LannoVik.Chromium;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Services.Responses;
using TortaDex.Revit.Logging;
using JetBrains.Annotations;
using Serilog;
using Document = Autodesk.Revit.DB.Document;

namespace Lanlavik.Revit.LannoVik.EventHandlers;

[Transaction(TransactionMode.Manual)]
public class MessageBoxEventHandler : IExternalEventHandler
{
	public static MessageBoxType? Type { get; private set; }
	public static MessageSender Sender { get; private set; }
	public static string? Message { get; private set; }
	public static string? ResponseCode { get; private set; }
	public static object? Data { get; private set; }
	public static DialogResult DialogResult { get; private set; }
	public static ILogger? Logger { get; private set; }

	public static void Configure(string message, MessageSender sender, MessageBoxType type, string? responseCode = null, object? data = null)
    {
        Type = type;
        Message = message;
        ResponseCode = responseCode;
        Sender = sender;
        Data = data;
    }
	public void Execute(UIApplication app)
	{
		Logger = Logging.CreateContextLogger<MessageBoxEventHandler>();
		// The UI is unblocked before any early return, so a message that is skipped does not leave
		// it blocked.
		Application.UnblockUI();
		Document? doc = app.ActiveUIDocument?.Document;
		// Annotator messages are dropped when no document is open.
		if (Sender == MessageSender.Annotator && doc == null)
		{
			return;
		}
		if (Type != null)
		{
			switch (Type)
			{
                case MessageBoxType.Information:
                    MessageBox.Show(Message, Application.ApplicationName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
                    Logger.Information("Information dialog '{Message}' completed.", Message);
                    Type = null;
                    break;
				case MessageBoxType.Warning:
					MessageBox.Show(Message, Application.ApplicationName,
						MessageBoxButtons.OK, MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button1,
						MessageBoxOptions.DefaultDesktopOnly);
					Logger.Information("Warning dialog '{Message}' completed.", Message);
					Type = null;
					break;
				case MessageBoxType.Error:
					MessageBox.Show(Message, Application.ApplicationName,
						MessageBoxButtons.OK, MessageBoxIcon.Error,
						MessageBoxDefaultButton.Button1,
						MessageBoxOptions.DefaultDesktopOnly);
					Logger.Information("Error dialog '{Message}' completed.", Message);
					Type = null;
					break;
				case MessageBoxType.Confirmation:
					// A confirmation without a response code returns at once and leaves Type set.
					if (ResponseCode ==  null) return;
					DialogResult = DialogResult.None;
					Logger.Information("Waiting for user input on dialog '{Message}' ...", Message);
					// Button2 makes No the default, so pressing Enter declines.
					DialogResult result = MessageBox.Show(Message, Application.ApplicationName,
						MessageBoxButtons.YesNo, MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2,
						MessageBoxOptions.DefaultDesktopOnly);

					Logger.Information("User input on dialog {Message}: {DialogResult}", Message, result);

					Type = null;
					
					// Handle dialog's user input response action
					switch (ResponseCode)
					{
						case "AbortNextInstance":
							if (result == DialogResult.Yes)
							{
								Application.AnnotationManager.SelectNextInstance();
							}
							break;
						case "AbortNextType":
							if (result == DialogResult.Yes)
							{
								Application.AnnotationManager.SelectNextType();
							}
							break;
						case "ClearAnnotations":
							if (result == DialogResult.Yes)
							{
								// A fresh manager covering the whole current view is attached just
								// to clear all annotations and then detached again. It replaces
								// whichever manager was attached before.
								Application.AttachAnnotatorManager(new AnnotationManager(app.ActiveUIDocument.Document, app.ActiveUIDocument, null, SelectionType.CurrentViewAll));
								Application.AnnotationManager.ClearAllAnnotations();
								Application.DetachAnnotatorManager();
							}
							break;
						case "ModelDocumentation":
							if (result == DialogResult.Yes)
							{
								Logger.Information("Opening URL: {Url} ...", Data);
								// Data is expected to hold the URL and is passed on through
								// ToString.
								JsApiCommon.OpenBrowser(Data.ToString());
							}
							break;
                        case "DeletePosition":
                            if (result == DialogResult.Yes)
                            {
                                // The position to delete is the one currently held by the position
                                // selector window's dialog.
                                ChromiumWindow window = Application.AnnotatorDockablePane.JsApiAnnotator.GetPositionSelectorWindow();
                                var position = window.JsApiPositionDialog.CurrentPosition;
                                
                                Logger.Information("Deleting segmented position {EbkpCode} from catalog ...", position.EbkpCode);
                                
                                DeletePositionResponse response = Application.LanlavikService.DeleteCustomPosition(Application.AnnotationManager.CurrentType, position.EbkpCode);
                                
                                if (response.Success)
                                {
                                    Application.AnnotationManager.RemovePositionMapping(position.GetLanlavikPositionInfo());
                                    Application.AnnotationManager.UpdateAvailableAnnotationsSection();
                                    // Update segment 4 table data with available positions for segment 1-3 combination
                                    PositionListResponse positions = Application.LanlavikService.GetPositions($"{position.Segment1}.{position.Segment2}.{position.Segment3}");
                                    // The segment 4 table is refilled from positions queried with
                                    // the first three segments joined by dots. For example,
                                    // segments A, 1 and 2 give the query "A.1.2".
                                    window.JsApiPositionDialog.SetSegment4TableData(positions.GetSegmentList(4, null));
                                    Logger.Information("Segmented position {EbkpCode} deleted from catalog.", position.EbkpCode);
                                }
                                else
                                {
                                    Application.Logger.Information("Failed to delete segmented position {EbkpCode}.", position.EbkpCode);
                                    
                                    // On a Forbidden status the position dialog is closed without
                                    // enlisting before the error is shown.
                                    if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                                    {
                                        window.JsApiPositionDialog.TerminateDialog(enlist: false);
                                    }
                                    
                                    response.ShowError();
                                }
                            }
                            break;
                        case "AnnotateAll":
                            if (result == DialogResult.Yes)
                            {
                                Application.AnnotatorDockablePane.JsApiAnnotator.LoadPageData();
                                Logger.Information("Annotator reloaded current element type");
                            }
                            else
                            {
                                // Declining the reload tells the user the elements cannot be
                                // annotated.
                                Application.ShowError(TranslationManager.MessageElementsCannotBeAnnotated, MessageSender.Annotator);
                            }
                           
							break;
					}

					// The code is cleared after handling, so it is not acted on again by a later
					// raise.
					ResponseCode = null;
					break;
			}
		}
	}
	public string GetName()
	{
		return nameof(MessageBoxEventHandler);
	}
}
