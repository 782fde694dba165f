// Stand-in for the Revit host's RevitAPI assembly: its UI half (RevitAPIUI) reaches the document internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RevitAPIUI")]
