/*
 * Base for synchronization managers. Initialize stores the SynchronizationInfo and creates a
 * result detail for the subclass's agenda. The authentication service and history repository are
 * resolved lazily on first use. SaveSynchronizationHistory writes one history row when a
 * synchronization time is known. Subclasses supply the agenda type and the progress message.
 */
using System;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Api.Services.Interfaces;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Xml;

namespace ralsaLio.Api.Services
{
	public abstract class MphSynchronizationManagerBase : IMphSynchronizationManager
	{
		IApiAuthenticationService apiService;
		SynchronizationHistoryRepository synchronizationHistoryRepository;

		protected SynchronizationInfo SynchronizationInfo { get; private set; }

		protected IApiAuthenticationService ApiAuthenticationService =>
			apiService ?? (apiService = ContainerProvider.Resolve<IApiAuthenticationService>());

		protected SynchronizationHistoryRepository SynchronizationHistoryRepository =>
			synchronizationHistoryRepository ?? (synchronizationHistoryRepository = ContainerProvider.Resolve<SynchronizationHistoryRepository>());

		protected DateTimeOffset? SynchronizationTime { get; set; }

		protected SynchronizationResultDetail SynchronizationResult { get; set; }

		protected abstract string ProgressMessage { get; }

		protected abstract AgendaType AgendaType { get; }

		/// <summary>
		/// Page size for the paged loop in the import base class.
		/// </summary>
		protected const int BatchSize = 250;

		public void Initialize(SynchronizationInfo info)
		{
			SynchronizationInfo = info;
			// AgendaType is read from the subclass here, during Initialize, so it must not depend
			// on state that is set later.
			SynchronizationResult = new SynchronizationResultDetail(AgendaType);
		}

		protected void SaveSynchronizationHistory()
		{
			// No row is written unless a subclass has set SynchronizationTime. The row's number
			// comes from NextSynchronizationNumber of the info passed to Initialize.
			if (SynchronizationTime.HasValue)
			{
				var nextSynchronizationNumber = SynchronizationInfo.NextSynchronizationNumber;
				var history = new SynchronizationHistory
				{
					Number = nextSynchronizationNumber,
					Date = SynchronizationTime.Value,
					SyncType = SyncTypeEnum.MPohoda,
					Agenda = AgendaType
				};

				SynchronizationHistoryRepository.Insert(history);
			}
		}
	}
}
