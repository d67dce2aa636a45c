/*
 * Pairs an item with a flag that says whether the item needs deleting. Both values are fixed by
 * the constructor and can only be read afterwards.
 */
namespace Workforce.Views.Core
{
    public class ModificationListItem<T>
    {
        public ModificationListItem(T item, bool requiresDeletion)
        {
            m_item = item;
            m_requiresDeletion = requiresDeletion;
        }

        public T Item
        {
            get
            {
                return m_item;
            }
        }

        public bool RequiresDeletion
        {
            get
            {
                return m_requiresDeletion;
            }
        }

        private T m_item;

        private bool m_requiresDeletion;
    }
}
