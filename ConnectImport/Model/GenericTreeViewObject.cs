/*
 * Declares an empty base type that ImportTreeView derives from.
 */
namespace ConnectImport.Model
{
    public class GenericTreeViewObject
    {
        public GenericTreeViewObject()
        {
        }
    }
}
