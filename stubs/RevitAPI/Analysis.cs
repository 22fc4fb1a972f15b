// Stand-in of Revit's API (Autodesk.Revit.DB.Analysis): Revit is a CAD host program that can't be
// had here. Only what SyraTix.cs and the example host use.
namespace Autodesk.Revit.DB.Analysis
{
    public enum AnalysisMode
    {
        BuildingAndZone,
        Building
    }

    public enum EnergyModelType
    {
        SpatialElement,
        BuildingElement
    }

    public class EnergyDataSettings
    {
        public AnalysisMode AnalysisType { get; set; }

        public static EnergyDataSettings GetFromDocument(Document document)
        {
            return document.EnergySettings;
        }
    }

    public class EnergyAnalysisDetailModelOptions
    {
        public EnergyModelType EnergyModelType { get; set; }

        public bool ExportMullions { get; set; }

        public bool IncludeShadingSurfaces { get; set; }

        public bool SimplifyCurtainSystems { get; set; }
    }

    public class EnergyAnalysisDetailModel
    {
        private EnergyAnalysisDetailModel(EnergyAnalysisDetailModelOptions options)
        {
            Options = options;
        }

        public ElementId Id { get; } = new ElementId();

        internal EnergyAnalysisDetailModelOptions Options { get; }

        public static EnergyAnalysisDetailModel GetMainEnergyAnalysisDetailModel(Document document)
        {
            return document.EnergyModel;
        }

        /// <summary>
        /// Only records the options and builds no geometry, unlike Revit, which generates the
        /// analytical model from the document.
        /// </summary>
        public static EnergyAnalysisDetailModel Create(Document document, EnergyAnalysisDetailModelOptions options)
        {
            document.EnergyModel = new EnergyAnalysisDetailModel(options);
            return document.EnergyModel;
        }
    }
}
