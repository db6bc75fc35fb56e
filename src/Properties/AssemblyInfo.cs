using System.Windows;

// Generic.xaml of this assembly holds the default look of its custom controls (ButtonEx).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
