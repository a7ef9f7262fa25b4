/*
 * Base for exporting local entities to a server through XML requests. ProcessServerExportAsync
 * stores the SynchronizationInfo and sends an initial request built from it. When the response
 * check throws OldPohodaSynchronizationException, it stops early and returns the current result;
 * any other exception from the check propagates. Otherwise subclasses may adjust the entities,
 * each document from GetEntityXml is sent in turn and its response is applied by the helper, and
 * the synchronization number is set last.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Threading.Tasks;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using System;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services.DeviceId;
using ralsaLio.Xml.SerializationServices;

namespace ralsaLio.Xml
{
    public abstract class ExportManagerBase<TEntity, TEntityRepository, TResponseManagerHelper>
        : SynchronizationManagerBase<TEntity>, IExportManagerBase<TEntity>
        where TEntity : EntityBase, new()
        where TEntityRepository : CompanyDatabaseRepositoryBase<TEntity> where TResponseManagerHelper : ResponseManagerHelperBase<TEntity, TEntityRepository>, new()
    {
        private TEntityRepository entityRepository;
        private TResponseManagerHelper responseManagerHelper;

        protected abstract List<XDocument> GetEntityXml(List<TEntity> entityList);

        protected override XName ResponsePackSubRootElementName => string.Empty;
        /// <summary>
        /// Resolved from the container on first use and cached in the field; the helper below is
        /// likewise created once.
        /// </summary>
        protected TEntityRepository EntityRepository => entityRepository ??= ContainerProvider.Resolve<TEntityRepository>();
        protected TResponseManagerHelper ResponseManagerHelper => responseManagerHelper ??= new TResponseManagerHelper();

        protected override string XmlFileName => string.Empty;

        /// <summary>
        /// progressMessage must not be null; it receives ProgressMessage once, before any request
        /// is sent.
        /// </summary>
        public async Task<SynchronizationResultDetail> ProcessServerExportAsync(SynchronizationInfo synchronizationInfo,
            List<TEntity> entityList, IProgress<string> progressMessage)
        {
            SynchronizationInfo = synchronizationInfo;

            progressMessage.Report(ProgressMessage);
            var initialRequestFromServerXml = await SendRequestToServer(CreateInitialPhXmlRequest());

            try
            {
                CheckServerResponse(initialRequestFromServerXml);
            }
            catch (OldPohodaSynchronizationException)
            {
                return SynchronizationResult;
            }

            PrepareEntitiesBeforeExport(entityList);

            await ExportEntitiesAsync(entityList);

            SetSynchronizationNumber();

            return SynchronizationResult;
        }

        private async Task ExportEntitiesAsync(List<TEntity> entityList)
        {
            // Documents are sent one after another. Each response is processed, together with the
            // full entity list, before the next request goes out.
            foreach (var entityXml in GetEntityXml(entityList))
            {
                var responseFromServerXml = await SendRequestToServer(entityXml);
                ResponseManagerHelper.ProcessResponse(responseFromServerXml, entityList, EntityRepository, SynchronizationResult);
            }
        }

        protected virtual void PrepareEntitiesBeforeExport(List<TEntity> entityList)
        {
            // Should Be Overridden In Child Classes
        }

        /// <summary>
        /// If the request template has no root, it is returned without the data pack item.
        /// </summary>
        protected XDocument CreateInitialPhXmlRequest()
        {
            var request = ContainerProvider.Resolve<IMKasaXmlSerializationService>().GetRequestXml(SynchronizationInfo);
            var root = request.Root;
            if (root == null)
            {
                return request;
            }

            root.Add(CreatePhExportDataPackItem());

            return request;
        }

        /// <summary>
        /// The pack number is the next synchronization number, and the device id text is converted
        /// to upper case.
        /// </summary>
        protected XElement CreatePhExportDataPackItem()
        {
            return new XElement(CommonXmlName.DatDataPackItem,
                new XAttribute("id", "001"),
                new XAttribute("version", "2.0"),
                new XElement(CashBoxXmlName.RalsaLioRequest,
                    new XAttribute("version", "2.0"),
                    new XElement(CashBoxXmlName.RalsaLioImport,
                        new XElement(CashBoxXmlName.RalsaLioPackNum, SynchronizationInfo.NextSynchronizationNumber),
                        new XElement(CashBoxXmlName.RalsaLioName, SynchronizationInfo.CashBoxName),
                        new XElement(CashBoxXmlName.RalsaLioDeviceGuid, ContainerProvider.Resolve<IPhDeviceIdService>().GetPhDeviceId().ToString().ToUpper()),
                        new XElement(CashBoxXmlName.RalsaLioOverwriteDeviceGuid, SynchronizationInfo.OverWriteDeviceId)
                    )));
        }
    }
}
