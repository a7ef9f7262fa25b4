/*
 * Read-only menu entry: a title, an icon source string and a target Type.
 */
using System;

namespace ralsaLio.Menu.Items
{
    public interface IMenuItem
    {
        string Title { get; }
        string IconSource { get; }
        Type TargetType { get; }
    }
}
