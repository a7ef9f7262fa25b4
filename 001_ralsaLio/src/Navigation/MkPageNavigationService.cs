/*
 * Extends Prism page navigation so that some content-page navigation goes through the base class's
 * reverse-navigation path instead of creating and pushing the page here. That path is taken when
 * the current page sits in a NavigationPage, directly or under a tabbed or carousel parent, and
 * the target is a content or tabbed page. Extension methods wrap NavigateAsync and GoBackAsync and
 * turn a failed result into a logged, rethrown exception. Two exceptions are not rethrown: a
 * vetoed navigation and one known settings-page null reference on mobile.
 */
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Prism.Logging;
using Prism.Navigation;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Page = Xamarin.Forms.Page;

namespace ralsaLio.Navigation
{
    public class MkPageNavigationService : PageNavigationService
    {
        public MkPageNavigationService(IContainerProvider container, IApplicationProvider applicationProvider, IPageBehaviorFactory pageBehaviorFactory)
            : base(container, applicationProvider, pageBehaviorFactory)
        {
        }

        #region OVERRIDEN PROTECTED METHODS

        /// <summary>
        /// The remaining segments are processed before the push, so in a multi-segment URI the
        /// pages after this one are built first and this page is pushed afterwards.
        /// </summary>
        protected override async Task ProcessNavigationForContentPage(Page currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            Page nextPage;

            var nextPageType = PageNavigationRegistry.GetPageType(UriParsingHelper.GetSegmentName(nextSegment));
            // Modal navigation always takes the push path. For example, a page inside a
            // NavigationPage navigating non-modally to a ContentPage goes to the else branch.
            if (!UseReverseNavigation(currentPage, nextPageType) || useModalNavigation == true)
            {
                nextPage = CreatePageFromSegment(nextSegment);

                await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);

                await DoNavigateAction(currentPage, nextSegment, nextPage, parameters, async () => await DoPush(currentPage, nextPage, useModalNavigation, animated, false));
            }
            else
            {
                // Hands off to the base-class overload that takes the segment and the remaining
                // queue, not to the Type-based predicate below.
                await UseReverseNavigation(currentPage, nextSegment, segments, parameters, useModalNavigation, animated);
            }
        }

        private bool UseReverseNavigation(Page currentPage, Type nextPageType)
        {
            // Both conditions must hold. A segment name missing from the registry yields a null
            // type, which IsSameOrSubclassOf treats as false, so such a target is pushed.
            return HasNavigationPageParent(currentPage, out var navigationPage)
                   && (IsSameOrSubclassOf<ContentPage>(nextPageType) || IsSameOrSubclassOf<TabbedPage>(nextPageType));
        }

        private bool HasNavigationPageParent(Page page, out NavigationPage navigationPage)
        {
            if (page?.Parent != null)
            {
                navigationPage = page.Parent as NavigationPage;
                if (navigationPage != null)
                {
                    return true;
                }

                // The search looks one level further up only for tabbed or carousel parents, so a
                // tab hosted in a NavigationPage still counts. Any other parent type ends the
                // search.
                if (page.Parent is TabbedPage || page.Parent is CarouselPage)
                {
                    navigationPage = page.Parent?.Parent as NavigationPage;
                    if (navigationPage != null)
                    {
                        return true;
                    }
                }
            }

            // The out parameter must be assigned on every path, so it is set to null before
            // returning false.
            navigationPage = default(NavigationPage);
            return false;
        }

        private bool IsSameOrSubclassOf<T>(Type potentialDescendant)
        {
            if (potentialDescendant == null)
                return false;
            var basetype = typeof(T);
            // IsSubclassOf excludes the type itself, so the equality check is needed. For example,
            // ContentPage matches T = ContentPage.
            return potentialDescendant.GetTypeInfo().IsSubclassOf(basetype) ||
                   potentialDescendant == basetype;
        }

        #endregion
    }

    public static class NavigationServiceExtensions
    {
        /// <summary>
        /// Surfaces navigation failure as an exception instead of leaving it inside the result, so
        /// callers can use try/catch.
        /// </summary>
        public static async Task NavigateToAsync(this INavigationService navigationService,
                                                 string name,
                                                 INavigationParameters navigationParameters = null,
                                                 bool? useModalNavigation = null,
                                                 bool animated = true)
        {
            var result = await navigationService.NavigateAsync(name, navigationParameters, useModalNavigation, animated);
            ResolveNavigationResult(result, name);
        }

        public static async Task NavigateBackAsync(this INavigationService navigationService,
                                                   INavigationParameters navigationParameters = null,
                                                   bool? useModalNavigation = null,
                                                   bool animated = true)
        {
            var result = await navigationService.GoBackAsync(navigationParameters, useModalNavigation, animated);
            // Passing null as the name means the settings-page exemption never applies to back
            // navigation.
            ResolveNavigationResult(result, null);
        }

        #region PRIVATE METHODS

        private static void ResolveNavigationResult(INavigationResult navigationResult, string name)
        {
            if (navigationResult.Success)
            {
                return;
            }

            // A navigation vetoed through IConfirmNavigation is recognised by an exact ordinal
            // match on its exception message. It is treated as a normal cancel and is not logged.
            if (navigationResult.Exception?.Message.Equals(
                "IConfirmNavigation returned false", StringComparison.Ordinal) ?? false)
            {
                return; // Cancel navigation
            }

            // Every other failure is logged before the rethrow decision, so exempted failures are
            // still recorded.
            Services.ExceptionService.LogException(navigationResult.Exception);
            if (!NeverThrowException(navigationResult.Exception, name))
            {
                throw navigationResult.Exception;
            }
        }

        private static bool NeverThrowException(Exception exception, string name)
        {
            // Only this combination is swallowed: a NullReferenceException, the exact path
            // ../SettingsPage, and Android or iOS. The same exception on another platform or for
            // another name is rethrown.
            if (Xamarin.Essentials.DeviceInfo.Platform.In(Xamarin.Essentials.DevicePlatform.Android,
            Xamarin.Essentials.DevicePlatform.iOS) && exception is NullReferenceException
                                    && name is string
                                    && name.Equals("../SettingsPage", StringComparison.Ordinal))
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
