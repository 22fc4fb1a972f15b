/*
 * Builds a WPF dialog in code: one tab, Advanced, starts collapsed and holds a building-elements
 * check box and the complexity list, above right-aligned OK and Cancel buttons. The two static
 * properties hold the state, and the controls only mirror them. Load copies the file's values, if
 * there are any, into the statics and then copies the statics into the controls, so it belongs
 * before showing; Save goes from the controls to the statics and then to the file.
 */
namespace WpfUtils
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;
    using Autodesk.Revit.DB;

    /// <summary>
    /// The SyraTix settings dialog, built in code. The export settings are static, so the export
    /// command reads what the last Load or Save left; Save keeps them in a file in the project's
    /// interchange folder, and Load reads them back from there.
    /// </summary>
    public class SettingsDialog : Window
    {
        public const string SettingsFileName = "settings.xml";

        /// <summary>
        /// Kept as a field so that AdvancedTabVisibility can show or hide the tab after
        /// construction.
        /// </summary>
        private readonly TabItem advancedTab;
        private readonly CheckBox buildingElementsBox = new CheckBox { Content = "Export using building elements", Margin = new Thickness(0, 0, 0, 8) };

        // The levels are listed in the order of the enum, so the selected index is the one that
        // the export command looks up.
        private readonly ListBox complexityList = new ListBox { ItemsSource = Enum.GetNames(typeof(gbXMLExportComplexity)) };

        public SettingsDialog()
        {
            Title = "SyraTix Settings";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;

            StackPanel advancedPanel = new StackPanel { Margin = new Thickness(8) };
            advancedPanel.Children.Add(buildingElementsBox);
            advancedPanel.Children.Add(new Label { Content = "Export complexity:" });
            advancedPanel.Children.Add(complexityList);
            // Stays collapsed until a caller sets AdvancedTabVisibility, so by default the tab
            // control shows no tab.
            advancedTab = new TabItem { Header = "Advanced", Content = advancedPanel, Visibility = Visibility.Collapsed };
            TabControl tabs = new TabControl { Margin = new Thickness(8) };
            tabs.Items.Add(advancedTab);

            Button okButton = new Button { Content = "OK", IsDefault = true, Width = 75, Margin = new Thickness(0, 0, 8, 8) };
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true; the Cancel button's IsCancel gives false without a handler.
            okButton.Click += (sender, e) => DialogResult = true;
            StackPanel buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttonPanel.Children.Add(okButton);
            buttonPanel.Children.Add(new Button { Content = "Cancel", IsCancel = true, Width = 75, Margin = new Thickness(0, 0, 8, 8) });

            DockPanel root = new DockPanel();
            // The button row is docked to the bottom and added first, so the tab control, added
            // last, fills the rest of the DockPanel.
            DockPanel.SetDock(buttonPanel, Dock.Bottom);
            root.Children.Add(buttonPanel);
            root.Children.Add(tabs);
            Content = root;
        }

        public static bool ExportUsingBuildingElements { get; set; }

        /// <summary>
        /// The index of the export's gbXMLExportComplexity, 0 to 4.
        /// </summary>
        public static int ExportComplexity { get; set; }

        public Visibility AdvancedTabVisibility
        {
            get { return advancedTab.Visibility; }
            set { advancedTab.Visibility = value; }
        }

        /// <summary>
        /// With no file, the statics keep their current values and still reach the controls. A file
        /// that is present needs both attributes, because a missing one reads as an empty string,
        /// which XmlConvert rejects with a FormatException. ExportComplexity="2" selects the third
        /// entry, Complex.
        /// </summary>
        public void Load(string folder)
        {
            string settingsPath = Path.Combine(folder, SettingsFileName);
            if (File.Exists(settingsPath))
            {
                XmlDocument settingsXml = new XmlDocument();
                settingsXml.Load(settingsPath);
                ExportUsingBuildingElements = XmlConvert.ToBoolean(settingsXml.DocumentElement.GetAttribute("ExportUsingBuildingElements"));
                ExportComplexity = XmlConvert.ToInt32(settingsXml.DocumentElement.GetAttribute("ExportComplexity"));
            }

            buildingElementsBox.IsChecked = ExportUsingBuildingElements;
            complexityList.SelectedIndex = ExportComplexity;
        }

        public void Save(string folder)
        {
            // IsChecked is a nullable bool, so the comparison turns an indeterminate state into
            // false. SelectedIndex is -1 when nothing is selected, and that -1 is stored and
            // written as it is.
            ExportUsingBuildingElements = buildingElementsBox.IsChecked == true;
            ExportComplexity = complexityList.SelectedIndex;

            XmlDocument settingsXml = new XmlDocument();
            XmlElement settingsElement = settingsXml.CreateElement("Settings");
            settingsElement.SetAttribute("ExportUsingBuildingElements", XmlConvert.ToString(ExportUsingBuildingElements));
            settingsElement.SetAttribute("ExportComplexity", XmlConvert.ToString(ExportComplexity));
            settingsXml.AppendChild(settingsElement);
            // Creates the folder and any missing parents, and does nothing if it already exists,
            // so the first save for a project can write its file.
            Directory.CreateDirectory(folder);
            settingsXml.Save(Path.Combine(folder, SettingsFileName));
        }
    }
}
