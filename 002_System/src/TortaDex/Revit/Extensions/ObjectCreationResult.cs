/*
 * Holds the outcome of one object-creation step: a status, the created object on success, or the
 * caught exception and its message on error.
 */
using System;


namespace TortaDex.Revit.Extensions
{
    public class ObjectCreationResult
    {
        public CreationStatus Status { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }
        public object ResultObject { get; set; } = null;
        public ObjectCreationResult()
        {
            // A newly built result reports NotProceeded until a status is set.
            this.Status = CreationStatus.NotProceeded;
        }
        public ObjectCreationResult(CreationStatus status, object result)
        {
            this.Status = status;
            this.ResultObject = result;
        }
        /// <summary>
        /// Reads ex.Message, so passing a null exception throws here.
        /// </summary>
        public ObjectCreationResult(Exception ex)
        {
            this.Status = CreationStatus.Error;
            this.Exception = ex;
            this.ErrorMessage = ex.Message;
        }
    }
    public enum CreationStatus
    {
        NotProceeded,
        Success,
        Error
    }
}
