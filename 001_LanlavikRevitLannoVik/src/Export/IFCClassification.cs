namespace Lanlavik.Revit.LannoVik.Export
{
    // The classification the IFC exporter writes (IfcClassification with its reference field).
    public class IFCClassification
    {
        public string ClassificationName { get; set; }
        public string ClassificationSource { get; set; }
        public string ClassificationEdition { get; set; }
        public DateTime ClassificationEditionDate { get; set; }
        public string ClassificationLocation { get; set; }
        public string ClassificationFieldName { get; set; }
    }
}
