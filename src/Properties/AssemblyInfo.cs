using System.Windows;

// Themes/Generic.xaml of this assembly holds the default templates of the custom controls.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
