// Stand-in of Revit's API (Autodesk.Revit.DB): Revit is a CAD host program that can't be had here.
// A document holds a project id, its energy settings and its main energy model; a transaction's
// roll-back restores those, and the gbXML export writes a small file that records them.
namespace Autodesk.Revit.DB
{
    using System;
    using System.IO;
    using System.Xml.Linq;
    using Autodesk.Revit.DB.Analysis;

    public enum TransactionStatus
    {
        Started,
        RolledBack
    }

    public enum ExportEnergyModelType
    {
        SpatialElement,
        BuildingElement
    }

    public enum gbXMLExportComplexity
    {
        Simple,
        SimpleWithShading,
        Complex,
        ComplexWithShading,
        ComplexWithShadingAndMullions
    }

    public class ElementSet
    {
    }

    public class ElementId
    {
    }

    public class ProjectInfo
    {
        internal ProjectInfo(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; }
    }

    public class GBXMLExportOptions
    {
        public ExportEnergyModelType ExportEnergyModelType { get; set; }
    }

    public class Document
    {
        public Document(string uniqueId, bool isFamilyDocument, EnergyDataSettings energySettings)
        {
            ProjectInformation = new ProjectInfo(uniqueId);
            IsFamilyDocument = isFamilyDocument;
            EnergySettings = energySettings;
        }

        public ProjectInfo ProjectInformation { get; }

        public bool IsFamilyDocument { get; }

        internal EnergyDataSettings EnergySettings { get; }

        internal EnergyAnalysisDetailModel EnergyModel { get; set; }

        public void Delete(ElementId elementId)
        {
            if (EnergyModel != null && EnergyModel.Id == elementId)
            {
                EnergyModel = null;
            }
        }

        /// <summary>
        /// Writes only a gbXML root, a campus keyed by the project UniqueId and one building
        /// carrying the options as attributes, and returns true; Revit writes the whole analytical
        /// model.
        /// </summary>
        public bool Export(string folder, string name, GBXMLExportOptions options)
        {
            XNamespace ns = "http://www.gbxml.org/schema";
            XElement building = new XElement(ns + "Building", new XAttribute("id", "Building"), new XAttribute("exportEnergyModelType", options.ExportEnergyModelType));
            if (EnergyModel != null)
            {
                EnergyAnalysisDetailModelOptions modelOptions = EnergyModel.Options;
                building.Add(
                    new XAttribute("energyModelType", modelOptions.EnergyModelType),
                    new XAttribute("exportMullions", modelOptions.ExportMullions),
                    new XAttribute("includeShadingSurfaces", modelOptions.IncludeShadingSurfaces),
                    new XAttribute("simplifyCurtainSystems", modelOptions.SimplifyCurtainSystems));
            }

            new XDocument(new XElement(ns + "gbXML", new XAttribute("version", "0.37"),
                new XElement(ns + "Campus", new XAttribute("id", ProjectInformation.UniqueId), building))).Save(Path.Combine(folder, name));
            return true;
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private AnalysisMode? analysisType;
        private EnergyAnalysisDetailModel energyModel;

        public Transaction(Document document)
        {
            this.document = document;
        }

        public TransactionStatus Start(string name)
        {
            analysisType = document.EnergySettings?.AnalysisType;
            energyModel = document.EnergyModel;
            return TransactionStatus.Started;
        }

        public TransactionStatus RollBack()
        {
            if (analysisType.HasValue)
            {
                document.EnergySettings.AnalysisType = analysisType.Value;
            }

            document.EnergyModel = energyModel;
            return TransactionStatus.RolledBack;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Revit rolls back a transaction that is still started
        /// when it is disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
