/*
 * An ExtendedCollectionView subclass with an empty constructor and no added members.
 */
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class StickyHeaderCollectionView : ExtendedCollectionView
    {
        public StickyHeaderCollectionView()
        {

        }
    }
}
