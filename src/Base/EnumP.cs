/*
 * Holds one shared static En instance for derived classes.
 */
namespace Base
{
    public class EnumP
    {
        public EnumP()
        {
        }
        protected static En en = new En();
    }
}
