using System.Runtime.CompilerServices;

// The tests reach the framework's internal pieces directly.
[assembly: InternalsVisibleTo("Tests")]
