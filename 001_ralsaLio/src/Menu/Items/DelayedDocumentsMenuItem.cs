/*
 * Menu entry for delayed documents whose title shows their count, refreshed whenever
 * RefreshDelayedDocumentsCountEvent is published.
 */
using ralsaLio.Events;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Providers;
using Prism.Events;
using Prism.Mvvm;
using System;
using ralsaLio.Views;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents Delayed documents view on menu.
	/// </summary>
	class DelayedDocumentsMenuItem : MenuItemBase<DelayedDocumentsListPage>
	{
		private SubscriptionToken refreshDelayedDocumentsCountEventToken;

		public override string Title
		{
			get
			{
				// A zero count shows the plain title; with a count of 3 the title becomes the
				// resource text followed by " (3)".
				if (this.DelayedDocumentsCount == 0)
				{
					return Resources.Strings.DelayedDocuments;
				}

				return string.Format("{0} ({1})", Resources.Strings.DelayedDocuments, this.DelayedDocumentsCount);
			}
		}

		public override string IconSource => Constants.ImageConstants.Delayed;

		private int delayedDocumentsCount = 0;

		private int DelayedDocumentsCount
		{
			get => this.delayedDocumentsCount;
			set
			{
				if (this.delayedDocumentsCount == value)
					return;

				this.delayedDocumentsCount = value;
				// Title is computed from the count, so bindings to Title are told to read it
				// again.
				this.RaisePropertyChanged(nameof(Title));
			}
		}

		/// <summary>
		/// Default ctor.
		/// </summary>
		public DelayedDocumentsMenuItem()
		{
			// Each instance subscribes on construction, so every created item reacts to the event
			// on the publisher's thread.
			this.refreshDelayedDocumentsCountEventToken =
				EventSystem.Subscribe<RefreshDelayedDocumentsCountEvent>(this.RefreshDelayedDocumentsCount, ThreadOption.PublisherThread);
		}

		/// <summary>
		/// Refreshes delayed documents count.
		/// </summary>
		private void RefreshDelayedDocumentsCount()
		{
			var cache = ContainerProvider.Resolve<IActiveCompanyUnitCache>();
			// With no active company unit, the previous count is kept.
			if (cache.ActiveCompanyUnit == null)
				return;

			var repository = ContainerProvider.Resolve<Repositories.CompanyDatabase.DelayedDocumentRepository>();

			this.DelayedDocumentsCount = repository.GetCount();
		}
	}
}
