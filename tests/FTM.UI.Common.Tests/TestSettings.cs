// The program has one open tree and one UI thread at a time (CommandManager.Current, the WinForms
// forms): its tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
