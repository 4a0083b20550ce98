using System.Runtime.CompilerServices;

// The tests drive the program's back-end jobs (internal classes) directly.
[assembly: InternalsVisibleTo("Tests")]
