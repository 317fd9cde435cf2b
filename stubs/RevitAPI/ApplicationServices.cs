// Stand-in for the Revit API: the session (language, version, shared-parameter file) and the application events.
// Members marked "stand-in" do not exist in Revit: a test or host uses them.
using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices;

/// <summary>
/// Only some of Revit's languages are defined here; Revit's LanguageType also has others, such as
/// Spanish, Japanese and Korean.
/// </summary>
public enum LanguageType
{
    Unknown = -1, English_USA = 0, German = 1, French = 3, Italian = 4, Dutch = 5, English_GB = 15
}

public class Application
{
    // Stand-in constructor: the Revit session.
    public Application(LanguageType language = LanguageType.English_USA, string versionName = "Autodesk Revit 2024",
        string versionBuild = "24.0.4.427", string versionNumber = "2024")
    {
        Language = language;
        VersionName = versionName;
        VersionBuild = versionBuild;
        VersionNumber = versionNumber;
    }

    public LanguageType Language { get; }

    public string VersionName { get; }

    public string VersionBuild { get; }

    public string VersionNumber { get; }

    public string SharedParametersFilename { get; set; }

    public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();

    public DefinitionFile OpenSharedParameterFile()
    {
        if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename))
        {
            return null;
        }
        return DefinitionFile.Read(SharedParametersFilename);
    }

    // The stand-in cannot read model files.
    public Document OpenIFCDocument(string fileName) => throw new NotSupportedException("The stand-in cannot open " + fileName);

    /// <summary>
    /// Always throws, like OpenIFCDocument, where Revit opens the model file and returns its
    /// Document.
    /// </summary>
    public Document OpenDocumentFile(string modelPathName) => throw new NotSupportedException("The stand-in cannot open " + modelPathName);
}

public class ControlledApplication
{
    private readonly Application application;

    // Stand-in constructor.
    public ControlledApplication(Application application)
    {
        this.application = application;
    }

    public LanguageType Language => application.Language;

    public string VersionName => application.VersionName;

    public string VersionBuild => application.VersionBuild;

    public string VersionNumber => application.VersionNumber;

    public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;

    public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;

    public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

    public event EventHandler<DocumentClosedEventArgs> DocumentClosed;

    // Stand-in: the host raises the events.
    public void RaiseDocumentCreated(Document document) => DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs { Document = document });

    public void RaiseDocumentOpened(Document document) => DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs { Document = document });

    public void RaiseDocumentClosed() => DocumentClosed?.Invoke(this, new DocumentClosedEventArgs());

    public void RaiseFailuresProcessing() => FailuresProcessing?.Invoke(this, new FailuresProcessingEventArgs());
}
