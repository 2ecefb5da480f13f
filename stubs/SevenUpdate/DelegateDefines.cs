// Stands in for SevenUpdate.DelegateDefines (the updater plug-in's delegate types).
namespace SevenUpdate
{
    public class DelegateDefines
    {
        public delegate void VoidVoidDelegate();
    }
}
