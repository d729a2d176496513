// UserDataExt keeps its reward and upper-bar rules internal (processSpecialItems, processUpperbarItems): the tests
// call them as the menus do.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
