using System;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Views.InitPages;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents behavior of Intro menu item.
	/// Provides direct way how to navigate user to correct init page.
	/// </summary>
	class IntroMenuItem : MenuItemBase<InitPageBase>
	{
		/// <summary>
		/// Returns title dynamically from <see cref="IPageTitleService"/>, depends on <see cref="TargetType"/>.
		/// </summary>
		public override string Title
		{
			// Resolved on each read, so the title follows whichever init page is current.
			get
			{
				IPageTitleService pageTitleService = ContainerProvider.Resolve<IPageTitleService>();
				string pageTitle = pageTitleService.GetPageTitle(TargetType.Name);

				return pageTitle;
			}
		}

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.Intro;

		/// <summary>
		/// Returns the proper init page, depends on application InitPoint.
		/// </summary>
		public override Type TargetType
		{
			// Resolved on each read, so navigation always goes to the init page for the current
			// setup.
			get
			{
				IInitPageProvider initPageResolver = ContainerProvider.Resolve<IInitPageProvider>();

				return initPageResolver.GetInitPageType();
			}
		}

	}
}
