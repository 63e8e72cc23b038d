using System.Runtime.CompilerServices;

// The tests seed their database through DbHelperOleDb's parameterised members.
[assembly: InternalsVisibleTo("OBMEVAN.Tests")]
