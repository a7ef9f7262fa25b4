using ralsaLio.Utils;

namespace ralsaLio.Views.InitPages
{
    public partial class InitPage : InitPageBase, IClearInstance
    {
    }
}
