/*
 * Text record keyed by id, with cn and en string fields.
 */
namespace ValmeVia.Framework.PropertySet
{
    public class LanguageProperty
    {
        public int id;
        public string cn;
        public string en;

        public LanguageProperty()
        {
        }
    }
}
