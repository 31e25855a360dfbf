using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Mivolor.Tests")]
