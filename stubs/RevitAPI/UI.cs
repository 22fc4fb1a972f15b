// Stand-in of Revit's API (Autodesk.Revit.UI): Revit is a CAD host program that can't be had here.
// Only what SyraTix.cs and the example host use; the host presses a button through the assembly
// and class names that the button keeps.
namespace Autodesk.Revit.UI
{
    using System.Collections.Generic;
    using System.Windows.Media;
    using Autodesk.Revit.DB;

    public enum Result
    {
        Succeeded,
        Failed
    }

    public enum Tab
    {
        AddIns
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class UIControlledApplication
    {
        private readonly Dictionary<Tab, List<RibbonPanel>> panels = new Dictionary<Tab, List<RibbonPanel>>();

        public List<RibbonPanel> GetRibbonPanels(Tab tab)
        {
            return panels.TryGetValue(tab, out List<RibbonPanel> tabPanels) ? new List<RibbonPanel>(tabPanels) : new List<RibbonPanel>();
        }

        /// <summary>
        /// Adds a panel even when the tab already has one of that name, whereas Revit throws an
        /// ArgumentException for a duplicate panel name.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(Tab tab, string panelName)
        {
            if (!panels.ContainsKey(tab))
            {
                panels[tab] = new List<RibbonPanel>();
            }

            RibbonPanel panel = new RibbonPanel(panelName);
            panels[tab].Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        private readonly List<PushButton> items = new List<PushButton>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Returns the PushButton directly, where Revit returns a RibbonItem that must be cast, and
        /// it accepts duplicate item names, which Revit rejects.
        /// </summary>
        public PushButton AddItem(PushButtonData itemData)
        {
            PushButton button = new PushButton(itemData);
            items.Add(button);
            return button;
        }

        public IList<PushButton> GetItems()
        {
            return items.AsReadOnly();
        }
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Name { get; }

        public string Text { get; }

        public string AssemblyName { get; }

        public string ClassName { get; }
    }

    public class PushButton
    {
        internal PushButton(PushButtonData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string Name { get; }

        public string ItemText { get; }

        public string AssemblyName { get; }

        public string ClassName { get; }

        public string ToolTip { get; set; }

        public ImageSource LargeImage { get; set; }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument)
        {
            ActiveUIDocument = activeUIDocument;
        }

        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
