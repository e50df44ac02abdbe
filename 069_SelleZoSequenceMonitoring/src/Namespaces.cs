// Tab.cs and TabList.cs import this namespace; nothing in the monitoring part is declared in it.
namespace SelleZo.Sequence.Processes { }
