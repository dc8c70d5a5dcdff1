using System.Windows;

// The default styles of DynamicGrid, StudentGroupingControl and SidebaredGraphControl are in
// Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
