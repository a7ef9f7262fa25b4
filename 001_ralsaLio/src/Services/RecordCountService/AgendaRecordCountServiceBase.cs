/*
 * Tracks how many records of one agenda type exist against a licence limit, and tells the user
 * when the limit is near or exceeded. Work that creates or removes records runs inside
 * ExecuteWithRecordCountProcessingEnabled. Only while that work runs do the check, increment and
 * decrement calls act on the stored count. Dialog text and limits received from the API are held
 * as pending state. When the wrapped work ends, even by an exception, pending limits are stored
 * and at most one pending dialog is shown.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.Api.Attributes;
using ralsaLio.Exceptions;
using ralsaLio.License;
using ralsaLio.Models;
using ralsaLio.Models.Interfaces;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using ralsaLio.ViewModels.Helpers;
using Xamarin.Forms;

namespace ralsaLio.Services.RecordCountService
{
	[IocRegisterIncludingInterfacesAsSingleton]
	public abstract class AgendaRecordCountServiceBase<TEntity> : IAgendaRecordCountService<TEntity>
		where TEntity : IEntity
	{
		protected abstract string RecordTypeName { get; }
		private (string message, bool hasError)? PendingDialog { get; set; }
		private (int currentCount, int maxCount)? PendingLimitsToSet { get; set; }
		private string DialogTitle => Strings.MphStartLimits;

		private RecordCountAgendaType RecordCountAgendaType { get; }
		private bool IsRecordCountProcessingEnabled { get; set; }

		/// <summary>
		/// The entity type must carry RecordCountAgendaTypeAttribute. Without it the constructor
		/// throws, so creating the service fails instead of running with no agenda type.
		/// </summary>
		protected AgendaRecordCountServiceBase()
		{
			if (typeof(TEntity).GetCustomAttribute<RecordCountAgendaTypeAttribute>()
				is not RecordCountAgendaTypeAttribute recordCountAgendaTypeAttribute)
			{
				throw new NotImplementedException($"Class '{typeof(TEntity).Name}' must have {nameof(RecordCountAgendaTypeAttribute)}.");
			}

			RecordCountAgendaType = recordCountAgendaTypeAttribute.RecordCountAgendaType;
		}

		public async Task ExecuteWithRecordCountProcessingEnabled(Func<Task> func)
		{
			// These flags live on the instance and are shared by every caller. Resetting them here
			// drops any dialog or limits left over from earlier calls.
			IsRecordCountProcessingEnabled = true;
			PendingLimitsToSet = null;
			PendingDialog = null;

			try
			{
				await func();
			}
			finally
			{
				// Limits from the API are applied after the work, so they overwrite counts changed
				// during it. The resulting dialog replaces an earlier pending one only when the
				// state is exceeded or almost exceeded.
				if (PendingLimitsToSet.HasValue)
				{
					UpdateOrInsertAgendaRecordCount(PendingLimitsToSet.Value.currentCount, PendingLimitsToSet.Value.maxCount);
					SetPendingDialogMessage(PendingLimitsToSet.Value.currentCount, PendingLimitsToSet.Value.maxCount);
				}

				if (PendingDialog.HasValue)
				{
					// This also runs when func threw, so the limit error is shown before
					// AgendaRecordCountLimitExceededException reaches the caller. When the error
					// dialog returns false, the mPohoda variants link is opened.
					if (PendingDialog.Value.hasError)
					{
						if (!await DependencyService.Get<IDialogService>().ShowReversedDialog(
							DialogTitle,
							PendingDialog.Value.message,
							Strings.Ok,
							Strings.VariantsComparisonAndPriceList))
						{
							await ContainerProvider.Resolve<ILinkCommandProvider>().ExecuteLinkCommandAsync(Links.MphVariants);
						}
					}
					else
					{
						await DependencyService.Get<IDialogService>().ShowDialogAsync(
							DialogTitle,
							PendingDialog.Value.message,
							Strings.Ok);
					}
				}

				IsRecordCountProcessingEnabled = false;
			}
		}

		public void ThrowExceptionIfRecordCountLimitExceeded()
		{
			// Only a stored count already in the Exceeded state blocks creation. A missing record
			// or a disabled check lets the caller go on.
			if (LicenceCache.IsRecordCountLimitCheckTurnedOff || !IsRecordCountProcessingEnabled)
			{
				return;
			}

			if (GetAgendaRecordCount() is not AgendaRecordCount agendaRecordCount)
			{
				return;
			}

			if (agendaRecordCount.RecordCountAgendaState != RecordCountAgendaStateEnum.Exceeded)
			{
				return;
			}

			PendingDialog = (Strings.UnableToCreateRecord
				+ " "
				+ string.Format(Strings.LimitExceeded, RecordTypeName, AppInfo.Instance.Name), hasError: true);
			throw new AgendaRecordCountLimitExceededException();
		}

		public void IncrementCurrentRecordCount()
		{
			if (LicenceCache.IsRecordCountLimitCheckTurnedOff || !IsRecordCountProcessingEnabled)
			{
				return;
			}

			if (GetAgendaRecordCount() is not AgendaRecordCount agendaRecordCount)
			{
				return;
			}

			// Changes the stored record in place and saves it. The message is computed from the
			// new count, so any dialog reflects the count after this record.
			agendaRecordCount.CurrentCount++;
			SetPendingDialogMessage(agendaRecordCount.CurrentCount, agendaRecordCount.MaxCount);

			ContainerProvider.Resolve<AgendaRecordCountRepository>().Update(agendaRecordCount);
		}

		public void DecrementCurrentRecordCount()
		{
			if (LicenceCache.IsRecordCountLimitCheckTurnedOff || !IsRecordCountProcessingEnabled)
			{
				return;
			}

			if (GetAgendaRecordCount() is not AgendaRecordCount agendaRecordCount)
			{
				return;
			}

			// Decrementing never sets a dialog, and a missing record stays missing.
			agendaRecordCount.CurrentCount--;

			ContainerProvider.Resolve<AgendaRecordCountRepository>().Update(agendaRecordCount);
		}

		public void SetNewAgendaRecordCountFromApi(int currentCount, int maxCount)
		{
			// During wrapped work only the last limits received are kept, and they are applied
			// when the work ends. Otherwise they are stored at once.
			if (IsRecordCountProcessingEnabled)
			{
				PendingLimitsToSet = (currentCount, maxCount);
				return;
			}

			UpdateOrInsertAgendaRecordCount(currentCount, maxCount);
			SetPendingDialogMessage(currentCount, maxCount);
		}

		private void UpdateOrInsertAgendaRecordCount(int currentCount, int maxCount)
		{
			// The first call inserts the record for this agenda type; later calls update it by
			// type.
			if (GetAgendaRecordCount() is not AgendaRecordCount)
			{
				ContainerProvider.Resolve<AgendaRecordCountRepository>().Insert(new AgendaRecordCount
				{
					AgendaType = RecordCountAgendaType,
					CurrentCount = currentCount,
					MaxCount = maxCount
				});
			}
			else
			{
				ContainerProvider.Resolve<AgendaRecordCountRepository>().Update(RecordCountAgendaType, currentCount, maxCount);
			}
		}

		private AgendaRecordCount? GetAgendaRecordCount()
		{
			return ContainerProvider.Resolve<AgendaRecordCountRepository>().Get(RecordCountAgendaType);
		}

		private void SetPendingDialogMessage(int currentCount, int maxCount)
		{
			var recordCountAgendaCalculator = ContainerProvider.Resolve<IRecordCountAgendaCalculator>();
			// The calculator takes the maximum first and the current count second. Any state other
			// than Exceeded or AlmostExceeded leaves PendingDialog as it was, so a normal count
			// does not clear an earlier message.
			RecordCountAgendaStateEnum state =
				recordCountAgendaCalculator.CalculateState(maxCount, currentCount);

			if (state == RecordCountAgendaStateEnum.Exceeded)
			{
				PendingDialog = (string.Format(
					Strings.LimitExceeded,
					RecordTypeName,
					AppInfo.Instance.Name)
					, hasError: true);
				return;
			}

			if (state == RecordCountAgendaStateEnum.AlmostExceeded)
			{
				PendingDialog = (
					string.Format(
						Strings.LimitAproaching,
						RecordTypeName,
						recordCountAgendaCalculator.CalculateRemainingCount(maxCount, currentCount)),
					hasError: false);
			}
		}
	}
}
