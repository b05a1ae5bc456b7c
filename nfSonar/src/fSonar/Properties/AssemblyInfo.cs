using System.Runtime.CompilerServices;

// The tests drive the internal capture classes directly, behind the licence check.
[assembly: InternalsVisibleTo("nfSonar.Tests")]
