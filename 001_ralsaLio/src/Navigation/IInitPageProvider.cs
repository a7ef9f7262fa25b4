/*
 * Supplies the initial page both as a Type and as a name string.
 */
using System;

namespace ralsaLio.Navigation
{
    public interface IInitPageProvider
    {
        Type GetInitPageType();
        string GetInitPageName();
    }
}
