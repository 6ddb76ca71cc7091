using System.Runtime.CompilerServices;

// The tests drive the decoder's controller and view models, which are internal.
[assembly: InternalsVisibleTo("Ixdalin.Tests")]
