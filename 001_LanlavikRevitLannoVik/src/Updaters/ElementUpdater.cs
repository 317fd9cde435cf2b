/*
 * Implements a Revit dynamic model updater. The constructor builds a fixed updater identity from
 * the add-in id, Revit passes changed elements to Execute, and the other methods report name,
 * description and priority.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace Lanlavik.Revit.LannoVik.Updaters
{
    public class ElementUpdater :
        IUpdater
    {
        private readonly UpdaterId updaterID;

        public Autodesk.Revit.DB.Document Document { get; private set; }


        public ElementUpdater( AddInId id )
        {
            // The hard-coded GUID gives the updater the same identity every time it is built with
            // the same add-in id.
            updaterID = new UpdaterId(id, new Guid("4D925804-5B46-4C3E-9656-B92C39E0609E"));
        }
        public void Execute( UpdaterData data )
        {
            // Document is overwritten on each call, so it holds the document from the latest
            // Execute.
            this.Document = data.GetDocument();
            var ids = data.GetModifiedElementIds().Concat(data.GetAddedElementIds()).ToList();

            if(Document.IsFamilyDocument)
                return;
        }
        public string GetAdditionalInformation()
        {
            return "Получение id новых, изменённых и удалённых элементов";
        }
        public ChangePriority GetChangePriority()
        {
            return ChangePriority.DoorsOpeningsWindows;
        }
        public UpdaterId GetUpdaterId()
        {
            return updaterID;
        }
        public string GetUpdaterName()
        {
            return "[Крб]Обработчик изменения элементов";
        }
    }
}
