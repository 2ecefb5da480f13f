// Stands in for CLRSharp.ICLRSharp_Environment (the script runtime's environment); src only declares a field of it.
namespace CLRSharp
{
    public interface ICLRSharp_Environment
    {
    }
}
