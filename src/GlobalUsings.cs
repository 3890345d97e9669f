// UniRx's subjects, disposables and Subscribe(Action) come from System.Reactive; these make them visible beside `using UniRx;`.
global using System.Reactive.Disposables;
global using System.Reactive.Subjects;
global using static System.ObservableExtensions;
// Framework namespaces some files use without importing them.
global using MimeDex.EventSystem;
global using MimeDex.Extensions;
