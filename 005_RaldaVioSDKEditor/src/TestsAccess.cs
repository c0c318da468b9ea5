// The tests (tests/, assembly RaldaVio.Tests) reach this part's internal classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RaldaVio.Tests")]
