// An example that does Revit's part and no more: it loads the add-in that a manifest names, starts
// it, presses each button of its panel on a sample project and shuts it down, printing each result.
// Usage: RevitHost.exe path\to\SyraTix.addin [project UniqueId]
namespace RevitHost
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Analysis;
    using Autodesk.Revit.UI;

    internal static class Program
    {
        private const string DefaultUniqueId = "5f1c2a7e-3b9d-4c61-a2e8-7d04b6f1c935-0000a1b2";

        private static void Main(string[] args)
        {
            // As Revit does, a relative assembly path is taken from the manifest's folder.
            XmlDocument manifest = new XmlDocument();
            manifest.Load(args[0]);
            XmlElement addIn = (XmlElement)manifest.SelectSingleNode("/RevitAddIns/AddIn[@Type='Application']");
            string assemblyPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), addIn["Assembly"].InnerText);
            IExternalApplication application = (IExternalApplication)Assembly.LoadFrom(assemblyPath).CreateInstance(addIn["FullClassName"].InnerText);

            UIControlledApplication controlledApplication = new UIControlledApplication();
            Console.WriteLine("OnStartup: " + application.OnStartup(controlledApplication));
            PressButtons(controlledApplication, args.Length > 1 ? args[1] : DefaultUniqueId);
            Console.WriteLine("OnShutdown: " + application.OnShutdown(controlledApplication));
        }

        private static void PressButtons(UIControlledApplication controlledApplication, string uniqueId)
        {
            Document document = new Document(uniqueId, false, new EnergyDataSettings { AnalysisType = AnalysisMode.BuildingAndZone });
            ExternalCommandData commandData = new ExternalCommandData(new UIApplication(new UIDocument(document)));
            RibbonPanel panel = controlledApplication.GetRibbonPanels(Tab.AddIns).Find(x => x.Name == "SyraTix");
            foreach (PushButton button in panel.GetItems())
            {
                // As Revit does, the command class is created from the assembly that the button names.
                IExternalCommand command = (IExternalCommand)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName);
                string message = string.Empty;
                Result result = command.Execute(commandData, ref message, new ElementSet());
                Console.WriteLine(button.ItemText + ": " + result + " " + message);
            }
        }
    }
}
