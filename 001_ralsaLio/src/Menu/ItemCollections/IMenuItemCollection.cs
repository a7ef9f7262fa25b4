namespace ralsaLio.Menu.ItemCollections
{
    /// <summary>
    /// A list of menu items shown by the menu controls.
    /// </summary>
    public interface IMenuItemCollection
    {
    }
}
