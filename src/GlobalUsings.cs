// Framework namespaces some files use without importing them.
global using MimeDex.EventSystem;
global using MimeDex.Extensions;
