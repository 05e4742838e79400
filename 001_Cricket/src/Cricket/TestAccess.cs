using System.Runtime.CompilerServices;

// The tests drive the game's own (internal) states and managers.
[assembly: InternalsVisibleTo("Cricket.Tests")]
