using System.Windows;

// The lookless controls (HistoryRowExpander) take their templates from Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
